/*
 * Runs the sign-in flow over one AuthenticationService instance and reports state changes through
 * the IsAuthenticatedChanged event. DoLogin first tries to reuse a stored token. Failing that, it
 * logs in with saved credentials by sending itself a "DoLogin" message, or it pushes a LoginPage
 * onto the caller's page and waits for that page's "DoLogin" message. Service events then finish
 * the flow: TFAneeded swaps in a TwoFactorView that answers with "DoTFALogin", TokenReaded marks
 * the session authenticated, and LoginError shows the error or restarts with the login page. The
 * LoginIsRunning flag, the remembered pages and masterPage are shared by these callbacks, so
 * DoLogin must run before any of them.
 */
using Xamarin.Forms;

using RensaNia.Models;
using RensaNia.Properties;
using RensaNia.Services;
using RensaNia.Views;
using System;
using System.Security.Claims;
using System.Threading.Tasks;

namespace RensaNia
{
    public class AuthHandler : WebServiceBase
    {
        public AuthHandler()
        {
            authToken = "";

        }
        private string authToken = "";
        public string AuthToken
        {
            get { return authToken; }
            set { authToken = value; }
        }


        /// <summary>
        /// Service whose token, claims and events every method here reads; handlers are attached to
        /// it per login run and detached again.
        /// </summary>
        private AuthenticationService auths = new AuthenticationService();

        /// <summary>
        /// Page passed to the latest DoLogin call; login and two-factor pages are pushed onto and
        /// popped from its navigation stack.
        /// </summary>
        private ContentPage masterPage;
        private LoginPage loginPage;
        private TwoFactorView tfaPage;

        /// <summary>
        /// Set when a run starts and cleared by completion or error callbacks, or once the login
        /// page is shown; while set, further DoLogin calls return at once.
        /// </summary>
        private bool LoginIsRunning = false;
        private bool isAuthenticated;
        public bool IsAuthenticated
        {
            get { return isAuthenticated; }
            set { isAuthenticated = value; }
        }

        private bool useOffline;
        public bool UseOffline
        {
            get { return useOffline; }
            set { useOffline = value; }
        }

        /// <summary>
        /// Reset to false by each SubscribeLogin and set to true only when the user picks offline
        /// mode in the login dialog.
        /// </summary>
        private bool offlinePreference;
        public bool OfflinePreference
        {
            get { return offlinePreference; }
            set { offlinePreference = value; }
        }

        /// <summary>
        /// The local token and flag are cleared before the service logout is awaited, and listeners
        /// are notified only after it finishes.
        /// </summary>
        public async Task LogOut()
        {
            AuthToken = "";
            IsAuthenticated = false;
            await auths.DoLogout();
            DoIsAuthenticatedChanged(new EventArgs());
        }

