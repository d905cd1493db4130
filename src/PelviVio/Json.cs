using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PelviVio
{
    public static class Json
	{
		public static JsonElement DeserializeToElement(string json)
		{
			return Internal.Json.Deserialize(json);
		}

		public static string SerializeFromElement(JsonElement elt)
		{
			return elt.ToString();
		}

		public static T ParseFromElement<T>(JsonElement elt)
			where T : IJsonSerializable, new()
		{
			T obj = new T();
			obj.FromJsonObject(elt.AsJsonObject());
			return obj;
		}

		public static JsonElement ParseToElement<T>(T obj)
			where T : IJsonSerializable
		{
			return obj.ToJsonObject();
		}

		/// <summary>
		/// Converts a tree to plain CLR values: primitives become their value, arrays become
		/// List&lt;object&gt;, and objects become Dictionary&lt;string, object&gt;. Any other
		/// element returns null.
		/// </summary>
		public static object ObjectFromElement(JsonElement elt)
		{
			if (elt is JsonPrimitive)
			{
				return elt.AsJsonPrimitive().Value;
			}
			else if (elt is JsonArray) 
			{
				JsonArray arr = elt.AsJsonArray();
				List<object> list = new List<object>(arr.Count);
				
				foreach(JsonElement e in arr)
				{
					list.Add(ObjectFromElement(e));
				}

				return list;
			}
			else if (elt is JsonObject)
			{
				JsonObject obj = elt.AsJsonObject();
				Dictionary<string, object> dict = new Dictionary<string, object>(obj.Count);

				// Dictionary.Add throws on a duplicate key.
				foreach(KeyValuePair<string, JsonElement> kvp in obj){
					dict.Add(kvp.Key, ObjectFromElement(kvp.Value));
				}

				return dict;
			}
			else {
				return null;
			}
		}

		public static JsonElement ElementFromObject(object obj)
		{
			// Dictionaries are checked before IEnumerable, because a dictionary is also enumerable
			// and would otherwise become an array.
			if(obj is IDictionary)
			{
				JsonObject author = new JsonObject();

				foreach(DictionaryEntry item in obj as IDictionary)
				{
					// Only string keys can map to JSON object names.
					if(!(item.Key is string))
					{
						throw new NotSupportedException("Dictionary keys must be of type string.");
					}

					author.Add((string)item.Key, Json.ElementFromObject(item.Value));
				}

				return author;
			}
			else if (obj is string)
			{
				return new JsonPrimitive((string)obj);
			}
			else if (obj is IEnumerable)
			{
				JsonArray seq = new JsonArray();

				foreach(object item in obj as IEnumerable)
				{
					seq.Add(Json.ElementFromObject(item));
				}

				return seq;
			}
			else if(obj is int || obj is long || obj is short || obj is float || obj is double || obj is byte || obj is bool || obj is char)
			{
				return new JsonPrimitive(obj);
			}
			else
			{
				return new JsonNull();
			}
		} 

		/// <summary>
		/// Re-indents JSON text by five spaces per level. Braces, commas and colons inside string
		/// literals are left untouched.
		/// </summary>
		public static string Format(string json)
		{
			int indent = 0;
			bool quoted = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < json.Length; i++)
			{
				char ch = json[i];
				switch (ch)
				{
				case '{':
				case '[':
					sb.Append(ch);
					if (!quoted)
					{
						sb.AppendLine();
						indent++;
						for (int j = 0; j < indent; j++) {
							sb.Append ("     ");
						}
					}
					break;
				case '}':
				case ']':
					if (!quoted)
					{
						// Closing brackets go on their own line, one level shallower than their
						// contents.
						sb.AppendLine();
						indent--;
						for (int j = 0; j < indent; j++) {
							sb.Append ("     ");
						
						}
					}
					sb.Append(ch);
					break;
				case '"':
					sb.Append(ch);
					// Counts the backslashes directly before the quote. An odd number means the
					// quote is escaped: in \" it is escaped, in \\" it is not.
					bool escaped = false;
					int index = i;
					while (index > 0 && json[--index] == '\\'){
						escaped = !escaped;
					}
					if (!escaped){
						quoted = !quoted;
					}
					break;
				case ',':
					sb.Append(ch);
					if (!quoted)
					{
						sb.AppendLine();
						for (int j = 0; j < indent; j++){
							sb.Append ("     ");
					
						}
					}
					break;
				case ':':
					sb.Append(ch);
					if (!quoted) {
						sb.Append (" ");
					}
					break;
				default:
					sb.Append(ch);
					break;
				}
			}
			return sb.ToString();
		}
    }
}

namespace PelviVio {
	/// <summary>
	/// Mutable JSON array. A null entry can be stored, but the conversion helpers below would throw
	/// on it.
	/// </summary>
	public sealed class JsonArray : JsonElement, IList<JsonElement>
	{
		private readonly List<JsonElement> _elements;
		
