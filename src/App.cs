/*
 * Builds the root render tree by hand. The authentication state cascades to a Router that finds
 * pages in this assembly. A matched route renders through AuthorizeRouteView, with MainLayout as
 * the default layout, and an unmatched address shows a fixed message inside MainLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using UserAttendanceApp.Shared;

namespace UserAttendanceApp
{
    /// <summary>
    /// Root component: routes to the pages, authorizing each one, inside MainLayout.
    /// </summary>
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // CascadingAuthenticationState sits outermost so that AuthorizeRouteView and any
            // AuthorizeView rendered below it receive the current authentication state.
            builder.OpenComponent<CascadingAuthenticationState>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(stateBuilder =>
            {
                stateBuilder.OpenComponent<Router>(2);
                // The Router discovers pages by their Route attributes in this assembly, such as
                // the Create and Edit routes of AttendanceTypeEdit.
                stateBuilder.AddAttribute(3, "AppAssembly", typeof(App).Assembly);
                // Sequence numbers stay fixed literals, so the renderer can match frames between
                // renders; numbering them at run time would break diffing.
                stateBuilder.AddAttribute(4, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder =>
                {
                    foundBuilder.OpenComponent<AuthorizeRouteView>(5);
                    foundBuilder.AddAttribute(6, "RouteData", routeData);
                    foundBuilder.AddAttribute(7, "DefaultLayout", typeof(MainLayout));
                    foundBuilder.CloseComponent();
                }));
                stateBuilder.AddAttribute(8, "NotFound", (RenderFragment)(notFoundBuilder =>
                {
                    notFoundBuilder.OpenComponent<LayoutView>(9);
                    notFoundBuilder.AddAttribute(10, "Layout", typeof(MainLayout));
                    notFoundBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(layoutBuilder => layoutBuilder.AddContent(12, "Sorry, there's nothing at this address.")));
                    notFoundBuilder.CloseComponent();
                }));
                stateBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
