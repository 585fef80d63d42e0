/*
 * Drives sign-in against the web API in up to three steps: a credential post, an optional
 * two-factor code post, and an authorize request whose redirect Location carries the access token.
 * Each step builds a fresh API client from the dependency service and loads the shared cookie file
 * before its request. It rewrites that file only after a success, so the session cookie set by one
 * step reaches the next. Outcomes arrive through events: LoginError or TFAError for failures,
 * TFAneeded when a code is required, and LoggedIn plus TokenReaded once a token is held.
 */
using System;
using System.Net;
using RensaNia.Models;
using System.Collections.Generic;
using System.Security.Claims;
using Xamarin.Forms;
using System.Threading.Tasks;

using RensaNia.Properties;
using System.IdentityModel.Tokens.Jwt;

namespace RensaNia.Services
{
    public class AuthenticationService : WebServiceBase
    {
        /// <summary>
        /// Nothing sets or reads this flag.
        /// </summary>
        private bool LoginRunning = false;

        public delegate void TFAneededHandler(object sender, LoginEventArgs e);

        public event TFAneededHandler TFAneeded;

        /// <summary>
        /// Raises TFAneeded only when a handler is attached; every Do raiser below uses the same
        /// null check.
        /// </summary>
        private void DoTFAneeded(LoginEventArgs e)
        {
            if (TFAneeded != null)
            {
                TFAneeded(this, e);
            }
        }
        public delegate void TokenReadedHandler(object sender, LoginEventArgs e);

        public event TokenReadedHandler TokenReaded;

        private void DoTokenReaded(LoginEventArgs e)
        {
            if (TokenReaded != null)
            {
                TokenReaded(this, e);
            }
        }

        public delegate void LoginErrorHandler(object sender, LoginEventArgs e);

        public event LoginErrorHandler LoginError;
        private void DoLoginError(LoginEventArgs e)
        {
            if (LoginError != null)
            {
                LoginError(this, e);
            }
        }

        public delegate void TFAErrorHandler(object sender, LoginEventArgs e);

        public event TFAErrorHandler TFAError;
        private void DoTFAError(LoginEventArgs e)
        {
            if (TFAError != null)
            {
                TFAError(this, e);
            }
        }
        public delegate void LoggedInHandler(object sender, LoginEventArgs e);

        public event LoggedInHandler LoggedIn;
        private void DoLoggedIn(LoginEventArgs e)
        {
            if (LoggedIn != null)
            {
                LoggedIn(this, e);
            }
        }

        /// <summary>
        /// Claims decoded from Token. IsTokenValid reads exp from here, and an empty list counts as
        /// no valid token.
        /// </summary>
        public List<Claim> Claims = new List<Claim>();
        private List<Cookie> cookies = new List<Cookie>();

        private string tfaLoginUrl = "";

        /// <summary>
        /// Path of the one cookie file in local storage. Every request reads and writes it, which
        /// carries the session between the login, code and token steps.
        /// </summary>
        private string cookieFile = "";

        /// <summary>
        /// Blocks on the secure-storage read, which gives an empty string when nothing is stored or
        /// the read fails. DecodeToken then leaves Claims empty, so IsTokenValid stays false until
        /// a login.
        /// </summary>
        public AuthenticationService()
        {
            cookieFile = Xamarin.Forms.DependencyService.Get<IFileHandler>().GetLocalFilePath("cookies.bin");
            Token = TokenService.ReadTokenSecure().Result.ToString();
            DecodeToken();
        }

        /// <summary>
        /// Login returns void, so the task from Task.Run ends when Login reaches its first await,
        /// not when sign-in is done. Callers learn the outcome from the events.
        /// </summary>
        public async Task DoLogin(string user, string password)
        {
            await Task.Run(() => Login(user, password));
        }

        public async Task DoLogout()
        {
            await Task.Run(() => ClearToken());
        }

