// Stand-in for the SimpleJSON package, written from its callers in src/*.cs (only what they use); parsing is handed to System.Text.Json.
//
// What the callers rely on:
// - JSON.Parse / JSONObject.Parse (static on JSONNode) -> a node tree; null for an empty text,
//   an exception for text that is not JSON (every caller catches it).
// - node["key"], node[i]; a missing key, an index past the end, or any index into a value that
//   is not a container gives a "missing" node: == null, Value "", (string) null, AsBool false,
//   AsInt/AsLong/AsFloat 0, Count 0, AsArray an empty array, further indexers missing again.
//   JSON null reads the same way.
// - AsArray of a present value that is not an array is null (as the notes describe).
// - AsBool of a string: "true"/"false" (any case) as written, any other non-empty string true,
//   so "OnHold" is true (TplFunWinManager and the other win managers test .Value first).
// - Building: new JSONObject()/new JSONArray(), obj["k"] = string/int/float/JSONNode (also in
//   object initialisers), arr.Add(int/double), arr[i] = int where i == Count appends.
//   ToString() gives compact JSON, keys in insertion order (a key set again keeps its place),
//   numbers in invariant culture, integral numbers without a decimal part.
// - node == "literal" compares the text of a string/number/bool value; node == null is true for
//   a missing node and for JSON null.
// Written with the float/double keywords only: src/ has global classes named Single and Double.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>Entry point used by the scripts: <c>JSON.Parse(text)</c>.</summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    /// <summary>Any JSON value. Reading members never throw for a missing value.</summary>
    public abstract class JSONNode
    {
        // ---------------------------------------------------------------- parsing

        /// <summary>
        /// Parses JSON text into a node tree. Returns null for null, empty or blank text; throws
        /// (System.Text.Json.JsonException) for text that is not JSON.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
                return null;
            var options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip,
            };
            using (JsonDocument doc = JsonDocument.Parse(aJSON, options))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                {
                    var obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                        obj[p.Name] = FromElement(p.Value); // a repeated key: the last one wins
                    return obj;
                }
                case JsonValueKind.Array:
                {
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                        arr.Add(FromElement(item));
                    return arr;
                }
                case JsonValueKind.String:
                    return new JSONString(e.GetString());
                case JsonValueKind.Number:
                {
                    if (e.TryGetInt64(out long l))
                        return new JSONNumber(l, l);
                    if (e.TryGetDouble(out double d))
                        return new JSONNumber(d, null);
                    // Outside double's range: System.Text.Json refuses it, double.Parse gives ±Infinity.
                    return new JSONNumber(double.Parse(e.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture), null);
                }
                case JsonValueKind.True:
                    return JSONBool.True;
                case JsonValueKind.False:
                    return JSONBool.False;
                default: // Null (Undefined does not occur for a parsed document)
                    return JSONNull.Instance;
            }
        }

        // ---------------------------------------------------------------- reading

        /// <summary>Value under a key; a missing node when there is none or this is not an object.</summary>
        public virtual JSONNode this[string aKey]
        {
            get { return JSONMissing.Instance; }
            set { throw new InvalidOperationException("SimpleJSON: cannot set key \"" + aKey + "\" on a " + KindName); }
        }

        /// <summary>Item at an index; a missing node when out of range or this is not an array.</summary>
        public virtual JSONNode this[int aIndex]
        {
            get { return JSONMissing.Instance; }
            set { throw new InvalidOperationException("SimpleJSON: cannot set index " + aIndex + " on a " + KindName); }
        }

        /// <summary>Number of items (array) or keys (object); 0 for anything else.</summary>
        public virtual int Count { get { return 0; } }

        /// <summary>The text of a string, number or bool value; "" for anything else.</summary>
        public virtual string Value { get { return ""; } }

        public virtual bool AsBool { get { return false; } }
        public virtual int AsInt { get { return 0; } }
        public virtual long AsLong { get { return 0L; } }
        public virtual float AsFloat { get { return 0f; } }

        /// <summary>This node if it is an array; null for any other present value.</summary>
        public virtual JSONArray AsArray { get { return null; } }

        /// <summary>Compact JSON text of this node.</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        internal abstract string KindName { get; }

        /// <summary>True for a missing node and for JSON null.</summary>
        internal virtual bool IsNullLike { get { return false; } }

        /// <summary>True for string, number and bool values.</summary>
        internal virtual bool IsLeaf { get { return false; } }

        // ---------------------------------------------------------------- conversions

        public static implicit operator JSONNode(string s)
        {
            return s == null ? (JSONNode)JSONNull.Instance : new JSONString(s);
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNumber(n, n);
        }

        public static implicit operator JSONNode(float n)
        {
            // Goes through the float's shortest text, so 990.35f is written 990.35 and not
            // 990.3499755859375.
            if (float.IsFinite(n))
                return new JSONNumber(double.Parse(n.ToString("R", CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture), null);
            return new JSONNumber(n, null);
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONNumber(n, null);
        }

        /// <summary>null for a missing node or JSON null, otherwise <see cref="Value"/>.</summary>
        public static implicit operator string(JSONNode d)
        {
            return IsNull(d) ? null : d.Value;
        }

        public static implicit operator int(JSONNode d)
        {
            return d == null ? 0 : d.AsInt;
        }

        public static implicit operator long(JSONNode d)
        {
            return d == null ? 0L : d.AsLong;
        }

        // ---------------------------------------------------------------- equality

        public static bool operator ==(JSONNode a, object b)
        {
            return AreEqual(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !AreEqual(a, b);
        }

        public override bool Equals(object obj)
        {
            return AreEqual(this, obj);
        }

        public override int GetHashCode()
        {
            if (IsNullLike)
                return 0;
            if (IsLeaf)
                return Value.GetHashCode();
            return RuntimeHelpers.GetHashCode(this);
        }

        private static bool IsNull(object o)
        {
            return o is null || (o is JSONNode n && n.IsNullLike);
        }

        private static bool AreEqual(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            if (b is string s)
                return a.IsLeaf && a.Value == s;
            if (b is JSONNode n)
                return a.IsLeaf && n.IsLeaf && a.GetType() == n.GetType() && a.Value == n.Value;
            return false;
        }

        // ---------------------------------------------------------------- helpers

        internal static string FormatNumber(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
                return "null"; // JSON has no spelling for these
            if (d == Math.Floor(d) && Math.Abs(d) < 9.0e18)
                return ((long)d).ToString(CultureInfo.InvariantCulture);
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    /// <summary>A JSON array: Count, [i] (setting at or past the end appends), Add.</summary>
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= items.Count)
                    return JSONMissing.Instance;
                return items[aIndex];
            }
            set
            {
                JSONNode v = Stored(value);
                if (aIndex >= 0 && aIndex < items.Count)
                    items[aIndex] = v;
                else
                    items.Add(v);
            }
        }

        public override int Count { get { return items.Count; } }

        public override JSONArray AsArray { get { return this; } }

        /// <summary>Appends an item (ints and doubles come in through the implicit conversions).</summary>
        public void Add(JSONNode aItem)
        {
            items.Add(Stored(aItem));
        }

        internal static JSONNode Stored(JSONNode v)
        {
            return (v is null || v.IsNullLike) ? JSONNull.Instance : v;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                items[i].WriteTo(sb);
            }
            sb.Append(']');
        }

        internal override string KindName { get { return "array"; } }
    }

    /// <summary>A JSON object: keys keep the order they were first set in.</summary>
    public class JSONObject : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> values = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                if (aKey != null && values.TryGetValue(aKey, out JSONNode v))
                    return v;
                return JSONMissing.Instance;
            }
            set
            {
                if (aKey == null)
                    throw new ArgumentNullException(nameof(aKey));
                if (!values.ContainsKey(aKey))
                    keys.Add(aKey);
                values[aKey] = JSONArray.Stored(value);
            }
        }

        public override int Count { get { return keys.Count; } }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                WriteString(sb, keys[i]);
                sb.Append(':');
                values[keys[i]].WriteTo(sb);
            }
            sb.Append('}');
        }

        internal override string KindName { get { return "object"; } }
    }

    internal sealed class JSONString : JSONNode
    {
        private readonly string text;

        internal JSONString(string s) { text = s ?? ""; }

        public override string Value { get { return text; } }

        /// <summary>"true"/"false" (any case) as written; any other non-empty text is true.</summary>
        public override bool AsBool
        {
            get
            {
                if (bool.TryParse(text, out bool b))
                    return b;
                return text.Length > 0;
            }
        }

        public override int AsInt { get { return TryDouble(out double d) ? (int)d : 0; } }

        public override long AsLong
        {
            get
            {
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
                    return l;
                return TryDouble(out double d) ? (long)d : 0L;
            }
        }

        public override float AsFloat
        {
            get
            {
                return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
            }
        }

        private bool TryDouble(out double d)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        internal override bool IsLeaf { get { return true; } }
        internal override void WriteTo(StringBuilder sb) { WriteString(sb, text); }
        internal override string KindName { get { return "string"; } }
    }

    internal sealed class JSONNumber : JSONNode
    {
        private readonly double number;
        private readonly long? exact; // set when the value is a whole number known exactly

        internal JSONNumber(double d, long? exactValue)
        {
            number = d;
            exact = exactValue;
        }

        public override string Value
        {
            get { return exact.HasValue ? exact.Value.ToString(CultureInfo.InvariantCulture) : FormatNumber(number); }
        }

        public override bool AsBool { get { return number != 0; } }
        public override int AsInt { get { return exact.HasValue ? (int)exact.Value : (int)number; } }
        public override long AsLong { get { return exact ?? (long)number; } }
        public override float AsFloat { get { return (float)number; } }

        internal override bool IsLeaf { get { return true; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append(Value); }
        internal override string KindName { get { return "number"; } }
    }

    internal sealed class JSONBool : JSONNode
    {
        internal static readonly JSONBool True = new JSONBool(true);
        internal static readonly JSONBool False = new JSONBool(false);

        private readonly bool flag;

        private JSONBool(bool b) { flag = b; }

        public override string Value { get { return flag ? "true" : "false"; } }
        public override bool AsBool { get { return flag; } }
        public override int AsInt { get { return flag ? 1 : 0; } }
        public override long AsLong { get { return flag ? 1L : 0L; } }
        public override float AsFloat { get { return flag ? 1f : 0f; } }

        internal override bool IsLeaf { get { return true; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append(Value); }
        internal override string KindName { get { return "bool"; } }
    }

    /// <summary>JSON null: reads like a missing value.</summary>
    internal sealed class JSONNull : JSONNode
    {
        internal static readonly JSONNull Instance = new JSONNull();

        private JSONNull() { }

        public override JSONArray AsArray { get { return new JSONArray(); } }

        internal override bool IsNullLike { get { return true; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
        internal override string KindName { get { return "null"; } }
    }

    /// <summary>
    /// What a missing key or index gives: == null, reads as "", 0, false; AsArray an empty
    /// (unattached) array; indexing it again gives a missing node.
    /// </summary>
    internal sealed class JSONMissing : JSONNode
    {
        internal static readonly JSONMissing Instance = new JSONMissing();

        private JSONMissing() { }

        public override JSONArray AsArray { get { return new JSONArray(); } }

        internal override bool IsNullLike { get { return true; } }
        internal override void WriteTo(StringBuilder sb) { sb.Append("null"); }
        internal override string KindName { get { return "missing value"; } }
    }
}
