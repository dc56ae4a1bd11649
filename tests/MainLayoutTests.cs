/*
 * Checks what MainLayout does with the signed-in account. A known active user is stored in the
 * account service and greeted, while an unknown, terminated or unreachable user is sent to the
 * logout address with the account cleared. Each test fakes the identity through the test
 * authorization context before rendering.
 */
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using UserAttendanceApp.Services;
using UserAttendanceApp.Shared;
using Xunit;

namespace UserAttendanceApp.Tests
{
    /// <summary>
    /// The user check that MainLayout runs after sign-in.
    /// </summary>
    public class MainLayoutTests : PageTestContext
    {
        /// <summary>
        /// Sets both the display name and the preferred_username claim, which carries the email
        /// that decides the outcome.
        /// </summary>
        private IRenderedComponent<MainLayout> SignInAs(string name, string email)
        {
            Auth.SetAuthorized(name);
            Auth.SetClaims(new Claim("preferred_username", email));
            return Render<MainLayout>();
        }

        [Fact]
        public void AnActiveUserIsStoredAndGreeted()
        {
            // The email is given in mixed case, yet it must still resolve to user-manager.
            var cut = SignInAs("Mark Manager", "Manager@Example.com");

            var accountService = Services.GetRequiredService<IAccountService>();
            cut.WaitForAssertion(() =>
            {
                Assert.Equal("user-manager", accountService.User?._id);
                Assert.Equal("Mark Manager", accountService.AgentName);
            }, Wait);
            Assert.Contains("Hello, Mark Manager!", cut.Markup);
            Assert.Contains("Attendance Adjustments", cut.Markup);
        }

        [Theory]
        [InlineData("nobody@example.com", "User not found!")]
        [InlineData("terminated@example.com", "User has been Terminated!")]
        public void AnUnknownOrTerminatedUserIsToldAndSignedOut(string email, string alert)
        {
            var cut = SignInAs("Someone", email);

            var navigation = Services.GetRequiredService<NavigationManager>();
            cut.WaitForAssertion(() => Assert.EndsWith("authentication/logout", navigation.Uri), Wait);
            // The alert goes through JS interop with the message as its only argument.
            Assert.Equal(alert, JSInterop.VerifyInvoke("alert").Arguments.Single());
            Assert.Null(Services.GetRequiredService<IAccountService>().User);
        }

        [Fact]
        public void AUserCheckThatFailsSignsOut()
        {
            // Without a base address every request throws before it is sent.
            Services.AddSingleton(new UserAttendanceApiServiceClient(new HttpClient()));
            var cut = SignInAs("Mark Manager", "manager@example.com");

            var navigation = Services.GetRequiredService<NavigationManager>();
            cut.WaitForAssertion(() => Assert.EndsWith("authentication/logout", navigation.Uri), Wait);
            // A failed check clears the account just as a refused user does.
            Assert.Null(Services.GetRequiredService<IAccountService>().User);
        }
    }
}
