/*
 * Drives the built app through Phone: text commands go in through Do, and the returned screen text
 * is searched. Runs happen with no Server, or with one passed to Phone, to cover sign-in,
 * two-factor codes, offline use, the saved token and the saved login data. Passing the same
 * Phone.NewData location to a second Phone starts the app again on the data the first one saved.
 * Each phone ends with Quit inside its using block. The last test leaves the phone out and joins
 * AuthenticationService and AuthHandler directly, with XDG_DATA_HOME pointed at fresh data.
 */
using System;
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using RensaNia;
using RensaNia.Services;
using Xunit;

namespace IntegralScan.Tests
{
    /// <summary>Sign-in (RensaNia through IntegralScan's AuthService) against the server stand-in.</summary>
    public class SignInJobsTests
    {
        /// <summary>
        /// Screen-text markers: the first shows the login page is open, and the second is the menu
        /// row that only a signed-in session shows, as the offline test asserts.
        /// </summary>
        const string LoginPage = "entry \"User name\"";
        const string Products = "row \"Products\"";

        /// <summary>
        /// The numbers after "type" are the bracketed indexes the screen text shows for its
        /// controls. The final "wait" returns the screen once the sign-in has an outcome, not the
        /// page right after the tap.
        /// </summary>
        static string SignIn(Phone phone, string user, string password)
        {
            phone.Do("type 1 " + user);
            phone.Do("type 2 " + password);
            phone.Do("tap Login");
            return phone.Do("wait");
        }

        /// <summary>Turns on "Save login data" on the settings page, which stays open.</summary>
        static void SaveLoginData(Phone phone)
        {
            phone.Do("menu");
            string settingsPage = phone.Do("tap Settings");
            // The switch is expected at the index right after its label. If the label is missing,
            // the group is empty and int.Parse throws FormatException.
            int label = int.Parse(Regex.Match(settingsPage, "\\[(\\d+)\\] label \"Save login data\"").Groups[1].Value);
            Assert.Contains("switch on", phone.Do("toggle " + (label + 1)));
        }

        [Fact]
        public void SignIn_ClosesTheLoginPageAndShowsProducts_TheTwoFactorCodeCompletesIt_ErrorsShowTheirMessage()
        {
            using (var phone = new Phone(Phone.NewData()))
            {
                // Fresh data shows an Allow prompt first. The restarts below on the same data do
                // not tap it.
                phone.Do("tap Allow");
                // With both fields empty and no server, Login gives the credentials message. The
                // correct login then gives the connection message.
                Assert.Contains("label \"Invalid user name or password.\"", phone.Do("tap Login"));
                Assert.Contains("label \"No connection to the server.\"", SignIn(phone, "tech", "loop1234"));
                phone.Quit();
            }
            using (var server = new Server())
            {
                using (var phone = new Phone(Phone.NewData(), server))
                {
                    phone.Do("tap Allow");
                    string wrong = SignIn(phone, "tech", "wrong");
                    Assert.Contains("label \"Invalid user name or password.\"", wrong);
                    // After a failed sign-in, the password entry is expected to be empty.
                    Assert.Contains("entry \"Password\" = \"\"", wrong);
                    string signedIn = SignIn(phone, "tech", "loop1234");
                    Assert.DoesNotContain(LoginPage, signedIn);
                    Assert.Contains("== Start ==", signedIn);
                    Assert.Contains(Products, phone.Do("menu"));
                    phone.Quit();
                }
                using (var phone = new Phone(Phone.NewData(), server))
                {
                    phone.Do("tap Allow");
                    Assert.Contains("entry \"Two-factor code\"", SignIn(phone, "admin", "secret42"));
                    // The code is the last space-separated word of the server line that carries
                    // it.
                    string code = server.NextLine("tfa code for admin:").Split(' ')[^1];
                    // Types a code that surely differs from the real one: "111111" if the real
                    // code is "000000", otherwise "000000".
                    phone.Do("type 1 " + (code == "000000" ? "111111" : "000000"));
                    phone.Do("tap Login");
                    Assert.Contains("label \"Invalid user name or password.\"", phone.Do("wait"));
                    phone.Do("type 1 " + code);
                    phone.Do("tap Login");
                    string done = phone.Do("wait");
                    Assert.DoesNotContain("Two-factor code", done);
                    Assert.Contains("== Start ==", done);
                    Assert.Contains(Products, phone.Do("menu"));
                    phone.Quit();
                }
            }
        }

        [Fact]
        public void Offline_OnTheLoginPageIsSaved_AndTheNextStartOpensProjects()
        {
            string data = Phone.NewData();
            using (var phone = new Phone(data))
            {
                phone.Do("tap Allow");
                Assert.DoesNotContain(LoginPage, phone.Do("tap Offline"));
                Assert.DoesNotContain(Products, phone.Do("menu"));
                phone.Quit();
            }
            using (var phone = new Phone(data))
            {
                Assert.Contains("== Projects ==", phone.Screen);
                Assert.DoesNotContain(LoginPage, phone.Screen);
                phone.Quit();
            }
        }

