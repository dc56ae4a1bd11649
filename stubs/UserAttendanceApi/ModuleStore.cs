// Stand-in for the attendance API server: holds the modules (collections) in memory.
using System.Text.Json;
using MongoDB.Bson;

namespace UserAttendanceApi;

public class ModuleStore
{
    private readonly object gate = new();
    private readonly Dictionary<string, List<BsonDocument>> modules = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Loads a JSON object of module name to array of documents, e.g. {"Role":[{...}]}.</summary>
    public static ModuleStore Load(string seedPath)
    {
        var store = new ModuleStore();
        using var seed = JsonDocument.Parse(File.ReadAllText(seedPath));
        foreach (var module in seed.RootElement.EnumerateObject())
            store.Upsert(module.Name, module.Value.EnumerateArray().Select(e => BsonJson.ToBson(e).AsBsonDocument));
        return store;
    }

    /// <summary>Every document of the module that passes all the filters, in order; copies.</summary>
    public List<BsonDocument> Find(string module, IEnumerable<BsonDocument> filters)
    {
        lock (gate)
        {
            IEnumerable<BsonDocument> result = Collection(module);
            foreach (var filter in filters)
                result = result.Where(d => QueryMatcher.Matches(d, filter)).ToList();
            return result.Select(d => d.DeepClone().AsBsonDocument).ToList();
        }
    }

    public BsonDocument Get(string module, string id)
    {
        lock (gate) return (BsonDocument)Collection(module).FirstOrDefault(d => d["_id"].ToString() == id)?.DeepClone();
    }

    /// <summary>Inserts a document; a missing, null or empty _id gets a new ObjectId string. Null if the _id exists.</summary>
    public BsonDocument Create(string module, BsonDocument document)
    {
        lock (gate)
        {
            var id = IdOf(document);
            if (id != null && Get(module, id) != null) return null;
            return Upsert(module, new[] { document })[0];
        }
    }

    /// <summary>Sets the body's fields on the existing document (its _id stays); null if there is none.</summary>
    public BsonDocument Update(string module, string id, BsonDocument fields)
    {
        lock (gate)
        {
            if (Get(module, id) == null) return null;
            var copy = fields.DeepClone().AsBsonDocument;
            copy["_id"] = id;
            return Upsert(module, new[] { copy })[0];
        }
    }

    /// <summary>Creates or updates each document by _id, setting the given fields on an existing one.</summary>
    public List<BsonDocument> Upsert(string module, IEnumerable<BsonDocument> documents)
    {
        lock (gate)
        {
            if (!modules.TryGetValue(module, out var collection))
                modules[module] = collection = new List<BsonDocument>();
            var stored = new List<BsonDocument>();
            foreach (var document in documents)
            {
                var copy = document.DeepClone().AsBsonDocument;
                var id = IdOf(copy) ?? ObjectId.GenerateNewId().ToString();
                copy.Remove("_id");
                var existing = collection.FirstOrDefault(d => d["_id"].ToString() == id);
                if (existing == null)
                {
                    existing = new BsonDocument("_id", id);
                    collection.Add(existing);
                }
                existing.Merge(copy, overwriteExistingElements: true);
                stored.Add(existing.DeepClone().AsBsonDocument);
            }
            return stored;
        }
    }

    /// <summary>
    /// Marks the Active AttendanceRegister entries on the date's day, of the first user and everyone below them
    /// by ManagerUserId, as verified (verifier) or completed (complete rights). Returns "Success" or a message.
    /// </summary>
    public string VerifyComplete(string userId, DateTime date, string firstUserSearch, bool hasCompleteRights, bool isVerifier)
    {
        if (!isVerifier && !hasCompleteRights) return "User is not allowed to complete attendance.";
        lock (gate)
        {
            var team = new HashSet<string> { firstUserSearch };
            var users = Collection("User");
            for (var added = true; added;)
            {
                added = false;
                foreach (var user in users)
                {
                    if (user.TryGetValue("ManagerUserId", out var manager) && manager.IsString
                        && team.Contains(manager.AsString) && team.Add(user["_id"].ToString()))
                        added = true;
                }
            }
            var now = new BsonDateTime(DateTime.UtcNow);
            foreach (var entry in Collection("AttendanceRegister"))
            {
                if (!(entry.GetValue("Active", false).ToBoolean() && entry.GetValue("UserId", BsonNull.Value) is BsonString owner
                      && team.Contains(owner.AsString) && entry.GetValue("AttendanceDate", BsonNull.Value) is BsonDateTime day
                      && day.ToUniversalTime().Date == date.Date))
                    continue;
                if (isVerifier || IsEmpty(entry, "VerifiedByUserId")) entry["VerifiedByUserId"] = userId;
                if (isVerifier || IsEmpty(entry, "VerifiedDateTime")) entry["VerifiedDateTime"] = now;
                if (!isVerifier) entry["CompletedByUserId"] = userId;
            }
        }
        return "Success";
    }

    private List<BsonDocument> Collection(string module) =>
        modules.TryGetValue(module, out var collection) ? collection : new List<BsonDocument>();

    private static string IdOf(BsonDocument document) =>
        document.TryGetValue("_id", out var id) && !id.IsBsonNull && id.ToString() != "" ? id.ToString() : null;

    private static bool IsEmpty(BsonDocument document, string name) =>
        !document.TryGetValue(name, out var value) || value.IsBsonNull || (value.IsString && value.AsString == "");
}
