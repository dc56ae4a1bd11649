/*
 * Declares the page component served at the site root; it only receives services by property
 * injection and defines no rendering logic or lifecycle methods.
 */
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using UserAttendanceApp.Services;

namespace UserAttendanceApp.Pages
{
    /// <summary>
    /// The "/" template makes the router render this component for the base address.
    /// </summary>
    [Route("/")]
    public class Index : ComponentBase
    {
     
        [Inject] private IJSRuntime JSRuntime { get; set; }

        [Inject] private IAccountService AccountService { get; set; }

        [Inject] private ILocalStorageService LocalStorage { get; set; }
        [Inject]
        SignOutSessionStateManager SignOutManager { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Requested by its concrete class, so that class itself must be registered with the
        /// service container.
        /// </summary>
        [Inject]
        private UserAttendanceApiServiceClient Client { get; set; }
    }

   

}
