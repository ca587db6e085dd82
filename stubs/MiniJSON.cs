// Stand-in for MiniJSON, which is not here: Json.Deserialize hands on to System.Text.Json.
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// An object as Dictionary&lt;string, object&gt;, an array as List&lt;object&gt;, a whole number as
		/// long, other numbers as double, strings, bools and null.
		/// </summary>
		public static object Deserialize(string json)
		{
			using JsonDocument document = JsonDocument.Parse(json);
			return Value(document.RootElement);
		}

		static object Value(JsonElement element) => element.ValueKind switch
		{
			JsonValueKind.Object => element.EnumerateObject().ToDictionary(p => p.Name, p => Value(p.Value)),
			JsonValueKind.Array => element.EnumerateArray().Select(Value).ToList(),
			JsonValueKind.String => element.GetString(),
			JsonValueKind.Number => element.TryGetInt64(out long whole) ? (object)whole : element.GetDouble(),
			JsonValueKind.True => true,
			JsonValueKind.False => false,
			_ => null,
		};
	}
}
