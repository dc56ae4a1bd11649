/*
 * A Blazor page, reached at /AttendanceType, that lists attendance types in a paged, searchable
 * table built with hand-written render tree code. On start it makes sure the account user is
 * loaded and fetches the attendance configuration for the user's role. It loads the first page
 * only when that configuration lists an "admin" feature; otherwise it shows an alert.
 * GetCollection builds a Mongo-style filter from the search box and the "Show deleted" check,
 * fetches one page and sets the Previous/Next flags, and OnDelete soft-deletes a row and reloads
 * from page 1. Errors reach the user through one shared Alert whose text is read from alertmessage
 * at render time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.JSInterop;
using Blazorise;
using Newtonsoft.Json;
using UserAttendanceApp.Constants;
using UserAttendanceApp.Services;
using UserAttendanceApp.ViewModel;
using Microsoft.AspNetCore.Authorization;

namespace UserAttendanceApp.Pages.AttendanceType
{
    [Authorize]
    [Route("/AttendanceType")]
    public class AttendanceType : ComponentBase
    {
        /// <summary>
        /// Filled by the reference capture in BuildRenderTree, so it is null until the first render
        /// has finished; OnInitializedAsync checks it for null before calling Show.
        /// </summary>
        private Alert notificationAlert;
        private AlertDescription notificationAlertDescription;
        /// <summary>
        /// GetCollection replaces this with an empty list before each request, so the table stays
        /// empty when a request fails or returns no rows.
        /// </summary>
        private List<AttendanceTypeViewModel> attendanceTypes = new List<AttendanceTypeViewModel>();
        /// <summary>
        /// The only variable text in the alert. Each error path sets it before calling Show,
        /// because the alert reads it when it renders. OnAfterRenderAsync also checks it on the
        /// first render.
        /// </summary>
        private string alertmessage = string.Empty;
        /// <summary>
        /// Page number sent to the server. 0 means no page has been requested yet;
        /// GetCollection(true) adds one before the request, so the first load asks for page 1.
        /// </summary>
        private int pageNo = 0;
        private int pageSize = 10;
        /// <summary>
        /// Taken from the last successful response. A failed request leaves the old count in place,
        /// and the paging flags are then worked out from it.
        /// </summary>
        private long totalCount = 0;
        /// <summary>
        /// While true, RenderPageContent draws only the spinner, so the search box, table and
        /// paging buttons are gone during a request.
        /// </summary>
        private bool pageProgressVisible = false;
        /// <summary>
        /// Both flags are passed as the HTML hidden attribute of the Previous and Next buttons and
        /// are recomputed at the end of every GetCollection call.
        /// </summary>
        private bool hidePrevious = false;
        private bool hideNext = false;
        /// <summary>
        /// Replaced by the last matching configuration in GetAttendanceTypeConfig. It becomes null
        /// when that search returns no items, which is why the feature check uses null-conditional
        /// access.
        /// </summary>
        private AttendanceConfigurationViewModel attendanceConfiguration = new AttendanceConfigurationViewModel();
        private Modal modalRef;
        private string searchText;
        /// <summary>
        /// When true, the filter asks for Active:false, so the list shows only deleted types, not
        /// deleted and active together.
        /// </summary>
        private bool showDeleted;
        /// <summary>
        /// Drives the Visibility of the whole card. When false, the card is still rendered but made
        /// invisible.
        /// </summary>
        private bool adminFeature;

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IAccountService AccountService { get; set; }

        [Inject]
        private ILocalStorageService LocalStorage { get; set; }

        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Every read and update on this page goes through this client. Each response carries a
        /// StatusCode and a Result holding Message, TotalCount and the payload.
        /// </summary>
        [Inject]
        private UserAttendanceApiServiceClient Client { get; set; }

        /// <summary>
        /// Builds three sibling parts: the layout row with the page content, the error alert, and
        /// the modal. Sequence numbers are literal constants per call site; Blazor's diff matches
        /// frames by them, so they must stay fixed across renders and never be computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Row>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<Column>(2);
                rowBuilder.AddAttribute(3, "ChildContent", (RenderFragment)RenderPageContent);
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            // The alert stays hidden until Show is called. Its body is re-rendered from
            // alertmessage, so the field has to be set before Show.
            builder.OpenComponent<Alert>(127);
            builder.AddAttribute(128, "Color", Color.Danger);
            builder.AddAttribute(129, "ChildContent", (RenderFragment)(alertBuilder =>
            {
                alertBuilder.OpenComponent<AlertDescription>(130);
                alertBuilder.AddAttribute(131, "ChildContent", (RenderFragment)(descriptionBuilder =>
                {
                    // Fixed heading text; the changing part of the message comes from the
                    // AlertMessage below.
                    descriptionBuilder.AddMarkupContent(132, "\n        An Error Occurred\n    ");
                }));
                alertBuilder.AddComponentReferenceCapture(133, value => notificationAlertDescription = (AlertDescription)value);
                alertBuilder.CloseComponent();
                alertBuilder.OpenComponent<AlertMessage>(135);
                alertBuilder.AddAttribute(136, "ChildContent", (RenderFragment)(messageBuilder =>
                {
                    // Reads the field at render time, so a message set after the last render
                    // appears only once the component renders again.
                    messageBuilder.AddContent(137, alertmessage);
                }));
                alertBuilder.CloseComponent();
                alertBuilder.OpenComponent<CloseButton>(139);
                alertBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(140, value => notificationAlert = (Alert)value);
            builder.CloseComponent();

            builder.OpenComponent<Modal>(142);
            builder.AddAttribute(143, "ChildContent", (RenderFragment)RenderDeleteModal);
            builder.AddComponentReferenceCapture(170, value => modalRef = (Modal)value);
            builder.CloseComponent();
        }

        private void RenderPageContent(RenderTreeBuilder builder)
        {
            // Return early so nothing else is drawn while a request runs; this branch uses
            // sequence numbers 4 to 10 and the card starts at 11.
            if (pageProgressVisible)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "loader");
                builder.OpenComponent<Blazorise.SpinKit.SpinKit>(6);
                builder.AddAttribute(7, "Type", Blazorise.SpinKit.SpinKitType.CircleFade);
                builder.AddAttribute(8, "Centered", true);
                builder.AddAttribute(9, "Size", "100px");
                builder.AddAttribute(10, "Color", "#0288d1");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenComponent<Card>(11);
            builder.AddAttribute(12, "Margin", Margin.Is4.OnY);
            // Users without the admin feature get an invisible card, but the alert explains why.
            builder.AddAttribute(13, "Visibility", adminFeature ? Visibility.Visible : Visibility.Invisible);
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<CardHeader>(15);
                cardBuilder.AddAttribute(16, "ChildContent", (RenderFragment)RenderCardHeader);
                cardBuilder.CloseComponent();
                cardBuilder.OpenComponent<CardBody>(30);
                cardBuilder.AddAttribute(31, "ChildContent", (RenderFragment)RenderCardBody);
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCardHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CardTitle>(17);
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(19, "Attendance Type Details");
            }));
            builder.CloseComponent();
            builder.OpenComponent<CardTitle>(21);
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenComponent<Button>(23);
                titleBuilder.AddAttribute(24, "Style", "float: right;");
                titleBuilder.AddAttribute(25, "Color", Color.Success);
                // Goes straight to the create page; this page does not reload or keep its state.
                titleBuilder.AddAttribute(26, "Clicked", EventCallback.Factory.Create(this, OnAddAttendanceType));
                titleBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(28, "Add Attendance Type");
                }));
                titleBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderCardBody(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Field>(32);
            builder.AddAttribute(33, "Horizontal", true);
            builder.AddAttribute(34, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<FieldBody>(35);
                fieldBuilder.AddAttribute(36, "ColumnSize", ColumnSize.IsFull.OnTablet.Is4.OnDesktop);
                fieldBuilder.AddAttribute(37, "ChildContent", (RenderFragment)RenderSearchBox);
                fieldBuilder.CloseComponent();
                fieldBuilder.OpenComponent<FieldBody>(44);
                fieldBuilder.AddAttribute(45, "ColumnSize", ColumnSize.IsFull.OnTablet.Is2.OnDesktop);
                fieldBuilder.AddAttribute(46, "ChildContent", (RenderFragment)RenderShowDeletedCheck);
                fieldBuilder.CloseComponent();
                fieldBuilder.OpenComponent<FieldBody>(54);
                fieldBuilder.AddAttribute(55, "ColumnSize", ColumnSize.IsFull.OnTablet.Is2.OnDesktop);
                fieldBuilder.AddAttribute(56, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.OpenComponent<Button>(57);
                    bodyBuilder.AddAttribute(58, "Color", Color.Primary);
                    // The lambda returns GetCollection's task so the event callback awaits the
                    // whole load. Resetting pageNo first makes the next request page 1.
                    bodyBuilder.AddAttribute(59, "Clicked", EventCallback.Factory.Create(this, () => { pageNo = 0; return GetCollection(true); }));
                    bodyBuilder.AddAttribute(60, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(61, "Search");
                    }));
                    bodyBuilder.CloseComponent();
                }));
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Table>(63);
            builder.AddAttribute(64, "Bordered", true);
            builder.AddAttribute(65, "Narrow", true);
            builder.AddAttribute(66, "ChildContent", (RenderFragment)(tableBuilder =>
            {
                tableBuilder.OpenComponent<TableHeader>(67);
                tableBuilder.AddAttribute(68, "ThemeContrast", ThemeContrast.Light);
                tableBuilder.AddAttribute(69, "ChildContent", (RenderFragment)RenderTableHeader);
                tableBuilder.CloseComponent();
                tableBuilder.OpenComponent<TableBody>(84);
                tableBuilder.AddAttribute(85, "ChildContent", (RenderFragment)RenderTableBody);
                tableBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Button>(111);
            builder.AddAttribute(112, "Style", "float: left;");
            // Bound to the flag computed by GetCollection, so the button is hidden on the first
            // page and when everything fits on one page.
            builder.AddAttribute(113, "hidden", hidePrevious);
            builder.AddAttribute(114, "Color", Color.Dark);
            // Passing false steps back one page, but not below page 1.
            builder.AddAttribute(115, "Clicked", EventCallback.Factory.Create(this, () => GetCollection(false)));
            builder.AddAttribute(116, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(117, "Previous");
            }));
            builder.CloseComponent();

            builder.OpenComponent<Button>(119);
            builder.AddAttribute(120, "Style", "float: right;");
            builder.AddAttribute(121, "hidden", hideNext);
            builder.AddAttribute(122, "Color", Color.Dark);
            // Moves forward one page. hideNext keeps this button out of view once pageNo *
            // pageSize reaches totalCount.
            builder.AddAttribute(123, "Clicked", EventCallback.Factory.Create(this, () => GetCollection(true)));
            builder.AddAttribute(124, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.AddContent(125, "Next");
            }));
            builder.CloseComponent();
        }

        private void RenderSearchBox(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TextEdit>(38);
            builder.AddAttribute(39, "Placeholder", "Search Attendance Type");
            builder.AddAttribute(40, "Text", searchText);
            // Only updates the field. Typing never triggers a reload; the new text is used at the
            // next Search, Next or Previous.
            builder.AddAttribute(41, "TextChanged", EventCallback.Factory.Create<string>(this, value => searchText = value));
            // Gives Blazorise an expression that identifies the bound field, which its validation
            // and binding expect alongside Text and TextChanged.
            builder.AddAttribute(42, "TextExpression", (Expression<Func<string>>)(() => searchText));
            builder.CloseComponent();
        }

        private void RenderShowDeletedCheck(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Check<bool>>(47);
            builder.AddAttribute(48, "Checked", showDeleted);
            // Like the search text, changing the check does not reload the list until Search is
            // pressed.
            builder.AddAttribute(49, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => showDeleted = value));
            builder.AddAttribute(50, "CheckedExpression", (Expression<Func<bool>>)(() => showDeleted));
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(checkBuilder =>
            {
                checkBuilder.AddContent(52, "Show deleted");
            }));
            builder.CloseComponent();
        }

        private void RenderTableHeader(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TableRow>(70);
            builder.AddAttribute(71, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<TableHeaderCell>(72);
                rowBuilder.AddAttribute(73, "ChildContent", (RenderFragment)(cellBuilder =>
                {
                    cellBuilder.AddContent(74, "Short Code");
                }));
                rowBuilder.CloseComponent();
                rowBuilder.OpenComponent<TableHeaderCell>(76);
                rowBuilder.AddAttribute(77, "ChildContent", (RenderFragment)(cellBuilder =>
                {
                    cellBuilder.AddContent(78, "Attendance Type");
                }));
                rowBuilder.CloseComponent();
                rowBuilder.OpenComponent<TableHeaderCell>(80);
                rowBuilder.AddAttribute(81, "ChildContent", (RenderFragment)(cellBuilder =>
                {
                    cellBuilder.AddContent(82, "Actions");
                }));
                rowBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderTableBody(RenderTreeBuilder builder)
        {
            // An empty list renders no rows and no placeholder; the "No Data Found" message comes
            // from the alert instead.
            if (!attendanceTypes.Any())
            {
                return;
            }
            // Each iteration's lambdas capture their own item, so the Edit and Delete buttons in a
            // row act on that row's record.
            foreach (var item in attendanceTypes)
            {
                builder.OpenComponent<TableRow>(86);
                builder.AddAttribute(87, "ChildContent", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenComponent<TableRowCell>(88);
                    rowBuilder.AddAttribute(89, "ChildContent", (RenderFragment)(cellBuilder =>
                    {
                        cellBuilder.AddContent(90, item.ShortCode);
                    }));
                    rowBuilder.CloseComponent();
                    rowBuilder.OpenComponent<TableRowCell>(92);
                    rowBuilder.AddAttribute(93, "ChildContent", (RenderFragment)(cellBuilder =>
                    {
                        cellBuilder.AddContent(94, item.Description);
                    }));
                    rowBuilder.CloseComponent();
                    rowBuilder.OpenComponent<TableRowCell>(96);
                    rowBuilder.AddAttribute(97, "ColumnSpan", 2);
                    rowBuilder.AddAttribute(98, "ChildContent", (RenderFragment)(cellBuilder =>
                    {
                        cellBuilder.OpenComponent<Button>(99);
                        cellBuilder.AddAttribute(100, "Color", Color.Primary);
                        // Navigates with the record's _id; the edit page loads the record itself.
                        cellBuilder.AddAttribute(101, "Clicked", EventCallback.Factory.Create(this, () => OnEdit(item._id)));
                        cellBuilder.AddAttribute(102, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddContent(103, "Edit");
                        }));
                        cellBuilder.CloseComponent();
                        cellBuilder.OpenComponent<Button>(105);
                        cellBuilder.AddAttribute(106, "Color", Color.Danger);
                        // Delete acts at once on click, with no confirmation step in between.
                        cellBuilder.AddAttribute(107, "Clicked", EventCallback.Factory.Create(this, () => OnDelete(item)));
                        cellBuilder.AddAttribute(108, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.AddContent(109, " Delete");
                        }));
                        cellBuilder.CloseComponent();
                    }));
                    rowBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The modal has only fixed text. Its one interactive element, Close, calls HideModal
        /// through the captured modalRef.
        /// </summary>
        private void RenderDeleteModal(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalContent>(144);
            builder.AddAttribute(145, "Centered", true);
            builder.AddAttribute(146, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<ModalHeader>(147);
                contentBuilder.AddAttribute(148, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenComponent<ModalTitle>(149);
                    headerBuilder.AddAttribute(150, "ChildContent", (RenderFragment)(titleBuilder =>
                    {
                        titleBuilder.AddContent(151, "Attendance types cannot be deleted");
                    }));
                    headerBuilder.CloseComponent();
                    headerBuilder.OpenComponent<CloseButton>(153);
                    headerBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
                contentBuilder.OpenComponent<ModalBody>(155);
                contentBuilder.AddAttribute(156, "ChildContent", (RenderFragment)(bodyBuilder =>
                {
                    bodyBuilder.OpenComponent<Field>(157);
                    bodyBuilder.AddAttribute(158, "ChildContent", (RenderFragment)(fieldBuilder =>
                    {
                        fieldBuilder.OpenComponent<FieldLabel>(159);
                        fieldBuilder.AddAttribute(160, "ChildContent", (RenderFragment)(labelBuilder =>
                        {
                            labelBuilder.AddContent(161, "Attendance types is used.");
                        }));
                        fieldBuilder.CloseComponent();
                    }));
                    bodyBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
                contentBuilder.OpenComponent<ModalFooter>(163);
                contentBuilder.AddAttribute(164, "ChildContent", (RenderFragment)(footerBuilder =>
                {
                    footerBuilder.OpenComponent<Button>(165);
                    footerBuilder.AddAttribute(166, "Color", Color.Secondary);
                    footerBuilder.AddAttribute(167, "Clicked", EventCallback.Factory.Create(this, HideModal));
                    footerBuilder.AddAttribute(168, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.AddContent(169, "Close");
                    }));
                    footerBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Flow: make sure a user is loaded, load the role's configuration, then load page 1 only
        /// for admins. Each failure sets alertmessage and stops further loading.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Initialize is called only when no user id is present, so a user that is already
            // loaded is reused without another call.
            if (String.IsNullOrEmpty(AccountService.User?._id))
            {
                await AccountService.Initialize();
            }
            // Checked again because Initialize can finish without producing a user with an id.
            if (AccountService.User == null || string.IsNullOrEmpty(AccountService.User._id))
            {
                alertmessage = "User not found";
                pageProgressVisible = false;
                // Initialize may have awaited past the first render, whose OnAfterRenderAsync then
                // found no message.
                notificationAlert?.Show();
                return;
            }
            // If this request fails, attendanceConfiguration keeps its earlier value. The message
            // set there is then overwritten by the else branch below whenever that value lists no
            // admin feature.
            await GetAttendanceTypeConfig();
            // The comparison ignores case through ToLower, so Features ["Admin","Reports"] turns
            // on the admin view. "== true" is needed because the null-conditional chain yields
            // bool?, and a null configuration or null Features counts as not admin.
            if (attendanceConfiguration?.Features?.Any(x => x.ToLower() == "admin") == true)
            {
                adminFeature = true;
                await GetCollection(true);
            }
            else
            {
                pageProgressVisible = false;
                adminFeature = false;
                alertmessage = "User is not configured to access attendance type.";
                // If initialization finishes before the first render, the alert is not captured
                // yet; alertmessage is still set, so OnAfterRenderAsync shows it after the first
                // render.
                if(notificationAlert != null)
                {
                    notificationAlert.Show();
                }
            }
        }

        /// <summary>
        /// Only the first render matters here: by then the alert reference exists, so a message
        /// left by initialization can finally be shown.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                if (!string.IsNullOrEmpty(alertmessage))
                {
                    await Task.Run(() => notificationAlert.Show());
                }
            }
        }

        /// <summary>
        /// Loads one page of attendance types, moving forward when isNext is true and otherwise
        /// back one page, but never below page 1. pageNo starts at 0, so the first call with true
        /// requests page 1. The Search button resets pageNo to 0 first, so a new search starts at
        /// page 1. Previous passes false: on page 1 or 0 it reloads the same page, and on page 3 it
        /// loads page 2.
        /// </summary>
        private async Task GetCollection(bool isNext)
        {
            string filter;
            try
            {
                if (isNext)
                {
                    pageNo++;
                }
                else
                {
                    pageNo = pageNo <= 1 ? pageNo : --pageNo;
                }
                attendanceTypes = new List<AttendanceTypeViewModel>();
                // showDeleted false gives "Active":true, and true gives "Active":false.
                filter = $@"""Active"":{(!showDeleted).ToString().ToLower()}";

                if (!string.IsNullOrEmpty(searchText))
                {
                    // The text goes inside a /.../i regex literal (Mongo shell syntax, not strict
                    // JSON). Regex.Escape handles regex metacharacters but not the slash, so
                    // slashes are escaped separately. Example: "a/b.c" becomes "a\/b\.c", which
                    // gives "Description":/a\/b\.c/i, a case-insensitive substring match.
                    filter += @",""Description"":/" + Regex.Escape(searchText).Replace("/", @"\/") + "/i";
                }
                // Example of the final filter: {"Active":true,"Description":/x/i}.
                filter = "{" + filter + "}";

                // Set before the await. Blazor re-renders when the handler first yields, so the
                // spinner shows for the length of the request.
                pageProgressVisible = true;

                var response = await Client.SearchWithMongoQueryAsync("AttendanceType", pageNo, pageSize, filter);
                pageProgressVisible = false;
                if (response.StatusCode == (int)ApiStatusCode.Status200OK)
                {
                    totalCount = response.Result.TotalCount;
                    // The payload is turned back into text with ToString and then deserialized
                    // into view models.
                    var data = JsonConvert.DeserializeObject<List<AttendanceTypeViewModel>>(response.Result.Result.ToString());
                    // An empty page keeps the table empty and reports "No Data Found" through the
                    // alert.
                    if (data.Any())
                    {
                        attendanceTypes = data;
                    }
                    else
                    {
                        alertmessage = "No Data Found";
                        notificationAlert.Show();
                    }
                }
                else
                {
                    alertmessage = response.Result.Message;
                    notificationAlert.Show();
                }

                pageProgressVisible = false;

            }
            catch (Exception ex)
            {
                // Any exception from building the filter, the request or deserialization ends up
                // here. The paging flags below are still recomputed.
                alertmessage = ex.Message;
                notificationAlert.Show();
                pageProgressVisible = false;
            }
            // Example with totalCount 25 and pageSize 10: page 1 (10 < 25) takes the last branch,
            // which hides Previous only; page 2 (20 < 25) shows both; page 3 (30 >= 25) hides Next
            // only. With totalCount 8, page 1 gives 10 >= 8, so both buttons are hidden.
            if ((pageNo * pageSize) >= totalCount && pageNo <= 1)
            {
                hidePrevious = hideNext = true;
            }
            else if ((pageNo * pageSize) >= totalCount && pageNo > 1)
            {
                hidePrevious = false;
                hideNext = true;
            }
            else if ((pageNo * pageSize) < totalCount && pageNo > 1)
            {
                hidePrevious = false;
                hideNext = false;
            }
            else
            {
                hidePrevious = true;
                hideNext = false;
            }
            // Renders the new rows and button flags as soon as the load ends, even when the caller
            // still has code to run, as OnDelete does.
            StateHasChanged();
        }

        private async Task OnEdit(string id)
        {
            // forceLoad is false, so navigation stays client-side routing without a full page
            // reload.
            NavigationManager.NavigateTo($"/AttendanceType/Edit/{id}", false);
        }

        /// <summary>
        /// Soft delete: the row is marked inactive rather than removed. The model is changed in
        /// place before the request, so those changes stay on the object even if the update fails.
        /// </summary>
        private async Task OnDelete(AttendanceTypeViewModel model)
        {
            pageProgressVisible = true;
            model.Active = false;
            model.UpdatedDate = DateTime.Now;
            // Reflection copies every public property of the model's runtime type, including _id,
            // Active and UpdatedDate, into the update dictionary.
            var updates = model.GetType().GetProperties().ToDictionary(prop => prop.Name, prop => prop.GetValue(model, null));
            try
            {
                var response = await Client.UpdateModuleCollectionAsync("AttendanceType", model._id, updates);
                if (response.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    alertmessage = response.Result.Message;
                    notificationAlert.Show();
                }
                else
                {
                    pageProgressVisible = false;
                    // Reloads from page 1. With "Show deleted" off, the now-inactive row no longer
                    // matches Active:true and disappears.
                    pageNo = 0;
                    await GetCollection(true);
                }
            }
            catch (Exception ex)
            {
                alertmessage = ex.Message;
                notificationAlert.Show();
            }
            // Runs on every path, so the spinner is cleared after a failed update as well.
            pageProgressVisible = false;
        }

        private async Task OnAddAttendanceType()
        {
            NavigationManager.NavigateTo("/AttendanceType/Create", false);
        }
        private void HideModal()
        {
            // modalRef is set only after the first render, so this works only once the page has
            // rendered.
            modalRef.Hide();
        }
        /// <summary>
        /// Requires AccountService.User to be non-null; OnInitializedAsync checks that first. On
        /// failure it sets alertmessage without showing it and leaves attendanceConfiguration
        /// unchanged.
        /// </summary>
        private async Task GetAttendanceTypeConfig()
        {
            // RoleId is placed inside the quoted JSON string exactly as it is, giving a filter
            // like {"Active":true,"RoleId": "<role>"}.
            var filter = @"{""Active"":true,""RoleId"": """ + AccountService.User.RoleId + @"""}";
            pageProgressVisible = true;
            // Asks for page 1 with up to 1000 items, so every active configuration for the role
            // should arrive in one response.
            var response = await Client.SearchWithMongoQueryAsync("AttendanceConfiguration", 1,1000, filter);
            pageProgressVisible = false;
            if (response.StatusCode != (int)ApiStatusCode.Status200OK)
            {
                alertmessage = response.Result.Message;
                return;
            }
            var data = JsonConvert.DeserializeObject<List<AttendanceConfigurationViewModel>>(response.Result.Result.ToString());
            // When several configurations match, the last one returned wins. An empty result makes
            // this null, which the caller treats as not admin.
            attendanceConfiguration = data.LastOrDefault();
        }
    }
}
