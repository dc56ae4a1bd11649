/*
 * Renders an AuthorizeView. A signed-in user sees a greeting with their name beside a Log out
 * button. Anyone else sees a Log in link to the authentication/login route. The button's handler
 * runs BeginSignOut, which hands the actual sign-out to the authentication/logout route.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace UserAttendanceApp.Shared
{
    /// <summary>
    /// Greets the signed-in user with a Log out button, or offers Log in.
    /// </summary>
    public class LoginDisplay : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AuthorizeView>(0);
            // AuthorizeView reads the cascading authentication state that App places at the root.
            builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                // When Identity or its Name is null, the greeting reads "Hello, !".
                authorizedBuilder.AddContent(2, "Hello, " + context.User.Identity?.Name + "!");
                authorizedBuilder.OpenElement(3, "button");
                authorizedBuilder.AddAttribute(4, "class", "nav-link btn btn-link");
                // The button is a raw element, so its handler is wrapped with
                // EventCallback.Factory, which also re-renders this component after the click.
                authorizedBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginSignOut));
                authorizedBuilder.AddContent(6, "Log out");
                authorizedBuilder.CloseElement();
            }));
            builder.AddAttribute(7, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder =>
            {
                notAuthorizedBuilder.OpenElement(8, "a");
                // A plain anchor: no handler runs here, and navigation goes straight to the
                // authentication/login route.
                notAuthorizedBuilder.AddAttribute(9, "href", "authentication/login");
                notAuthorizedBuilder.AddContent(10, "Log in");
                notAuthorizedBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The sign-out state must be set before navigating, or the authenticator view will not
        /// complete the logout.
        /// </summary>
        private async Task BeginSignOut(MouseEventArgs args)
        {
            await SignOutManager.SetSignOutState();
            Navigation.NavigateTo("authentication/logout");
        }
    }
}
