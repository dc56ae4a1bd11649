/*
 * Maps a module name and an optional id onto api/{module} routes and sends any body as JSON. Every
 * call goes through SendRawAsync, which returns the status code and the raw text without checking
 * for success. SendAsync then tries to read a GenericResponse from that text, and
 * VerifyCompleteAttendanceAsync tries to read a JSON string. Both fall back to the raw text when
 * parsing fails.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UserAttendanceCommon;

namespace UserAttendanceApp.Services
{
    /// <summary>
    /// Client of the attendance API. Every call answers with its status code instead of throwing,
    /// so the pages can show the server's message.
    /// </summary>
    public class UserAttendanceApiServiceClient
    {
        /// <summary>
        /// The base address comes from the caller, and Program sets it from ApiBaseAddress. The
        /// relative paths below resolve against it.
        /// </summary>
        private HttpClient _httpClient;

        public UserAttendanceApiServiceClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public Task<SwaggerResponse<GenericResponse>> SearchWithMongoQueryAsync(string module, int pageNo, int pageSize, string query)
        {
            // The query is wrapped in an object with a single query property. For pageNo 2 and
            // pageSize 20, the request goes to api/{module}/search?pageNo=2&pageSize=20.
            return SendAsync(HttpMethod.Post, $"api/{module}/search?pageNo={pageNo}&pageSize={pageSize}", new { query });
        }

        public Task<SwaggerResponse<GenericResponse>> SearchWithMongoAggregateAsync(string module, int pageNo, int pageSize, List<string> stages)
        {
            // The stages are sent as a bare JSON array of strings, one per aggregation stage.
            return SendAsync(HttpMethod.Post, $"api/{module}/aggregate?pageNo={pageNo}&pageSize={pageSize}", stages);
        }

        public Task<SwaggerResponse<GenericResponse>> GetModuleAsync(string module, string id)
        {
            // A null body means the request carries no content, so this GET sends no body.
            return SendAsync(HttpMethod.Get, $"api/{module}/{id}", null);
        }

        public Task<SwaggerResponse<GenericResponse>> CreateModuleCollectionAsync(string module, Dictionary<string, object> document)
        {
            return SendAsync(HttpMethod.Post, $"api/{module}", document);
        }

        public Task<SwaggerResponse<GenericResponse>> UpdateModuleCollectionAsync(string module, string id, Dictionary<string, object> document)
        {
            return SendAsync(HttpMethod.Put, $"api/{module}/{id}", document);
        }

        public Task<SwaggerResponse<GenericResponse>> CreateorUpdateModuleCollectionAsync(string module, List<AddModuleRequest> documents)
        {
            return SendAsync(HttpMethod.Post, $"api/{module}/bulk", documents);
        }

        /// <summary>
        /// Answers "Success", or the server's reason for refusing.
        /// </summary>
        public async Task<SwaggerResponse<string>> VerifyCompleteAttendanceAsync(VerifyCompleteAttendanceRequest request)
        {
            var (statusCode, text) = await SendRawAsync(HttpMethod.Post, "api/attendance/verify-complete", request);
            string result;
            try
            {
                // A JSON-quoted body such as "Success" is unquoted. Plain text that is not valid
                // JSON throws a JsonException here and is kept as it is.
                result = JsonConvert.DeserializeObject<string>(text);
            }
            catch (JsonException)
            {
                result = text;
            }
            return new SwaggerResponse<string>(statusCode, result);
        }

        private async Task<SwaggerResponse<GenericResponse>> SendAsync(HttpMethod method, string uri, object body)
        {
            var (statusCode, text) = await SendRawAsync(method, uri, body);
            GenericResponse result;
            try
            {
                result = JsonConvert.DeserializeObject<GenericResponse>(text);
            }
            catch (JsonException)
            {
                result = null;
            }
            // A body that is not a GenericResponse, such as a plain error page, becomes its message.
            return new SwaggerResponse<GenericResponse>(statusCode, result ?? new GenericResponse { Message = text });
        }

        private async Task<(int, string)> SendRawAsync(HttpMethod method, string uri, object body)
        {
            var request = new HttpRequestMessage(method, uri);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // A status that is not a success does not throw here. Only transport failures raised
            // by HttpClient reach the caller.
            var response = await _httpClient.SendAsync(request);
            // The whole body is read as text, whatever its content type.
            return ((int)response.StatusCode, await response.Content.ReadAsStringAsync());
        }
    }
}
