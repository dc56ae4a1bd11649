/*
 * Renders a card form for one attendance type's short code and description, followed by a danger
 * alert for server errors. With no Id in the route, the form starts from an empty view model. With
 * an Id, OnInitializedAsync first loads the record into that model. OnSave stamps the model with
 * the current user's id and time and then creates or updates it. On success it returns to the
 * /AttendanceType list. On failure the page stays and the alert shows the server's message. The
 * account service is initialized before loading, so the user id is ready for the stamps.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazorise;
using Newtonsoft.Json;
using UserAttendanceApp.Constants;
using UserAttendanceApp.Services;
using UserAttendanceApp.ViewModel;

namespace UserAttendanceApp.Pages.AttendanceType
{
    /// <summary>
    /// Creates an attendance type, or edits the one whose id is in the route.
    /// </summary>
    [Authorize]
    [Route("/AttendanceType/Create")]
    [Route("/AttendanceType/Edit/{Id}")]
    public class AttendanceTypeEdit : ComponentBase
    {
        /// <summary>
        /// Taken from /AttendanceType/Edit/{Id}. It is null on the Create route, which switches the
        /// title and skips loading.
        /// </summary>
        [Parameter]
        public string Id { get; set; }

        /// <summary>
        /// The reference capture in BuildRenderTree sets this field during rendering. It stays null
        /// until the component has rendered once.
        /// </summary>
        private Alert notificationAlert;
        /// <summary>
        /// Holds the danger alert's text. It is set before Show, so the alert renders the server's
        /// message.
        /// </summary>
        private string alertmessage = string.Empty;
        /// <summary>
        /// Starts as an empty model, so the Create route binds blank fields. A loaded record
        /// replaces it as a whole.
        /// </summary>
        private AttendanceTypeViewModel attendanceType = new AttendanceTypeViewModel();

        [Inject]
        private IAccountService AccountService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private UserAttendanceApiServiceClient Client { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Card>(0);
            builder.AddAttribute(1, "Margin", Margin.Is4.OnY);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(cardBuilder =>
            {
                cardBuilder.OpenComponent<CardHeader>(3);
                cardBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.OpenComponent<CardTitle>(5);
                    headerBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(titleBuilder =>
                    {
                        titleBuilder.AddContent(7, string.IsNullOrEmpty(Id) ? "Add Attendance Type" : "Edit Attendance Type");
                    }));
                    headerBuilder.CloseComponent();
                }));
                cardBuilder.CloseComponent();
                cardBuilder.OpenComponent<CardBody>(8);
                // The body is a method group cast to RenderFragment, so every render reads the
                // current attendanceType.
                cardBuilder.AddAttribute(9, "ChildContent", (RenderFragment)RenderCardBody);
                cardBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<Alert>(10);
            builder.AddAttribute(11, "Color", Color.Danger);
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(alertBuilder =>
            {
                alertBuilder.OpenComponent<AlertMessage>(13);
                alertBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(messageBuilder =>
                {
                    messageBuilder.AddContent(15, alertmessage);
                }));
                alertBuilder.CloseComponent();
                alertBuilder.OpenComponent<CloseButton>(16);
                alertBuilder.CloseComponent();
            }));
            // Keeps the Alert instance, so OnInitializedAsync and OnSave can call Show on it.
            builder.AddComponentReferenceCapture(17, value => notificationAlert = (Alert)value);
            builder.CloseComponent();
        }

        private void RenderCardBody(RenderTreeBuilder builder)
        {
            // The setter lambda writes each keystroke's value back into the model. The expression
            // lambda points TextExpression at the same property.
            RenderTextField(builder, 0, "Short Code", attendanceType.ShortCode, value => attendanceType.ShortCode = value, () => attendanceType.ShortCode);
            RenderTextField(builder, 1, "Description", attendanceType.Description, value => attendanceType.Description = value, () => attendanceType.Description);

            builder.OpenComponent<Button>(2);
            builder.AddAttribute(3, "Color", Color.Success);
            builder.AddAttribute(4, "Clicked", EventCallback.Factory.Create(this, OnSave));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(6, "Save")));
            builder.CloseComponent();

            builder.OpenComponent<Button>(7);
            builder.AddAttribute(8, "Color", Color.Secondary);
            // Cancel only navigates away. Nothing reaches the API, because only OnSave sends data.
            builder.AddAttribute(9, "Clicked", EventCallback.Factory.Create(this, () => NavigationManager.NavigateTo("/AttendanceType", false)));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(11, "Cancel")));
            builder.CloseComponent();
        }

        /// <summary>
        /// The region lets every field reuse the inner sequence numbers.
        /// </summary>
        private void RenderTextField(RenderTreeBuilder builder, int sequence, string label, string text, Action<string> textChanged, Expression<Func<string>> textExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<Field>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(fieldBuilder =>
            {
                fieldBuilder.OpenComponent<FieldLabel>(2);
                fieldBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(4, label)));
                fieldBuilder.CloseComponent();
                fieldBuilder.OpenComponent<TextEdit>(5);
                fieldBuilder.AddAttribute(6, "Placeholder", label);
                // Text and TextChanged form a two-way binding: the value comes in from the model,
                // and each change goes back through textChanged.
                fieldBuilder.AddAttribute(7, "Text", text);
                fieldBuilder.AddAttribute(8, "TextChanged", EventCallback.Factory.Create<string>(this, textChanged));
                // TextExpression identifies the bound property, which Blazorise uses to link the
                // field to validation.
                fieldBuilder.AddAttribute(9, "TextExpression", textExpression);
                fieldBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // Loads the account only when no user id is known yet, so OnSave has an id for the
            // stamps. A null User counts as missing.
            if (string.IsNullOrEmpty(AccountService.User?._id))
            {
                await AccountService.Initialize();
            }
            // On the Create route nothing is fetched, and the empty model stays in place.
            if (string.IsNullOrEmpty(Id))
            {
                return;
            }
            // Blazor renders once when this method first awaits an unfinished task, so
            // notificationAlert is normally set by the time the response arrives.
            var response = await Client.GetModuleAsync("AttendanceType", Id);
            // Any status other than 200 shows the message. The client turns a body that is not a
            // GenericResponse into Message, so Result is not null here.
            if (response.StatusCode != (int)ApiStatusCode.Status200OK)
            {
                alertmessage = response.Result.Message;
                notificationAlert.Show();
                return;
            }
            // The record comes back inside Result.Result. Its string form is parsed into the view
            // model, which replaces the blank one.
            attendanceType = JsonConvert.DeserializeObject<AttendanceTypeViewModel>(response.Result.Result.ToString());
        }

        /// <summary>
        /// Sends every property of the model, as the list page does when it deletes.
        /// </summary>
        private async Task OnSave()
        {
            // New versus existing depends on the model's _id, not the route Id. If loading failed
            // on the Edit route, _id stays empty and Save creates a record.
            var isNew = string.IsNullOrEmpty(attendanceType._id);
            if (isNew)
            {
                attendanceType.CreatedBy = AccountService.User?._id;
                attendanceType.CreateDate = DateTime.Now;
            }
            else
            {
                attendanceType.UpdatedBy = AccountService.User?._id;
                attendanceType.UpdatedDate = DateTime.Now;
            }
            // Every public property becomes a name-to-value entry in the JSON body, so a ShortCode
            // of P is sent as "ShortCode": "P". Null properties are included as JSON nulls, and
            // any property added to the view model is sent as well.
            var document = attendanceType.GetType().GetProperties().ToDictionary(prop => prop.Name, prop => prop.GetValue(attendanceType, null));
            var response = isNew
                ? await Client.CreateModuleCollectionAsync("AttendanceType", document)
                : await Client.UpdateModuleCollectionAsync("AttendanceType", attendanceType._id, document);
            // If the save fails, the stamps set above stay on the model, and the next Save
            // overwrites them with a new time.
            if (response.StatusCode != (int)ApiStatusCode.Status200OK)
            {
                alertmessage = response.Result.Message;
                notificationAlert.Show();
                return;
            }
            // The page reaches the list only after a 200, so a failed save keeps the user's input
            // on screen.
            NavigationManager.NavigateTo("/AttendanceType", false);
        }
    }
}
