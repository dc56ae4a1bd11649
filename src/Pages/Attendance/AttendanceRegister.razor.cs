/*
 * Renders and runs a daily attendance register in which the signed-in user records, verifies or
 * completes attendance for the users under a chosen manager. OnInitializedAsync loads attendance
 * types, roles and the role's attendance configuration, turns its features into the save, verify,
 * complete and admin flags and the freeze time, then calls GetCollection for the user's own team.
 * GetCollection loads users and that day's attendance records into userAttendanceViewModels and
 * keeps userBreadcrumb and previousManager in step, so drill-down, breadcrumb clicks, Search,
 * saving and verifying all reload the same view. The hand-built render tree reads that shared
 * state, and edit handlers set each row's ValueChanged flag and enable Save. OnSubmit upserts only
 * the flagged rows and then reloads, and every write path first compares the clock, UTC plus two
 * hours, with freezeTime.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UserAttendanceApp.Services;
using UserAttendanceApp.ViewModel;
using System;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.Authorization;
using UserAttendanceApp.Constants;
using System.Threading.Tasks;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazorise;
using Blazorise.SpinKit;

namespace UserAttendanceApp.Pages.Attendance
{
    /// <summary>
    /// Requires an authenticated user before the route renders; the page still checks on its own
    /// that AccountService yields a user with an id.
    /// </summary>
    [Authorize]
    [Route("/AttendanceRegister")]
    public class AttendanceRegister : ComponentBase
    {
        [Inject] IJSRuntime JSRuntime { get; set; }
        [Inject] IAccountService AccountService { get; set; }
        [Inject] ILocalStorageService LocalStorage { get; set; }
        [Inject] SignOutSessionStateManager SignOutManager { get; set; }
        [Inject] NavigationManager Navigation { get; set; }
        [Inject] AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Client carries every data call: queries and aggregation pipelines by collection name,
        /// the bulk upsert and the verify/complete request.
        /// </summary>
        [Inject] UserAttendanceApiServiceClient Client { get; set; }
        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so it is null until a render has
        /// run; every error and notice sets alertmessage and then calls Show on it.
        /// </summary>
        Alert notificationAlert;
        /// <summary>
        /// While true, RenderPage draws only the spinner, which hides the table and any Save
        /// button; loaders set it and clear it when they finish or fail.
        /// </summary>
        bool pageProgressVisible;
        Modal modalRef;
        /// <summary>
        /// True only when the user has save rights and the clock had not passed freezeTime when
        /// last checked. It gates the Save button and the Verify All and Complete All buttons, and
        /// when false RenderBody shows the freeze notice instead.
        /// </summary>
        bool showSaveButton;
        /// <summary>
        /// Today's date on the UTC+2 clock plus the configured FreezeTime in hours. It keeps its
        /// default when no configuration was applied, and then every write check fails.
        /// </summary>
        DateTime freezeTime;
        string searchText;
        /// <summary>
        /// Rights taken from the configuration's Features; each higher level implies the lower
        /// ones, so admin sets all four.
        /// </summary>
        bool saveFeature;
        bool verifyFeature;
        bool completeFeature;
        bool adminFeature;
        /// <summary>
        /// Id of the active "Peer Access" user feature, if one exists; a user holding it also sees
        /// their manager's reports.
        /// </summary>
        string userAttendanceFeature;
        /// <summary>
        /// Table rows: one per listed user, with that day's attendance record merged in when one
        /// exists. GetCollection rebuilds the list from scratch on every load.
        /// </summary>
        List<UserAttendanceViewModel> userAttendanceViewModels = new List<UserAttendanceViewModel>();
        /// <summary>
        /// Options for the type selector, with a blank first entry whose null value lets a row's
        /// type be cleared.
        /// </summary>
        List<SelectViewModel> attendanceTypes = new List<SelectViewModel>();
        List<RoleViewModel> roles = new List<RoleViewModel>();
        /// <summary>
        /// Text of the danger alert; each new error or notice overwrites it.
        /// </summary>
        string alertmessage = string.Empty;
        /// <summary>
        /// Fixed when the component is created. Only its Date part is used, formatted into queries,
        /// so the register covers the UTC date of that moment.
        /// </summary>
        DateTime attendanceDate = DateTime.Now.ToUniversalTime();
        (string, string) previousManager = (string.Empty, string.Empty);
        /// <summary>
        /// Doubles as the unsaved-changes flag: false means at least one edit since the last load
        /// or save, and GetCollection then asks before discarding.
        /// </summary>
        bool disableSaveButton = true;
        /// <summary>
        /// Drill-down path. Each entry pairs a quoted, comma-separated id list for the $in filter
        /// with the name shown, and the last entry is the view on screen.
        /// </summary>
        List<(string, string)> userBreadcrumb = new List<(string, string)>();
        AttendanceConfigurationViewModel attendanceConfiguration = new AttendanceConfigurationViewModel();
        /// <summary>
        /// Page number passed to searches; OnSubmit also uses it as the page size, so each per-row
        /// lookup returns one record while it stays 1.
        /// </summary>
        int pageNo = 1;
        int pageSize = 10;

        /// <summary>
        /// Builds the page by hand: a row and column holding RenderPage, the danger alert bound to
        /// alertmessage, and a modal holding only a Close button. Sequence numbers start again
        /// inside each RenderFragment lambda, because each lambda renders its own child content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Row>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<Column>(2);
                rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)RenderPage);
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Alert>(4);
            builder.AddAttribute(5, "Color", Color.Danger);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(alertBuilder =>
            {
                alertBuilder.OpenComponent<AlertMessage>(7);
                alertBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(messageBuilder => messageBuilder.AddContent(9, alertmessage)));
                alertBuilder.CloseComponent();
                alertBuilder.OpenComponent<CloseButton>(10);
                alertBuilder.CloseComponent();
            }));
            // The captured reference is what lets handlers and OnAfterRenderAsync call
            // notificationAlert.Show().
            builder.AddComponentReferenceCapture(11, value => notificationAlert = (Alert)value);
            builder.CloseComponent();

            builder.OpenComponent<Modal>(12);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(modalBuilder =>
            {
                modalBuilder.OpenComponent<ModalContent>(14);
                modalBuilder.AddAttribute(15, "Centered", true);
                modalBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<ModalFooter>(17);
                    contentBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(footerBuilder =>
                    {
                        footerBuilder.OpenComponent<Button>(19);
                        footerBuilder.AddAttribute(20, "Color", Color.Secondary);
                        footerBuilder.AddAttribute(21, "Clicked", EventCallback.Factory.Create(this, HideModal));
                        footerBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(23, "Close")));
                        footerBuilder.CloseComponent();
                    }));
                    contentBuilder.CloseComponent();
                }));
                modalBuilder.CloseComponent();
            }));
            // Captured so that HideModal can close the modal from its Close button.
            builder.AddComponentReferenceCapture(24, value => modalRef = (Modal)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns right after the spinner, so no card is drawn while a load runs. Otherwise the
        /// card header holds navigation and search, and the body holds the table.
        /// </summary>
        void RenderPage(RenderTreeBuilder builder)
        {
            if (pageProgressVisible)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "loader");
                builder.OpenComponent<Blazorise.SpinKit.SpinKit>(2);
                builder.AddAttribute(3, "Type", SpinKitType.CircleFade);
                builder.AddAttribute(4, "Centered", true);
                builder.AddAttribute(5, "Size", "100px");
                builder.AddAttribute(6, "Color", "#0288d1");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenComponent<Card>(7);
            builder.AddAttribute(8, "Margin", Margin.Is4.OnY);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<CardHeader>(10);
                cardBuilder.AddAttribute(11, "ChildContent", (RenderFragment)RenderHeader);
                cardBuilder.CloseComponent();
                cardBuilder.OpenComponent<CardBody>(12);
                cardBuilder.AddAttribute(13, "ChildContent", (RenderFragment)RenderBody);
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the breadcrumb, search box and Search button side by side. The box writes
        /// searchText on every change. Search calls GetCollection with previousManager, so a search
        /// filters the view already on screen instead of moving within the breadcrumb.
        /// </summary>
        void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CardTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenComponent<Field>(2);
                titleBuilder.AddAttribute(3, "Horizontal", true);
                titleBuilder.AddAttribute(4, "Style", "margin-bottom: 0px; padding-bottom:0px");
                titleBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<FieldBody>(6);
                    fieldBuilder.AddAttribute(7, "ColumnSize", ColumnSize.IsFull.OnTablet.Is6.OnDesktop);
                    fieldBuilder.AddAttribute(8, "ChildContent", (RenderFragment)RenderBreadcrumb);
                    fieldBuilder.CloseComponent();

                    fieldBuilder.OpenComponent<FieldBody>(9);
                    fieldBuilder.AddAttribute(10, "ColumnSize", ColumnSize.IsFull.OnTablet.Is4.OnDesktop);
                    fieldBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(searchBuilder =>
                    {
                        searchBuilder.OpenComponent<TextEdit>(12);
                        searchBuilder.AddAttribute(13, "Placeholder", "Search Agent");
                        searchBuilder.AddAttribute(14, "Text", searchText);
                        searchBuilder.AddAttribute(15, "TextChanged", EventCallback.Factory.Create<string>(this, value => { searchText = value; }));
                        searchBuilder.AddAttribute(16, "TextExpression", (Expression<Func<string>>)(() => searchText));
                        searchBuilder.CloseComponent();
                    }));
                    fieldBuilder.CloseComponent();

                    fieldBuilder.OpenComponent<FieldBody>(17);
                    fieldBuilder.AddAttribute(18, "ColumnSize", ColumnSize.IsFull.OnTablet.Is2.OnDesktop);
                    fieldBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(buttonFieldBuilder =>
                    {
                        buttonFieldBuilder.OpenComponent<Button>(20);
                        buttonFieldBuilder.AddAttribute(21, "Color", Color.Primary);
                        buttonFieldBuilder.AddAttribute(22, "Clicked", EventCallback.Factory.Create(this, () => GetCollection(previousManager)));
                        buttonFieldBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(24, "Search")));
                        buttonFieldBuilder.CloseComponent();
                    }));
                    fieldBuilder.CloseComponent();
                }));
                titleBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws nothing until GetCollection has added a level. With one level, the single item is
        /// built from previousManager, which GetCollection has just set to that same entry. With
        /// more levels, every entry is drawn in order and only the last is active.
        /// </summary>
        void RenderBreadcrumb(RenderTreeBuilder builder)
        {
            if (!userBreadcrumb.Any())
                return;

            builder.OpenComponent<Breadcrumb>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(breadcrumbBuilder =>
            {
                if (userBreadcrumb.Count == 1)
                {
                    RenderBreadcrumbItem(breadcrumbBuilder, previousManager, true);
                }
                else if (userBreadcrumb.Count > 1)
                {
                    int position = 0;
                    foreach (var item in userBreadcrumb)
                    {
                        position++;
                        RenderBreadcrumbItem(breadcrumbBuilder, item, position == userBreadcrumb.Count);
                    }
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The active item gets no pointer style but still carries the click handler. Clicking
        /// clears searchText before GetCollection runs, because the trimming of userBreadcrumb only
        /// happens when there is no search text, and only then does the view move back to this
        /// level.
        /// </summary>
        void RenderBreadcrumbItem(RenderTreeBuilder builder, (string, string) target, bool active)
        {
            builder.OpenComponent<BreadcrumbItem>(0);
            if (active)
                builder.AddAttribute(1, "Active", true);
            else
                builder.AddAttribute(2, "Style", "cursor:pointer");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<BreadcrumbLink>(4);
                itemBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async args =>
                {
                    searchText = string.Empty;
                    await GetCollection(target);
                }));
                itemBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(linkBuilder => linkBuilder.AddContent(7, target.Item2)));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws the register table with one row per userAttendanceViewModels entry, followed by
        /// either the Save button or the freeze notice. DisableRow is computed once per row and
        /// shared by the type, time and notes editors, so they lock together.
        /// </summary>
        void RenderBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Table>(0);
            builder.AddAttribute(1, "Bordered", true);
            builder.AddAttribute(2, "Narrow", true);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(tableBuilder =>
            {
                tableBuilder.OpenComponent<TableHeader>(4);
                tableBuilder.AddAttribute(5, "ThemeContrast", ThemeContrast.Light);
                tableBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenComponent<TableRow>(7);
                    headerBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(rowBuilder =>
                    {
                        RenderHeaderCell(rowBuilder, 0, "User Name");
                        RenderHeaderCell(rowBuilder, 2, "Role");
                        RenderHeaderCell(rowBuilder, 4, "Type");
                        RenderHeaderCell(rowBuilder, 6, "Time");
                        RenderHeaderCell(rowBuilder, 8, "Notes");
                        RenderHeaderCell(rowBuilder, 10, "Actions");
                        // The Status header spans two columns and appears only with verify rights;
                        // RenderAttendanceRow adds the matching cell under the same flag.
                        if (verifyFeature)
                        {
                            rowBuilder.OpenComponent<TableHeaderCell>(12);
                            rowBuilder.AddAttribute(13, "ColumnSpan", 2);
                            rowBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(15, "Status")));
                            rowBuilder.CloseComponent();
                        }
                    }));
                    headerBuilder.CloseComponent();
                }));
                tableBuilder.CloseComponent();

                tableBuilder.OpenComponent<TableBody>(9);
                tableBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    foreach (var item in userAttendanceViewModels)
                    {
                        var disableRow = DisableRow(item);
                        bodyBuilder.OpenComponent<TableRow>(11);
                        bodyBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(rowBuilder => RenderAttendanceRow(rowBuilder, item, disableRow)));
                        bodyBuilder.CloseComponent();
                    }
                }));
                tableBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // Save stays visible but disabled until an edit calls EnableSaveButton; the return
            // skips the notice below.
            if (showSaveButton)
            {
                builder.OpenComponent<Button>(13);
                builder.AddAttribute(14, "Disabled", disableSaveButton);
                builder.AddAttribute(15, "Color", Color.Success);
                builder.AddAttribute(16, "Clicked", EventCallback.Factory.Create(this, OnSubmit));
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(18, "Save")));
                builder.CloseComponent();
                return;
            }

            // A message that a load or search set stays; the freeze text only fills an empty alert,
            // and only for a configured role.
            if (!string.IsNullOrEmpty(attendanceConfiguration?._id) && string.IsNullOrEmpty(alertmessage))
                alertmessage = "Freezing time is passed. So, attendance cannot be recorded/updated.";
            // Reached on every render without the Save button, whether the user lacks save rights
            // or the freeze time had passed when last checked.
            notificationAlert.Show();
        }

        /// <summary>
        /// Uses sequence for the cell and sequence + 1 for its content, which is why the callers
        /// pass the even numbers 0, 2, 4 and so on.
        /// </summary>
        void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string caption)
        {
            builder.OpenComponent<TableHeaderCell>(sequence);
            builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, caption)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each editor writes straight into item, the row object held in userAttendanceViewModels,
        /// so OnSubmit later reads the edits from that list without copying.
        /// </summary>
        void RenderAttendanceRow(RenderTreeBuilder builder, UserAttendanceViewModel item, bool disableRow)
        {
            builder.OpenComponent<TableRowCell>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.AddContent(2, item.Name);
                // A non-breaking space keeps name and surname apart in the cell.
                cellBuilder.AddContent(3, "\u00A0");
                cellBuilder.AddContent(4, item.Surname);
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(5);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(7, item.RoleName)));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(8);
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Select<string>>(10);
                cellBuilder.AddAttribute(11, "Disabled", disableRow);
                cellBuilder.AddAttribute(12, "SelectedValue", item.AttendanceTypeId);
                cellBuilder.AddAttribute(13, "Style", "width:150px");
                // Goes through OnAttendanceTypeChanged instead of a plain binding, so a type
                // change also fills in or clears the time.
                cellBuilder.AddAttribute(14, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => OnAttendanceTypeChanged(item, value)));
                cellBuilder.AddAttribute(15, "ChildContent", (RenderFragment)RenderAttendanceTypeOptions);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(16);
            builder.AddAttribute(17, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<TimeEdit<TimeSpan?>>(18);
                cellBuilder.AddAttribute(19, "Disabled", disableRow);
                // Focusing the time field alone flags the row and enables Save, because
                // TimeChanged below only stores the value.
                cellBuilder.AddAttribute(20, "OnFocus", EventCallback.Factory.Create<FocusEventArgs>(this, args =>
                {
                    item.ValueChanged = true;
                    EnableSaveButton("");
                }));
                cellBuilder.AddAttribute(21, "Step", 0);
                cellBuilder.AddAttribute(22, "Time", item.AttendanceTime);
                cellBuilder.AddAttribute(23, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => { item.AttendanceTime = value; }));
                cellBuilder.AddAttribute(24, "TimeExpression", (Expression<Func<TimeSpan?>>)(() => item.AttendanceTime));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(25);
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Tooltip>(27);
                cellBuilder.AddAttribute(28, "Text", item.Notes);
                cellBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<TextEdit>(30);
                    tooltipBuilder.AddAttribute(31, "Disabled", disableRow);
                    // This change handler is what flags the row and enables Save; TextChanged
                    // below only keeps Notes in step.
                    tooltipBuilder.AddAttribute(32, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, args =>
                    {
                        item.Notes = args.Value.ToString();
                        item.ValueChanged = true;
                        EnableSaveButton("");
                    }));
                    tooltipBuilder.AddAttribute(33, "Text", item.Notes);
                    tooltipBuilder.AddAttribute(34, "TextChanged", EventCallback.Factory.Create<string>(this, value => { item.Notes = value; }));
                    tooltipBuilder.AddAttribute(35, "TextExpression", (Expression<Func<string>>)(() => item.Notes));
                    tooltipBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(36);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                // Only rows whose role has ManagerRole get View Agents. The click clears the
                // search and calls GetCollection for that user's team, which adds a breadcrumb
                // level.
                if (item.ManagerRole)
                {
                    // Quoted so it goes straight into the $in array of GetCollection's query,
                    // matching the shape of userBreadcrumb entries.
                    var viewUserId = "\"" + item.UserId + "\"";
                    cellBuilder.OpenComponent<Button>(38);
                    cellBuilder.AddAttribute(39, "Color", Color.Link);
                    cellBuilder.AddAttribute(40, "Clicked", EventCallback.Factory.Create(this, async () =>
                    {
                        searchText = string.Empty;
                        await GetCollection((viewUserId, item.Name));
                    }));
                    cellBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(42, "View Agents")));
                    cellBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();

            if (verifyFeature)
            {
                builder.OpenComponent<TableRowCell>(43);
                builder.AddAttribute(44, "ChildContent", (RenderFragment)(cellBuilder => RenderStatus(cellBuilder, item)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// One SelectItem per loaded type in list order, so the blank null-valued entry comes
        /// first.
        /// </summary>
        void RenderAttendanceTypeOptions(RenderTreeBuilder builder)
        {
            foreach (var attendanceType in attendanceTypes)
            {
                builder.OpenComponent<SelectItem<string>>(0);
                builder.AddAttribute(1, "Value", attendanceType.Value);
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(3, attendanceType.Text)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// canActOnRow limits the buttons to rows of manager-role users, or to all rows at the top
        /// breadcrumb level. A user with complete rights never gets Verify All, so an unverified
        /// row reads Verification Pending. Messages combine: a complete-rights user past the
        /// freeze, on a verified but uncompleted row, sees "Verified/Completion Pending". When
        /// Complete All is drawn, the verify message still prints beside it.
        /// </summary>
        void RenderStatus(RenderTreeBuilder builder, UserAttendanceViewModel item)
        {
            string statusMessage = string.Empty;
            bool canActOnRow = item.ManagerRole || userBreadcrumb.Count == 1;

            if (string.IsNullOrEmpty(item.VerifiedByUserId))
            {
                if (!completeFeature && verifyFeature && showSaveButton && canActOnRow)
                {
                    builder.OpenComponent<Button>(0);
                    builder.AddAttribute(1, "Color", Color.Success);
                    builder.AddAttribute(2, "Clicked", EventCallback.Factory.Create(this, () => VerifyCompleteAll(item.UserId, true)));
                    builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(4, "Verify All")));
                    builder.CloseComponent();
                }
                else
                    statusMessage = "Verification Pending";
            }
            else
                statusMessage = "Verified";

            if (completeFeature)
            {
                if (string.IsNullOrEmpty(item.CompletedByUserId))
                {
                    if (showSaveButton && canActOnRow)
                    {
                        builder.OpenComponent<Button>(5);
                        builder.AddAttribute(6, "Color", Color.Success);
                        builder.AddAttribute(7, "Clicked", EventCallback.Factory.Create(this, () => VerifyCompleteAll(item.UserId, false)));
                        builder.AddAttribute(8, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(9, "Complete All")));
                        builder.CloseComponent();
                    }
                    else
                        statusMessage = string.IsNullOrEmpty(statusMessage) ? "Completion Pending" : statusMessage + "/Completion Pending";
                }
                else
                    statusMessage = string.IsNullOrEmpty(statusMessage) ? "Completed" : statusMessage + "/Completed";
            }

            builder.AddContent(10, statusMessage);
        }

        /// <summary>
        /// Clearing the type with the blank option also clears the time. Picking a type for a row
        /// with no time fills in the current UTC+2 time cut to whole minutes, so 08:37:52 UTC
        /// becomes 10:37; an existing time is kept. StateHasChanged makes the time editor show the
        /// new value at once.
        /// </summary>
        void OnAttendanceTypeChanged(UserAttendanceViewModel item, string value)
        {
            item.AttendanceTypeId = value;
            if (string.IsNullOrEmpty(value))
                item.AttendanceTime = null;
            else if (!item.AttendanceTime.HasValue)
            {
                var localTime = DateTime.UtcNow.AddHours(2).TimeOfDay;
                item.AttendanceTime = new TimeSpan(localTime.Hours, localTime.Minutes, 0);
                StateHasChanged();
            }
            item.ValueChanged = true;
            EnableSaveButton(value);
        }

        /// <summary>
        /// Runs setup in order: user, attendance types, roles, configuration, features, then the
        /// first load. A failed step puts the server message in alertmessage, clears the spinner
        /// and stops with an empty table. The order matters because GetCollection needs roles for
        /// ManagerRole and RoleName, and the write checks need freezeTime.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            this.pageProgressVisible = true;
            // Initializes the account only when no user id is held yet.
            if (string.IsNullOrEmpty(AccountService.User?._id))
                await AccountService.Initialize();

            if (AccountService.User == null || string.IsNullOrEmpty(AccountService.User._id))
            {
                alertmessage = "User not found";
                this.pageProgressVisible = false;
                return;
            }

            userBreadcrumb.Add((AccountService.User.Name, AccountService.User._id));
            string mongoQuery = "{\"Active\":true}";
            this.pageProgressVisible = true;
            // Active types, up to 1000 in one page.
            var attendanceTypeSP = await Client.SearchWithMongoQueryAsync(nameof(AttendanceType), pageNo, 1000, mongoQuery);
            if (attendanceTypeSP.StatusCode != (int)ApiStatusCode.Status200OK)
            {
                alertmessage = attendanceTypeSP.Result.Message;
                this.pageProgressVisible = false;
                return;
            }
            List<AttendanceTypeViewModel> attendanceTypeList = JsonConvert.DeserializeObject<List<AttendanceTypeViewModel>>(attendanceTypeSP.Result.Result.ToString());
            // With no active types, the rest of setup is skipped and only No Data Found is set.
            if (attendanceTypeList.Any())
            {
                // The blank option comes first so a row can go back to having no type.
                attendanceTypes.Add(new SelectViewModel
                {
                    Text = "",
                    Value = null
                });
                // Sorted by Description so the selector lists types alphabetically after the blank
                // entry.
                attendanceTypeList = attendanceTypeList.OrderBy(x => x.Description).ToList();
                foreach (AttendanceTypeViewModel item in attendanceTypeList)
                {
                    attendanceTypes.Add(new SelectViewModel
                    {
                        Text = item.Description,
                        Value = item._id
                    });
                }

                mongoQuery = "{\"Active\":true}";
                var roleSP = await Client.SearchWithMongoQueryAsync("Role", 1, 1000, mongoQuery);
                if (roleSP.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = roleSP.Result.Message;
                    this.pageProgressVisible = false;
                    return;
                }
            roles = JsonConvert.DeserializeObject<List<RoleViewModel>>(roleSP.Result.Result.ToString());
                if (roles.Any())
                {
                    // Only configurations for the user's own RoleId count; when several are
                    // returned, LastOrDefault takes the last.
                    mongoQuery = "{\"Active\":true,\"RoleId\": \"" + AccountService.User.RoleId + "\"}";
                    var attendanceConfigurationSP = await Client.SearchWithMongoQueryAsync("AttendanceConfiguration", pageNo, 1000, mongoQuery);
                    if (attendanceConfigurationSP.StatusCode != (int)ApiStatusCode.Status200OK)
                    {
                        alertmessage = attendanceConfigurationSP.Result.Message;
                        this.pageProgressVisible = false;
                        return;
                    }
                    var attendanceConfigurationList = JsonConvert.DeserializeObject<List<AttendanceConfigurationViewModel>>(attendanceConfigurationSP.Result.Result.ToString());
                    attendanceConfiguration = attendanceConfigurationList.LastOrDefault();
                    if (attendanceConfiguration == null || string.IsNullOrEmpty(attendanceConfiguration._id))
                    {
                        alertmessage = "User is not configured to UPSERT Attendance";
                        this.pageProgressVisible = false;
                        return;
                    }
                    // Matching is case-insensitive through ToLower. The first of admin, complete
                    // or verify found in the list decides, because each one breaks the loop, while
                    // save only sets its flag and moves on. For example, ["save","verify"] gives
                    // save and verify rights, and ["verify","admin"] gives verify rights only.
                    foreach (var item in attendanceConfiguration.Features)
                    {
                        if (item.ToLower() == "admin")
                        {
                            saveFeature = verifyFeature = completeFeature = adminFeature = true;
                            break;
                        }
                        else if (item.ToLower() == "complete")
                        {
                            saveFeature = verifyFeature = completeFeature = true;
                            break;
                        }
                        else if (item.ToLower() == "verify")
                        {
                            saveFeature = verifyFeature = true;
                            break;
                        }
                        else if (item.ToLower() == "save")
                            saveFeature = true;
                    }

                    // The date part of the UTC+2 clock plus FreezeTime hours: with FreezeTime 11,
                    // edits stay open until 11:00 of that day on that clock.
                    freezeTime = DateTime.UtcNow.AddHours(2).Date.AddHours(attendanceConfiguration.FreezeTime);
                    // Decided once here; OnSubmit recomputes it only when a save is attempted
                    // after the freeze.
                    showSaveButton = saveFeature && DateTime.UtcNow.AddHours(2) <= freezeTime;
                }
                // Drops the entry added above, so the first GetCollection call starts the
                // breadcrumb with its own tuple as the only level.
                userBreadcrumb.Clear();
                if (AccountService.User.UserFeatureIds != null && AccountService.User.UserFeatureIds.Any())
                {
                    var userFeatureModuleSP = await Client.SearchWithMongoQueryAsync("UserFeatures", pageNo, 1000, "{\"Active\":true,\"Name\":\"Peer Access\"}");
                    // On failure the alert is shown, the spinner is cleared and no list is loaded.
                    if (userFeatureModuleSP.StatusCode != (int)ApiStatusCode.Status200OK)
                    {
                        alertmessage = userFeatureModuleSP.Result.Message;
                        this.notificationAlert.Show();
                        this.pageProgressVisible = false;
                    }
                    else
                    {
                        List<UserFeaturesViewModel> userFeatures = JsonConvert.DeserializeObject<List<UserFeaturesViewModel>>(userFeatureModuleSP.Result.Result.ToString());
                        if (userFeatures.Any())
                            userAttendanceFeature = userFeatures.Select(i => i._id).FirstOrDefault();

                        // With Peer Access, the first list covers users managed by the current
                        // user or by the current user's manager; otherwise it covers only the
                        // current user's own reports.
                        if (AccountService.User.UserFeatureIds.Contains(userAttendanceFeature))
                            await GetCollection(("\"" + AccountService.User._id + "\",\"" + AccountService.User.ManagerUserId + "\"", AccountService.User.Name));
                        else
                            await GetCollection(("\"" + AccountService.User._id + "\"", AccountService.User.Name));
                    }
                }
                else
                    await GetCollection(("\"" + AccountService.User._id + "\"", AccountService.User.Name));
            }
            else
            {
                alertmessage = "No Data Found";
                this.pageProgressVisible = false;
            }
        }

        /// <summary>
        /// On the first render, shows the alert if a message was already set by then, since Show
        /// needs the captured reference.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && !string.IsNullOrEmpty(alertmessage))
                await Task.Run(() => { this.notificationAlert.Show(); });
        }

        /// <summary>
        /// Regex.Escape handles regular-expression metacharacters but leaves forward slashes, which
        /// would end the /pattern/i literal that GetCollection builds, so they are escaped here.
        /// For example, a/b+ becomes a\/b\+.
        /// </summary>
        private static string EscapeSearchPattern(string text)
        {
            return Regex.Escape(text).Replace("/", "\\/");
        }

        /// <summary>
        /// Loads the users whose ManagerUserId is in manager.Item1, merges that day's attendance
        /// into them and makes manager the current view. manager has the same (id list, name) shape
        /// that userBreadcrumb stores. Any exception shows its message, and a re-render is always
        /// requested at the end.
        /// </summary>
        private async Task GetCollection((string, string) manager)
        {
            try
            {
                // An enabled Save means unsaved edits; cancelling the browser confirm leaves the
                // current list and breadcrumb untouched.
                if (!disableSaveButton)
                    if (!await JSRuntime.InvokeAsync<bool>("confirm", "There are unsaved changes. Do you want to discard?"))
                        return;

                this.pageProgressVisible = true;
                disableSaveButton = true;
                // Tuples compare by both items, so a level matches only when its id list and its
                // name are both equal. Trimming runs only without search text and when the level
                // isn't already last, and it drops every later level: from [A,B,C,D], going to B
                // leaves [A,B] and going to C leaves [A,B,C]. A level not yet present, as from
                // View Agents, is appended.
                var index = userBreadcrumb.IndexOf(manager);
                if (index >= 0 && string.IsNullOrEmpty(searchText) && (index + 1) != userBreadcrumb.Count)
                {
                    if ((index + 1) == userBreadcrumb.Count - 1)
                        userBreadcrumb.RemoveAt(index + 1);
                    else
                    {
                        while ((index) < (userBreadcrumb.Count - 1))
                            userBreadcrumb.RemoveAt(userBreadcrumb.Count - 1);
                    }
                }
                else if (index < 0)
                    userBreadcrumb.Add(manager);

                // Later reloads, the Search button and the single breadcrumb item all read this.
                previousManager = manager;
                userAttendanceViewModels = new List<UserAttendanceViewModel>();
                var mongoQuery = string.Empty;
                List<string> aggregateQuery = new List<string>();
                // With search text, the termination filter and the search run as two $match
                // stages, and the second matches Name, AD or Surname case-insensitively within the
                // same managers. Without search text, one $match holds the termination, Active and
                // manager conditions.
                if (!string.IsNullOrEmpty(searchText))
                {
                    var searchPattern = EscapeSearchPattern(searchText);
                    // Keeps users with no TerminationDate or with one on or after the register
                    // date.
                    aggregateQuery.Add("{\"$match\":{\"$or\":[{\"TerminationDate\": null},{\"TerminationDate\":{ $gte: ISODate(\"" + attendanceDate.Date.ToString("yyyy-MM-dd") + "\")}}]}}");
                    aggregateQuery.Add("{\"$match\":{\"$or\":[{\"Name\": /" + searchPattern + "/i},{\"AD\": /" + searchPattern + "/i},{\"Surname\": /" + searchPattern + "/i}],\"Active\":true,\"ManagerUserId\": {\"$in\":[" + manager.Item1 + "]}}}");
                }
                else
                    aggregateQuery.Add("{\"$match\":{\"$or\":[{\"TerminationDate\": null},{\"TerminationDate\":{ $gte: ISODate(\"" + attendanceDate.Date.ToString("yyyy-MM-dd") + "\")}}],\"Active\":true,\"ManagerUserId\": {\"$in\":[" + manager.Item1 + "]}}}");

                // Up to 10000 users in a single page.
                var getUserList = await Client.SearchWithMongoAggregateAsync("User", 1, 10000, aggregateQuery);
                if (getUserList.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = getUserList.Result.Message;
                    this.notificationAlert.Show();
                }
                else
                {
                    List<UserViewModel> userList = JsonConvert.DeserializeObject<List<UserViewModel>>(getUserList.Result.Result.ToString());
                    if (userList.Any())
                    {
                        // The signed-in user never gets a row. This matters with Peer Access,
                        // since their manager's reports include them.
                        foreach (var item in userList.Where(i => i._id != AccountService.User?._id))
                        {
                            // ManagerRole is true only for a role flagged ManagerRole; a RoleId
                            // not among the loaded roles gives false and a null RoleName.
                            UserAttendanceViewModel user = new UserAttendanceViewModel
                            {
                                Name = item.Name,
                                Surname = item.Surname,
                                ManagerRole = roles.Any(x => (x.ManagerRole ?? false) && x._id == item.RoleId),
                                UserId = item._id,
                                RoleName = roles.FirstOrDefault(x => x._id == item.RoleId)?.RoleName,
                                RegionId = item.RegionId,
                                ManagerUserId = item.ManagerUserId,
                                CampaignId = item.CampaignId,
                                RoleId = item.RoleId,
                                UserTypeId = item.UserTypeId
                            };
                            userAttendanceViewModels.Add(user);
                        }

                        // Quoted, comma-separated ids for the $in filter, for example "a1","b2".
                        var userIds = string.Join(",", userAttendanceViewModels.Select(x => "\"" + x.UserId + "\""));
                        mongoQuery = "{\"AttendanceDate\":ISODate(\"" + attendanceDate.Date.ToString("yyyy-MM-dd") + "\"), \"Active\":true,\"UserId\":{\"$in\":[" + userIds + "]}}";
                        // One query fetches the active records for the register date for all
                        // listed users.
                        var getAttendanceList = await Client.SearchWithMongoQueryAsync(nameof(AttendanceRegister), pageNo, 10000, mongoQuery);
                        if (getAttendanceList.StatusCode != (int)ApiStatusCode.Status200OK)
                        {
                            alertmessage = getAttendanceList.Result.Message;
                            this.notificationAlert.Show();
                        }
                        else
                        {
                            List<AttendanceRegisterViewModel> attendanceList = JsonConvert.DeserializeObject<List<AttendanceRegisterViewModel>>(getAttendanceList.Result.Result.ToString());
                            if (attendanceList.Any())
                            {
                                // Copies each record onto its user's row, including _id, so a
                                // later save targets the same record; rows without a record keep
                                // empty attendance fields.
                                foreach (var item in attendanceList)
                                {
                                    var userDetail = userAttendanceViewModels.FirstOrDefault(x => x.UserId == item.UserId);
                                    userDetail.Active = item.Active;
                                    userDetail.AttendanceDate = item.AttendanceDate;
                                    userDetail.AttendanceTime = item.AttendanceTime;
                                    userDetail.AttendanceTypeId = item.AttendanceTypeId;
                                    userDetail.CompletedByUserId = item.CompletedByUserId;
                                    userDetail.CreateDate = item.CreateDate;
                                    userDetail.CreatedBy = item.CreatedBy;
                                    userDetail.Notes = item.Notes;
                                    userDetail.UpdatedBy = item.UpdatedBy;
                                    userDetail.UpdatedDate = item.UpdatedDate;
                                    userDetail.UserId = item.UserId;
                                    userDetail.VerifiedDateTime = item.VerifiedDateTime;
                                    userDetail.VerifiedByUserId = item.VerifiedByUserId;
                                    userDetail._id = item._id;
                                }
                            }
                        }
                    }
                    else
                    {
                        alertmessage = "No Data Found";
                        this.notificationAlert.Show();
                    }
                }
                // Reached after both success and a server error status; the catch below clears the
                // spinner on its own path.
                this.pageProgressVisible = false;
            }
            catch (Exception ex)
            {
                alertmessage = ex.Message;
                notificationAlert.Show();
                this.pageProgressVisible = false;
            }
            // Runs after the catch as well, so the hidden spinner and the alert take effect.
            base.StateHasChanged();
        }

        /// <summary>
        /// Does nothing once the UTC+2 clock is past freezeTime. Otherwise it sends one request
        /// naming the acting user, the register date and the row's user as FirstUserSearch, with
        /// isVerifier true for verify and false for complete. A non-200 status or any result other
        /// than exactly "Success" is shown as the message; success reloads the current view.
        /// </summary>
        private async Task VerifyCompleteAll(string userId, bool isVerifier)
        {
            if (DateTime.UtcNow.AddHours(2) <= freezeTime)
            {
                this.pageProgressVisible = true;
                var verifyCompleteAttendanceSP = await Client.VerifyCompleteAttendanceAsync(new VerifyCompleteAttendanceRequest
                {
                    UserId = AccountService.User._id,
                    AttendanceDate = attendanceDate.Date,
                    FirstUserSearch = userId,
                    HasCompleteRights = completeFeature,
                    IsVerifier = isVerifier
                });

                if (verifyCompleteAttendanceSP.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = verifyCompleteAttendanceSP.Result;
                    this.notificationAlert.Show();
                    this.pageProgressVisible = false;
                    return;
                }
                else if (string.IsNullOrEmpty(verifyCompleteAttendanceSP.Result) || verifyCompleteAttendanceSP.Result != "Success")
                {
                    alertmessage = verifyCompleteAttendanceSP.Result;
                    this.notificationAlert.Show();
                    this.pageProgressVisible = false;
                    return;
                }
                else
                {
                    // Cleared before the reload; GetCollection sets it again and may first ask
                    // about unsaved edits.
                    this.pageProgressVisible = false;
                    await GetCollection(previousManager);
                }
            }
        }

        /// <summary>
        /// Handler of the modal's Close button built in BuildRenderTree.
        /// </summary>
        private void HideModal()
        {
            modalRef.Hide();
        }

        /// <summary>
        /// Disables Save first, so the same edits can't be sent twice while the calls run. Before
        /// the freeze, each row flagged ValueChanged is checked against the server for an existing
        /// active record of that user and date. Each row is turned into a field dictionary, and all
        /// of them are sent in one bulk upsert. The view then reloads, which clears the flags by
        /// rebuilding the rows.
        /// </summary>
        async Task OnSubmit()
        {
            disableSaveButton = true;
            if (DateTime.UtcNow.AddHours(2) <= freezeTime)
            {
                this.pageProgressVisible = true;
                List<AddModuleRequest> bulkUpsert = new List<AddModuleRequest>();
                foreach (var model in userAttendanceViewModels.Where(x => x.ValueChanged))
                {
                    // The record is looked up again for each row, so a record created since the
                    // load is updated rather than added a second time.
                    var search = "{\"AttendanceDate\":ISODate(\"" + attendanceDate.Date.ToString("yyyy-MM-ddT00:00:00.000+00:00") + "\"), \"Active\":true,\"UserId\":\"" + model.UserId + "\"}";
                    // pageNo is passed as both page and size, so at most one record comes back
                    // while it stays 1.
                    var getAttendanceList = await Client.SearchWithMongoQueryAsync(nameof(AttendanceRegister), pageNo, pageNo, search);

                    if (getAttendanceList.StatusCode != (int)ApiStatusCode.Status200OK)
                    {
                        alertmessage = getAttendanceList.Result.Message;
                        this.notificationAlert.Show();
                        // Nothing is saved, so the edits stay on screen for another try.
                        this.pageProgressVisible = false;
                        disableSaveButton = false;
                        return;
                    }
                    else
                    {
                        var attendanceList = JsonConvert.DeserializeObject<List<AttendanceRegisterViewModel>>(getAttendanceList.Result.Result.ToString());
                        AttendanceRegisterViewModel attendance = new AttendanceRegisterViewModel
                        {
                            _id = model._id,
                            Active = model.Active,
                            AttendanceDate = attendanceDate.Date.ToUniversalTime(),
                            AttendanceTime = model.AttendanceTime,
                            AttendanceTypeId = model.AttendanceTypeId,
                            CompletedByUserId = model.CompletedByUserId,
                            Notes = model.Notes,
                            UserId = model.UserId,
                            VerifiedDateTime = model.VerifiedDateTime,
                            VerifiedByUserId = model.VerifiedByUserId,
                            CampaignId = model.CampaignId,
                            ManagerUserId = model.ManagerUserId,
                            RegionId = model.RegionId,
                            RoleId = model.RoleId,
                            UserTypeId = model.UserTypeId,
                            UpdatedBy = model.UpdatedBy,
                            UpdatedDate = model.UpdatedDate
                        };

                        // An existing record is reused as the server returned it, so its verified,
                        // completed and creation fields come from the server. Only date, time,
                        // type, notes and the update stamps come from this page. A new record
                        // keeps the row's values and gets creation stamps.
                        if (attendanceList.Any())
                        {
                            attendance = attendanceList.FirstOrDefault();
                            attendance.AttendanceDate = attendanceDate.Date.ToUniversalTime();
                            attendance.AttendanceTime = model.AttendanceTime;
                            attendance.AttendanceTypeId = model.AttendanceTypeId;
                            attendance.Notes = model.Notes;
                            attendance.UpdatedDate = DateTime.Now.ToUniversalTime();
                            attendance.UpdatedBy = AccountService.User._id;
                        }
                        else
                        {
                            attendance.CreateDate = DateTime.Now.ToUniversalTime();
                            attendance.CreatedBy = AccountService.User._id;
                        }
                        // Every public property of the record becomes a name/value entry keyed by
                        // its C# name, null values included.
                        Dictionary<string, object> dict = attendance.GetType().GetProperties().ToDictionary(prop => prop.Name, prop => prop.GetValue(attendance));
                        AddModuleRequest request = new AddModuleRequest();
                        foreach (var entry in dict)
                            request.Add(entry.Key, entry.Value);
                        bulkUpsert.Add(request);
                    }
                }
                // One bulk call carries all flagged rows; a failure is shown, and the reload below
                // runs either way.
                var updateSPResult = await Client.CreateorUpdateModuleCollectionAsync(nameof(AttendanceRegister), bulkUpsert);
                if (updateSPResult.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = updateSPResult.Result.Message;
                    this.notificationAlert.Show();
                }
                this.pageProgressVisible = false;
                // disableSaveButton is already true here, so GetCollection reloads without the
                // discard prompt.
                await GetCollection(previousManager);
            }
            else
            {
                // Past the freeze this evaluates to false and hides Save; the edits stay in memory
                // but can no longer be sent.
                showSaveButton = DateTime.UtcNow.AddHours(2) <= freezeTime;
                alertmessage = "Attendance has been freezed";
                notificationAlert.Show();
                StateHasChanged();
            }
        }

        /// <summary>
        /// The text argument is not read. The method re-renders only on the first edit after a load
        /// or save, while the button is still disabled.
        /// </summary>
        void EnableSaveButton(string text)
        {
            if (disableSaveButton)
            {
                disableSaveButton = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Admin rows never lock. With complete rights, a row locks only once it is completed, so a
        /// verified row stays editable. Verify-only rights lock a row once it is verified, and
        /// anyone else needs save rights and an unverified row. For example, a verify-only user
        /// sees a verified row locked, while a complete-rights user sees the same row open.
        /// </summary>
        bool DisableRow(UserAttendanceViewModel model)
        {
            if (adminFeature)
                return false;
            if (completeFeature)
                return !string.IsNullOrEmpty(model.CompletedByUserId);
            else if (verifyFeature && !string.IsNullOrEmpty(model.VerifiedByUserId))
                return true;
            else
                return !saveFeature || !string.IsNullOrEmpty(model.VerifiedByUserId);
        }
    }
}
