// What a designer does in the editor, done in code for the scenes the host builds: placeholder objects
// (no art) laid out under their parents and put in the fields the game's components read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Designer
{
	/// <summary>A new object under parent (none: a scene root) with the given components.</summary>
	public static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Make(name, parent).AddComponent<T>();
	}

	/// <summary>Sets a serialized field the inspector shows but the code keeps private.</summary>
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>A UI element: a RectTransform that fills its parent.</summary>
	public static RectTransform Ui(string name, Transform parent)
	{
		var rect = (RectTransform)Make(name, parent, typeof(RectTransform)).transform;
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
		return rect;
	}

	public static T Ui<T>(string name, Transform parent) where T : Component
	{
		return Ui(name, parent).gameObject.AddComponent<T>();
	}

	public static Button Button(string name, Transform parent)
	{
		var button = Ui<Image>(name, parent).gameObject.AddComponent<Button>();
		Ui<Text>("label", button.transform);
		return button;
	}

	public static Mesh Quad()
	{
		var mesh = new Mesh { name = "Quad" };
		mesh.vertices = new[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f) };
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>A placeholder model: a quad mesh with a plain material.</summary>
	public static MeshRenderer Model(string name, Transform parent)
	{
		var go = Make(name, parent);
		go.AddComponent<MeshFilter>().sharedMesh = Quad();
		var renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material((Shader)null) { name = name };
		return renderer;
	}

	/// <summary>An animation clip of a placeholder length that sends the given events at its end.</summary>
	public static AnimationClip Clip(string name, float length, params string[] endEvents)
	{
		return new AnimationClip
		{
			name = name,
			length = length,
			events = endEvents.Select(e => new AnimationEvent { functionName = e }).ToArray()
		};
	}

	/// <summary>
	/// Fills every Unity object field of target that is still empty, as a designer would: a child
	/// object named after the field with the component the field asks for, a plain material, texture
	/// or mesh. [Serializable] class fields are filled the same way, and so are the game's own
	/// components made here; an empty array or list gets count entries. Fields named in skip stay empty.
	/// </summary>
	public static void Fill(object target, Transform parent, int count = 1, params string[] skip)
	{
		Fill(target, parent, count, skip, 0);
	}

	static void Fill(object target, Transform parent, int count, string[] skip, int depth)
	{
		if (depth > 4)
			return;
		for (var type = target.GetType(); type != null && type != typeof(object) && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (skip.Contains(field.Name) || field.IsInitOnly || (field.Attributes & FieldAttributes.NotSerialized) != 0
					|| !(field.IsPublic || field.IsDefined(typeof(SerializeField), true)))
					continue;
				var fieldType = field.FieldType;
				var value = field.GetValue(target);
				if (typeof(UnityEngine.Object).IsAssignableFrom(fieldType))
				{
					if (value as UnityEngine.Object == null)
						field.SetValue(target, Placeholder(fieldType, field.Name, parent, count, depth));
				}
				else if (fieldType.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(fieldType.GetElementType()))
				{
					var array = (Array)value;
					if (array == null || array.Length == 0)
					{
						array = Array.CreateInstance(fieldType.GetElementType(), count);
						for (int i = 0; i < count; i++)
							array.SetValue(Placeholder(fieldType.GetElementType(), field.Name + i, parent, count, depth), i);
						field.SetValue(target, array);
					}
				}
				else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)
					&& typeof(UnityEngine.Object).IsAssignableFrom(fieldType.GetGenericArguments()[0]))
				{
					var list = (IList)value;
					if (list != null && list.Count == 0)
						for (int i = 0; i < count; i++)
							list.Add(Placeholder(fieldType.GetGenericArguments()[0], field.Name + i, parent, count, depth));
				}
				else if (value != null && fieldType.IsClass && fieldType.IsDefined(typeof(SerializableAttribute), false)
					&& fieldType.Assembly != typeof(GameObject).Assembly && !(value is IEnumerable))
					Fill(value, parent, count, skip, depth + 1);
			}
	}

	static UnityEngine.Object Placeholder(Type type, string name, Transform parent, int count, int depth)
	{
		if (type == typeof(Material))
			return new Material((Shader)null) { name = name };
		if (type == typeof(Texture) || type == typeof(Texture2D))
			return new Texture2D(4, 4) { name = name };
		if (type == typeof(Sprite))
			return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
		if (type == typeof(Mesh))
			return Quad();
		if (type == typeof(AnimationClip))
			return Clip(name, 1f);
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
			return null;
		if (type == typeof(Button))
			return Button(name, parent);
		var go = parent is RectTransform || type == typeof(RectTransform) || typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type)
			? Ui(name, parent).gameObject : Make(name, parent);
		if (type == typeof(GameObject))
			return go;
		if (typeof(Transform).IsAssignableFrom(type))
			return go.transform;
		if (type == typeof(Renderer) || type == typeof(MeshRenderer))
		{
			go.AddComponent<MeshFilter>().sharedMesh = Quad();
			var renderer = go.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = new Material((Shader)null) { name = name };
			return renderer;
		}
		var concrete = type == typeof(Graphic) ? typeof(Image) : type == typeof(Collider) ? typeof(BoxCollider) : type;
		if (concrete.IsAbstract || concrete.IsInterface)
			return null;
		var component = go.AddComponent(concrete);
		if (concrete.Assembly != typeof(GameObject).Assembly)
			Fill(component, go.transform, count, new string[0], depth + 1);
		return component;
	}
}
