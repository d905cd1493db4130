// Stand-in for Unity's serializer (UnityEngine): default values of serialized fields and Instantiate's copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Serializer
	{
		/// <summary>
		/// Nested [Serializable] objects are created and copied only this many levels down, fewer
		/// than the ten levels Unity's serializer goes before it stops.
		/// </summary>
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (_fields.TryGetValue(type, out var found))
				return found;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
						&& IsSerializable(f.FieldType))
						list.Add(f);
			return _fields[type] = list.ToArray();
		}

		/// <summary>What Unity serializes: primitives, strings, enums, structs, Unity objects, [Serializable] classes, and arrays and lists of them.</summary>
		static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			// An array or list passes whenever its element type does, so a jagged array or a list
			// of lists counts here, though Unity serializes neither.
			if (type.IsArray)
				return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			if (IsList(type))
				return IsSerializable(type.GetGenericArguments()[0]);
			// Any non-generic struct passes here, with or without [Serializable], while Unity
			// serializes a custom struct only when it carries that attribute.
			if (type.IsValueType)
				return !type.IsGenericType;
			return IsSerializableClass(type) && !(type.Namespace ?? "").StartsWith("System");
		}

		static bool IsSerializableClass(Type type)
		{
			return type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
				&& type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericTypeDefinition;
		}

		/// <summary>A new instance as the serializer makes it: by the parameterless constructor, or without one.</summary>
		internal static object Create(Type type)
		{
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>Unity leaves no serialized string, list, array or [Serializable] class field null.</summary>
		internal static void FillDefaults(object target, int depth = 0)
		{
			if (target == null || depth > MaxDepth)
				return;
			foreach (var f in SerializedFields(target.GetType()))
			{
				var type = f.FieldType;
				var value = f.GetValue(target);
				if (value == null)
				{
					if (type == typeof(string))
						value = "";
					else if (type.IsArray && type.GetArrayRank() == 1)
						value = Array.CreateInstance(type.GetElementType(), 0);
					else if (IsList(type))
						value = Activator.CreateInstance(type);
					else if (IsSerializableClass(type) && depth < MaxDepth)
						value = Create(type);
					else
						continue;
					f.SetValue(target, value);
				}
				if (IsSerializableClass(type))
					FillDefaults(value, depth + 1);
				else if (value is IList list && !(value is Array array && array.Rank != 1))
					foreach (var item in list)
						if (item != null && IsSerializableClass(item.GetType()))
							FillDefaults(item, depth + 1);
			}
		}

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
				return CloneAsset(original);
			var map = new Dictionary<Object, Object>();
			EngineLoop.BeginDeferred();
			GameObject root;
			try
			{
				root = CloneTree(sourceGo, map);
				root.name = sourceGo.name + "(Clone)";
				foreach (var pair in map.ToList())
					if (pair.Key is Component)
						CopyFields(pair.Key, pair.Value, map);
				if (parent != null)
					root.transform.SetParent(parent, worldStays);
				if (placed)
				{
					root.transform.position = position;
					root.transform.rotation = rotation;
				}
				foreach (var clone in map.Values.OfType<Component>())
					EngineLoop.ComponentAdded(clone);
			}
			finally
			{
				EngineLoop.EndDeferred();
			}
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name, source.transform.GetType());
			clone.SetActive(source.activeSelf);
			clone.layer = source.layer;
			clone.tag = source.tag;
			clone.isStatic = source.isStatic;
			clone.transform.CopyFrom(source.transform);
			map[source] = clone;
			map[source.transform] = clone.transform;
			foreach (var component in source.components)
				if (!(component is Transform))
					map[component] = clone.AttachComponent(component.GetType());
			foreach (Transform child in source.transform)
				CloneTree(child.gameObject, map).transform.SetParent(clone.transform, false);
			return clone;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (var f in SerializedFields(source.GetType()))
				f.SetValue(target, Copy(f.GetValue(source), map, depth));
		}

		static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out var mapped) ? mapped : o;
				case string _:
					return value;
				case Array array when array.Rank == 1:
					var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
						copy.SetValue(Copy(array.GetValue(i), map, depth), i);
					return copy;
				case IList list when IsList(value.GetType()):
					var newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list)
						newList.Add(Copy(item, map, depth));
					return newList;
			}
			var type = value.GetType();
			if (depth < MaxDepth && (IsSerializableClass(type) || (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.IsDefined(typeof(SerializableAttribute), false))))
			{
				var copy = type.IsValueType ? value : Create(type);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		/// <summary>
		/// Every instance field that is not readonly is copied, serialized or not, with referenced
		/// objects shared and arrays and lists copied one level deep; Unity instead copies only the
		/// asset's serialized data, so a nested [Serializable] object becomes a separate copy
		/// there.
		/// </summary>
		static Object CloneAsset(Object original)
		{
			var clone = (Object)Activator.CreateInstance(original.GetType(), true);
			for (var t = original.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly)
						continue;
					var value = f.GetValue(original);
					if (value is Array array)
						value = array.Clone();
					else if (value is IList list && IsList(value.GetType()))
						value = Activator.CreateInstance(value.GetType(), list);
					f.SetValue(clone, value);
				}
			clone.name = original.name + "(Clone)";
			return clone;
		}
	}
}
