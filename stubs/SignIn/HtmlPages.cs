// Stand-in for the Azure AD sign-in service: the HTML it shows.
using System.Net;

namespace SignIn;

/// <summary>The sign-in form (no password: it believes who you say you are) and a message page.</summary>
public static class HtmlPages
{
    public static string SignInForm(Dictionary<string, string> request, string email, string name, string? error) => Page("Sign in",
        "<h1>Sign in (stand-in for Azure AD)</h1><form method=\"post\">"
        + string.Concat(request.Select(p => $"<input type=\"hidden\" name=\"{E(p.Key)}\" value=\"{E(p.Value)}\">"))
        + (error == null ? "" : $"<p id=\"error\" style=\"color:#b00\">{E(error)}</p>")
        + $"<p><label>Email<br><input id=\"email\" name=\"email\" type=\"email\" value=\"{E(email)}\" required autofocus></label></p>"
        + $"<p><label>Name<br><input id=\"name\" name=\"name\" value=\"{E(name)}\" required></label></p>"
        + "<p><button id=\"signin\" type=\"submit\">Sign in</button></p></form>");

    public static string Message(string title, string text) => Page(title, $"<h1>{E(title)}</h1><p>{E(text)}</p>");

    private static string Page(string title, string body) =>
        $"<!DOCTYPE html><html lang=\"en\"><head><meta charset=\"utf-8\"><title>{E(title)}</title></head>"
        + $"<body style=\"font-family:sans-serif;max-width:30em;margin:3em auto\">{body}</body></html>";

    private static string E(string text) => WebUtility.HtmlEncode(text);
}
