// Stand-in for JsonFx.Json v1's JsonNameAttribute: the JSON name of a field or property.
using System;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonNameAttribute : Attribute
	{
		public string Name { get; private set; }

		public JsonNameAttribute(string jsonName)
		{
			Name = jsonName;
		}
	}
}
