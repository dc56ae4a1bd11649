/*
 * Starts the WebAssembly host and mounts App on the #app element. It sets up MSAL sign-in from the
 * AzureAd configuration section. It registers the storage, account and API client services as
 * scoped, and in WebAssembly a scoped service lives for the whole app session.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UserAttendanceApp.Services;

namespace UserAttendanceApp
{
    /// <summary>
    /// Creates the root component and registers the services that the pages inject.
    /// </summary>
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");

            builder.Services.AddMsalAuthentication(options =>
            {
                builder.Configuration.Bind("AzureAd", options.ProviderOptions.Authentication);
            });
            builder.Services.AddScoped<ILocalStorageService, LocalStorageService>();
            builder.Services.AddScoped<IAccountService, AccountService>();
            // ApiBaseAddress must be present and absolute. Otherwise new Uri throws when the
            // client is first resolved.
            builder.Services.AddScoped(sp => new UserAttendanceApiServiceClient(new HttpClient { BaseAddress = new Uri(builder.Configuration["ApiBaseAddress"]) }));

            await builder.Build().RunAsync();
        }
    }
}
