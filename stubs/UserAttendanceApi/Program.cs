// Stand-in for the attendance API server: minimal API routes over an in-memory, seeded ModuleStore.
using System.Text.Json;
using System.Text.Json.Nodes;
using MongoDB.Bson;
using UserAttendanceApi;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
var seedPath = new[] { AppContext.BaseDirectory, builder.Environment.ContentRootPath }.Select(dir => Path.Combine(dir, "seed.json")).FirstOrDefault(File.Exists)
    ?? throw new FileNotFoundException("seed.json not found beside the stand-in API.");
builder.Services.AddSingleton(_ => ModuleStore.Load(seedPath));

var app = builder.Build();
app.UseCors();

app.MapPost("api/attendance/verify-complete", async (HttpRequest request, ModuleStore store) =>
{
    VerifyCompleteRequest body;
    try
    {
        body = await JsonSerializer.DeserializeAsync<VerifyCompleteRequest>(request.Body, JsonSerializerOptions.Web);
    }
    catch (Exception ex) when (ex is JsonException or NotSupportedException)
    {
        return Results.Json("Invalid request body: " + ex.Message, statusCode: 400);
    }
    if (body?.AttendanceDate == null || string.IsNullOrEmpty(body.FirstUserSearch) || string.IsNullOrEmpty(body.UserId))
        return Results.Json("UserId, AttendanceDate and FirstUserSearch are required.", statusCode: 400);
    // The date part as written by the client, whatever its offset.
    return Results.Json(store.VerifyComplete(body.UserId, body.AttendanceDate.Value.DateTime, body.FirstUserSearch, body.HasCompleteRights, body.IsVerifier));
});

app.MapPost("api/{module}/search", (string module, HttpRequest request, ModuleStore store) =>
    WithBody(request, body =>
    {
        if (body.ValueKind != JsonValueKind.Object || !body.TryGetProperty("query", out var query) || query.ValueKind != JsonValueKind.String)
            return GenericResponse.Fail(400, "The body must be {\"query\": \"<query text>\"}.");
        return Page(request, store.Find(module, new[] { QueryMatcher.Parse(query.GetString()) }));
    }));

app.MapPost("api/{module}/aggregate", (string module, HttpRequest request, ModuleStore store) =>
    WithBody(request, body =>
    {
        if (body.ValueKind != JsonValueKind.Array)
            return GenericResponse.Fail(400, "The body must be an array of pipeline stages.");
        var filters = new List<BsonDocument>();
        foreach (var stage in body.EnumerateArray())
        {
            var parsed = QueryMatcher.Parse(stage.ValueKind == JsonValueKind.String ? stage.GetString() : stage.GetRawText());
            if (parsed.ElementCount != 1 || parsed.GetElement(0).Name != "$match" || parsed[0] is not BsonDocument match)
                return GenericResponse.Fail(400, "Only {\"$match\": {...}} stages are supported.");
            filters.Add(match);
        }
        return Page(request, store.Find(module, filters));
    }));

app.MapPost("api/{module}/bulk", (string module, HttpRequest request, ModuleStore store) =>
    WithBody(request, body =>
    {
        if (body.ValueKind != JsonValueKind.Array || body.EnumerateArray().Any(e => e.ValueKind != JsonValueKind.Object))
            return GenericResponse.Fail(400, "The body must be an array of objects.");
        var stored = store.Upsert(module, body.EnumerateArray().Select(e => BsonJson.ToBson(e).AsBsonDocument).ToList());
        return GenericResponse.Ok(BsonJson.ToJson(new BsonArray(stored)), stored.Count);
    }));

app.MapGet("api/{module}/{id}", (string module, string id, ModuleStore store) =>
    store.Get(module, id) is BsonDocument document
        ? GenericResponse.Ok(BsonJson.ToJson(document), 1)
        : GenericResponse.Fail(404, $"No {module} with id {id}."));

app.MapPost("api/{module}", (string module, HttpRequest request, ModuleStore store) =>
    WithBody(request, body => Single(body, b => store.Create(module, b), 400, $"A {module} with that _id already exists.")));

app.MapPut("api/{module}/{id}", (string module, string id, HttpRequest request, ModuleStore store) =>
    WithBody(request, body => Single(body, b => store.Update(module, id, b), 404, $"No {module} with id {id}.")));

app.Run();

// Reads the JSON body and runs the handler; bad JSON or a bad query gives a 400 GenericResponse.
static async Task<IResult> WithBody(HttpRequest request, Func<JsonElement, IResult> handle)
{
    try
    {
        using var document = await JsonDocument.ParseAsync(request.Body);
        return handle(document.RootElement);
    }
    catch (Exception ex) when (ex is JsonException or FormatException or InvalidCastException or ArgumentException or BsonException)
    {
        return GenericResponse.Fail(400, "Bad request: " + ex.Message);
    }
}

// Stores one JSON object through the given store call; a null answer fails with the status and message.
static IResult Single(JsonElement body, Func<BsonDocument, BsonDocument> store, int failStatus, string failMessage)
{
    if (body.ValueKind != JsonValueKind.Object) return GenericResponse.Fail(400, "The body must be a JSON object.");
    return store(BsonJson.ToBson(body).AsBsonDocument) is BsonDocument stored
        ? GenericResponse.Ok(BsonJson.ToJson(stored), 1)
        : GenericResponse.Fail(failStatus, failMessage);
}

// Slices one page (pageNo from 1, pageSize up to its value) and reports the full match count.
static IResult Page(HttpRequest request, List<BsonDocument> matches)
{
    var pageNo = int.TryParse(request.Query["pageNo"], out var n) ? Math.Max(n, 1) : 1;
    var pageSize = int.TryParse(request.Query["pageSize"], out var s) ? s : 10;
    if (pageSize < 1) return GenericResponse.Fail(400, "pageSize must be at least 1.");
    var page = matches.Skip((int)Math.Min((long)(pageNo - 1) * pageSize, int.MaxValue)).Take(pageSize);
    return GenericResponse.Ok(new JsonArray(page.Select(BsonJson.ToJson).ToArray()), matches.Count);
}
