// Stand-in for Unity's JsonUtility (UnityEngine): JSON into the serialized fields of an object.
using System;
using System.Collections;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			using (var document = JsonDocument.Parse(json))
				return Read(document.RootElement, type, null);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (var document = JsonDocument.Parse(json))
				Fill(document.RootElement, objectToOverwrite);
		}

		static void Fill(JsonElement element, object target)
		{
			foreach (var field in Serializer.SerializedFields(target.GetType()))
				if (element.TryGetProperty(field.Name, out var value))
					field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
		}

		static object Read(JsonElement element, Type type, object existing)
		{
			// A field or root of a UnityEngine.Object type keeps its current value, so FromJson
			// for such a type gives null, where Unity throws and asks for FromJsonOverwrite.
			if (typeof(Object).IsAssignableFrom(type))
				return existing;
			if (element.ValueKind == JsonValueKind.Null)
				return type.IsValueType ? existing : null;
			if (type == typeof(string))
				return element.GetString();
			if (type == typeof(bool))
				return element.ValueKind == JsonValueKind.True || (element.ValueKind == JsonValueKind.Number && element.GetInt32() != 0);
			if (type.IsEnum)
				return Enum.ToObject(type, element.GetInt64());
			if (type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(element.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				var array = Array.CreateInstance(elementType, element.GetArrayLength());
				int i = 0;
				foreach (var item in element.EnumerateArray())
					array.SetValue(Read(item, elementType, null), i++);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in element.EnumerateArray())
					list.Add(Read(item, type.GetGenericArguments()[0], null));
				return list;
			}
			var target = existing ?? Serializer.Create(type);
			Fill(element, target);
			return target;
		}
	}
}
