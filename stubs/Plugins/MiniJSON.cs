// Stand-in for the MiniJSON plugin (MiniJSON.Json): the same Deserialize/Serialize surface, with the
// parsing handed to System.Text.Json. Objects become Dictionary<string, object>, arrays List<object>,
// integers long, other numbers double; invalid JSON gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Parses a JSON string. Returns null when the text is not valid JSON.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				// JsonDocument rejects anything after the first value, so text such as a value
				// followed by stray characters gives null here, where MiniJSON's own parser reads
				// the first value and ignores the rest.
				using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				{
					return convert(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> table = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
				{
					table[property.Name] = convert(property.Value);
				}
				return table;
			case JsonValueKind.Array:
				List<object> array = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
				{
					array.Add(convert(item));
				}
				return array;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				string raw = element.GetRawText();
				long integer;
				// An exponent or an integer too large for long gives a double here, so "1e3" gives
				// 1000.0, where MiniJSON's own parser tries long whenever there is no '.' and
				// gives 0 when that fails.
				if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
				{
					return integer;
				}
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>
		/// Turns dictionaries (Hashtable, Dictionary), lists, strings, numbers, bools and null into JSON.
		/// Anything else is written as its ToString().
		/// </summary>
		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			serializeValue(obj, builder);
			return builder.ToString();
		}

		private static void serializeValue(object value, StringBuilder builder)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				serializeString((string)value, builder);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				IDictionary dictionary = (IDictionary)value;
				bool first = true;
				builder.Append('{');
				foreach (object key in dictionary.Keys)
				{
					if (!first)
					{
						builder.Append(',');
					}
					serializeString(key.ToString(), builder);
					builder.Append(':');
					serializeValue(dictionary[key], builder);
					first = false;
				}
				builder.Append('}');
			}
			else if (value is IList)
			{
				bool first = true;
				builder.Append('[');
				foreach (object item in (IList)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					serializeValue(item, builder);
					first = false;
				}
				builder.Append(']');
			}
			else if (value is char)
			{
				serializeString(new string((char)value, 1), builder);
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is int || value is uint || value is long || value is sbyte || value is byte || value is short || value is ushort || value is ulong)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else if (value is double || value is decimal)
			{
				builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			}
			else
			{
				serializeString(value.ToString(), builder);
			}
		}

		private static void serializeString(string str, StringBuilder builder)
		{
			builder.Append('\"');
			foreach (char c in str)
			{
				switch (c)
				{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c >= 32 && c <= 126)
					{
						builder.Append(c);
					}
					else
					{
						builder.Append("\\u");
						builder.Append(((int)c).ToString("x4"));
					}
					break;
				}
			}
			builder.Append('\"');
		}
	}
}
