// Stand-in for the Azure AD sign-in service: one sign-in, kept in memory behind a code, then a refresh token.
namespace SignIn;

/// <summary>The person who signed in and the authorize request they signed in for.</summary>
public record SignInGrant(string Email, string Name, string ClientId, string RedirectUri, string Scope, string? Nonce, string? CodeChallenge);
