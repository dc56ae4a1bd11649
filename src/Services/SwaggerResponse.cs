namespace UserAttendanceApp.Services
{
    /// <summary>
    /// An API answer of any HTTP status: the status code and the deserialized body.
    /// </summary>
    public class SwaggerResponse<TResult>
    {
        public SwaggerResponse(int statusCode, TResult result)
        {
            StatusCode = statusCode;
            Result = result;
        }

        public int StatusCode { get; private set; }
        public TResult Result { get; private set; }
    }
}
