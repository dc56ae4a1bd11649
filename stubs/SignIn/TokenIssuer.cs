// Stand-in for the Azure AD sign-in service: makes the tokens, signed RS256 with a key made at start.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace SignIn;

/// <summary>
/// Makes a token response shaped like Azure AD v2.0's (id token, access token, client_info), from
/// which MSAL builds its account.
/// </summary>
public class TokenIssuer
{
    private const string TenantId = "5e7a9c1d-0000-4000-8000-5ab1d1a0a7e1";
    private const string KeyId = "stand-in-key";
    private readonly RSA key = RSA.Create(2048);

    /// <summary>The public key as a JSON Web Key Set, for jwks_uri.</summary>
    public object KeySet()
    {
        var p = key.ExportParameters(false);
        return new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = KeyId, n = Base64Url.EncodeToString(p.Modulus), e = Base64Url.EncodeToString(p.Exponent) } } };
    }

    public Dictionary<string, object> TokenResponse(SignInGrant grant, string issuer, string refreshToken)
    {
        var oid = ObjectId(grant.Email);
        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var claims = new Dictionary<string, object>
        {
            ["iss"] = issuer, ["aud"] = grant.ClientId, ["iat"] = now, ["nbf"] = now, ["exp"] = now + 3600,
            ["name"] = grant.Name, ["preferred_username"] = grant.Email, ["oid"] = oid, ["tid"] = TenantId, ["sub"] = oid, ["ver"] = "2.0",
        };
        var accessClaims = new Dictionary<string, object>(claims) { ["azp"] = grant.ClientId, ["scp"] = grant.Scope };
        if (!string.IsNullOrEmpty(grant.Nonce)) claims["nonce"] = grant.Nonce;
        return new()
        {
            ["token_type"] = "Bearer", ["scope"] = grant.Scope, ["expires_in"] = 3600, ["ext_expires_in"] = 3600,
            ["access_token"] = Sign(accessClaims), ["id_token"] = Sign(claims), ["refresh_token"] = refreshToken,
            ["client_info"] = ClientInfo(grant.Email),
        };
    }

    /// <summary>client_info: base64url JSON of uid (object id) and utid (tenant id).</summary>
    public static string ClientInfo(string email) =>
        Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(new { uid = ObjectId(email), utid = TenantId }));

    /// <summary>The same email always gets the same object id.</summary>
    private static string ObjectId(string email) =>
        new Guid(SHA256.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant())).AsSpan(0, 16)).ToString();

    private string Sign(Dictionary<string, object> claims)
    {
        var content = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(new { alg = "RS256", typ = "JWT", kid = KeyId }))
            + "." + Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(claims));
        return content + "." + Base64Url.EncodeToString(key.SignData(Encoding.ASCII.GetBytes(content), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
    }
}