        [Fact]
        public void Restart_KeepsTheSavedToken_AndAnExpiredOneSignsInAgainWithTheSavedLoginData()
        {
            const int lifetime = 15;
            // Both servers in this test are started with these same settings, and the second is
            // expected to accept the token the first issued.
            string[] settings = { "--TokenLifetimeSeconds=" + lifetime, "--SigningKey=sign-in-jobs-test-key-0123456789abcdef" };
            string data = Phone.NewData();
            Stopwatch issued;
            using (var server = new Server(settings))
            using (var phone = new Phone(data, server))
            {
                phone.Do("tap Allow");
                Assert.DoesNotContain(LoginPage, SignIn(phone, "tech", "loop1234"));
                // Started right after the sign-in returns, so it trails the token's real age by a
                // little.
                issued = Stopwatch.StartNew();
                SaveLoginData(phone);
                phone.Quit();
            }
            // A new server knows none of the old sessions: only the saved token or the saved login data sign in.
            using (var server = new Server(settings))
            {
                using (var phone = new Phone(data, server))
                {
                    Assert.DoesNotContain(LoginPage, phone.Screen);
                    Assert.Contains(Products, phone.Do("menu"));
                    phone.Quit();
                }
                // If this fails, the restart above would have run after the token expired. It
                // would then have exercised the saved-login path rather than the saved-token path.
                Assert.True(issued.Elapsed.TotalSeconds < lifetime, "the token expired before the restart");
                // Sleeps until one second past the lifetime, counted from the sign-in. For
                // example, with 6 s elapsed it sleeps 10 s, for 16 s in all.
                Thread.Sleep(TimeSpan.FromSeconds(lifetime + 1) - issued.Elapsed);
                using (var phone = new Phone(data, server))
                {
                    // The "wait" gives the app time to sign in again with the saved login data
                    // before the screen is checked.
                    Assert.DoesNotContain(LoginPage, phone.Do("wait"));
                    Assert.Contains(Products, phone.Do("menu"));
                    phone.Quit();
                }
            }
        }

        [Fact]
        public void SilentSignInThatFails_AfterASignInOnTheLoginPage_ShowsTheLoginPageAgain()
        {
            const int lifetime = 3;
            // Not in a using block, because it is disposed in the middle of the test while the
            // phone stays signed in.
            var server = new Server("--TokenLifetimeSeconds=" + lifetime);
            using (var phone = new Phone(Phone.NewData(), server))
            {
                phone.Do("tap Allow");
                Assert.DoesNotContain(LoginPage, SignIn(phone, "tech", "loop1234"));
                SaveLoginData(phone);
                server.Dispose();
                // After this sleep the token is past its lifetime and no server is reachable.
                Thread.Sleep(TimeSpan.FromSeconds(lifetime + 1));
                // Back on Start, the expired token cannot be renewed and the saved login data cannot sign in.
                phone.Do("back");
                Assert.Contains(LoginPage, phone.Do("wait"));
                phone.Quit();
            }
        }

        [Fact]
        public async Task AuthHandler_IsAuthorizedAnswersFromTheTokensAuthorities_AndLogOutClearsTheSession()
        {
            // The old value is kept and restored in finally. If it was null, setting null removes
            // the variable again.
            string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Phone.NewData());
            try
            {
                // Both constructors ask Forms' DependencyService for the file handler, which needs the phone;
                // the objects are made without them and joined as AuthHandler joins them.
                var auths = (AuthenticationService)RuntimeHelpers.GetUninitializedObject(typeof(AuthenticationService));
                // An unsigned token with two "authorities" claims and a one-hour expiry, so it
                // stays valid during the test.
                auths.Token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] {
                    new Claim("user_name", "tech"), new Claim("authorities", "ROLE_USER"), new Claim("authorities", "ROLE_PRODUCTS") },
                    expires: DateTime.UtcNow.AddHours(1)));
                // DecodeToken is private and found by name. If it is renamed, GetMethod returns
                // null and Invoke throws NullReferenceException.
                typeof(AuthenticationService).GetMethod("DecodeToken", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(auths, null);
                // Stored so that ReadToken below finds a token and the final check can see LogOut
                // clear it.
                TokenService.SaveTokenSecure(auths.Token);
                var handler = (AuthHandler)RuntimeHelpers.GetUninitializedObject(typeof(AuthHandler));
                // The private field is also set by name, so renaming it breaks this line the same
                // way.
                typeof(AuthHandler).GetField("auths", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(handler, auths);
                Assert.True(auths.ReadToken());
                handler.IsAuthenticated = true;
                handler.AuthToken = auths.Token;

                Assert.True(handler.IsAuthorized("ROLE_PRODUCTS"));
                // The role check is case-sensitive, and a role that is not among the token's
                // authorities is refused.
                Assert.False(handler.IsAuthorized("role_products"));
                Assert.False(handler.IsAuthorized("ROLE_ADMIN"));

                bool changed = false;
                handler.IsAuthenticatedChanged += (s, e) => changed = true;
                // LogOut is expected to raise IsAuthenticatedChanged, clear the flag and the
                // token, and leave an empty stored token.
                await handler.LogOut();

                Assert.True(changed);
                Assert.False(handler.IsAuthenticated);
                Assert.Equal("", handler.AuthToken);
                Assert.False(handler.IsAuthorized("ROLE_PRODUCTS"));
                Assert.Equal("", await TokenService.ReadTokenSecure());
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            }
        }
    }
}
