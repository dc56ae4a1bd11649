/*
 * Exercises the attendance register page against live API data. Each test may first seed or edit
 * records through the shared client, then signs in a seeded user, renders the page and asserts on
 * the table rows identified by agent name. Loading is asynchronous, so assertions sit inside
 * WaitForAssertion with the shared timeout. Some checks also query the API directly to confirm
 * what Save did or did not write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AngleSharp.Dom;
using Bunit;
using UserAttendanceApp.Pages.Attendance;
using Xunit;

namespace UserAttendanceApp.Tests
{
    public class AttendanceRegisterTests : PageTestContext
    {
        /// <summary>
        /// Takes the first cell of every body row, turns non-breaking spaces into ordinary ones and
        /// sorts the result, so comparisons ignore display spacing and row order.
        /// </summary>
        private static string[] Names(IRenderedComponent<AttendanceRegister> cut) =>
            cut.FindAll("tbody tr").Select(row => row.QuerySelector("td").TextContent.Replace('\u00A0', ' ')).OrderBy(name => name).ToArray();

        /// <summary>
        /// Matches on the start of the first cell, so a first name such as "Bella" is enough;
        /// Single throws if no row or more than one row matches.
        /// </summary>
        private static IElement Row(IRenderedComponent<AttendanceRegister> cut, string name) =>
            cut.FindAll("tbody tr").Single(row => row.QuerySelector("td").TextContent.StartsWith(name));

        /// <summary>
        /// Waits until the listed names equal the given ones exactly, so callers must pass them
        /// already sorted, as Names returns them.
        /// </summary>
        private IRenderedComponent<AttendanceRegister> RenderTeam(params string[] names)
        {
            var cut = Render<AttendanceRegister>();
            cut.WaitForAssertion(() => Assert.Equal(names, Names(cut)), Wait);
            return cut;
        }

        [Fact]
        public async Task TheTeamIsListedAndAChosenTypeIsSavedThenVerified()
        {
            await SignIn("user-teamlead");
            var cut = RenderTeam("Bella Agent", "Nina New", "Peter Peer");

            await cut.InvokeAsync(() => Row(cut, "Bella").QuerySelector("select").Change("at-present"));
            // The test expects choosing "at-present" to fill the row's time input, and waits for
            // that before saving.
            cut.WaitForAssertion(() => Assert.NotEmpty(Row(cut, "Bella").QuerySelector("input[type=time]").GetAttribute("value") ?? ""), Wait);
            await Click(cut, () => cut.Find("div.card"), "Save");
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".loader")), Wait);
            // Only Bella's type was chosen, so no record may exist for the trainee or the peer;
            // Save must skip rows left untouched.
            var untouched = await Client.SearchWithMongoQueryAsync("AttendanceRegister", 1, 10, "{\"UserId\":{\"$in\":[\"user-trainee\",\"user-peer\"]}}");
            Assert.Equal(0, untouched.Result.TotalCount);

            // A fresh render reads the saved record back, so the select shows the stored type.
            var reloaded = RenderTeam("Bella Agent", "Nina New", "Peter Peer");
            Assert.Equal("at-present", Row(reloaded, "Bella").QuerySelector("select").GetAttribute("value"));
            await Click(reloaded, () => Row(reloaded, "Bella"), "Verify All");
            reloaded.WaitForAssertion(() => Assert.Contains("Verified", Row(reloaded, "Bella").TextContent), Wait);
            // Nina's row still offers Verify All, showing that verifying Bella left other rows
            // unverified.
            Assert.Contains("Verify All", Row(reloaded, "Nina").TextContent);
        }

        [Fact]
        public async Task ViewAgentsDrillsDownAndTheBreadcrumbGoesBack()
        {
            await SignIn("user-manager");
            var cut = RenderTeam("Aaron Agent", "Fiona Frozen", "Tina Lead");
            // Aaron's row has no link button; drilling down is offered only on Tina's row, through
            // View Agents.
            Assert.Null(Row(cut, "Aaron").QuerySelector("button.btn-link"));

            await Click(cut, () => Row(cut, "Tina"), "View Agents");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Bella Agent", "Nina New", "Peter Peer" }, Names(cut)), Wait);

            // The breadcrumb link is matched by its exact text and leads back to the signed-in
            // manager's team.
            await cut.InvokeAsync(() => cut.FindAll("a").Single(link => link.TextContent == "Mark").Click());
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Aaron Agent", "Fiona Frozen", "Tina Lead" }, Names(cut)), Wait);
        }

        [Fact]
        public async Task PeerAccessListsTheManagersTeamAndAVerifiedRowIsClosedToSaveOnly()
        {
            // Created before sign-in with today's date, active and a verifier set; the test
            // expects this record to be Bella's and her select to be disabled.
            await Client.CreateModuleCollectionAsync("AttendanceRegister", new Dictionary<string, object>
            {
                ["UserId"] = "user-agent2",
                ["AttendanceDate"] = DateTime.UtcNow.Date,
                ["Active"] = true,
                ["VerifiedByUserId"] = "user-teamlead"
            });
            await SignIn("user-peer");
            var cut = RenderTeam("Bella Agent", "Nina New");

            Assert.True(Row(cut, "Bella").QuerySelector("select").HasAttribute("disabled"));
            Assert.False(Row(cut, "Nina").QuerySelector("select").HasAttribute("disabled"));
            // The peer view renders no Status column.
            Assert.DoesNotContain("Status", cut.Find("thead").TextContent);
        }

        [Fact]
        public async Task PastTheFreezeTimeNothingIsSaved()
        {
            await SignIn("user-frozen");
            var cut = Render<AttendanceRegister>();

            cut.WaitForAssertion(() => Assert.Contains("Freezing time is passed. So, attendance cannot be recorded/updated.", cut.Markup), Wait);
            Assert.DoesNotContain(cut.FindAll("button"), button => button.TextContent == "Save");

            // After a search that finds nothing, "No Data Found" replaces the freeze message.
            await cut.InvokeAsync(() => cut.Find("input[placeholder='Search Agent']").Input("nobody"));
            await Click(cut, () => cut.Find("div.card"), "Search");
            cut.WaitForAssertion(() =>
            {
                Assert.Empty(cut.FindAll(".loader"));
                Assert.Contains("No Data Found", cut.Markup);
                Assert.DoesNotContain("Freezing time", cut.Markup);
            }, Wait);
        }

        [Fact]
        public async Task AUserWithoutPeerAccessAmongTheirFeaturesGetsTheirOwnTeam()
        {
            // Replaces the user's features with a single unrelated one; the same team must still
            // be listed.
            await Client.UpdateModuleCollectionAsync("User", "user-teamlead", new Dictionary<string, object> { ["UserFeatureIds"] = new[] { "feature-other" } });
            await SignIn("user-teamlead");

            RenderTeam("Bella Agent", "Nina New", "Peter Peer");
        }

        [Fact]
        public async Task AVerifyOnlyRoleMaySaveAndVerify()
        {
            // With only Verify in the role's features, both Save and Verify All still appear.
            await Client.UpdateModuleCollectionAsync("AttendanceConfiguration", "config-teamlead", new Dictionary<string, object> { ["Features"] = new[] { "Verify" } });
            await SignIn("user-teamlead");
            var cut = RenderTeam("Bella Agent", "Nina New", "Peter Peer");

            Assert.Contains(cut.FindAll("button"), button => button.TextContent == "Save");
            Assert.Contains("Verify All", Row(cut, "Bella").TextContent);
        }

        [Fact]
        public async Task ARoleWithoutConfigurationIsTold()
        {
            await SignIn("user-trainee");
            var cut = Render<AttendanceRegister>();

            // The trainee's role has no configuration, so this message shows and the freeze
            // message does not.
            cut.WaitForAssertion(() => Assert.Contains("User is not configured to UPSERT Attendance", cut.Markup), Wait);
            Assert.DoesNotContain("Freezing time", cut.Markup);
        }
    }
}
