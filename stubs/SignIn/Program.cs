// Stand-in for the Azure AD sign-in service: an OpenID Connect authority that MSAL accepts. It asks
// for an email and a name, checks no password, and keeps codes in memory.
// Start: dotnet run --project stubs/SignIn --urls https://localhost:5002
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using SignIn;

const string Endpoints = "/stand-in/oauth2/v2.0";
var certificate = StandInCertificate.LoadOrCreate();
var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(https => https.ServerCertificate = certificate));
// MSAL fetches discovery and tokens from the app's origin.
builder.Services.AddCors(cors => cors.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
var app = builder.Build();
app.UseCors();
app.Logger.LogInformation("Certificate (PEM) for a browser to trust: {Path}", StandInCertificate.PemPath);

var tokens = new TokenIssuer();
var codes = new ConcurrentDictionary<string, SignInGrant>();
var refreshTokens = new ConcurrentDictionary<string, SignInGrant>();
string Authority(HttpRequest r) => $"{r.Scheme}://{r.Host}/stand-in";
string NewId() => Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
IResult Html(string html, int status = 200) => Results.Content(html, "text/html; charset=utf-8", null, status);
IResult TokenError(string text) => Results.Json(new { error = "invalid_grant", error_description = text }, statusCode: 400);

// MSAL (AAD mode) reads {authority}/v2.0/.well-known/openid-configuration.
IResult Discovery(HttpRequest r) => Results.Json(new
{
    issuer = Authority(r) + "/v2.0",
    authorization_endpoint = Authority(r) + "/oauth2/v2.0/authorize",
    token_endpoint = Authority(r) + "/oauth2/v2.0/token",
    end_session_endpoint = Authority(r) + "/oauth2/v2.0/logout",
    jwks_uri = Authority(r) + "/discovery/v2.0/keys",
    id_token_signing_alg_values_supported = new[] { "RS256" },
});
app.MapGet("/stand-in/v2.0/.well-known/openid-configuration", Discovery);
app.MapGet("/stand-in/.well-known/openid-configuration", Discovery);
app.MapGet("/stand-in/discovery/v2.0/keys", () => Results.Json(tokens.KeySet()));
app.MapGet("/", (HttpRequest r) => Html(HtmlPages.Message("Sign-in stand-in", $"Authority: {Authority(r)}")));

string? Refusal(Dictionary<string, string> query) =>
    !query.ContainsKey("client_id") || !Uri.TryCreate(query.GetValueOrDefault("redirect_uri"), UriKind.Absolute, out _) ? "client_id or redirect_uri is missing."
    : query.GetValueOrDefault("response_type") != "code" ? "Only response_type=code is supported." : null;

// Back to redirect_uri, in the fragment or (by default) the query, as response_mode says.
IResult Answer(Dictionary<string, string> query, Dictionary<string, string> fields)
{
    if (query.TryGetValue("state", out var state)) fields["state"] = state;
    var encoded = QueryHelpers.AddQueryString("", fields!);
    return Results.Redirect(query["redirect_uri"] + (query.GetValueOrDefault("response_mode") == "fragment" ? "#" + encoded[1..] : encoded));
}

app.MapGet(Endpoints + "/authorize", (HttpRequest request) =>
{
    var query = request.Query.ToDictionary(p => p.Key, p => p.Value.ToString());
    if (Refusal(query) is { } refusal) return Html(HtmlPages.Message("Refused", refusal), 400);
    return query.GetValueOrDefault("prompt") == "none"
        ? Answer(query, new() { ["error"] = "login_required", ["error_description"] = "No session here: sign in interactively." })
        : Html(HtmlPages.SignInForm(query, query.GetValueOrDefault("login_hint") ?? "", "", null));
});

app.MapPost(Endpoints + "/authorize", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var query = form.Where(p => p.Key is not ("email" or "name")).ToDictionary(p => p.Key, p => p.Value.ToString());
    if (Refusal(query) is { } refusal) return Html(HtmlPages.Message("Refused", refusal), 400);
    var (email, name) = (form["email"].ToString().Trim(), form["name"].ToString().Trim());
    if (!email.Contains('@') || name.Length == 0) return Html(HtmlPages.SignInForm(query, email, name, "Enter an email address and a name."));
    var code = NewId();
    codes[code] = new SignInGrant(email, name, query["client_id"], query["redirect_uri"], query.GetValueOrDefault("scope") ?? "openid profile",
        query.GetValueOrDefault("nonce"), query.GetValueOrDefault("code_challenge"));
    return Answer(query, new() { ["code"] = code, ["client_info"] = TokenIssuer.ClientInfo(email), ["session_state"] = Guid.NewGuid().ToString() });
});

app.MapPost(Endpoints + "/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    SignInGrant? grant;
    var refreshToken = form["refresh_token"].ToString();
    if (form["grant_type"] == "authorization_code")
    {
        if (!codes.TryRemove(form["code"].ToString(), out grant)) return TokenError("The code is unknown or used.");
        if (form.ContainsKey("redirect_uri") && form["redirect_uri"] != grant.RedirectUri) return TokenError("redirect_uri differs.");
        var verifier = Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString())));
        if (grant.CodeChallenge is { Length: > 0 } && verifier != grant.CodeChallenge) return TokenError("PKCE code_verifier does not match.");
        refreshTokens[refreshToken = NewId()] = grant;
    }
    else if (form["grant_type"] == "refresh_token")
    {
        if (!refreshTokens.TryGetValue(refreshToken, out grant)) return TokenError("The refresh token is unknown.");
        if (form["scope"].ToString() is { Length: > 0 } scope) grant = grant with { Scope = scope };
    }
    else return TokenError("Use grant_type authorization_code or refresh_token.");
    return Results.Json(tokens.TokenResponse(grant, Authority(request) + "/v2.0", refreshToken));
});

// Logout: back to post_logout_redirect_uri with the state, as Azure AD does.
app.MapGet(Endpoints + "/logout", (HttpRequest request) =>
{
    var target = request.Query["post_logout_redirect_uri"].ToString();
    var state = request.Query["state"].ToString();
    return !Uri.TryCreate(target, UriKind.Absolute, out _) ? Html(HtmlPages.Message("Signed out", "You have signed out."))
        : Results.Redirect(state.Length == 0 ? target : QueryHelpers.AddQueryString(target, "state", state));
});

app.Run();
