/*
 * Renders an attendance report page as a hand-built Blazor render tree: a card for admins with a
 * date range, a user autocomplete and a Search button above a table of attendance records, plus a
 * danger alert for errors. On initialization the current account is loaded, its role's attendance
 * configuration decides whether the card is visible, and the active attendance types fill every
 * type dropdown. Typing in the autocomplete reloads matching users, choosing one sets userId, and
 * Search fetches that user's records between fromDate and toDate through
 * UserAttendanceApiServiceClient using JSON query strings. Each record row can be edited and saved
 * in place, and an extra editable row at the top adds a new record for the selected user. Every
 * failure writes alertmessage and shows it through the captured notificationAlert, while
 * pageProgressVisible and pageLoadProgressVisible swap parts of the page for a spinner.
 */
using Blazorise;
using Blazorise.Components;
using Blazorise.SpinKit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UserAttendanceApp.Constants;
using UserAttendanceApp.Services;
using UserAttendanceApp.ViewModel;
using UserAttendanceCommon;

namespace UserAttendanceApp.Pages.AttendanceReport
{
    /// <summary>
    /// The route and the authorization requirement are declared as attributes, and the whole UI
    /// comes from the BuildRenderTree override below rather than from markup.
    /// </summary>
    [Authorize]
    [Route("/AttendanceReport")]
    public class AttendanceReport : ComponentBase
    {

        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// Supplies the signed-in user. Its User._id is stamped on every record this page creates
        /// or saves, and its RoleId selects the attendance configuration during initialization.
        /// </summary>
        [Inject]
        private IAccountService AccountService { get; set; } = null!;

        [Inject]
        private ILocalStorageService LocalStorage { get; set; }

        [Inject] private SignOutSessionStateManager SignOutManager { get; set; } = null!;
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject] private Microsoft.AspNetCore.Components.Authorization.AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        private NavigationManager NavigationManager { get; set; } = null!;
        /// <summary>
        /// Every read and write goes through this client, addressed by collection name such as
        /// "AttendanceRegister". Searches pass page 1, a size of 1000 and a JSON filter string.
        /// Callers compare StatusCode with Status200OK and, on success, parse Result.Result as JSON
        /// into view models.
        /// </summary>
        [Inject]
        private UserAttendanceApiServiceClient Client { get; set; } = null!;
        /// <summary>
        /// Filled by a reference capture during rendering, so it is null until the alert has been
        /// rendered once. All handlers set alertmessage first and then call Show on it.
        /// </summary>
        Blazorise.Alert notificationAlert;
        AlertDescription notificationAlertDescription;
        /// <summary>
        /// Captured from the Validations wrapper around the table. UserAttendance only loads data
        /// when ValidateAll on it returns true.
        /// </summary>
        Validations validations;
        /// <summary>
        /// Holds the latest autocomplete search results. It feeds the autocomplete, the
        /// IsValidUserValue check and OnAdd's lookup of the selected user's role, region, manager,
        /// campaign and user type.
        /// </summary>
        List<UserViewModel> users = new List<UserViewModel>();
        /// <summary>
        /// The default range runs from this moment yesterday to now. Queries keep only the date
        /// parts, so the search covers yesterday's date through today's date.
        /// </summary>
        DateTime fromDate = DateTime.Now.AddDays(-1);
        DateTime toDate = DateTime.Now;

        /// <summary>
        /// One error text shared by all handlers and rendered inside the alert's message body. It
        /// must be set before Show is called, because the alert displays whatever this holds at
        /// render time.
        /// </summary>
        string alertmessage = string.Empty;
        /// <summary>
        /// The _id chosen in the autocomplete. While it is empty the new-record row is not
        /// rendered.
        /// </summary>
        string userId = string.Empty;
        /// <summary>
        /// True only when the role's configuration lists an "admin" feature. Otherwise the search
        /// card stays in the tree but is invisible.
        /// </summary>
        private bool adminFeature;
        private string selectedUserAutoCompleteText { get; set; }
        /// <summary>
        /// The rows shown in the table, sorted newest date first after a search. Changing the user
        /// or either date clears it, so rows are never shown under criteria that did not produce
        /// them.
        /// </summary>
        List<AttendanceRegisterViewModel> attendanceRegisterViewModel = new List<AttendanceRegisterViewModel>();
        /// <summary>
        /// Options for every type dropdown. When types exist the list starts with a blank item
        /// whose value is null, so a row can have no type selected.
        /// </summary>
        List<SelectViewModel> attendanceTypes = new List<SelectViewModel>();
        AttendanceConfigurationViewModel attendanceConfiguration = new AttendanceConfigurationViewModel();
        /// <summary>
        /// Search stays disabled until IsValidUserValue accepts a value that matches a loaded user.
        /// </summary>
        bool disableButton = true;
        /// <summary>
        /// Replaces the card body, including the table, with a spinner while a request runs; the
        /// header with the search controls remains.
        /// </summary>
        bool pageProgressVisible;
        /// <summary>
        /// Replaces the whole column with a spinner during initialization.
        /// </summary>
        bool pageLoadProgressVisible;
        /// <summary>
        /// Backs the editable new-record row. OnAdd fills in its remaining fields, posts it, and
        /// then swaps in a fresh instance so the row's inputs reset.
        /// </summary>
        AttendanceRegisterViewModel attendanceRegister = new AttendanceRegisterViewModel();
        /// <summary>
        /// Date for the new-record row. OnAdd uses only its date part, both for the duplicate check
        /// and for the stored AttendanceDate.
        /// </summary>
        DateTime addDate = DateTime.Now;
        /// <summary>
        /// Add starts disabled. EnableSaveButton only ever clears this flag, so once the Add button
        /// is enabled it stays enabled for the component's lifetime.
        /// </summary>
        bool disableSaveButton = true;

