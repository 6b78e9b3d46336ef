// Stand-in for JsonFx.Json v1 (the static JsonReader API), handing on to Newtonsoft.Json.
using System;

namespace JsonFx.Json
{
	/// <summary>
	/// Reads JSON text into objects: public fields and properties by name, as JsonFx did.
	/// </summary>
	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			return (T)Deserialize(value, 0, typeof(T));
		}

		/// <summary>
		/// Reads the JSON that starts at the given index of the text.
		/// </summary>
		public static object Deserialize(string value, int start, Type type)
		{
			return JsonWriter.Serializer().Deserialize(new System.IO.StringReader(value.Substring(start)), type);
		}
	}
}
