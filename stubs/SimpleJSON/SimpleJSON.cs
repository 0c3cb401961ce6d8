// Replaces the embedded SimpleJSON library (only src/SimpleJSON/JSONTextMode.cs of it is in the
// project): the JSON tree the game reads its configs through. Parsing hands on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[string aKey] { get { return new JSONNull(); } }

		public virtual JSONNode this[int aIndex] { get { return new JSONNull(); } }

		public virtual string Value { get { return ""; } }

		public virtual int Count { get { return 0; } }

		public virtual bool ContainsKey(string aKey) { return false; }

		public int AsInt { get { return (int)AsDouble; } }

		public float AsFloat { get { return (float)AsDouble; } }

		public virtual bool AsBool
		{
			get
			{
				bool result;
				// Text that is not true or false counts as a number here, so "yes" gives false;
				// SimpleJSON itself gives true for any non-empty text.
				return bool.TryParse(Value, out result) ? result : AsDouble != 0;
			}
		}

		double AsDouble
		{
			get
			{
				double result;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
			}
		}

		/// <summary>
		/// A node that is not an array gives a new empty array in this stub, where SimpleJSON gives
		/// null.
		/// </summary>
		public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(); } }

		public JSONObject AsObject { get { return this as JSONObject ?? new JSONObject(); } }

		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			Write(text);
			return text.ToString();
		}

		internal abstract void Write(StringBuilder text);

		internal static JSONNode From(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject obj = new JSONObject();
					foreach (JsonProperty property in element.EnumerateObject())
						obj.items[property.Name] = From(property.Value);
					return obj;
				case JsonValueKind.Array:
					JSONArray array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray())
						array.items.Add(From(item));
					return array;
				case JsonValueKind.String:
					return new JSONString(element.GetString());
				case JsonValueKind.Number:
					return new JSONNumber(element.GetRawText());
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JSONBool(element.GetBoolean());
				default:
					return new JSONNull();
			}
		}
	}

	public class JSONArray : JSONNode
	{
		internal List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < items.Count ? items[aIndex] : new JSONNull(); }
		}

		public override int Count { get { return items.Count; } }

		internal override void Write(StringBuilder text)
		{
			text.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
					text.Append(',');
				items[i].Write(text);
			}
			text.Append(']');
		}
	}

	public class JSONObject : JSONNode
	{
		internal Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				// A missing key gives a JSONNull that does not compare equal to null here, unlike
				// SimpleJSON, where a missing key reads as equal to null.
				return items.TryGetValue(aKey, out node) ? node : new JSONNull();
			}
		}

		public override int Count { get { return items.Count; } }

		public override bool ContainsKey(string aKey) { return items.ContainsKey(aKey); }

		internal override void Write(StringBuilder text)
		{
			text.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> item in items)
			{
				if (!first)
					text.Append(',');
				first = false;
				text.Append(JsonSerializer.Serialize(item.Key)).Append(':');
				item.Value.Write(text);
			}
			text.Append('}');
		}
	}

	class JSONString : JSONNode
	{
		readonly string value;

		public JSONString(string value) { this.value = value; }

		public override string Value { get { return value; } }

		internal override void Write(StringBuilder text) { text.Append(JsonSerializer.Serialize(value)); }
	}

	class JSONNumber : JSONNode
	{
		readonly string value;

		public JSONNumber(string value) { this.value = value; }

		public override string Value { get { return value; } }

		internal override void Write(StringBuilder text) { text.Append(value); }
	}

	class JSONBool : JSONNode
	{
		readonly bool value;

		public JSONBool(bool value) { this.value = value; }

		public override string Value { get { return value ? "true" : "false"; } }

		public override bool AsBool { get { return value; } }

		internal override void Write(StringBuilder text) { text.Append(Value); }
	}

	/// <summary>
	/// A null value, and what a missing key or index reads as.
	/// </summary>
	class JSONNull : JSONNode
	{
		internal override void Write(StringBuilder text) { text.Append("null"); }
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument document = JsonDocument.Parse(aJSON, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				return JSONNode.From(document.RootElement);
			}
		}
	}
}
