/*
 * Exercises the attendance type list and edit pages: deleting, case-insensitive search, the
 * checkbox that changes which types are listed, paging before a search, creating and editing a
 * type, an unknown id, and refusal for a non-admin role. Lists are compared through sorted
 * description cells, so assertions do not depend on display order. Edit links are followed by
 * reading the id from the navigated URI and rendering the edit page with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using UserAttendanceApp.Pages.AttendanceReport;
using UserAttendanceApp.Pages.AttendanceType;
using Xunit;

namespace UserAttendanceApp.Tests
{
    public class AttendanceTypeTests : PageTestContext
    {
        /// <summary>
        /// Reads the second cell of each body row and sorts it with the default string comparer, so
        /// callers must pass expected lists already in that order.
        /// </summary>
        private static string[] Descriptions(IRenderedComponent<IComponent> cut) =>
            cut.FindAll("tbody tr").Select(row => row.QuerySelectorAll("td")[1].TextContent).OrderBy(text => text).ToArray();

        /// <summary>
        /// Renders the list page and blocks until it shows exactly the given descriptions, so later
        /// clicks act on loaded rows.
        /// </summary>
        private IRenderedComponent<IComponent> RenderList(params string[] descriptions)
        {
            IRenderedComponent<IComponent> cut = Render<AttendanceType>();
            cut.WaitForAssertion(() => Assert.Equal(descriptions, Descriptions(cut)), Wait);
            return cut;
        }

        [Fact]
        public async Task TheListIsSearchedAndATypeIsDeleted()
        {
            await SignIn("user-admin");
            var cut = RenderList("Absent", "Leave", "Present", "Sick");

            await Click(cut, () => cut.FindAll("tbody tr").Single(row => row.TextContent.Contains("Leave")), "Delete");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Absent", "Present", "Sick" }, Descriptions(cut)), Wait);

            // An upper-case fragment still finds Present, so matching ignores case.
            await cut.InvokeAsync(() => cut.Find("input[placeholder='Search Attendance Type']").Input("PRE"));
            await Click(cut, () => cut.Find("div.card"), "Search");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Present" }, Descriptions(cut)), Wait);

            await cut.InvokeAsync(() => cut.Find("input[placeholder='Search Attendance Type']").Input(""));
            // With the box ticked and no text, the search returns Leave, just deleted, and
            // Training, which the default list never showed.
            await cut.InvokeAsync(() => cut.Find("input[type=checkbox]").Change(true));
            await Click(cut, () => cut.Find("div.card"), "Search");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Leave", "Training" }, Descriptions(cut)), Wait);
        }

        [Fact]
        public async Task ANewSearchStartsAtTheFirstPage()
        {
            // Twenty-one extra types plus the four listed by default make 25, which ten-row pages
            // split into 10, 10 and 5.
            for (var i = 1; i <= 21; i++)
                await Client.CreateModuleCollectionAsync("AttendanceType", new Dictionary<string, object> { ["ShortCode"] = "X" + i, ["Description"] = "Extra " + i, ["Active"] = true });
            await SignIn("user-admin");
            var cut = Render<AttendanceType>();
            cut.WaitForAssertion(() => Assert.Equal(10, Descriptions(cut).Length), Wait);
            var firstPage = Descriptions(cut);
            await Click(cut, () => cut.Find("div.card"), "Next");
            // Every description on the second page must be new, showing that Next moved on rather
            // than reloading.
            cut.WaitForAssertion(() => Assert.Equal(10, Descriptions(cut).Except(firstPage).Count()), Wait);
            await Click(cut, () => cut.Find("div.card"), "Next");
            cut.WaitForAssertion(() => Assert.Equal(5, Descriptions(cut).Length), Wait);

            // Searching from the last page must still show the single match, which only happens if
            // the search returns to the first page.
            await cut.InvokeAsync(() => cut.Find("input[placeholder='Search Attendance Type']").Input("Present"));
            await Click(cut, () => cut.Find("div.card"), "Search");
            cut.WaitForAssertion(() => Assert.Equal(new[] { "Present" }, Descriptions(cut)), Wait);
        }

        [Fact]
        public async Task ATypeIsCreatedThenEditedAndTheListShowsIt()
        {
            await SignIn("user-admin");
            var navigation = Services.GetRequiredService<NavigationManager>();
            // Rendered without an Id, the edit page creates a new type.
            IRenderedComponent<IComponent> create = Render<AttendanceTypeEdit>();
            await create.InvokeAsync(() => create.Find("input[placeholder='Short Code']").Input("H"));
            await create.InvokeAsync(() => create.Find("input[placeholder='Description']").Input("Holiday"));
            await Click(create, () => create.Find("div.card"), "Save");
            create.WaitForAssertion(() => Assert.EndsWith("/AttendanceType", navigation.Uri), Wait);

            var list = RenderList("Absent", "Holiday", "Leave", "Present", "Sick");
            await Click(list, () => list.FindAll("tbody tr").Single(row => row.TextContent.Contains("Holiday")), "Edit");
            // Navigation here only changes the URI, so the id is cut from it and the edit page is
            // rendered by hand.
            var id = navigation.Uri.Split("/AttendanceType/Edit/")[1];

            IRenderedComponent<IComponent> edit = Render<AttendanceTypeEdit>(parameters => parameters.Add(page => page.Id, id));
            // Waiting for the stored description ensures the load has finished before the input is
            // overwritten.
            edit.WaitForAssertion(() => Assert.Equal("Holiday", edit.Find("input[placeholder='Description']").GetAttribute("value")), Wait);
            await edit.InvokeAsync(() => edit.Find("input[placeholder='Description']").Input("Public Holiday"));
            await Click(edit, () => edit.Find("div.card"), "Save");
            edit.WaitForAssertion(() => Assert.EndsWith("/AttendanceType", navigation.Uri), Wait);

            var changed = RenderList("Absent", "Leave", "Present", "Public Holiday", "Sick");
            // The short code entered at creation must survive the edit as its own cell text.
            Assert.Contains(">H<", changed.Markup);
        }

        [Fact]
        public async Task EditingAnUnknownTypeShowsTheServersMessage()
        {
            await SignIn("user-admin");
            var edit = Render<AttendanceTypeEdit>(parameters => parameters.Add(page => page.Id, "missing"));

            // The page shows the server's error text instead of an empty form.
            edit.WaitForAssertion(() => Assert.Contains("No AttendanceType with id missing.", edit.Markup), Wait);
        }

        [Fact]
        public async Task TheAdminPagesRefuseOtherRoles()
        {
            await SignIn("user-manager");

            var types = Render<AttendanceType>();
            types.WaitForAssertion(() =>
            {
                Assert.Contains("User is not configured to access attendance type.", types.Markup);
                // Besides the message, the list card is hidden through its style.
                Assert.Contains("hidden", types.Find("div.card").GetAttribute("style"));
            }, Wait);

            var report = Render<AttendanceReport>();
            report.WaitForAssertion(() => Assert.Contains("User is not configured to access report.", report.Markup), Wait);
        }
    }
}
