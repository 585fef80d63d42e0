// Stand-in for the platform sign-in and product service; sign-in sessions (kept in memory, named by a cookie),
// two-factor codes and the signed access tokens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace PlatformServer
{
    public class Session
    {
        public string Id { get; init; }
        public UserRecord User { get; init; }
        public bool FullyAuthenticated { get; set; }
        public string TfaCode { get; set; }
        public int TfaFailures { get; set; }
    }

    public class Sessions
    {
        public const string CookieName = "PLATFORM_SESSION";

        readonly ConcurrentDictionary<string, Session> sessions = new ConcurrentDictionary<string, Session>();

        public Session Get(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return sessions.TryGetValue(id, out var s) ? s : null;
        }

        /// <summary>A new session for a user who gave the right password; the old one, if any, ends. A user
        /// with two-factor gets a fresh six-digit code and is not fully signed in until it is given.</summary>
        public Session Start(UserRecord user, string oldId)
        {
            if (!string.IsNullOrEmpty(oldId)) sessions.TryRemove(oldId, out _);
            var session = new Session
            {
                Id = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
                User = user,
                FullyAuthenticated = !user.TwoFactor,
                TfaCode = user.TwoFactor ? RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6") : null,
            };
            sessions[session.Id] = session;
            return session;
        }

        /// <summary>True when the code matches the session's pending one. After maxAttempts wrong codes the
        /// pending code is dropped and only a new sign-in gives another.</summary>
        public static bool CheckCode(Session session, string code, int maxAttempts)
        {
            lock (session)
            {
                if (session.FullyAuthenticated) return true;
                if (session.TfaCode == null || string.IsNullOrEmpty(code)) return false;
                bool ok = CryptographicOperations.FixedTimeEquals(
                    Encoding.ASCII.GetBytes(session.TfaCode), Encoding.ASCII.GetBytes(code.Trim()));
                if (ok)
                {
                    session.FullyAuthenticated = true;
                    session.TfaCode = null;
                    return true;
                }
                if (++session.TfaFailures >= maxAttempts)
                {
                    session.TfaCode = null;
                    Console.WriteLine($"tfa code for {session.User.Username} dropped after {session.TfaFailures} wrong tries; sign in again");
                }
                return false;
            }
        }
    }

    public class TokenIssuer
    {
        public const string Issuer = "platform-stand-in";

        readonly SymmetricSecurityKey key;
        readonly JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler { MapInboundClaims = false };

        /// <summary>A configured secret gives a key that outlives restarts; none gives a random one per run.</summary>
        public TokenIssuer(string secret)
        {
            byte[] bytes = string.IsNullOrEmpty(secret)
                ? RandomNumberGenerator.GetBytes(32)
                : SHA256.HashData(Encoding.UTF8.GetBytes(secret));
            key = new SymmetricSecurityKey(bytes);
        }

        /// <summary>An HS256 token with user_name, one authorities value per role, client_id, jti and exp.</summary>
        public string Issue(UserRecord user, string clientId, int lifetimeSeconds)
        {
            long exp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + lifetimeSeconds;
            var header = new JwtHeader(new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
            var payload = new JwtPayload
            {
                { "iss", Issuer },
                { "user_name", user.Username },
                { "client_id", clientId },
                { "jti", Guid.NewGuid().ToString() },
                { "exp", exp },
            };
            if (user.Roles.Count > 0) payload.Add("authorities", new List<string>(user.Roles));
            return handler.WriteToken(new JwtSecurityToken(header, payload));
        }

        /// <summary>True for a token this server signed that has not expired (no clock skew allowed).</summary>
        public bool IsValid(string token)
        {
            if (string.IsNullOrEmpty(token)) return false;
            var parameters = new TokenValidationParameters
            {
                ValidIssuer = Issuer,
                ValidateAudience = false,
                IssuerSigningKey = key,
                ValidAlgorithms = new[] { SecurityAlgorithms.HmacSha256 },
                RequireExpirationTime = true,
                ValidateLifetime = true,
                ClockSkew = TimeSpan.Zero,
            };
            try
            {
                handler.ValidateToken(token, parameters, out _);
                return true;
            }
            catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
            {
                return false;
            }
        }
    }
}
