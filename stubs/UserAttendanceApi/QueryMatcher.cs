// Stand-in for the attendance API server: evaluates MongoDB-style filters against stored documents.
using MongoDB.Bson;

namespace UserAttendanceApi;

public static class QueryMatcher
{
    /// <summary>Parses shell-syntax query text (ISODate, /regex/i, unquoted keys); empty text matches all.</summary>
    public static BsonDocument Parse(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return new BsonDocument();
        try
        {
            return BsonDocument.Parse(text);
        }
        catch (Exception ex)
        {
            throw new FormatException($"Invalid query {text}: {ex.Message}", ex);
        }
    }

    /// <summary>True when the document satisfies every condition of the filter (implicit AND).</summary>
    public static bool Matches(BsonDocument document, BsonDocument filter)
    {
        foreach (var element in filter)
        {
            var ok = element.Name switch
            {
                "$or" => Clauses(element).Any(c => Matches(document, c)),
                _ when element.Name.StartsWith('$') => throw new FormatException($"Unsupported operator {element.Name}."),
                _ => MatchesField(document.GetValue(element.Name, null), element.Value)
            };
            if (!ok) return false;
        }
        return true;
    }

    private static IEnumerable<BsonDocument> Clauses(BsonElement element)
    {
        if (element.Value is not BsonArray array || array.Any(v => v is not BsonDocument))
            throw new FormatException($"{element.Name} needs an array of documents.");
        return array.Cast<BsonDocument>();
    }

    private static bool MatchesField(BsonValue field, BsonValue condition)
    {
        if (condition is BsonDocument ops && ops.ElementCount > 0 && ops.GetElement(0).Name.StartsWith('$'))
        {
            foreach (var op in ops)
            {
                if (!MatchesOperator(field, op.Name, op.Value, ops)) return false;
            }
            return true;
        }
        return EqualsOrContains(field, condition);
    }

    private static bool MatchesOperator(BsonValue field, string name, BsonValue argument, BsonDocument ops)
    {
        switch (name)
        {
            case "$in": return InList(name, argument).Any(v => EqualsOrContains(field, v));
            case "$gte": return CompareAny(field, argument, c => c >= 0);
            case "$lte": return CompareAny(field, argument, c => c <= 0);
            case "$options": return true;
            case "$regex":
                var options = ops.TryGetValue("$options", out var o) ? o.AsString
                    : argument is BsonRegularExpression r ? r.Options : "";
                var pattern = argument is BsonRegularExpression re ? re.Pattern
                    : argument.IsString ? argument.AsString : throw new FormatException("$regex needs a string or a regex.");
                return EqualsOrContains(field, new BsonRegularExpression(pattern, options));
            default:
                throw new FormatException($"Unsupported operator {name}.");
        }
    }

    private static BsonArray InList(string name, BsonValue argument) =>
        argument as BsonArray ?? throw new FormatException($"{name} needs an array.");

    /// <summary>Equality as MongoDB does it: null also matches a missing field, arrays match by element, regexes match strings.</summary>
    private static bool EqualsOrContains(BsonValue field, BsonValue value)
    {
        if (value.IsBsonNull) return field == null || field.IsBsonNull || (field is BsonArray a && a.Any(x => x.IsBsonNull));
        if (field == null) return false;
        if (SingleEquals(field, value)) return true;
        return field is BsonArray array && array.Any(x => SingleEquals(x, value));
    }

    private static bool SingleEquals(BsonValue field, BsonValue value)
    {
        if (value is BsonRegularExpression regex)
            return field.IsString && regex.ToRegex().IsMatch(field.AsString);
        return Compare(field, value) is int c ? c == 0 : field.Equals(value);
    }

    private static bool CompareAny(BsonValue field, BsonValue value, Func<int, bool> test)
    {
        if (field == null) return false;
        if (Compare(field, value) is int c && test(c)) return true;
        return field is BsonArray array && array.Any(x => Compare(x, value) is int e && test(e));
    }

    /// <summary>Compares values of the same kind (numbers, strings, dates, bools); null when they differ in kind.</summary>
    private static int? Compare(BsonValue a, BsonValue b)
    {
        if (a.IsNumeric && b.IsNumeric) return a.ToDouble().CompareTo(b.ToDouble());
        if (a.IsString && b.IsString) return string.CompareOrdinal(a.AsString, b.AsString);
        if (a is BsonDateTime da && b is BsonDateTime db) return da.MillisecondsSinceEpoch.CompareTo(db.MillisecondsSinceEpoch);
        if (a.IsBoolean && b.IsBoolean) return a.AsBoolean.CompareTo(b.AsBoolean);
        return null;
    }
}
