using System;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp.Dom;
using Bunit;
using Bunit.TestDoubles;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using UserAttendanceApi;
using UserAttendanceApp.Services;
using UserAttendanceApp.ViewModel;

namespace UserAttendanceApp.Tests
{
    /// <summary>
    /// Renders the app's components with the services Program registers, the real API client
    /// talking to the API stand-in hosted in-process, freshly seeded for every test.
    /// </summary>
    public abstract class PageTestContext : BunitContext
    {
        protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private readonly WebApplicationFactory<ModuleStore> api = new WebApplicationFactory<ModuleStore>();
        protected readonly BunitAuthorizationContext Auth;
        protected readonly UserAttendanceApiServiceClient Client;

        protected PageTestContext()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            Auth = AddAuthorization();
            Client = new UserAttendanceApiServiceClient(api.CreateClient());
            Services.AddSingleton(Client);
            Services.AddScoped<ILocalStorageService, LocalStorageService>();
            Services.AddScoped<IAccountService, AccountService>();
            Services.AddScoped<SignOutSessionStateManager>();
        }

        /// <summary>
        /// Signs the seeded user in, as MainLayout leaves them after its check.
        /// </summary>
        protected async Task SignIn(string userId)
        {
            var response = await Client.GetModuleAsync("User", userId);
            var user = JsonConvert.DeserializeObject<UserViewModel>(response.Result.Result.ToString());
            await Services.GetRequiredService<IAccountService>().SetUser(user);
            Auth.SetAuthorized(user.Name);
        }

        /// <summary>
        /// Clicks the one button with that caption inside the scope, found afresh on the renderer.
        /// </summary>
        protected static Task Click<TComponent>(IRenderedComponent<TComponent> cut, Func<IElement> scope, string text) where TComponent : IComponent =>
            cut.InvokeAsync(() => scope().QuerySelectorAll("button").Single(button => button.TextContent.Trim() == text).Click());

        protected override void Dispose(bool disposing)
        {
            api.Dispose();
            base.Dispose(disposing);
        }
    }
}
