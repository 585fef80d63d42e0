/*
 * Registers three Android implementations with the Xamarin.Forms DependencyService through the
 * assembly attributes: a proxy read from Java system properties, the UI language as a two-letter
 * ISO code, and the Android release string. Each value is looked up afresh on every call, so a
 * changed setting shows on the next call.
 */
using System.Globalization;
using System.Net;
using Xamarin.Forms;

[assembly: Dependency(typeof(IntegralScan.Droid.ProxyInfoProvider))]
[assembly: Dependency(typeof(IntegralScan.Droid.LocalesHandler))]
[assembly: Dependency(typeof(IntegralScan.Droid.NativeHelper))]
namespace IntegralScan.Droid
{
    /// <summary>
    /// The phone's proxy from the Java properties http.proxyHost and http.proxyPort; none gives null.
    /// </summary>
    public class ProxyInfoProvider : RensaNia.Services.IProxyInfoProvider, BribeRa.Services.IProxyInfoProvider
    {
        public WebProxy GetProxySettings()
        {
            string host = Java.Lang.JavaSystem.GetProperty("http.proxyHost");
            if (string.IsNullOrEmpty(host))
            {
                return null;
            }
            // If a host is set but http.proxyPort is missing or not a number, int.Parse throws
            // here.
            return new WebProxy(host, int.Parse(Java.Lang.JavaSystem.GetProperty("http.proxyPort")));
        }
    }

    public class LocalesHandler : BribeRa.Services.ILocalesHandler
    {
        public string GetLanguage() => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
    }

    public class NativeHelper : BribeRa.Services.INativeHelper
    {
        public string GetOsVersion() => Android.OS.Build.VERSION.Release;
    }
}
