/*
 * Drives the attendance report as an admin. It picks a user by typed name, searches from the first
 * of the month, verifies one entry with Update, then adds a new date twice to check that a second
 * entry for the same date is refused. Each step runs inside the renderer's dispatcher and then
 * waits for the markup before asserting.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bunit;
using UserAttendanceApp.Pages.AttendanceReport;
using Xunit;

namespace UserAttendanceApp.Tests
{
    public class AttendanceReportTests : PageTestContext
    {
        [Fact]
        public async Task AUsersEntriesAreFoundUpdatedAndAddedOncePerDate()
        {
            await SignIn("user-admin");
            var cut = Render<AttendanceReport>();
            // Row indexes count every tr, header included, so row 1 is the first body row with the
            // entry inputs and row 2 is the newest saved entry.
            Task Click(int row, string text) => cut.InvokeAsync(() => cut.FindAll("tr")[row].QuerySelectorAll("button").Single(button => button.TextContent == text).Click());
            // Dates are formatted with the current culture's short pattern so they match what the
            // page prints.
            string[] Days(params int[] days) => days.Select(day => new DateTime(2026, 12, day).ToShortDateString()).ToArray();
            // The first body row is the entry form, not a saved date, so it is skipped, and the
            // rest are expected newest first.
            string[] Dates() => cut.FindAll("tbody tr").Skip(1).Select(row => row.QuerySelector("td").TextContent).ToArray();

            cut.WaitForAssertion(() => cut.Find("input[placeholder='Select user']"), Wait);
            await cut.InvokeAsync(() => cut.Find("input[placeholder='Select user']").Input("aagent"));
            cut.WaitForAssertion(() => Assert.Equal("Aaron Agent(Aaron Agent (aagent))", cut.Find(".dropdown-item").TextContent), Wait);
            await cut.InvokeAsync(() => cut.Find(".dropdown-item").Click());
            await cut.InvokeAsync(() => cut.FindAll("input[type=date]")[0].Change("2026-12-01"));
            await cut.InvokeAsync(() => cut.Find("button.btn-primary").Click());
            cut.WaitForAssertion(() => Assert.Equal(Days(3, 2, 1), Dates()), Wait);

            await Click(2, "Update");
            cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".loader")), Wait);
            await cut.InvokeAsync(() => cut.Find("button.btn-primary").Click());
            // Only the updated newest row changes status, while the next one stays pending.
            cut.WaitForAssertion(() => Assert.Equal("Verified/Completed", cut.FindAll("tbody tr")[1].QuerySelectorAll("td")[4].TextContent), Wait);
            Assert.Equal("Verification Pending/Completion Pending", cut.FindAll("tbody tr")[2].QuerySelectorAll("td")[4].TextContent);

            // The third date input and the select are filled before Add, giving day 4 with type
            // at-sick.
            await cut.InvokeAsync(() => cut.FindAll("input[type=date]")[2].Change("2026-12-04"));
            await cut.InvokeAsync(() => cut.FindAll("tbody tr")[0].QuerySelector("select").Change("at-sick"));
            await Click(1, "Add");
            cut.WaitForAssertion(() => Assert.Equal(Days(4, 3, 2, 1), Dates()), Wait);
            Assert.Equal("at-sick", cut.FindAll("tbody tr")[1].QuerySelector("select").GetAttribute("value"));

            await Click(1, "Add");
            cut.WaitForAssertion(() =>
            {
                Assert.Contains("Attendance cannot be added as the attendance for the user already exists.", cut.Markup);
                Assert.Equal(4, Dates().Length);
            }, Wait);
        }
    }
}
