/*
 * Builds the application shell in code: a Blazorise layout with a dark collapsible side bar
 * holding a Forms dropdown of three page links, plus an inner layout with a fixed header bar
 * showing the brand and a LoginDisplay, and the routed page body below it. On initialization the
 * component subscribes to authentication state changes and also handles the current state at once.
 * Each authenticated state reads the preferred_username claim, looks that user up in the User
 * collection through the API client and hands the record and identity name to the account service.
 * If the lookup fails, finds no user or finds a terminated one, it alerts, signs out and navigates
 * to the logout route. Two visibility flags are read while rendering and written back by the bars'
 * VisibleChanged callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Blazorise;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using UserAttendanceApp.ViewModel;
using UserAttendanceApp.Services;
using UserAttendanceApp.Constants;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Newtonsoft.Json;
using Microsoft.JSInterop;
using System.Security.Claims;
using UserAttendanceCommon;

namespace UserAttendanceApp.Shared
{
    /// <summary>
    /// Layout component whose Body, the current page, is placed inside LayoutContent at the bottom
    /// of the render tree.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        IAccountService AccountService { get; set; }
        [Inject]
        private ILocalStorageService LocalStorage { get; set; }
        [Inject]
        private SignOutSessionStateManager SignOutManager { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        NavigationManager NavigationManager { get; set; }
        [Inject]
        UserAttendanceApiServiceClient Client { get; set; }

        /// <summary>
        /// Bound two-way to the header Bar's Visible parameter; starts true so the header shows on
        /// first render.
        /// </summary>
        private bool topbarVisible = true;

        /// <summary>
        /// Bound two-way to the Forms BarDropdown's Visible parameter, written back through its
        /// VisibleChanged callback.
        /// </summary>
        private bool uiElementsVisible = true;

        /// <summary>
        /// Set on every authentication state change; false when the user has no identity or is not
        /// authenticated.
        /// </summary>
        bool authenticated;

        /// <summary>
        /// The outer Layout has Sider enabled and two children, a LayoutSider and an inner Layout.
        /// Sequence numbers are unique literals from 0 to 78 across all nested fragments so the
        /// diff matches frames by position; any new element needs its own unused literal rather
        /// than a computed value.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Layout>(0);
            builder.AddAttribute(1, "Sider", true);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(layout =>
            {
                layout.OpenComponent<LayoutSider>(3);
                layout.AddAttribute(4, "ChildContent", (RenderFragment)(sider =>
                {
                    sider.OpenComponent<LayoutSiderContent>(5);
                    sider.AddAttribute(6, "ChildContent", (RenderFragment)(siderContent =>
                    {
                        // VerticalInline mode with Small collapse keeps a narrow bar when
                        // collapsed instead of hiding it.
                        siderContent.OpenComponent<Bar>(7);
                        siderContent.AddAttribute(8, "Breakpoint", Breakpoint.Desktop);
                        siderContent.AddAttribute(9, "NavigationBreakpoint", Breakpoint.Tablet);
                        siderContent.AddAttribute(10, "ThemeContrast", ThemeContrast.Dark);
                        siderContent.AddAttribute(11, "Mode", BarMode.VerticalInline);
                        siderContent.AddAttribute(12, "CollapseMode", BarCollapseMode.Small);
                        siderContent.AddAttribute(13, "ChildContent", (RenderFragment)(bar =>
                        {
                            // The toggler placed before the brand collapses and expands this side
                            // bar.
                            bar.OpenComponent<BarToggler>(14);
                            bar.CloseComponent();
                            bar.OpenComponent<BarBrand>(15);
                            bar.AddAttribute(16, "ChildContent", (RenderFragment)(brand =>
                            {
                                brand.OpenComponent<BarItem>(17);
                                brand.AddAttribute(18, "ChildContent", (RenderFragment)(item =>
                                {
                                    item.OpenComponent<BarLink>(19);
                                    // An empty To points the brand link at the application's base
                                    // address.
                                    item.AddAttribute(20, "To", "");
                                    item.AddAttribute(21, "ChildContent", (RenderFragment)(link => link.AddContent(22, "User Attendance")));
                                    item.CloseComponent();
                                }));
                                brand.CloseComponent();
                            }));
                            bar.CloseComponent();
                            bar.OpenComponent<BarMenu>(23);
                            bar.AddAttribute(24, "ChildContent", (RenderFragment)(menu =>
                            {
                                menu.OpenComponent<BarStart>(25);
                                menu.AddAttribute(26, "ChildContent", (RenderFragment)(start =>
                                {
                                    start.OpenComponent<BarItem>(27);
                                    start.AddAttribute(28, "ChildContent", (RenderFragment)(item =>
                                    {
                                        item.OpenComponent<BarDropdown>(29);
                                        item.AddAttribute(30, "Visible", uiElementsVisible);
                                        // Creating the callback with this as receiver makes the
                                        // component re-render after the flag is assigned.
                                        item.AddAttribute(31, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => uiElementsVisible = value));
                                        item.AddAttribute(32, "ChildContent", (RenderFragment)(dropdown =>
                                        {
                                            dropdown.OpenComponent<BarDropdownToggle>(33);
                                            dropdown.AddAttribute(34, "ChildContent", (RenderFragment)(toggle => toggle.AddContent(35, "Forms")));
                                            dropdown.CloseComponent();
                                            dropdown.OpenComponent<Blazorise.Bootstrap.BarDropdownMenu>(36);
                                            dropdown.AddAttribute(37, "ChildContent", (RenderFragment)(dropdownMenu =>
                                            {
                                                // Each item gets its own outer sequence number, 38
                                                // to 40, because the helper opens a region under it.
                                                AddDropdownItem(dropdownMenu, 38, "/AttendanceRegister", "Attendance Register");
                                                AddDropdownItem(dropdownMenu, 39, "/AttendanceType", "Attendance Type");
                                                AddDropdownItem(dropdownMenu, 40, "/AttendanceReport", "Attendance Adjustments");
                                            }));
                                            dropdown.CloseComponent();
                                        }));
                                        item.CloseComponent();
                                    }));
                                    start.CloseComponent();
                                }));
                                menu.CloseComponent();
                                menu.OpenComponent<BarEnd>(41);
                                menu.CloseComponent();
                            }));
                            bar.CloseComponent();
                        }));
                        siderContent.CloseComponent();
                    }));
                    sider.CloseComponent();
                }));
                layout.CloseComponent();

                // Second child of the outer layout, holding the header and page content.
                layout.OpenComponent<Layout>(42);
                layout.AddAttribute(43, "ChildContent", (RenderFragment)(innerLayout =>
                {
                    innerLayout.OpenComponent<LayoutHeader>(44);
                    // Fixed keeps the header in place while the content scrolls.
                    innerLayout.AddAttribute(45, "Fixed", true);
                    innerLayout.AddAttribute(46, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<Bar>(47);
                        header.AddAttribute(48, "Breakpoint", Breakpoint.Desktop);
                        header.AddAttribute(49, "Background", Background.Primary);
                        header.AddAttribute(50, "ThemeContrast", ThemeContrast.Light);
                        header.AddAttribute(51, "Visible", topbarVisible);
                        // Same two-way pattern as the dropdown: the header's visibility changes
                        // are stored in topbarVisible.
                        header.AddAttribute(52, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => topbarVisible = value));
                        header.AddAttribute(53, "ChildContent", (RenderFragment)(bar =>
                        {
                            bar.OpenComponent<BarBrand>(54);
                            bar.AddAttribute(55, "ChildContent", (RenderFragment)(brand =>
                            {
                                brand.OpenComponent<BarItem>(56);
                                brand.AddAttribute(57, "ChildContent", (RenderFragment)(item =>
                                {
                                    item.OpenComponent<BarLink>(58);
                                    item.AddAttribute(59, "To", "");
                                    item.AddAttribute(60, "ChildContent", (RenderFragment)(link =>
                                    {
                                        link.OpenComponent<BarIcon>(61);
                                        link.AddAttribute(62, "IconName", IconName.Dashboard);
                                        link.CloseComponent();
                                        link.AddContent(63, "User Attendance");
                                    }));
                                    item.CloseComponent();
                                }));
                                brand.CloseComponent();
                            }));
                            bar.CloseComponent();
                            bar.OpenComponent<BarToggler>(64);
                            bar.CloseComponent();
                            bar.OpenComponent<BarMenu>(65);
                            bar.AddAttribute(66, "ChildContent", (RenderFragment)(menu =>
                            {
                                menu.OpenComponent<BarStart>(67);
                                menu.CloseComponent();
                                menu.OpenComponent<BarEnd>(68);
                                menu.AddAttribute(69, "ChildContent", (RenderFragment)(end =>
                                {
                                    end.OpenComponent<BarItem>(70);
                                    end.AddAttribute(71, "ChildContent", (RenderFragment)(outerItem =>
                                    {
                                        outerItem.OpenComponent<BarItem>(72);
                                        outerItem.AddAttribute(73, "ChildContent", (RenderFragment)(innerItem =>
                                        {
                                            // LoginDisplay sits at the right end of the header
                                            // menu, nested in two BarItems.
                                            innerItem.OpenComponent<LoginDisplay>(74);
                                            innerItem.CloseComponent();
                                        }));
                                        outerItem.CloseComponent();
                                    }));
                                    end.CloseComponent();
                                }));
                                menu.CloseComponent();
                            }));
                            bar.CloseComponent();
                        }));
                        header.CloseComponent();
                    }));
                    innerLayout.CloseComponent();

                    innerLayout.OpenComponent<LayoutContent>(75);
                    // Is4.OnX applies the padding on the horizontal sides only.
                    innerLayout.AddAttribute(76, "Padding", Padding.Is4.OnX);
                    innerLayout.AddAttribute(77, "ChildContent", (RenderFragment)(content => content.AddContent(78, Body)));
                    innerLayout.CloseComponent();
                }));
                layout.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps one BarDropdownItem in a region so its inner sequence numbers 0 to 3 are scoped to
        /// that region; the same numbers can then repeat for every item, for example region 38 and
        /// region 39 both contain frames 0 to 3 without clashing.
        /// </summary>
        private static void AddDropdownItem(RenderTreeBuilder builder, int sequence, string to, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<BarDropdownItem>(0);
            builder.AddAttribute(1, "To", to);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(item => item.AddContent(3, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Subscribing before reading the current state means a change that lands between the two
        /// calls is still handled. The task is passed on unawaited and awaited inside the handler.
        /// </summary>
        protected override void OnInitialized()
        {
            AuthenticationStateProvider.AuthenticationStateChanged += OnAuthenticationStateChanged;
            var authState = AuthenticationStateProvider.GetAuthenticationStateAsync();
            OnAuthenticationStateChanged(authState);
        }

        /// <summary>
        /// Shared by the initial call and the event. InvokeAsync runs the work on the renderer's
        /// synchronization context, so StateHasChanged is valid even when the event is raised
        /// elsewhere.
        /// </summary>
        void OnAuthenticationStateChanged(Task<AuthenticationState> authenticationStateTask)
        {
            InvokeAsync(async () =>
            {
                var authState = await authenticationStateTask;
                var user = authState.User;

                // A null Identity counts as not authenticated, so nothing is looked up and only a
                // re-render happens.
                authenticated = user.Identity?.IsAuthenticated ?? false;
                if (authenticated)
                {
                    // Takes the first preferred_username claim value, or null if there is none;
                    // SetUser ignores null or empty values.
                    var userEmail = user.Claims.Where(x => x.Type == "preferred_username").Select(i => i.Value).FirstOrDefault();
                    await SetUser(userEmail);
                    // Runs after SetUser returns, whichever branch SetUser took.
                    await AccountService.SetAgentName(user.Identity.Name);
                }
                StateHasChanged();
            });
        }

        /// <summary>
        /// Looks up the signed-in user by email and either stores the matching record in the
        /// account service or alerts and signs out. Does nothing for a null or empty email.
        /// </summary>
        public async Task SetUser(string userEmail)
        {
            if (!string.IsNullOrEmpty(userEmail))
            {
                var escapedEmail = Regex.Escape(userEmail).Replace("/", "\\/");
                var query = "{\"Active\":true,\"AD\":/^" + escapedEmail + "$/i}";

                // Asks for page 1 with up to 1000 records from the User collection. A call that throws,
                // such as on a network failure, counts as a failed status with its message.
                SwaggerResponse<GenericResponse> result;
                try
                {
                    result = await Client.SearchWithMongoQueryAsync("User", 1, 1000, query);
                }
                catch (Exception ex)
                {
                    result = new SwaggerResponse<GenericResponse>(0, new GenericResponse { Message = ex.Message });
                }
                // Any status other than 200, including the 0 set by the catch, shows the response
                // message and signs out. SetSignOutState runs before navigating to
                // authentication/logout so the authentication view accepts the logout request.
                if (result.StatusCode != (int)ApiStatusCode.Status200OK)
                {
                    await JSRuntime.InvokeVoidAsync("alert", result.Result.Message);
                    await SignOutManager.SetSignOutState();
                    await AccountService.Logout();
                    Navigation.NavigateTo("authentication/logout", false);
                    return;
                }

                // The payload sits in Result.Result; its string form is deserialized as a list of
                // user view models.
                var viewModel = JsonConvert.DeserializeObject<List<UserViewModel>>(result.Result.Result.ToString());

                // Repeats the email match in code, ignoring case through ToLower on both sides; an
                // empty list falls to the not-found branch.
                if (viewModel.Any(x => x.AD.ToLower() == userEmail.ToLower()))
                {
                    // Checks the first record in the list. A null TerminationDate becomes tomorrow
                    // and passes. Otherwise its ticks are compared with today's midnight, so a
                    // termination date of today, at any time, still passes while yesterday fails.
                    if ((viewModel.FirstOrDefault().TerminationDate ?? DateTime.Now.AddDays(1)).Ticks >= DateTime.Now.Date.Ticks)
                    {
                        // Only an active, non-terminated user reaches the account service.
                        await AccountService.SetUser(viewModel.FirstOrDefault());
                    }
                    else
                    {
                        // Terminated users get the same sign-out sequence as a failed lookup.
                        await JSRuntime.InvokeVoidAsync("alert", "User has been Terminated!");
                        await SignOutManager.SetSignOutState();
                        await AccountService.Logout();
                        Navigation.NavigateTo("authentication/logout", false);
                    }
                }
                else
                {
                    // Reached when no returned record matches the email, including an empty
                    // result.
                    await JSRuntime.InvokeVoidAsync("alert", "User not found!");
                    await SignOutManager.SetSignOutState();
                    await AccountService.Logout();
                    Navigation.NavigateTo("authentication/logout", false);
                    return;
                }
            }
        }
    }
}
