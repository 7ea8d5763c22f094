// Stand-in for SimpleJSON (JSON, JSONNode, JSONArray): a read-only view over System.Text.Json's JsonElement.
// Written from the game's calls (Level.cs). A missing key or index gives a node that equals null, reads as 0 and
// converts to a null string; indexing it again gives another missing node.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse (string aJSON) {
			using (JsonDocument document = JsonDocument.Parse (aJSON)) {
				return JSONNode.Wrap (document.RootElement.Clone ());
			}
		}
	}

	public class JSONNode
	{
		static readonly JSONNode missing = new JSONNode ();

		readonly JsonElement element;
		readonly bool exists;

		JSONNode () { }

		protected JSONNode (JsonElement element) {
			this.element = element;
			exists = true;
		}

		internal static JSONNode Wrap (JsonElement element) {
			return element.ValueKind == JsonValueKind.Array ? new JSONArray (element) : new JSONNode (element);
		}

		bool IsNull { get { return !exists || element.ValueKind == JsonValueKind.Null; } }

		/// <summary>
		/// The indexers are get-only and a missing entry gives one shared node, whereas
		/// SimpleJSON's indexers can also set values and add keys.
		/// </summary>
		public JSONNode this[int aIndex] {
			get {
				if (exists && element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength ()) {
					return Wrap (element[aIndex]);
				}
				return missing;
			}
		}

		public JSONNode this[string aKey] {
			get {
				JsonElement value;
				if (exists && aKey != null && element.ValueKind == JsonValueKind.Object && element.TryGetProperty (aKey, out value)) {
					return Wrap (value);
				}
				return missing;
			}
		}

		public int Count {
			get {
				if (!exists) { return 0; }
				if (element.ValueKind == JsonValueKind.Array) { return element.GetArrayLength (); }
				return element.ValueKind == JsonValueKind.Object ? element.EnumerateObject ().Count () : 0;
			}
		}

		// The text of a string, number or literal; "" for objects, arrays and missing nodes.
		string Value {
			get {
				if (!exists) { return ""; }
				switch (element.ValueKind) {
				case JsonValueKind.String: return element.GetString ();
				case JsonValueKind.Number: return element.GetRawText ();
				case JsonValueKind.True: return "true";
				case JsonValueKind.False: return "false";
				case JsonValueKind.Null: return "null";
				default: return "";
				}
			}
		}

		// Numbers, numeric strings and true (1) convert; anything else is 0.
		double AsDouble {
			get {
				if (!exists) { return 0.0; }
				if (element.ValueKind == JsonValueKind.Number) { return element.GetDouble (); }
				if (element.ValueKind == JsonValueKind.True) { return 1.0; }
				double result;
				return element.ValueKind == JsonValueKind.String
					&& double.TryParse (element.GetString (), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0.0;
			}
		}

		public float AsFloat { get { return (float)AsDouble; } }
		public int AsInt { get { return (int)AsDouble; } }
		public JSONArray AsArray { get { return this as JSONArray; } }

		public static implicit operator string (JSONNode d) { return d == null ? null : d.Value; }

		public static bool operator == (JSONNode a, object b) {
			if (ReferenceEquals (a, b)) { return true; }
			bool aNull = ReferenceEquals (a, null) || a.IsNull;
			bool bNull = b == null || (b is JSONNode && ((JSONNode)b).IsNull);
			return aNull && bNull;
		}

		public static bool operator != (JSONNode a, object b) { return !(a == b); }
		public override bool Equals (object obj) { return this == obj; }
		public override int GetHashCode () { return IsNull ? 0 : base.GetHashCode (); }
		public override string ToString () { return exists ? element.GetRawText () : ""; }
	}

	public class JSONArray : JSONNode
	{
		internal JSONArray (JsonElement element) : base (element) { }
	}
}
