/*
 * One object carries the calls of both libraries' REST clients, so whichever Init ran last sets
 * the client, cookies and token for both. Both explicit Init methods read their provider's proxy
 * and fall through to one private Init. That Init must run before any other call, since the
 * setters and requests use the handler and client it builds. POST and BribeRa GET calls go through
 * SendAsync and come back as a ResponseData holding the status, the read body and any error. PUT,
 * DELETE and RensaNia GET return raw text and let exceptions through.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Android.Net;
using Xamarin.Forms;

[assembly: Dependency(typeof(IntegralScan.Droid.S2APIClient))]
namespace IntegralScan.Droid
{
    /// <summary>
    /// The REST client of the sign-in (RensaNia) and the products (BribeRa), over HttpClient with
    /// AndroidClientHandler. Init starts a fresh client; awaits do not come back to the caller's
    /// thread, since callers block on .Result on the UI thread.
    /// </summary>
    public class S2APIClient : RensaNia.Services.IS2APIClient, BribeRa.Services.IS2APIClient
    {
        /// <summary>
        /// The handler is kept beside the client because redirect, cookie and proxy settings belong
        /// to the handler. Each Init replaces both, which drops any cookies, bearer token or
        /// redirect setting made earlier.
        /// </summary>
        private AndroidClientHandler handler;
        private HttpClient client;
        private string baseUrl;

        private void Init(string url, WebProxy proxy, TimeSpan? timeout)
        {
            baseUrl = url.EndsWith("/") ? url : url + "/";
            handler = new AndroidClientHandler();
            if (proxy != null)
            {
                handler.Proxy = proxy;
            }
            client = new HttpClient(handler) { BaseAddress = new Uri(baseUrl) };
            // A null timeout leaves HttpClient's default of 100 seconds.
            if (timeout.HasValue)
            {
                client.Timeout = timeout.Value;
            }
        }

        void RensaNia.Services.IS2APIClient.Init(string url, RensaNia.Services.IProxyInfoProvider proxyInfoProvider, TimeSpan? timeout) =>
            Init(url, proxyInfoProvider?.GetProxySettings(), timeout);

        void BribeRa.Services.IS2APIClient.Init(string url, BribeRa.Services.IProxyInfoProvider proxyInfoProvider, TimeSpan? timeout) =>
            Init(url, proxyInfoProvider?.GetProxySettings(), timeout);

        public void SetBearer(string token) =>
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

        public void SetAutoredirect(bool autoredirect) => handler.AllowAutoRedirect = autoredirect;

        public void SetCookies(CookieContainer container) => handler.CookieContainer = container;

        public CookieContainer GetCookies() => handler.CookieContainer;

        /// <summary>
        /// Sends the request; a server that cannot be reached gives the status's default and the
        /// error "HostNotFound", which the sign-in shows as its connection error.
        /// </summary>
        private async Task<(HttpResponseMessage, string)> SendAsync(HttpRequestMessage request)
        {
            try
            {
                var response = await client.SendAsync(request).ConfigureAwait(false);
                return (response, null);
            }
            catch (HttpRequestException e) when (e.StatusCode == null)
            {
                // Only failures with no HTTP status, such as an unreachable host, are caught here;
                // a timeout's TaskCanceledException and other exceptions still reach the caller.
                return (null, "HostNotFound");
            }
        }

        private async Task<RensaNia.Models.ResponseData> PostAsync(string url, HttpContent content, Func<string, object> read)
        {
            var result = new RensaNia.Models.ResponseData();
            var (response, error) = await SendAsync(new HttpRequestMessage(HttpMethod.Post, url) { Content = content }).ConfigureAwait(false);
            if (response == null)
            {
                result.ErrorMessage = error;
                return result;
            }
            result.StatusCode = response.StatusCode;
            // The body is read even on failure, but only a success status passes it to read. A
            // failed status therefore leaves Data and ErrorMessage null, with only StatusCode set.
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                result.Data = read(body);
            }
            return result;
        }

        private static HttpContent Form(string user, string pw) =>
            new FormUrlEncodedContent(new[] {
                new System.Collections.Generic.KeyValuePair<string, string>("username", user),
                new System.Collections.Generic.KeyValuePair<string, string>("password", pw) });

        private static HttpContent Json(object input) =>
            new StringContent(new RensaNia.Services.JsonService().GetString(input), System.Text.Encoding.UTF8, "application/json");

        /// <summary>
        /// A new TResult is handed to GetObject as the target to fill from the JSON body; the out
        /// value is discarded.
        /// </summary>
        private static TResult Read<TResult>(string body) where TResult : class, new() =>
            (TResult)new RensaNia.Services.JsonService().GetObject(new TResult(), body, out _);

        /// <summary>
        /// The four POST overloads differ only in the body they send (form or JSON) and in whether
        /// Data is the raw text or a TResult.
        /// </summary>
        public Task<RensaNia.Models.ResponseData> PostAsync(string url, string user, string pw) =>
            PostAsync(url, Form(user, pw), body => body);

        public Task<RensaNia.Models.ResponseData> PostAsync<TResult>(string url, string user, string pw) where TResult : class, new() =>
            PostAsync(url, Form(user, pw), body => Read<TResult>(body));

        public Task<RensaNia.Models.ResponseData> PostAsync(string url, object input) =>
            PostAsync(url, Json(input), body => body);

        public Task<RensaNia.Models.ResponseData> PostAsync<TResult>(string url, object input) where TResult : class, new() =>
            PostAsync(url, Json(input), body => Read<TResult>(body));

        /// <summary>
        /// Unlike the POST calls, these bypass SendAsync and ResponseData, so a failure status or
        /// an unreachable host throws from GetStringAsync.
        /// </summary>
        async Task<TResult> RensaNia.Services.IS2APIClient.GetAsync<TResult>(string url) =>
            Read<TResult>(await client.GetStringAsync(url).ConfigureAwait(false));

        Task<string> RensaNia.Services.IS2APIClient.GetAsync(string url) => client.GetStringAsync(url);

        public async Task<string> GetLocationHeaderAsync(string url)
        {
            var (response, _) = await SendAsync(new HttpRequestMessage(HttpMethod.Get, url)).ConfigureAwait(false);
            // Only a 302 Found with a Location header yields a path; anything else, including
            // other redirect codes, gives "". The 302 is seen only after SetAutoredirect(false),
            // since otherwise the handler follows the redirect itself.
            if (response == null || response.StatusCode != HttpStatusCode.Found || response.Headers.Location == null)
            {
                return "";
            }
            return RensaNia.Services.utils.RemoveBaseUrl(response.Headers.Location.OriginalString, baseUrl);
        }

        public async Task<string> PutAsync(string url, HttpContent content)
        {
            // The body is returned whatever the status, so errors must be read from the text;
            // transport failures throw.
            var response = await client.PutAsync(url, content).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public Task<string> PutAsync(string url, object input) => PutAsync(url, Json(input));

        public async Task<string> DeleteAsync(string url)
        {
            var response = await client.DeleteAsync(url).ConfigureAwait(false);
            return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        private async Task<BribeRa.Models.ResponseData> GetAsync(string url, Func<HttpContent, Task<object>> read)
        {
            var result = new BribeRa.Models.ResponseData();
            var (response, error) = await SendAsync(new HttpRequestMessage(HttpMethod.Get, url)).ConfigureAwait(false);
            if (response == null)
            {
                result.ErrorMessage = error;
                return result;
            }
            result.StatusCode = response.StatusCode;
            // On failure the reason phrase becomes ErrorMessage, and Data and FileName stay null.
            if (response.IsSuccessStatusCode)
            {
                result.Data = await read(response.Content).ConfigureAwait(false);
                result.FileName = RensaNia.Services.utils.ParseFileNameFromContentDisposition(response.Content.Headers.ContentDisposition?.ToString());
            }
            else
            {
                result.ErrorMessage = response.ReasonPhrase;
            }
            return result;
        }

        private static async Task<object> Stream(HttpContent content)
        {
            var stream = new MemoryStream();
            await content.CopyToAsync(stream).ConfigureAwait(false);
            // Copying leaves the position at the end of the stream. Rewinding lets the caller read
            // the whole in-memory body from its first byte.
            stream.Position = 0;
            return stream;
        }

        Task<BribeRa.Models.ResponseData> BribeRa.Services.IS2APIClient.GetAsync<TResult>(string url) =>
            GetAsync(url, async content => new BribeRa.Services.JsonService().GetObject(new TResult(), await content.ReadAsStringAsync().ConfigureAwait(false), out _));

        Task<BribeRa.Models.ResponseData> BribeRa.Services.IS2APIClient.GetAsync(string url) =>
            GetAsync(url, async content => await content.ReadAsStringAsync().ConfigureAwait(false));

        /// <summary>
        /// A failed request leaves Data null, so the cast yields null rather than throwing.
        /// </summary>
        public async Task<MemoryStream> GetStreamAsync(string url) =>
            (MemoryStream)(await GetAsync(url, Stream).ConfigureAwait(false)).Data;

        public Task<BribeRa.Models.ResponseData> GetDownloadFileAsync(string url) => GetAsync(url, Stream);

        /// <summary>
        /// The handler was passed to HttpClient with the default disposal setting, so it is
        /// disposed with the client. Before Init the client is null, and the call does nothing.
        /// </summary>
        public void Dispose() => client?.Dispose();
    }
}