		public JsonArray()
		{
			_elements = new List<JsonElement>();
		}
		
		public JsonArray(int capacity)
		{
			_elements = new List<JsonElement>(capacity);
		}
		
		/// <summary>
		/// Deep-copies each element, so the new array never shares nodes with the source.
		/// </summary>
		public JsonArray(IEnumerable<JsonElement> collection)
		{
			IEnumerator<JsonElement> enumerator = collection.GetEnumerator();
			
			_elements = new List<JsonElement>();
			while(enumerator.MoveNext())
			{
				_elements.Add(enumerator.Current == null ? null : enumerator.Current.DeepCopy());
			}
		}

		/// <summary>
		/// Each item is converted through its own ToJsonObject; null items stay null.
		/// </summary>
		public JsonArray(IEnumerable<IJsonSerializable> collection)
		{
			IEnumerator<IJsonSerializable> enumerator = collection.GetEnumerator();
			
			_elements = new List<JsonElement>();
			while(enumerator.MoveNext())
			{
				_elements.Add(enumerator.Current == null ? null : enumerator.Current.ToJsonObject());
			}
		}
		
		// Builds a JSON array from a sequence of bools
		public JsonArray(IEnumerable<bool> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (bool value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}
		
		// Builds a JSON array from a sequence of bytes
		public JsonArray(IEnumerable<byte> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (byte value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}
		
		// Builds a JSON array from a sequence of chars
		public JsonArray(IEnumerable<char> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (char value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}
		
		// Builds a JSON array from a sequence of floats
		public JsonArray(IEnumerable<float> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (float value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}
		
		// Builds a JSON array from a sequence of doubles
		public JsonArray(IEnumerable<double> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (double value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}
		
		// Builds a JSON array from a sequence of shorts
		public JsonArray(IEnumerable<short> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (short value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}
		
		// Builds a JSON array from a sequence of ints
		public JsonArray(IEnumerable<int> values)
		{
			_elements = new List<JsonElement>();
			
			// Only this overload accepts a null sequence and gives an empty array; the other typed
			// overloads throw on null.
			if (values != null)
			{
				foreach (int value in values)
				{
					_elements.Add(new JsonPrimitive(value));
				}
			}
		}
		
		// Builds a JSON array from a sequence of longs
		public JsonArray(IEnumerable<long> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (long value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}
		
		// Builds a JSON array from a sequence of strings
		public JsonArray(IEnumerable<string> values)
		{
			_elements = new List<JsonElement>();
			
			foreach (string value in values)
			{
				_elements.Add(new JsonPrimitive(value));
			}
		}

		// Gets or sets the element at the specified index.
		public JsonElement this[int index]
		{
			get
			{
				return _elements[index];
			}
			set
			{
				_elements[index] = value;
			}
		}
		
		// Returns the number of elements in the JSON array.
		public int Count
		{
			get
			{
				return _elements.Count;
			}
		}
		
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}
		
		public int IndexOf(JsonElement item)
		{
			return _elements.IndexOf(item);
		}

		public void Insert(int index, JsonElement value)
		{
			_elements.Insert(index, value);
		}

		public void Insert(int index, IJsonSerializable value)
		{
			_elements.Insert(index, value.ToJsonObject());
		}

		public void Insert(int index, bool value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, byte value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, char value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, float value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, double value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, short value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, int value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, long value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void Insert(int index, string value)
		{
			_elements.Insert(index, new JsonPrimitive(value));
		}
		
		public void RemoveAt(int index)
		{
			_elements.RemoveAt(index);
		}

        // Appends a JsonElement to the end of the JSON array.
        public void Add(JsonElement value)
        {
            _elements.Add(value);
        }

        public void Add(IJsonSerializable value)
        {
            _elements.Add(value.ToJsonObject());
        }

        // Appends bool values to the end of the JSON array.
        public void Add(bool value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends byte values to the end of the JSON array.
        public void Add(byte value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends char values to the end of the JSON array.
        public void Add(char value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends each float value to the end of the JSON array.
        public void Add(float value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends each double value to the end of the JSON array.
        public void Add(double value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends each short value to the end of the JSON array.
        public void Add(short value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends each int value to the end of the JSON array.
        public void Add(int value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends each long value to the end of the JSON array.
        public void Add(long value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Appends each string value to the end of the JSON array.
        public void Add(string value)
        {
            _elements.Add(new JsonPrimitive(value));
        }

        // Clears all elements from the JSON array.
        public void Clear()
        {
            _elements.Clear();
        }

        public bool Contains(JsonElement item)
        {
            return _elements.Contains(item);
        }

        public void CopyTo(JsonElement[] array, int arrayIndex)
        {
            _elements.CopyTo(array, arrayIndex);
        }

        public bool Remove(JsonElement item)
        {
            return _elements.Remove(item);
        }

        /// <summary>
        /// Adds the same element instances without copying, so both arrays share those nodes
        /// afterwards.
        /// </summary>
        public void AddAll(JsonArray array)
		{
			_elements.AddRange(array);
		}

        public IEnumerator<JsonElement> GetEnumerator()
        {
            return _elements.GetEnumerator();
        }
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		/// <summary>
		/// Goes through the IEnumerable&lt;JsonElement&gt; constructor, which copies each element
		/// deeply.
		/// </summary>
		public override JsonElement DeepCopy()
		{
			return new JsonArray(this);
		}
		
		// Treats the array as a single bool and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override bool AsBool()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsBool();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single byte and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override byte AsByte()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsByte();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single char and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override char AsChar()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsChar();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single float and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override float AsFloat()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsFloat();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single double and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override double AsDouble()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsDouble();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single short and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override short AsShort()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsShort();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single int and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override int AsInt()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsInt();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single long and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override long AsLong()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsLong();
			}
			throw new InvalidOperationException();
		}
		
		// Treats the array as a single string and returns its value (throws an
		// InvalidOperationException unless the array holds exactly one element)
		public override string AsString()
		{
			if (_elements.Count == 1)
			{
				return _elements[0].AsString();
			}
			throw new InvalidOperationException();
		}
		
		// Converts the JSON array to an array of bools
		public bool[] AsBoolArray()
		{
			bool[] array = new bool[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsBool();
			}
			return array;
		}
		
		// Converts the JSON array to an array of bytes
		public byte[] AsByteArray()
		{
			byte[] array = new byte[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsByte();
			}
			return array;
		}
		
		// Converts the JSON array to an array of chars
		public char[] AsCharArray()
		{
			char[] array = new char[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsChar();
			}
			return array;
		}
		
		// Converts the JSON array to an array of floats
		public float[] AsFloatArray()
		{
			float[] array = new float[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsFloat();
			}
			return array;
		}
		
		// Converts the JSON array to an array of doubles
		public double[] AsDoubleArray()
		{
			double[] array = new double[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsDouble();
			}
			return array;
		}
		
		// Converts the JSON array to an array of shorts
		public short[] AsShortArray()
		{
			short[] array = new short[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsShort();
			}
			return array;
		}
		
		// Converts the JSON array to an array of ints
		public int[] AsIntArray()
		{
			int[] array = new int[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsInt();
			}
			return array;
		}
		
		// Converts the JSON array to an array of longs
		public long[] AsLongArray()
		{
			long[] array = new long[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsLong();
			}
			return array;
		}
		
		// Converts the JSON array to an array of strings
		public string[] AsStringArray()
		{
			string[] array = new string[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				array[index] = _elements[index].AsString();
			}
			return array;
		}

		/// <summary>
		/// Every element must be a JSON object; each one fills a fresh T created through new().
		/// </summary>
		public T[] AsTypeArray<T>()
			where T : IJsonSerializable, new()
		{
			T[] array = new T[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				T obj = new T();
				obj.FromJsonObject(_elements[index].AsJsonObject());
				array[index] = obj;
			}
			return array;
		}

		/// <summary>
		/// ScriptableObjects must come from CreateInstance rather than a constructor.
		/// </summary>
		public T[] AsScriptableObjectArray<T>()
			where T : UnityEngine.ScriptableObject, IJsonSerializable
		{
			T[] array = new T[_elements.Count];
			for (int index = 0; index < _elements.Count; index++)
			{
				T obj = UnityEngine.ScriptableObject.CreateInstance<T>();
				obj.FromJsonObject(_elements[index].AsJsonObject());
				array[index] = obj;
			}
			return array;
		}
		
		// Returns a Boolean value that indicates whether the specified object is
		// equal to this JsonArray.
		public override bool Equals(object obj)
		{
			// Element lists are compared by reference, so two separate arrays with equal content
			// are not equal.
			return obj == this ||
				obj is JsonArray && ((JsonArray)obj)._elements.Equals(_elements);
		}
		
		// Returns the hash code generated for this JsonArray.
		public override int GetHashCode()
		{
			return _elements.GetHashCode();
		}
		
		// Returns the JSON text representation of the JSON array.
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			Append(builder);
			return builder.ToString();
		}
		
		/// <summary>
		/// Writes compact JSON with no spaces; an empty array gives "[]".
		/// </summary>
		internal override void Append(StringBuilder builder)
		{
			builder.Append("[");
			for (int index = 0; index < _elements.Count; index++)
			{
				_elements[index].Append(builder);
				// Writes a comma between elements only, so no comma follows the last one.
				if (index != _elements.Count - 1)
				{
					builder.Append(",");
				}
			}
			builder.Append("]");
		}
	}

}
