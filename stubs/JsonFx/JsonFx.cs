// Stand-in for JsonFx (Pathfinding.Serialization.JsonFx): JsonReader / JsonWriter handing the work to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
	// Public fields (and public read/write properties) as JSON properties; enums written as names, read from names or numbers.
	internal static class JsonFxSettings
	{
		sealed class PublicMembersResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				foreach (FieldInfo f in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false))
						members.Add(f);
				foreach (PropertyInfo p in objectType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
					if (p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null && p.GetSetMethod() != null)
						members.Add(p);
				return members;
			}
		}

		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new PublicMembersResolver(),
			Converters = { new StringEnumConverter() },
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};
	}

	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value))
				return default;
			return JsonConvert.DeserializeObject<T>(value, JsonFxSettings.Settings);
		}

		public static object Deserialize(string value, Type type)
		{
			if (string.IsNullOrEmpty(value))
				return null;
			return JsonConvert.DeserializeObject(value, type, JsonFxSettings.Settings);
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value) => JsonConvert.SerializeObject(value, JsonFxSettings.Settings);
	}
}
