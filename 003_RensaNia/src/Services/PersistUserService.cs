/*
 * Keeps the last accepted user name and password in platform secure storage under two fixed keys.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace RensaNia.Services
{
    public static class PersistUserService
    {
        private const string USERNAME = "user_name";
        private const string PASSWORD = "user_password";

        /// <summary>
        /// Returns to the caller at the first await, so callers cannot wait for it or see its
        /// result. The name is written before the password, and a failure logs only the exception
        /// type and skips any remaining write.
        /// </summary>
        public static async void SaveLoginDataSecure(string userName, string password)
        {
            try
            {
                await SecureStorage.SetAsync(USERNAME, userName);
                await SecureStorage.SetAsync(PASSWORD, password);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Problem saving the login data: " + e.GetType().ToString());
            }
        }
        /// <summary>
        /// Returns an empty string both when nothing is stored and when the read fails, so callers
        /// cannot tell the two apart. ReadUserPasswordSecure follows the same rule.
        /// </summary>
        public static async Task<string> ReadUserNameSecure()
        {
            try
            {

                var result = await SecureStorage.GetAsync(USERNAME);
                if (result != null)
                {
                    return result.ToString();
                }
                else
                {
                    return "";
                }

            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Problem reading user data: " + e.GetType().ToString());
                return "";
            }
        }

        public static async Task<string> ReadUserPasswordSecure()
        {

            try
            {

                var result = await SecureStorage.GetAsync(PASSWORD);
                if (result != null)
                {
                    return result.ToString();
                }
                else
                {
                    return "";
                }

            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Problem reading user data: " + e.GetType().ToString());
                return "";
            }
        }

    }
}
