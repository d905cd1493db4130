// Stand-in for Unity's Material, MaterialPropertyBlock and Shader (UnityEngine): named property values, for running the game headless.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Property values by name, kept in a List so that Instantiate (which copies lists) gives each copy its own values.</summary>
	static class MaterialProperties
	{
		internal static object Get(List<KeyValuePair<string, object>> list, string name)
		{
			foreach (var p in list)
				if (p.Key == name)
					return p.Value;
			return null;
		}

		internal static void Set(List<KeyValuePair<string, object>> list, string name, object value)
		{
			int i = list.FindIndex(p => p.Key == name);
			if (i < 0)
				list.Add(new KeyValuePair<string, object>(name, value));
			else
				list[i] = new KeyValuePair<string, object>(name, value);
		}
	}

	public class Material : Object
	{
		Shader _shader;
		int _renderQueue = -1;
		List<KeyValuePair<string, object>> _properties = new List<KeyValuePair<string, object>>();

		Material()
		{
		}

		public Material(Shader shader)
		{
			_shader = shader;
		}

		public Material(Material source)
		{
			_shader = source._shader;
			_renderQueue = source._renderQueue;
			_properties = new List<KeyValuePair<string, object>>(source._properties);
			name = source.name;
		}

		public Shader shader { get { return _shader; } set { _shader = value; } }

		/// <summary>-1 (the default) reads as the shader's queue, taken as Geometry (2000).</summary>
		public int renderQueue { get { return _renderQueue < 0 ? 2000 : _renderQueue; } set { _renderQueue = value; } }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string name)
		{
			var value = MaterialProperties.Get(_properties, name);
			return value is T ? (T)value : default(T);
		}

		public void SetColor(string name, Color value) { MaterialProperties.Set(_properties, name, value); }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetFloat(string name, float value) { MaterialProperties.Set(_properties, name, value); }
		/// <summary>
		/// Takes only ids that this PropertyToID handed out: NameOf indexes its list, so any other
		/// id throws ArgumentOutOfRangeException, whereas Unity does not throw.
		/// </summary>
		public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetVector(string name, Vector4 value) { MaterialProperties.Set(_properties, name, value); }
		public void SetTexture(string name, Texture value) { MaterialProperties.Set(_properties, name, value); }
		public Texture GetTexture(string name) { return Get<Texture>(name); }

		/// <summary>Nothing is drawn; the pass is always available.</summary>
		public bool SetPass(int pass)
		{
			return true;
		}
	}

	public sealed class MaterialPropertyBlock
	{
		List<KeyValuePair<string, object>> _properties = new List<KeyValuePair<string, object>>();

		internal MaterialPropertyBlock Copy()
		{
			var copy = new MaterialPropertyBlock();
			copy.CopyFrom(this);
			return copy;
		}

		internal void CopyFrom(MaterialPropertyBlock source)
		{
			_properties = source == null ? new List<KeyValuePair<string, object>>() : new List<KeyValuePair<string, object>>(source._properties);
		}

		public void Clear() { _properties.Clear(); }
		public void SetColor(string name, Color value) { MaterialProperties.Set(_properties, name, value); }
		public void SetTexture(string name, Texture value) { MaterialProperties.Set(_properties, name, value); }
		public Texture GetTexture(string name) { return MaterialProperties.Get(_properties, name) as Texture; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
		static readonly List<string> _propertyNames = new List<string>();

		Shader()
		{
		}

		/// <summary>Nothing is compiled for a GPU: every shader runs.</summary>
		public bool isSupported { get { return true; } }

		/// <summary>Every name is found: one Shader object per name.</summary>
		public static Shader Find(string name)
		{
			// Unity returns null for a name it has no shader for; here any name gets a Shader that
			// is made once and kept, so a null check after Find never fires.
			Shader shader;
			if (!_shaders.TryGetValue(name, out shader))
				_shaders[name] = shader = new Shader { name = name };
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id = _propertyNames.IndexOf(name);
			if (id < 0)
			{
				id = _propertyNames.Count;
				_propertyNames.Add(name);
			}
			return id;
		}

		internal static string NameOf(int nameID)
		{
			return _propertyNames[nameID];
		}
	}
}
