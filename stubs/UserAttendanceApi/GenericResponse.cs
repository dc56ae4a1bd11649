// Stand-in for the attendance API server: the envelope every module route answers with.
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace UserAttendanceApi;

public class GenericResponse
{
    [JsonPropertyName("Message")]
    public string Message { get; set; }

    [JsonPropertyName("Result")]
    public JsonNode Result { get; set; }

    [JsonPropertyName("TotalCount")]
    public long TotalCount { get; set; }

    public static IResult Ok(JsonNode result, long totalCount) =>
        Results.Json(new GenericResponse { Message = "Success", Result = result, TotalCount = totalCount });

    public static IResult Fail(int statusCode, string message) =>
        Results.Json(new GenericResponse { Message = message }, statusCode: statusCode);
}
