// Stands in for Xamarin.Android.Net.AndroidClientHandler: requests for a host named in DEVICE_HOSTS go to that address instead.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        /// <summary>DEVICE_HOSTS: "host=address,host=address"; the product's URLs stay as they are.</summary>
        static Dictionary<string, Uri> Hosts()
        {
            var hosts = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);
            string setting = Environment.GetEnvironmentVariable("DEVICE_HOSTS");
            if (string.IsNullOrWhiteSpace(setting))
                setting = "platform.example=http://127.0.0.1:5080";
            foreach (string pair in setting.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    hosts[pair.Substring(0, eq).Trim()] = new Uri(pair.Substring(eq + 1).Trim());
            }
            return hosts;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Uri original = request.RequestUri;
            Uri target = null;
            if (original != null && original.IsAbsoluteUri && Hosts().TryGetValue(original.Host, out Uri address))
            {
                target = new UriBuilder(original) { Scheme = address.Scheme, Host = address.Host, Port = address.Port }.Uri;
                request.RequestUri = target;
                request.Headers.Host = original.IsDefaultPort ? original.Host : original.Host + ":" + original.Port;
                // The jar keeps cookies under the host the app asked for; the wire carries them to the address.
                if (UseCookies)
                    foreach (Cookie cookie in CookieContainer.GetCookies(original))
                        CookieContainer.Add(target, new Cookie(cookie.Name, cookie.Value, "/"));
            }
            MainThread.BeginRequest();
            try
            {
                HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                // The app sees the address it asked for, also in redirects' Location, and its jar holds the cookies under that host.
                request.RequestUri = original;
                if (target != null && UseCookies && response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                    foreach (string header in setCookies)
                        try { CookieContainer.SetCookies(original, header); } catch (CookieException) { }
                if (response.Headers.Location != null && target != null && response.Headers.Location.IsAbsoluteUri
                    && response.Headers.Location.Host == target.Host && response.Headers.Location.Port == target.Port)
                    response.Headers.Location = new UriBuilder(response.Headers.Location) { Scheme = original.Scheme, Host = original.Host, Port = original.Port }.Uri;
                return response;
            }
            finally
            {
                MainThread.EndRequest();
            }
        }
    }
}