        /// <summary>
        /// Builds Row &gt; Column &gt; Card (header and body), followed by a sibling Alert. The
        /// literal sequence numbers identify each frame for Blazor's diffing, so each call site
        /// keeps its fixed number across renders. Helpers take base numbers as arguments and count
        /// up from them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Row>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<Column>(2);
                rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(columnBuilder =>
                {
                    // During initialization only the spinner is emitted, and the return skips the
                    // card entirely, so no component references inside the card are captured yet.
                    if (pageLoadProgressVisible)
                    {
                        RenderLoader(columnBuilder, 4);
                        return;
                    }
                    columnBuilder.OpenComponent<Card>(11);
                    columnBuilder.AddAttribute(12, "Margin", Margin.Is4.OnY);
                    // For users without the admin feature the card still renders, but it is hidden
                    // with Visibility.Invisible.
                    columnBuilder.AddAttribute(13, "Visibility", adminFeature ? Visibility.Visible : Visibility.Invisible);
                    columnBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(cardBuilder =>
                    {
                        cardBuilder.OpenComponent<CardHeader>(15);
                        cardBuilder.AddAttribute(16, "ChildContent", (RenderFragment)RenderSearchHeader);
                        cardBuilder.CloseComponent();
                        // While a request runs, the return leaves the card with only its header.
                        // The table and its Validations are not rendered again until
                        // pageProgressVisible is false.
                        if (pageProgressVisible)
                        {
                            RenderLoader(cardBuilder, 58);
                            return;
                        }
                        cardBuilder.OpenComponent<CardBody>(65);
                        cardBuilder.AddAttribute(66, "ChildContent", (RenderFragment)(bodyBuilder =>
                        {
                            bodyBuilder.OpenComponent<Div>(67);
                            bodyBuilder.CloseComponent();
                            bodyBuilder.OpenComponent<Validations>(69);
                            bodyBuilder.AddAttribute(70, "Mode", ValidationMode.Auto);
                            bodyBuilder.AddAttribute(71, "ValidateOnLoad", false);
                            bodyBuilder.AddAttribute(72, "ChildContent", (RenderFragment)RenderAttendanceTable);
                            // Keeps the validations field pointing at the Validations instance
                            // rendered here.
                            bodyBuilder.AddComponentReferenceCapture(211, value => validations = (Validations)value);
                            bodyBuilder.CloseComponent();
                        }));
                        cardBuilder.CloseComponent();
                    }));
                    columnBuilder.CloseComponent();
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The alert sits outside the row, so it is rendered even while the loading spinner
            // replaces the column. Its reference can therefore be captured during any render.
            builder.OpenComponent<Blazorise.Alert>(213);
            builder.AddAttribute(214, "Color", Color.Danger);
            builder.AddAttribute(215, "ChildContent", (RenderFragment)(alertBuilder =>
            {
                alertBuilder.OpenComponent<AlertDescription>(216);
                alertBuilder.AddAttribute(217, "ChildContent", (RenderFragment)(descriptionBuilder =>
                {
                    descriptionBuilder.AddMarkupContent(218, "\n        An Error Occurred\n    ");
                }));
                alertBuilder.AddComponentReferenceCapture(219, value => notificationAlertDescription = (AlertDescription)value);
                alertBuilder.CloseComponent();
                alertBuilder.OpenComponent<AlertMessage>(221);
                alertBuilder.AddAttribute(222, "ChildContent", (RenderFragment)(messageBuilder =>
                {
                    // Reads alertmessage each time the alert renders, so the message shown is
                    // always the latest value.
                    messageBuilder.AddContent(223, alertmessage);
                }));
                alertBuilder.CloseComponent();
                alertBuilder.OpenComponent<CloseButton>(225);
                alertBuilder.CloseComponent();
            }));
            // Any handler that runs after the first render can call Show through this reference.
            builder.AddComponentReferenceCapture(226, value => notificationAlert = (Blazorise.Alert)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses seven consecutive sequence numbers starting at the base it is given. Callers pass 4
        /// and 58, whose ranges end just before the next fixed numbers (11 and 65), so the frames
        /// never collide.
        /// </summary>
        private void RenderLoader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "loader");
            builder.OpenComponent<SpinKit>(sequence + 2);
            builder.AddAttribute(sequence + 3, "Type", SpinKitType.CircleFade);
            builder.AddAttribute(sequence + 4, "Centered", true);
            builder.AddAttribute(sequence + 5, "Size", "100px");
            builder.AddAttribute(sequence + 6, "Color", "#0288d1");
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Lays out the from and to date pickers, the user autocomplete and the Search button in
        /// one horizontal field. None of these controls starts a query by itself except typing in
        /// the autocomplete; the table is reloaded only by Search or after a successful Add.
        /// </summary>
        private void RenderSearchHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Field>(17);
            builder.AddAttribute(18, "Horizontal", true);
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<FieldBody>(20);
                fieldBuilder.AddAttribute(21, "ColumnSize", ColumnSize.Is3.OnTablet.Is3.OnDesktop);
                fieldBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(fromBuilder =>
                {
                    fromBuilder.OpenComponent<DatePicker<DateTime>>(23);
                    fromBuilder.AddAttribute(24, "Date", fromDate);
                    // OnFromDateChanged stores the date and empties the table. The user has to
                    // press Search again to see rows for the new range.
                    fromBuilder.AddAttribute(25, "DateChanged", EventCallback.Factory.Create<DateTime>(this, OnFromDateChanged));
                    fromBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();

                fieldBuilder.OpenComponent<FieldBody>(27);
                fieldBuilder.AddAttribute(28, "ColumnSize", ColumnSize.Is3.OnTablet.Is3.OnDesktop);
                fieldBuilder.AddAttribute(29, "ChildContent", (RenderFragment)(toBuilder =>
                {
                    toBuilder.OpenComponent<DatePicker<DateTime>>(30);
                    toBuilder.AddAttribute(31, "Date", toDate);
                    toBuilder.AddAttribute(32, "DateChanged", EventCallback.Factory.Create<DateTime>(this, OnToDateChanged));
                    toBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();

                fieldBuilder.OpenComponent<FieldBody>(34);
                fieldBuilder.AddAttribute(35, "ColumnSize", ColumnSize.Is3.OnTablet.Is5.OnDesktop);
                fieldBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(userBuilder =>
                {
                    userBuilder.OpenComponent<Autocomplete<UserViewModel, string>>(37);
                    userBuilder.AddAttribute(38, "Data", (IEnumerable<UserViewModel>)users);
                    // Each entry's text is Name Surname(AD), and AD was already built in
                    // OnUserInputChanged as "Name Surname (ADId)". For Name N, Surname S and ADId
                    // 7 the entry therefore reads "N S(N S (7))".
                    userBuilder.AddAttribute(39, "TextField", (Func<UserViewModel, string>)(item => item.Name + " " + item.Surname + "(" + item.AD + ")"));
                    // The selected value is the user's _id, which UserSearchHandler stores in
                    // userId.
                    userBuilder.AddAttribute(40, "ValueField", (Func<UserViewModel, string>)(item => item._id));
                    userBuilder.AddAttribute(41, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, UserSearchHandler));
                    // Every keystroke raises oninput, which reloads users from the server. The
                    // Contains filter then narrows that list on the client.
                    userBuilder.AddAttribute(42, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnUserInputChanged));
                    userBuilder.AddAttribute(43, "Filter", AutocompleteFilter.Contains);
                    // The validator checks the typed or selected value against users, and it also
                    // drives disableButton.
                    userBuilder.AddAttribute(44, "Validator", (Action<ValidatorEventArgs>)IsValidUserValue);
                    userBuilder.AddAttribute(45, "Placeholder", "Select user");
                    userBuilder.AddAttribute(46, "SelectedText", selectedUserAutoCompleteText);
                    // Keeps the shown text in selectedUserAutoCompleteText, so the autocomplete
                    // still shows it when the component re-renders.
                    userBuilder.AddAttribute(47, "SelectedTextChanged", EventCallback.Factory.Create<string>(this, value => selectedUserAutoCompleteText = value));
                    userBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();

                fieldBuilder.OpenComponent<FieldBody>(49);
                fieldBuilder.AddAttribute(50, "ColumnSize", ColumnSize.Is3.OnTablet.Is1.OnDesktop);
                fieldBuilder.AddAttribute(51, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<Button>(52);
                    buttonBuilder.AddAttribute(53, "Color", Color.Primary);
                    buttonBuilder.AddAttribute(54, "Disabled", disableButton);
                    // Clicking Search runs UserAttendance, which is skipped unless validation
                    // passes.
                    buttonBuilder.AddAttribute(55, "Clicked", EventCallback.Factory.Create(this, UserAttendance));
                    buttonBuilder.AddAttribute(56, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(57, "Search")));
                    buttonBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a header row with six columns. Below it comes the new-record row, only once a
        /// user is selected, and then one row per loaded record. Rows inside the loop reuse the
        /// same sequence numbers and are matched by their position in the list.
        /// </summary>
        private void RenderAttendanceTable(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Table>(73);
            builder.AddAttribute(74, "Bordered", true);
            builder.AddAttribute(75, "Narrow", true);
            builder.AddAttribute(76, "ChildContent", (RenderFragment)(tableBuilder =>
            {
                tableBuilder.OpenComponent<TableHeader>(77);
                tableBuilder.AddAttribute(78, "ThemeContrast", ThemeContrast.Light);
                tableBuilder.AddAttribute(79, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenComponent<TableRow>(80);
                    headerBuilder.AddAttribute(81, "ChildContent", (RenderFragment)(headerRowBuilder =>
                    {
                        // Header cells take three sequence numbers each (base, +1, +2), so their
                        // bases are spaced four apart.
                        RenderHeaderCell(headerRowBuilder, 82, "Date");
                        RenderHeaderCell(headerRowBuilder, 86, "Type");
                        RenderHeaderCell(headerRowBuilder, 90, "Time");
                        RenderHeaderCell(headerRowBuilder, 94, "Notes");
                        RenderHeaderCell(headerRowBuilder, 98, "Status");
                        RenderHeaderCell(headerRowBuilder, 102, "Action");
                    }));
                    headerBuilder.CloseComponent();
                }));
                tableBuilder.CloseComponent();

                tableBuilder.OpenComponent<TableBody>(106);
                tableBuilder.AddAttribute(107, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    // The add row needs a selected user, because OnAdd writes userId into the new
                    // record and looks that user up in users.
                    if (!string.IsNullOrEmpty(userId))
                    {
                        bodyBuilder.OpenComponent<TableRow>(108);
                        bodyBuilder.AddAttribute(109, "ChildContent", (RenderFragment)RenderNewAttendanceRow);
                        bodyBuilder.CloseComponent();
                    }
                    if (attendanceRegisterViewModel.Any())
                    {
                        foreach (var item in attendanceRegisterViewModel)
                        {
                            bodyBuilder.OpenComponent<TableRow>(162);
                            bodyBuilder.AddAttribute(163, "ChildContent", (RenderFragment)(rowBuilder => RenderAttendanceRow(rowBuilder, item)));
                            bodyBuilder.CloseComponent();
                        }
                    }
                }));
                tableBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses the numbers sequence, sequence + 1 and sequence + 2 for the cell, its content
        /// attribute and its text.
        /// </summary>
        private static void RenderHeaderCell(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenComponent<TableHeaderCell>(sequence);
            builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(sequence + 2, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared by the new-record row and by every record row, so all dropdowns list the same
        /// options. They appear in the order loaded during initialization, with the blank item
        /// first.
        /// </summary>
        private void RenderAttendanceTypeItems(RenderTreeBuilder builder)
        {
            foreach (var attendanceType in attendanceTypes)
            {
                builder.OpenComponent<SelectItem<string>>(128);
                builder.AddAttribute(129, "Value", attendanceType.Value);
                builder.AddAttribute(130, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(131, attendanceType.Text)));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Binds directly to the attendanceRegister field, so date, type, time and notes edits are
        /// written into it as they happen. The fifth cell is left empty where record rows show
        /// their status, and Add hands that same instance to OnAdd.
        /// </summary>
        private void RenderNewAttendanceRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TableRowCell>(110);
            builder.AddAttribute(111, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<FieldLabel>(112);
                cellBuilder.AddAttribute(113, "ChildContent", (RenderFragment)(labelBuilder =>
                {
                    labelBuilder.OpenComponent<FieldBody>(114);
                    labelBuilder.AddAttribute(115, "ColumnSize", ColumnSize.Is3.OnTablet.Is3.OnDesktop);
                    labelBuilder.AddAttribute(116, "ChildContent", (RenderFragment)(dateBuilder =>
                    {
                        dateBuilder.OpenComponent<DatePicker<DateTime>>(117);
                        dateBuilder.AddAttribute(118, "Date", addDate);
                        dateBuilder.AddAttribute(119, "DateChanged", EventCallback.Factory.Create<DateTime>(this, OnAddDateChanged));
                        dateBuilder.CloseComponent();
                    }));
                    labelBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(121);
            builder.AddAttribute(122, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Select<string>>(123);
                cellBuilder.AddAttribute(124, "Style", "width:150px");
                cellBuilder.AddAttribute(125, "SelectedValue", attendanceRegister.AttendanceTypeId);
                cellBuilder.AddAttribute(126, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value =>
                {
                    attendanceRegister.AttendanceTypeId = value;
                    // Choosing a type stores it and enables Add. Unlike record rows, this does not
                    // fill in a default time.
                    EnableSaveButton(value);
                }));
                cellBuilder.AddAttribute(127, "ChildContent", (RenderFragment)RenderAttendanceTypeItems);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(133);
            builder.AddAttribute(134, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<TimeEdit<TimeSpan?>>(135);
                cellBuilder.AddAttribute(136, "Step", 0);
                // Focusing the time editor also enables Add, so a record can be added with a time
                // but with no type selected.
                cellBuilder.AddAttribute(137, "OnFocus", EventCallback.Factory.Create<FocusEventArgs>(this, e => EnableSaveButton("")));
                cellBuilder.AddAttribute(138, "Time", attendanceRegister.AttendanceTime);
                cellBuilder.AddAttribute(139, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => attendanceRegister.AttendanceTime = value));
                // The expression tells the surrounding Validations which model field this editor
                // is bound to.
                cellBuilder.AddAttribute(140, "TimeExpression", (Expression<Func<TimeSpan?>>)(() => attendanceRegister.AttendanceTime));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(142);
            builder.AddAttribute(143, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Tooltip>(144);
                cellBuilder.AddAttribute(145, "Text", attendanceRegister.Notes);
                cellBuilder.AddAttribute(146, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<TextEdit>(147);
                    tooltipBuilder.AddAttribute(148, "Text", attendanceRegister.Notes);
                    tooltipBuilder.AddAttribute(149, "TextChanged", EventCallback.Factory.Create<string>(this, value => attendanceRegister.Notes = value));
                    tooltipBuilder.AddAttribute(150, "TextExpression", (Expression<Func<string>>)(() => attendanceRegister.Notes));
                    tooltipBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(152);
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(154);
            builder.AddAttribute(155, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Button>(156);
                cellBuilder.AddAttribute(157, "Color", Color.Success);
                cellBuilder.AddAttribute(158, "Disabled", disableSaveButton);
                // The lambda reads the attendanceRegister field when clicked, so it always passes
                // the current instance, including the fresh one created after a successful add.
                cellBuilder.AddAttribute(159, "Clicked", EventCallback.Factory.Create(this, async () => await OnAdd(attendanceRegister)));
                cellBuilder.AddAttribute(160, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(161, "Add")));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Every cell binds to the given item, so edits change that object inside
        /// attendanceRegisterViewModel in memory only. Nothing is sent to the server until Update
        /// calls OnSubmit with the item.
        /// </summary>
        private void RenderAttendanceRow(RenderTreeBuilder builder, AttendanceRegisterViewModel item)
        {
            builder.OpenComponent<TableRowCell>(164);
            builder.AddAttribute(165, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<FieldLabel>(166);
                cellBuilder.AddAttribute(167, "ChildContent", (RenderFragment)(labelBuilder =>
                {
                    // Shows the record's short date, or nothing when AttendanceDate is null.
                    labelBuilder.AddContent(168, item.AttendanceDate?.ToShortDateString());
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(170);
            builder.AddAttribute(171, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Select<string>>(172);
                cellBuilder.AddAttribute(173, "SelectedValue", item.AttendanceTypeId);
                cellBuilder.AddAttribute(174, "Style", "width:150px");
                // A type change goes through OnAttendanceTypeChanged, which may also set or clear
                // the row's time.
                cellBuilder.AddAttribute(175, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => OnAttendanceTypeChanged(item, value)));
                cellBuilder.AddAttribute(176, "ChildContent", (RenderFragment)RenderAttendanceTypeItems);
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(182);
            builder.AddAttribute(183, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<TimeEdit<TimeSpan?>>(184);
                cellBuilder.AddAttribute(185, "Step", 0);
                cellBuilder.AddAttribute(186, "Time", item.AttendanceTime);
                cellBuilder.AddAttribute(187, "TimeChanged", EventCallback.Factory.Create<TimeSpan?>(this, value => item.AttendanceTime = value));
                cellBuilder.AddAttribute(188, "TimeExpression", (Expression<Func<TimeSpan?>>)(() => item.AttendanceTime));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(190);
            builder.AddAttribute(191, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Tooltip>(192);
                cellBuilder.AddAttribute(193, "Text", item.Notes);
                cellBuilder.AddAttribute(194, "ChildContent", (RenderFragment)(tooltipBuilder =>
                {
                    tooltipBuilder.OpenComponent<TextEdit>(195);
                    tooltipBuilder.AddAttribute(196, "Text", item.Notes);
                    tooltipBuilder.AddAttribute(197, "TextChanged", EventCallback.Factory.Create<string>(this, value => item.Notes = value));
                    tooltipBuilder.AddAttribute(198, "TextExpression", (Expression<Func<string>>)(() => item.Notes));
                    tooltipBuilder.CloseComponent();
                }));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(200);
            builder.AddAttribute(201, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                // Computed on every render from the two user id fields, so it reflects OnSubmit's
                // changes as soon as the component re-renders.
                cellBuilder.AddContent(202, GetStatusText(item));
            }));
            builder.CloseComponent();

            builder.OpenComponent<TableRowCell>(204);
            builder.AddAttribute(205, "ChildContent", (RenderFragment)(cellBuilder =>
            {
                cellBuilder.OpenComponent<Button>(206);
                cellBuilder.AddAttribute(207, "Color", Color.Success);
                cellBuilder.AddAttribute(208, "Clicked", EventCallback.Factory.Create(this, async () => await OnSubmit(item)));
                cellBuilder.AddAttribute(209, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(210, "Update")));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Combines two independent flags. The first branch always leaves status non-empty, so the
        /// second part always appends with a slash. The result is one of four strings; for example,
        /// a row with no verifier but with a completer gives "Verification Pending/Completed".
        /// </summary>
        private static string GetStatusText(AttendanceRegisterViewModel item)
        {
            string status = string.Empty;
            if (string.IsNullOrEmpty(item.VerifiedByUserId))
            {
                status = "Verification Pending";
            }
            else
            {
                status = "Verified";
            }
            if (string.IsNullOrEmpty(item.CompletedByUserId))
            {
                status = string.IsNullOrEmpty(status) ? "Completion Pending" : status + "/Completion Pending";
            }
            else
            {
                status = string.IsNullOrEmpty(status) ? "Completed" : status + "/Completed";
            }
            return status;
        }

        /// <summary>
        /// Clearing the type also clears the time. Picking a type for a row that has no time fills
        /// in the current UTC time plus two hours, cut to whole minutes: 13:47:30 UTC becomes
        /// 15:47, and 23:30 UTC wraps to 01:30 because only TimeOfDay is used. A time that is
        /// already set is kept.
        /// </summary>
        private void OnAttendanceTypeChanged(AttendanceRegisterViewModel item, string value)
        {
            item.AttendanceTypeId = value;
            if (string.IsNullOrEmpty(value))
            {
                item.AttendanceTime = null;
            }
            else if (!item.AttendanceTime.HasValue)
            {
                item.AttendanceTime = new TimeSpan(DateTime.UtcNow.AddHours(2).TimeOfDay.Hours, DateTime.UtcNow.AddHours(2).TimeOfDay.Minutes, 0);
                // Re-renders only when a time was filled in, so the new value appears in the time
                // editor straight away.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Loads the current user, the role's configuration and, for admins, the attendance types.
        /// The alert may not have been captured yet while this runs, so messages set here can be
        /// shown later by OnAfterRenderAsync.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            pageLoadProgressVisible = true;
            // Initialize is called only when no user id is loaded yet. The user is checked again
            // afterwards, and a missing id ends setup with "User not found".
            if (string.IsNullOrEmpty(AccountService.User?._id))
            {
                await AccountService.Initialize();
            }
            if (AccountService.User == null || string.IsNullOrEmpty(AccountService.User._id))
            {
                alertmessage = "User not found";
                pageLoadProgressVisible = false;
            }
            else
            {
                await GetAttendanceConfig();
                // Lowercasing each feature makes the match on "admin" case-insensitive. If
                // GetAttendanceConfig left attendanceConfiguration null, the ?. yields null and
                // the == true comparison treats the user as not an admin.
                if (attendanceConfiguration?.Features.Any(x => x.ToLower() == "admin") == true)
                {
                    adminFeature = true;
                    string query = "{\"Active\":true}";
                    pageLoadProgressVisible = true;
                    // Only the first page of up to 1000 active types is loaded.
                    var response = await Client.SearchWithMongoQueryAsync("AttendanceType", 1, 1000, query);
                    pageLoadProgressVisible = false;
                    if (response.StatusCode != (int)ApiStatusCode.Status200OK)
                    {
                        alertmessage = response.Result.Message;
                    }
                    else
                    {
                        var attendanceTypeResult = JsonConvert.DeserializeObject<List<AttendanceTypeViewModel>>(response.Result.Result.ToString());
                        // The blank option, whose value is null, is added only when at least one
                        // type exists, and it goes first so a row can show no type. The list is
                        // appended to rather than rebuilt, which relies on initialization running
                        // once per component instance.
                        if (attendanceTypeResult.Any())
                        {
                            this.attendanceTypes.Add(new SelectViewModel { Text = "", Value = null });
                            foreach (var item in attendanceTypeResult)
                            {
                                this.attendanceTypes.Add(new SelectViewModel { Text = item.Description, Value = item._id });
                            }
                        }
                    }
                }
                else
                {
                    pageLoadProgressVisible = false;
                    adminFeature = false;
                    alertmessage = "User is not configured to access report.";
                    // The alert reference may still be null at this point, hence the ?.;
                    // OnAfterRenderAsync shows a message that is pending on first render.
                    notificationAlert?.Show();
                }
            }

        }



        /// <summary>
        /// Loads the active configurations for the current user's role. When several match, the
        /// last one returned is used. A failed call only sets alertmessage and leaves the previous
        /// configuration in place, while an empty result sets attendanceConfiguration to null and
        /// sets its own message.
        /// </summary>
        private async Task GetAttendanceConfig()
        {
            string query = "{\"Active\":true,\"RoleId\": \"" + AccountService.User.RoleId + "\"}";
            pageProgressVisible = true;
            var response =
                await Client.SearchWithMongoQueryAsync("AttendanceConfiguration",
                    1, 1000, query);
            pageProgressVisible = false;
            if (response.StatusCode != (int)ApiStatusCode.Status200OK)
            {
                alertmessage = response.Result.Message;
            }
            else
            {
                var result = JsonConvert.DeserializeObject<List<AttendanceConfigurationViewModel>>(response.Result.Result.ToString());
                this.attendanceConfiguration = result.LastOrDefault();

                if (attendanceConfiguration == null || string.IsNullOrEmpty(attendanceConfiguration._id))
                {
                    alertmessage = "User is not configured to UPSERT Attendance";
                }

            }
        }

        /// <summary>
        /// Passes only when the value is a non-empty id that is found in users, and it sets
        /// disableButton to match; this is how the Search button becomes enabled. With an empty
        /// users list the status is not touched and disableButton keeps its last value.
        /// </summary>
        void IsValidUserValue(ValidatorEventArgs e)
        {
            if (users.Any())
            {
                e.Status = !string.IsNullOrEmpty(e.Value?.ToString()) && users.Any(x => x._id == e.Value.ToString()) ? ValidationStatus.Success : ValidationStatus.Error;
                if (e.Status == ValidationStatus.Error)
                {
                    e.ErrorText = "Select User";
                    disableButton = true;
                }
                else
                {
                    disableButton = false;
                    e.ErrorText = "OK";
                }
            }
        }

        /// <summary>
        /// A new selection empties the table, and the data for it loads only when Search is
        /// pressed.
        /// </summary>
        void UserSearchHandler(string newValue)
        {
            userId = newValue;
            attendanceRegisterViewModel.Clear();
            StateHasChanged();
        }

        /// <summary>
        /// Reloads the table for userId and the chosen dates. It first fetches the user record to
        /// confirm it exists. It then searches active register entries whose AttendanceDate lies
        /// between the two dates inclusive and sorts them newest first. If the user record parses
        /// to null, the table stays empty and no message is shown.
        /// </summary>
        private async Task UserAttendance()
        {
            try
            {
                if (validations.ValidateAll())
                {
                    // A new list replaces the old one before any call is made, so a failure leaves
                    // the table empty rather than showing stale rows.
                    attendanceRegisterViewModel = new List<AttendanceRegisterViewModel>();
                    var query = "{\"Active\":true,\"_id\": \"" + userId + "\"}";
                    pageProgressVisible = true;
                    var response = await Client.GetModuleAsync("User", userId);
                    if (response.StatusCode != (int)ApiStatusCode.Status200OK)
                    {
                        pageProgressVisible = false;
                        alertmessage = response.Result.Message;
                        notificationAlert.Show();
                        return;
                    }

                    var userResult = JsonConvert.DeserializeObject<UserViewModel>(response.Result.Result.ToString());
                    if (userResult != null)
                    {
                        // Both bounds are cut to their date part and formatted yyyy-MM-dd. Picking
                        // the same day for both pickers therefore sends $gte and $lte on the same
                        // date.
                        query = "{\"AttendanceDate\":{ $gte: ISODate(\"" + fromDate.Date.ToString("yyyy-MM-dd") + "\"), $lte: ISODate(\"" + toDate.Date.ToString("yyyy-MM-dd") + "\")}, \"Active\":true,\"UserId\":\"" + userId + "\"}";
                        var attendanceResponse =
                            await Client.SearchWithMongoQueryAsync(
                                "AttendanceRegister", 1, 1000, query);
                        if (attendanceResponse.StatusCode != (int)ApiStatusCode.Status200OK)
                        {
                            pageProgressVisible = false;
                            alertmessage = attendanceResponse.Result.Message;
                            notificationAlert.Show();
                        }
                        else
                        {
                            var attendanceResult =
                                JsonConvert.DeserializeObject<List<AttendanceRegisterViewModel>>(attendanceResponse.Result
                                    .Result.ToString());
                            // An empty result leaves the list empty and reports "No Data Found"
                            // through the alert.
                            if (attendanceResult.Any())
                            {
                                attendanceRegisterViewModel =
                                    attendanceResult.OrderByDescending(x => x.AttendanceDate).ToList();
                            }
                            else
                            {
                                pageProgressVisible = false;
                                alertmessage = "No Data Found";
                                notificationAlert.Show();
                            }
                        }

                    }
                    // Also reached when the user record parses to null, so the spinner is hidden
                    // on that path too.
                    pageProgressVisible = false;
                }

            }
            catch (Exception ex)
            {
                pageProgressVisible = false;
                alertmessage = ex.Message;
                notificationAlert.Show();
            }
        }

        /// <summary>
        /// Saving a row marks it as verified and completed by the current user when those fields
        /// are empty. It then sends every public property of the model as a dictionary: an update
        /// when the row has an _id, otherwise a create. The row is changed in memory before the
        /// call, so if the call fails it still shows the new status. The table is not reloaded
        /// afterwards.
        /// </summary>
        private async Task OnSubmit(AttendanceRegisterViewModel model)
        {
            try
            {
                pageProgressVisible = true;
                if (string.IsNullOrEmpty(model.VerifiedByUserId))
                {
                    model.VerifiedByUserId = AccountService.User._id;
                    model.UpdatedDate = DateTime.Now;
                }

                if (string.IsNullOrEmpty(model.CompletedByUserId))
                {
                    model.CompletedByUserId = AccountService.User._id;
                    model.UpdatedDate = DateTime.Now;
                }
                SwaggerResponse<GenericResponse> response;
                if (!string.IsNullOrEmpty(model._id))
                {
                    model.UpdatedDate = DateTime.Now;
                    model.UpdatedBy = AccountService.User._id;
                    // Keys are the view model's property names as declared, and null values are
                    // included.
                    var dictionary = model.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .ToDictionary(prop => prop.Name, prop => prop.GetValue(model, null));

                    response = await Client.UpdateModuleCollectionAsync(
                        "AttendanceRegister", model._id, dictionary);
                }
                else
                {
                    model.CreateDate = DateTime.Now;
                    model.CreatedBy = AccountService.User._id;
                    var dictionary = model.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .ToDictionary(prop => prop.Name, prop => prop.GetValue(model, null));
                    response = await Client.CreateModuleCollectionAsync(
                        "AttendanceRegister", dictionary);

                }


                // Only a non-200 status is reported; a successful save gives no message.
                if (response.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = response.Result.Message;
                    notificationAlert.Show();

                }

                pageProgressVisible = false;
            }
            catch (Exception ex)
            {
                pageProgressVisible = false;
                alertmessage = ex.Message;
                notificationAlert.Show();
            }

        }

        /// <summary>
        /// Stores the start date and empties the table, so old rows disappear until the next
        /// search.
        /// </summary>
        private void OnFromDateChanged(DateTime date)
        {
            fromDate = date;
            attendanceRegisterViewModel.Clear();
            StateHasChanged();
        }

        /// <summary>
        /// Stores the end date and empties the table in the same way.
        /// </summary>
        private void OnToDateChanged(DateTime date)
        {
            toDate = date;
            attendanceRegisterViewModel.Clear();
            StateHasChanged();
        }
        /// <summary>
        /// Only the new-record row uses this date. Changing it does not clear the loaded rows.
        /// </summary>
        private void OnAddDateChanged(DateTime date)
        {
            addDate = date;
            StateHasChanged();
        }

        /// <summary>
        /// Adds a record for userId on addDate, but only when none exists for that user and date.
        /// It refuses duplicates found by an exact AttendanceDate match, and copies role, region,
        /// manager, campaign and user type from the selected entry in users. It stamps the current
        /// user as creator, verifier and completer, posts the record, and then reruns
        /// UserAttendance to refresh the table. The work is done on the attendanceRegister field.
        /// </summary>
        private async Task OnAdd(AttendanceRegisterViewModel attendanceRegisterViewModel)
        {
            try
            {
                // Matches the date exactly, with the time of day dropped, so a record stored at
                // another time on the same day is not caught by this check.
                string query =
                    "{\"AttendanceDate\":ISODate(\"" + addDate.Date.ToString("yyyy-MM-dd") + "\"), \"Active\":true,\"UserId\":\"" + userId + "\"}";
                pageProgressVisible = true;
                var attendanceResponse =
                    await Client.SearchWithMongoQueryAsync(
                        "AttendanceRegister", 1, 1000, query);
                pageProgressVisible = false;
                if (attendanceResponse.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = attendanceResponse.Result.Message;
                    notificationAlert.Show();
                    return;
                }

                var attendanceResult =
                    JsonConvert.DeserializeObject<List<AttendanceRegisterViewModel>>(attendanceResponse.Result
                        .Result.ToString());
                if (attendanceResult.Any())
                {
                    alertmessage =
                        "Attendance cannot be added as the attendance for the user already exists.";
                    notificationAlert.Show();
                    return;
                }

                // users holds only the latest autocomplete results. If the list was reloaded
                // without the selected user, the add stops with "Select User".
                UserViewModel result = users.FirstOrDefault(x => x._id == userId);
                if (result == null)
                {
                    alertmessage = "Select User";
                    notificationAlert.Show();
                    return;
                }
                // Only today's date is given DateTimeKind.Utc; any other date keeps the Kind that
                // addDate carries.
                attendanceRegister.AttendanceDate = DateTime.Today.Date == addDate.Date ? DateTime.SpecifyKind(addDate.Date, DateTimeKind.Utc) : addDate.Date;
                attendanceRegister.UserId = userId;
                attendanceRegister.CreatedBy = AccountService.User._id;
                attendanceRegister.CreateDate = DateTime.Now;
                attendanceRegister.VerifiedByUserId = AccountService.User._id;
                attendanceRegister.VerifiedDateTime = DateTime.Now;
                attendanceRegister.CompletedByUserId = AccountService.User._id;
                attendanceRegister.RoleId = result.RoleId;
                attendanceRegister.RegionId = result.RegionId;
                attendanceRegister.ManagerUserId = result.ManagerUserId;
                attendanceRegister.CampaignId = result.CampaignId;
                attendanceRegister.UserTypeId = result.UserTypeId;
                var dictionary = attendanceRegister.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                                        .ToDictionary(prop => prop.Name, prop => prop.GetValue(attendanceRegister, null));
                pageProgressVisible = true;
                var response = await Client.CreateModuleCollectionAsync(
                                    "AttendanceRegister", dictionary);
                pageProgressVisible = false;
                if (response.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = response.Result.Message;
                    notificationAlert.Show();
                    return;
                }
                // The fresh instance clears the add row's inputs. UserAttendance then reloads the
                // rows and must pass validation again to do so.
                attendanceRegister = new AttendanceRegisterViewModel();
                await UserAttendance();
            }
            catch (Exception ex)
            {
                pageProgressVisible = false;
                alertmessage = ex.Message;
                notificationAlert.Show();
            }
        }

        /// <summary>
        /// Re-renders only when the flag actually changes, so repeated focus events do nothing
        /// after the first.
        /// </summary>
        private void EnableSaveButton(string text)
        {
            if (disableSaveButton)
            {
                disableSaveButton = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// On the first render the alert reference has been captured, so a message set during
        /// initialization is shown here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender && !string.IsNullOrEmpty(alertmessage))
            {
                await Task.Run(() =>
                {
                    notificationAlert.Show();
                });
            }
        }

        /// <summary>
        /// Escapes the typed text for regex and then JSON-encodes it with its quotes, so characters
        /// like '.' or '"' are matched literally. Typing a.b gives the regex .*a\.b.*, which is
        /// written into the query as the JSON string ".*a\\.b.*".
        /// </summary>
        async Task OnUserInputChanged(ChangeEventArgs changeEventArgs)
        {
            string searchPattern = JsonConvert.ToString(".*" + Regex.Escape(changeEventArgs.Value?.ToString() ?? string.Empty) + ".*");
            // Matches active users whose Name, Surname or ADId contains the text, ignoring case
            // because of the "i" option.
            string query =
                   "{\"$or\": [{\"Name\": {\"$regex\": " + searchPattern + ",\"$options\" : \"i\"}}, {\"Surname\": {\"$regex\": " + searchPattern + ",\"$options\" : \"i\"}}, {\"ADId\": {\"$regex\": " + searchPattern + ",\"$options\" : \"i\"}}], \"Active\":true}";
            // The card spinner is shown around each keystroke's request.
            pageProgressVisible = true;
            var response = await Client.SearchWithMongoQueryAsync("User", 1, 1000, query);
            if (response.StatusCode != (int)ApiStatusCode.Status200OK)
            {
                alertmessage = response.Result.Message;
                notificationAlert.Show();
            }
            else
            {
                var result = JsonConvert.DeserializeObject<List<UserViewModel>>(response.Result.Result.ToString());
                // An empty result keeps the previous list, so the autocomplete still offers the
                // earlier matches.
                if (result.Any())
                {

                    // Copies each user and builds AD as "Name Surname (ADId)" for display in the
                    // autocomplete.
                    users = result.Select(x =>
                        new UserViewModel
                        {
                            _id = x._id,
                            ADId = x.ADId,
                            CampaignId = x.CampaignId,
                            Name = x.Name,
                            Surname = x.Surname,
                            RegionId = x.RegionId,
                            RoleId = x.RoleId,
                            UserTypeId = x.UserTypeId,
                            ManagerADId = x.ManagerADId,
                            ManagerUserId = x.ManagerUserId,
                            AD = x.Name + " " + x.Surname + " " + $"({x.ADId})"
                        }).ToList();
                }

            }
            pageProgressVisible = false;
        }
    }

}
