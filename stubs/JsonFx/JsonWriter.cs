// Stand-in for JsonFx.Json v1 (the static JsonWriter API and the file writer), handing on to Newtonsoft.Json.
using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	/// <summary>
	/// Writes objects as JSON: public fields and properties, under their JsonName when they have one.
	/// </summary>
	public class JsonWriter : IDisposable
	{
		private TextWriter m_Writer;

		/// <summary>
		/// Creates (or truncates) the file and writes each object given to Write into it.
		/// </summary>
		public JsonWriter(string outputFileName)
		{
			m_Writer = new StreamWriter(outputFileName, false);
		}

		public static string Serialize(object value)
		{
			StringWriter writer = new StringWriter();
			Serializer().Serialize(writer, value);
			return writer.ToString();
		}

		public void Write(object value)
		{
			Serializer().Serialize(m_Writer, value);
		}

		public void Dispose()
		{
			m_Writer.Dispose();
		}

		internal static JsonSerializer Serializer()
		{
			JsonSerializerSettings settings = new JsonSerializerSettings();
			settings.ContractResolver = new JsonNameResolver();
			return JsonSerializer.Create(settings);
		}

		private class JsonNameResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				JsonNameAttribute name = member.GetCustomAttribute<JsonNameAttribute>();
				if (name != null)
				{
					property.PropertyName = name.Name;
				}
				return property;
			}
		}
	}
}