        private async void Login(string user, string password)
        {
            var authResponse = new ResponseData();

            IProxyInfoProvider proxyInfo = DependencyService.Get<IProxyInfoProvider>();
            IS2APIClient s2api = DependencyService.Get<IS2APIClient>();
            s2api.Init(ENDPOINT_BASEURL, proxyInfo);

            s2api.SetCookies(GetCookiesFromDisk());
            try
            {

                authResponse = await s2api.PostAsync<AuthDataModel>(ENDPOINT_LOGIN, user, password);
            }
            catch (Exception e)
            {
            }


            // Cookies are written back only on 200, so a failed attempt keeps the previous cookie
            // file.
            if (authResponse.StatusCode == HttpStatusCode.OK)
            {

                WriteCookiesToDisk(s2api.GetCookies());
            }
            s2api.Dispose();
            var authArgs = new LoginEventArgs();


            // 200 leaves the message empty and 401 gives the invalid-user text. Any other status
            // gives ErrorLogin plus the numeric code, e.g. 500 gives ErrorLogin followed by "
            // (500)".
            switch (authResponse.StatusCode)
            {
                case HttpStatusCode.OK:
                    break;
                case HttpStatusCode.Unauthorized:
                    authArgs.ErrorMessage = Resources.InvalidUser;
                    break;
                default:
                    authArgs.ErrorMessage = Resources.ErrorLogin + " (" + (int)authResponse.StatusCode + ")";
                    break;
            }
            // A transport error text from the client replaces the status message. HostNotFound
            // becomes the connection-error text; any other text is appended in parentheses.
            if (!String.IsNullOrEmpty(authResponse.ErrorMessage))
            {
                authArgs.ErrorMessage = (authResponse.ErrorMessage == "HostNotFound") ?
                    Resources.ErrorConnection : Resources.ErrorLogin + " (" + authResponse.ErrorMessage + ")";
            }


            // Any message means failure: LoginError is raised and nothing is stored.
            if (!String.IsNullOrEmpty(authArgs.ErrorMessage))
            {
                DoLoginError(authArgs);
                return;
            }
            // Credentials are saved only after the server accepted them; the call returns before
            // the write finishes.
            PersistUserService.SaveLoginDataSecure(user, password);

            var authModel = (AuthDataModel)(authResponse.Data);


            // A partial login keeps the redirect URL and raises TFAneeded, so the UI can collect a
            // code for TFALogin. A full login fetches the token right away.
            if (!authModel.Data.FullyAuthenticated)
            {
                tfaLoginUrl = authModel.Data.RedirectUrl;
                DoTFAneeded(new LoginEventArgs());
            }
            else
            {
                ReadToken();
            }

        }

        /// <summary>
        /// Posts the two-factor code with the cookies from the password step, blocking on the
        /// request. Status and error mapping match Login but use the two-factor texts and raise
        /// TFAError. Credentials are not saved here.
        /// </summary>
        public void TFALogin(string code)
        {
            var tfaCode = new TfaCodeModel();
            tfaCode.TfaCode = code;

            var authResponse = new ResponseData();

            IProxyInfoProvider proxyInfo = DependencyService.Get<IProxyInfoProvider>();
            IS2APIClient s2api = DependencyService.Get<IS2APIClient>();
            s2api.Init(ENDPOINT_BASEURL, proxyInfo);

            s2api.SetCookies(GetCookiesFromDisk());

            try
            {
                authResponse = s2api.PostAsync<AuthDataModel>(ENDPOINT_TFA_LOGIN, tfaCode).Result;
            }
            catch (Exception e)
            {
                var errorArgs = new LoginEventArgs();
                var emsg = e.Message;
                // Blocking on Result wraps failures in an AggregateException, so the inner
                // exception carries the useful message.
                if (e.InnerException != null) emsg = e.InnerException.Message;
                errorArgs.ErrorMessage = Resources.ErrorTFA + " (" + emsg + ")";
                s2api.Dispose();
                DoTFAError(errorArgs);
                return;
            }

            if (authResponse.StatusCode == HttpStatusCode.OK)
            {

                WriteCookiesToDisk(s2api.GetCookies());
            }
            s2api.Dispose();
            var authArgs = new LoginEventArgs();

            switch (authResponse.StatusCode)
            {
                case HttpStatusCode.OK:
                    break;
                case HttpStatusCode.Unauthorized:
                    authArgs.ErrorMessage = Resources.InvalidUser;
                    break;
                default:
                    authArgs.ErrorMessage = Resources.ErrorTFA + " (" + (int)authResponse.StatusCode + ")";
                    break;
            }
            if (!String.IsNullOrEmpty(authResponse.ErrorMessage))
            {
                authArgs.ErrorMessage = (authResponse.ErrorMessage == "HostNotFound") ?
                    Resources.ErrorConnection : Resources.ErrorTFA + " (" + authResponse.ErrorMessage + ")";
            }


            if (!String.IsNullOrEmpty(authArgs.ErrorMessage))
            {
                DoTFAError(authArgs);
                return;
            }
            var authModel = (AuthDataModel)(authResponse.Data);
            // If the server still reports partial authentication, TFAneeded is raised again so
            // another code can be entered.
            if (!authModel.Data.FullyAuthenticated)
            {
                tfaLoginUrl = authModel.Data.RedirectUrl;
                DoTFAneeded(new LoginEventArgs());
                return;
            }
            else
            {
                ReadToken();
            }

        }

