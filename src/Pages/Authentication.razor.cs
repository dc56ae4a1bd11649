/*
 * Maps every /authentication/{action} address to the WebAssembly authentication library's
 * RemoteAuthenticatorView, handing it the route segment so that view runs the matching sign-in or
 * sign-out step.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using UserAttendanceApp.Services;
using UserAttendanceApp.ViewModel;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;

namespace UserAttendanceApp.Pages
{
    [Route("/authentication/{action}")]
    public class Authentication : ComponentBase
    {
        /// <summary>
        /// Filled by the router from the {action} segment, for example login or logout-callback,
        /// and forwarded unchanged.
        /// </summary>
        [Parameter]
        public string Action { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        IAccountService AccountService { get; set; }
        [Inject]
        private ILocalStorageService LocalStorage { get; set; }
        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        NavigationManager NavigationManager { get; set; }
        [Inject]
        UserAttendanceApiServiceClient Client { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0 and 1 are fixed literals so the renderer can diff successive
            // renders by position.
            builder.OpenComponent<RemoteAuthenticatorView>(0);
            builder.AddAttribute(1, "Action", Action);
            builder.CloseComponent();
        }
    }
}
