// Loads the game's data file (001_UI/Resources/GameData.json) into the DataContainer, filling it the
// way Unity's serializer fills a scene object from its assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;

/// <summary>
/// The JSON's keys are serialized field names: public fields and [SerializeField] non-public ones
/// (never properties), plus "name" for an asset's name. ScriptableObject values are made with
/// ScriptableObject.CreateInstance and filled the same way; lists replace the field's list; enums
/// are given by name. Other engine assets (Sprite, AudioClip, TextAsset...) stay null unless given
/// as a resource path, which Resources.Load resolves. "$id"/"$ref" share one asset between fields.
/// </summary>
public static class GameDataLoader
{
    public static void Load(DataContainer container, string path)
    {
        JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Error,
            Converters = { new StringEnumConverter(), new AssetPathConverter() },
        });
        using (JsonTextReader reader = new JsonTextReader(File.OpenText(path)))
        {
            serializer.Populate(reader, container);
        }
    }

    private class UnityFieldResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            // The engine's own Object classes hold no data fields; stop walking up there.
            for (Type type = objectType; type != null && type != typeof(object) && !(type.Assembly == typeof(UnityEngine.Object).Assembly && typeof(UnityEngine.Object).IsAssignableFrom(type)); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        members.Add(field);
                    }
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(objectType))
            {
                members.Add(typeof(UnityEngine.Object).GetProperty("name"));
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            if (typeof(ScriptableObject).IsAssignableFrom(objectType))
            {
                contract.DefaultCreator = () => ScriptableObject.CreateInstance(objectType);
            }
            return contract;
        }
    }

    private class AssetPathConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(objectType) && !typeof(ScriptableObject).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.String)
            {
                return Resources.Load((string)reader.Value, objectType);
            }
            reader.Skip();
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