        public void DoLogin(ContentPage page, bool force, bool UseSavedUserName, bool UseSavedPassword)
        {
            masterPage = page;

            // The page is stored before this guard, so a rejected call still changes the page that
            // later callbacks navigate on.
            if (LoginIsRunning) return;

            LoginIsRunning = true;
            // Pages of an earlier flow are no longer on screen; only a page this flow pushes is set
            // again, so a silent login writes to none and pops none.
            loginPage = null;
            tfaPage = null;

            // Drops handlers left from an earlier run so that adding them below never registers a
            // handler twice.
            UnsubscribeEvents();
            auths.TokenReaded += Auths_TokenReaded;

            // With a stored token and no force, ReadToken decides the outcome. On success the run
            // ends authenticated without showing any page. On failure the method falls through to
            // a fresh login.
            if ((!string.IsNullOrEmpty(auths.Token)) && (!force))
            {
                AuthToken = auths.Token;
                if (auths.ReadToken())
                {
                    IsAuthenticated = true;
                    DoIsAuthenticatedChanged(new EventArgs());
                    return;
                }
            }

            auths.LoginError += Auths_LoginError;
            auths.LoggedIn += Auths_LoggedIn;
            auths.TFAneeded += Auths_TFAneeded;
            auths.TFAError += Auths_TFAError;

            // From here the session counts as logged out, and both copies of the token are cleared
            // so a later stored-token check cannot reuse them.
            IsAuthenticated = false;

            auths.Token = "";
            AuthToken = "";


            string user = PersistUserService.ReadUserNameSecure().Result.ToString();
            string pwd = PersistUserService.ReadUserPasswordSecure().Result.ToString();

            // On the saved-credential path the class subscribes to a "DoLogin" message from an
            // AuthHandler and then sends one itself. The service login therefore starts with no
            // page pushed, and loginPage stays null.
            if (UseSavedPassword == true && !string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(pwd))
            {

                SubscribeLoginAuthHandler();
                DoIsAuthenticatedChanged(new EventArgs());

                UserDataModel loginUserData = new UserDataModel();
                loginUserData.User = user;
                loginUserData.Password = pwd;
                MessagingCenter.Send(this, "DoLogin", loginUserData);

                return;
            }

            SubscribeLogin();
            DoIsAuthenticatedChanged(new EventArgs());

            // For example, with UseSavedUserName false the login page opens empty even when a name
            // is saved.
            if (!UseSavedUserName)
            {
                user = "";
            }

            loginPage = new LoginPage(user);

            // LoginIsRunning is cleared only after the page is pushed on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await page.Navigation.PushAsync(loginPage);
                LoginIsRunning = false;
            });

        }

        /// <summary>
        /// Returns the value of the first "user_name" claim, or an empty string when no claims are
        /// loaded or none has that type.
        /// </summary>
        public string GetUserName()
        {
            string result = "";

            if (auths.Claims != null)
            {
                foreach (Claim item in auths.Claims)
                {
                    if (item.Type == "user_name")
                    {
                        result = item.Value;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True only if some "authorities" claim equals Name exactly; false when no claims are
        /// loaded.
        /// </summary>
        public bool IsAuthorized(string Name)
        {
            bool result = false;

            if (auths.Claims != null)
            {
                foreach (Claim item in auths.Claims)
                {
                    if ((item.Type == "authorities") && (item.Value == Name))
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The two-factor page stays on screen showing the error; its "DoTFALogin" subscription is
        /// never removed by its handler, so another code can be submitted.
        /// </summary>
        private void Auths_TFAError(object sender, LoginEventArgs e)
        {
            if (tfaPage != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    tfaPage.SetErrorText(e.ErrorMessage);
                    tfaPage.SetIsBusy(false);
                });
            }
            LoginIsRunning = false;
        }


        /// <summary>
        /// Pops the pushed login or two-factor page, if one exists; this handler does not change
        /// IsAuthenticated.
        /// </summary>
        private void Auths_LoggedIn(object sender, LoginEventArgs e)
        {
            MessagingCenter.Unsubscribe<LoginPage, UserDataModel>(this, "DoLogin");

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (loginPage != null)
                {
                    loginPage.SetIsBusy(false);
                }

                if (loginPage != null || tfaPage != null) await masterPage.Navigation.PopAsync();

            });
            LoginIsRunning = false;
        }

        /// <summary>
        /// The flag is cleared first so that the restart below passes DoLogin's guard. Without a
        /// login page, as after a failed saved-credential attempt, DoLogin restarts forced and
        /// without the saved password, which opens the login page prefilled with the saved name.
        /// </summary>
        private void Auths_LoginError(object sender, LoginEventArgs e)
        {
            LoginIsRunning = false;

            if (loginPage != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    loginPage.SetErrorText(e.ErrorMessage);
                    loginPage.SetIsBusy(false);
                });
                SubscribeLogin();
            }
            else
            {
                DoLogin(masterPage, true, true, false);
            }

            IsAuthenticated = false;
            DoIsAuthenticatedChanged(new EventArgs());
        }

        /// <summary>
        /// Ends the run as authenticated and then detaches all service handlers, so a later run
        /// receives only the handlers its own DoLogin attaches.
        /// </summary>
        private void Auths_TokenReaded(object sender, LoginEventArgs e)
        {
            LoginIsRunning = false;
            MessagingCenter.Unsubscribe<TwoFactorView, UserDataModel>(this, "DoTFALogin");

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Removes the login or two-factor page that is on top of masterPage, if one was pushed.
                if (loginPage != null || tfaPage != null) await masterPage.Navigation.PopAsync();

                if (loginPage != null)
                {
                    loginPage.SetIsBusy(false);
                }


                if (tfaPage != null)
                {
                    tfaPage.SetIsBusy(false);
                }

            });

            AuthToken = auths.Token;
            IsAuthenticated = true;
            DoIsAuthenticatedChanged(new EventArgs());

            UnsubscribeEvents();
        }

        /// <summary>
        /// The handler removes its own subscription as soon as a message arrives, so it takes one
        /// submission per subscription; Auths_LoginError calls this method again to accept the next
        /// try.
        /// </summary>
        private void SubscribeLogin()
        {
            OfflinePreference = false;

            MessagingCenter.Unsubscribe<LoginPage, UserDataModel>(this, "DoLogin");
            // Logins über den Login Dialog
            MessagingCenter.Subscribe<LoginPage, UserDataModel>(this, "DoLogin", async (obj, loginUserData) =>
            {
                MessagingCenter.Unsubscribe<LoginPage, UserDataModel>(this, "DoLogin");

                // On cancel the flag is reset on the shared data object and the page reference is
                // dropped, but nothing is popped here.
                if (loginUserData.Cancel)
                {
                    loginUserData.Cancel = false;
                    loginPage = null;
                    return;
                }


                loginPage.SetIsBusy(true);
                UseOffline = loginUserData.UseOffline;
                // On an offline choice the login page is popped and listeners are notified while
                // IsAuthenticated stays false, so no service login runs.
                if (UseOffline)
                {
                    OfflinePreference = UseOffline;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await masterPage.Navigation.PopAsync();
                    });
                    DoIsAuthenticatedChanged(new EventArgs());

                }
                else
                {
                    UserName = loginUserData.User;

                    // The login runs on a thread pool thread, and its outcome arrives through the
                    // service events attached in DoLogin.
                    await Task.Run(async () => await auths.DoLogin(loginUserData.User, loginUserData.Password));

                }
            });
        }

        /// <summary>
        /// The handler subscribed here does not remove itself after it runs; only the next call to
        /// this method replaces it.
        /// </summary>
        private void SubscribeLoginAuthHandler()
        {

            MessagingCenter.Unsubscribe<AuthHandler, UserDataModel>(this, "DoLogin");
            // Login mit gespeicherten Zugangsdaten
            MessagingCenter.Subscribe<AuthHandler, UserDataModel>(this, "DoLogin", async (obj, loginUserData) =>
            {
                UserName = loginUserData.User;

                await Task.Run(async () => await auths.DoLogin(loginUserData.User, loginUserData.Password));




            });
        }

        /// <summary>
        /// SubscribeTFA runs before the new two-factor page is pushed, so a code entered on that
        /// page is handled.
        /// </summary>
        private void Auths_TFAneeded(object sender, LoginEventArgs e)
        {
            if (loginPage != null)
            {
                loginPage.SetIsBusy(false);
            }

            SubscribeTFA();

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (loginPage != null || tfaPage != null) await masterPage.Navigation.PopAsync();

                tfaPage = new TwoFactorView();
                await masterPage.Navigation.PushAsync(tfaPage);
            });
        }

        private void UnsubscribeEvents()
        {
            auths.LoginError -= Auths_LoginError;
            auths.LoggedIn -= Auths_LoggedIn;
            auths.TFAneeded -= Auths_TFAneeded;
            auths.TFAError -= Auths_TFAError;
            auths.TokenReaded -= Auths_TokenReaded;
        }

        private void SubscribeTFA()
        {
            MessagingCenter.Unsubscribe<TwoFactorView, UserDataModel>(this, "DoTFALogin");
            // Login über den Zwei-Faktor Dialog
            MessagingCenter.Subscribe<TwoFactorView, UserDataModel>(this, "DoTFALogin", async (obj, loginUserData) =>
            {
                // The busy state stays on until Auths_TFAError or Auths_TokenReaded clears it.
                tfaPage.SetIsBusy(true);

                await Task.Run(() => auths.TFALogin(loginUserData.TfaCode));
            });
        }


        public delegate void IsAuthenticatedChangedHandler(object sender, EventArgs e);
        public event IsAuthenticatedChangedHandler IsAuthenticatedChanged;

        private void DoIsAuthenticatedChanged(EventArgs e)
        {
            IsAuthenticatedChanged?.Invoke(this, e);
        }

    }
}