        /// <summary>
        /// Valid means a non-empty token, at least one claim, and an exp claim (seconds since the
        /// Unix epoch) later than now in UTC. Without an exp claim, epoch stays 0, which is the
        /// epoch start and so already past.
        /// </summary>
        private bool IsTokenValid()
        {
            if (String.IsNullOrEmpty(Token)) return false;
            if ((Claims == null) || (Claims.Count < 1)) return false;

            int epoch = 0;
            foreach (Claim c in Claims)
            {
                if (c.Type == "exp")
                {
                    // An exp above Int32.MaxValue makes Convert.ToInt32 throw OverflowException.
                    // The exception leaves this method and ReadToken, whose call to it sits
                    // outside the try.
                    epoch = Convert.ToInt32(c.Value);
                    break;
                }
            }

            DateTime dtuc = DateTime.UtcNow;
            DateTime dted = new DateTime(1970, 1, 1);
            dted = dted.AddSeconds(epoch);
            // Example: an exp 100 seconds ahead of the current Unix time gives a diff of about 100
            // seconds, so true. One second in the past gives a negative diff, so false.
            TimeSpan diff = dted.Subtract(dtuc);
            return diff.TotalSeconds > 0;
        }

        /// <summary>
        /// Returns true when a token is held after the call. A still-valid stored token skips the
        /// network. Otherwise the token comes from the authorize request's Location header and is
        /// saved to secure storage.
        /// </summary>
        public bool ReadToken()
        {
            if (IsTokenValid())
            {
                DoLoggedIn(new LoginEventArgs());
                DoTokenReaded(new LoginEventArgs());
                Console.Out.WriteLine("Token is valid");
                return true;
            }
            bool retValue = false;
            try
            {
                string location = GetLocationData();
                if (!String.IsNullOrEmpty(location))
                {
                    // The Location value is split into &-separated key=value pairs, and the token
                    // is the value under the key #access_token. If that key is absent the lookup
                    // throws, and the catch below clears the token.
                    Token = utils.ParseQueryParameter(location)["#access_token"];
                    DecodeToken();
                    TokenService.SaveTokenSecure(Token);
                    DoLoggedIn(new LoginEventArgs());
                    DoTokenReaded(new LoginEventArgs());
                    Console.Out.WriteLine("Success read token");
                    retValue = true;
                }
                else
                {
                    // No Location came back: LoggedIn is still raised but TokenReaded is not, and
                    // the result is false.
                    Console.Out.WriteLine("Error read token");
                    DoLoggedIn(new LoginEventArgs());
                }

            }
            catch (Exception e)
            {
                // Drops any partial token and reports through both error events, so listeners on
                // the password step and on the code step each see it.
                Token = "";
                Claims = new List<Claim>();
                var rtokenArgs = new LoginEventArgs();
                rtokenArgs.ErrorMessage = Resources.ErrorReadToken;
                DoLoginError(rtokenArgs);
                DoTFAError(rtokenArgs);
            }

            return retValue;
        }

        /// <summary>
        /// Claims change only when the token parses as a JWT; otherwise the previous Claims remain.
        /// That is why ClearToken and ReadToken's catch reset Claims themselves.
        /// </summary>
        private void DecodeToken()
        {
            var tokenHandler = new JwtSecurityTokenHandler();
            if (tokenHandler.CanReadToken(Token))
            {
                var jsonToken = tokenHandler.ReadJwtToken(Token);
                Claims = (List<Claim>)jsonToken.Claims;
            }
        }

        /// <summary>
        /// Empties the token and claims and overwrites the stored token with an empty string. The
        /// catch repeats the reset, so memory ends up empty either way.
        /// </summary>
        private void ClearToken()
        {
            try
            {
                Token = "";
                Claims = new List<Claim>();
                TokenService.SaveTokenSecure(Token);
            }
            catch (Exception e)
            {
                Token = "";
                Claims = new List<Claim>();
            }
        }



        /// <summary>
        /// Requests the authorize endpoint with redirects off, so the server's redirect is not
        /// followed and its Location header can be returned. Any exception yields an empty string.
        /// Cookies are written back only when a Location came back.
        /// </summary>
        public string GetLocationData()
        {

            IProxyInfoProvider proxyInfo = DependencyService.Get<IProxyInfoProvider>();
            IS2APIClient s2api = DependencyService.Get<IS2APIClient>();
            s2api.Init(ENDPOINT_BASEURL, proxyInfo);

            s2api.SetAutoredirect(false);
            s2api.SetCookies(GetCookiesFromDisk());

            string retValue = "";
            try
            {
                retValue = s2api.GetLocationHeaderAsync(ENDPOINT_GET_TOKEN).Result;
            }
            catch (Exception e)
            {

            }
            if (!String.IsNullOrEmpty(retValue))
            {
                WriteCookiesToDisk(s2api.GetCookies());
            }

            s2api.Dispose();
            return retValue;
        }


        private CookieContainer GetCookiesFromDisk()
        {
            return CookieService.ReadCookiesFromDisk(cookieFile);
        }

        private void WriteCookiesToDisk(CookieContainer cookies)
        {
            CookieService.WriteCookiesToDisk(cookieFile, cookies);
        }

    }
}
