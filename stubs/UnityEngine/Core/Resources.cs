// Stand-in for Unity's Resources, ScriptableObject and TextAsset (UnityEngine): objects the host registers,
// and text files under the Resources folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			return Create(type, null);
		}

		/// <summary>Makes an instance; fill gives it its data before Awake and OnEnable, as loading an asset does.</summary>
		internal static ScriptableObject Create(Type type, Action<ScriptableObject> fill)
		{
			var instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.FillDefaults(instance);
			fill?.Invoke(instance);
			Messages.Call(instance, "Awake", null, false);
			Messages.Call(instance, "OnEnable", null, false);
			return instance;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			_bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public byte[] bytes { get { return _bytes; } }

		public override string ToString()
		{
			return text;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>();

		/// <summary>The folder the text resources are read from: Resources beside the program.</summary>
		public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Host: makes an object loadable under a path, as an asset in a Resources folder is.</summary>
		public static void Register(string path, Object asset)
		{
			_registered[path] = asset;
		}

		internal static void Reset()
		{
			_registered.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (_registered.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return LoadFile(path);
			return null;
		}

		static TextAsset LoadFile(string path)
		{
			var dir = Path.GetDirectoryName(Path.Combine(Folder, path));
			if (!Directory.Exists(dir))
				return null;
			var file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
		}

		public static Object[] LoadAll(string path)
		{
			var found = new List<Object>();
			var prefix = path.TrimEnd('/') + "/";
			found.AddRange(_registered.Where(r => r.Key.StartsWith(prefix)).Select(r => r.Value));
			var dir = Path.Combine(Folder, path);
			if (Directory.Exists(dir))
				foreach (var file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
					if (!_registered.ContainsKey(prefix + Path.GetFileNameWithoutExtension(file)))
						found.Add(new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) });
			return found.ToArray();
		}
	}
}
