// Stand-in for the platform sign-in and product service behind https://platform.example; the endpoints the app
// calls, on 127.0.0.1:5080 unless --urls or appsettings.json say otherwise. Two-factor codes are printed on the
// console as "tfa code for USER: 123456".
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using PlatformServer;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory,
});
var config = builder.Configuration;
if (string.IsNullOrEmpty(config["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");

string backendVersion = config["BackendVersion"] is { Length: > 0 } v ? v : "v1";
int tokenLifetime = config.GetValue("TokenLifetimeSeconds", 3600);
int tfaMaxAttempts = config.GetValue("TfaMaxAttempts", 5);
string dataDirectory = config["DataDirectory"] is { Length: > 0 } d ? Path.GetFullPath(d) : Path.Combine(AppContext.BaseDirectory, "Data");

var catalogue = new Catalogue(dataDirectory);
var sessions = new Sessions();
var tokens = new TokenIssuer(config["SigningKey"]);
var contentTypes = new FileExtensionContentTypeProvider();

var app = builder.Build();

app.Lifetime.ApplicationStarted.Register(() =>
{
    Console.WriteLine($"platform stand-in listening on {string.Join(", ", app.Urls)}; backend {backendVersion}; " +
        $"tokens live {tokenLifetime} s; data {dataDirectory}; users " +
        string.Join(", ", catalogue.Users.Select(u => u.Username + (u.TwoFactor ? " (two-factor)" : ""))));
});

// ---- sign-in ----

app.MapPost("/auth/login", async (HttpContext ctx) =>
{
    if (!ctx.Request.HasFormContentType) return Results.BadRequest("form fields username and password expected");
    var form = await ctx.Request.ReadFormAsync();
    var user = catalogue.FindUser(form["username"].ToString(), form["password"].ToString());
    if (user == null) return Results.Unauthorized();

    var session = sessions.Start(user, ctx.Request.Cookies[Sessions.CookieName]);
    ctx.Response.Cookies.Append(Sessions.CookieName, session.Id, new CookieOptions { HttpOnly = true, Path = "/", IsEssential = true });
    if (session.TfaCode != null) Console.WriteLine($"tfa code for {user.Username}: {session.TfaCode}");
    return Results.Json(new
    {
        data = new
        {
            fullyAuthenticated = session.FullyAuthenticated,
            redirectUrl = session.FullyAuthenticated ? "/auth/oauth/authorize" : "/auth/api/tfa-login",
        },
    });
});

app.MapPost("/auth/api/tfa-login", async (HttpContext ctx) =>
{
    string code;
    try
    {
        using var body = await JsonDocument.ParseAsync(ctx.Request.Body);
        code = body.RootElement.ValueKind == JsonValueKind.Object
            && body.RootElement.TryGetProperty("tfaCode", out var c) && c.ValueKind == JsonValueKind.String ? c.GetString() : null;
    }
    catch (JsonException)
    {
        return Results.BadRequest("JSON body {\"tfaCode\":\"…\"} expected");
    }
    var session = sessions.Get(ctx.Request.Cookies[Sessions.CookieName]);
    if (session == null || !Sessions.CheckCode(session, code, tfaMaxAttempts)) return Results.Unauthorized();
    return Results.Json(new { data = new { fullyAuthenticated = true, redirectUrl = "/auth/oauth/authorize" } });
});

app.MapGet("/auth/oauth/authorize", (HttpContext ctx) =>
{
    var q = ctx.Request.Query;
    string redirectUri = q["redirect_uri"].ToString(), clientId = q["client_id"].ToString();
    if (q["response_type"].ToString() != "token") return Results.BadRequest("response_type must be token");
    if (string.IsNullOrEmpty(clientId)) return Results.BadRequest("client_id missing");
    if (!Uri.TryCreate(redirectUri, UriKind.Absolute, out var target) || (target.Scheme != "https" && target.Scheme != "http"))
        return Results.BadRequest("redirect_uri must be an absolute http(s) address");

    var session = sessions.Get(ctx.Request.Cookies[Sessions.CookieName]);
    if (session == null || !session.FullyAuthenticated) return Results.Unauthorized();

    string jwt = tokens.Issue(session.User, clientId, tokenLifetime);
    string baseUri = redirectUri.Split('#')[0];
    ctx.Response.Headers.CacheControl = "no-store";
    return Results.Redirect($"{baseUri}#access_token={jwt}&token_type=bearer&expires_in={tokenLifetime}");
});

// ---- products ----

app.MapGet("/app01.dat", () => Results.Text(backendVersion, "text/plain"));

// The bearer token from the Authorization header, or (for the picture, which an image loader fetches by URL) from
// the access_token query parameter.
bool Authorized(HttpContext ctx, bool queryTokenAllowed)
{
    string header = ctx.Request.Headers.Authorization.ToString();
    string token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : null;
    if (tokens.IsValid(token)) return true;
    return queryTokenAllowed && tokens.IsValid(ctx.Request.Query["access_token"].ToString());
}

IResult Denied(HttpContext ctx)
{
    ctx.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
    return Results.Unauthorized();
}

object Link(ArticleRecord a) => a == null ? null : new { id = a.Id, number = a.Number };

app.MapGet("/{version}/article", (HttpContext ctx, string version) =>
{
    if (version != backendVersion) return Results.NotFound();
    if (!Authorized(ctx, false)) return Denied(ctx);
    var q = ctx.Request.Query;
    int pageLength = 20, page = 1;
    if ((q.ContainsKey("pageLength") && (!int.TryParse(q["pageLength"], out pageLength) || pageLength < 1 || pageLength > 100))
        || (q.ContainsKey("page") && (!int.TryParse(q["page"], out page) || page < 1)))
        return Results.BadRequest("pageLength must be 1..100 and page 1 or more");

    string lang = q["lang"].ToString();
    var hits = catalogue.Search(q["q"].ToString(), lang);
    var data = hits.Skip((page - 1) * pageLength).Take(pageLength).Select(a => new
    {
        id = a.Id,
        articleNumber = a.Number,
        typeDesignation = a.Type,
        articleStatus = a.Status,
        description = Catalogue.Localized(a.Description, lang),
    });
    return Results.Json(new { data, page, pageLength, total = hits.Count });
});

app.MapGet("/{version}/article/{id}", (HttpContext ctx, string version, string id) =>
{
    if (version != backendVersion) return Results.NotFound();
    if (!Authorized(ctx, false)) return Denied(ctx);
    var a = catalogue.FindArticle(id);
    if (a == null) return Results.NotFound();
    string lang = ctx.Request.Query["lang"].ToString();
    return Results.Json(new
    {
        data = new
        {
            id = a.Id,
            number = a.Number,
            type = a.Type,
            description = Catalogue.Localized(a.Description, lang),
            description2 = Catalogue.Localized(a.Description2, lang),
            articleStatus = a.Status,
            lockReason = a.LockReason ?? "",
            documents = catalogue.DocumentGroups(a).Select(g => new
            {
                type = g.Type,
                documents = g.Documents.Select(doc => new { id = doc.Id, title = doc.Title }),
            }),
            nextArticle = Link(catalogue.Next(a)),
            previousArticle = Link(catalogue.Previous(a)),
            latestArticle = Link(catalogue.Latest(a)),
        },
    });
});

app.MapGet("/{version}/query/article/{id}/image", (HttpContext ctx, string version, string id) =>
{
    if (version != backendVersion) return Results.NotFound();
    if (!Authorized(ctx, true)) return Denied(ctx);
    var a = catalogue.FindArticle(id);
    if (a == null || string.IsNullOrEmpty(a.Image)) return Results.NotFound();
    string path = Path.Combine(dataDirectory, "Images", Path.GetFileName(a.Image));
    if (!File.Exists(path)) return Results.NotFound();
    return Results.File(path, contentTypes.TryGetContentType(path, out var type) ? type : "application/octet-stream");
});

app.MapGet("/{version}/query/download-center/{id}", (HttpContext ctx, string version, string id) =>
{
    if (version != backendVersion) return Results.NotFound();
    if (!Authorized(ctx, false)) return Denied(ctx);
    if (!catalogue.Documents.TryGetValue(id, out var doc)) return Results.NotFound();
    string name = Path.GetFileName(doc.File);
    string path = Path.Combine(dataDirectory, "Documents", name);
    if (!File.Exists(path)) return Results.NotFound();
    ctx.Response.Headers.ContentDisposition = $"attachment; filename=\"{name.Replace("\"", "")}\"";
    return Results.File(path, contentTypes.TryGetContentType(path, out var type) ? type : "application/octet-stream");
});

app.Run();
