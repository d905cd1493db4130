/*
 * A mutable JSON object: a string-keyed dictionary of JsonElement values that implements
 * IDictionary. Typed Add overloads wrap values in JsonPrimitive, JsonObject or JsonArray elements.
 * Typed Get overloads return a caller-supplied default instead of throwing when a key is missing
 * or holds the wrong kind of value. Array getters delegate to JsonArray conversions and log any
 * exception through Unity's Debug.LogWarning before falling back to the default. The copy
 * constructor and CopyTo copy values through DeepCopy, and Append writes the object as compact
 * JSON text by recursing into each value.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PelviVio
{
	/// <summary>
	/// A collection that is represented by a JSON object.
	/// </summary>
	public sealed class JsonObject : JsonElement, IDictionary<string, JsonElement>, ICollection<KeyValuePair<string, JsonElement>>, IEnumerable<KeyValuePair<string, JsonElement>>
	{
		//================================================================================
		// Fields
		//================================================================================
		#region Fields

		private readonly Dictionary<string, JsonElement> _elements;

		#endregion // Fields

		//================================================================================
		// Properties
		//================================================================================
		#region Properties

		public int					 Count		{ get { return _elements.Count;	} }
		/// <summary>
		/// Always false; every mutating member is available.
		/// </summary>
		public bool					 IsReadOnly	{ get { return false;			} }

		/// <summary>
		/// Both return the dictionary's live collections, so they reflect later adds and removes.
		/// </summary>
		public ICollection<string>		 Keys	{ get { return _elements.Keys;	} }
		public ICollection<JsonElement>	 Values	{ get { return _elements.Values;} }
		
		#endregion // Properties

		//================================================================================
		// Constructors
		//================================================================================
		#region Constructors

		//--------------------------------------------------------------------------------
		// Summary: Default constructor.
		//--------------------------------------------------------------------------------
		public JsonObject()
		{
			// Uses the default string comparer, so keys are case-sensitive: "Keys" and "keys" are
			// distinct entries.
			_elements = new Dictionary<string, JsonElement>();
		}
		
		//--------------------------------------------------------------------------------
		// Summary: Constructor that takes a json object's key collection as input.
		// Input: a key collection.
		//--------------------------------------------------------------------------------
		public JsonObject( ICollection<KeyValuePair<string, JsonElement>> keyCollection )
		{
			// Presizes the dictionary to the source count and deep copies every value, so later
			// changes to nested objects in the source do not show in the copy; a source with a
			// repeated key throws ArgumentException from Dictionary.Add.
			_elements = new Dictionary<string, JsonElement>( keyCollection.Count );
			
			foreach( var pair in keyCollection )
				_elements.Add( pair.Key, pair.Value.DeepCopy() );
		}
		#endregion // Constructors

		//================================================================================
		// IEnumerable methods
		//================================================================================
		#region IEnumerable methods

		//--------------------------------------------------------------------------------
		// Generic json object enumerator.
		//--------------------------------------------------------------------------------
		public IEnumerator<KeyValuePair<string, JsonElement>> GetEnumerator() { return _elements.GetEnumerator(); }
		
		//--------------------------------------------------------------------------------
		// Non-generic internal json object enumerator.
		//--------------------------------------------------------------------------------
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

		#endregion

		//================================================================================
		// IDictionary methods
		//================================================================================
		#region IDictionary methods

		//--------------------------------------------------------------------------------
		// Adds a key value pair.
		// (Converts to dictionary.Add())
		//--------------------------------------------------------------------------------
		public void Add		( KeyValuePair<string, JsonElement> item )	{ _elements.Add( item.Key, item.Value ); }
		//--------------------------------------------------------------------------------
		// Clears the dictionary.
		// (Converts to dictionary.Clear())
		//--------------------------------------------------------------------------------
		public void Clear	()											{ _elements.Clear (); }
		//--------------------------------------------------------------------------------
		// Returns if has key value pair.
		//--------------------------------------------------------------------------------
		public bool Contains( KeyValuePair<string, JsonElement> item )
		{ JsonElement value; return _elements.TryGetValue( item.Key, out value ) && value == item.Value; }
		//--------------------------------------------------------------------------------
		// Copies deep copies of the dictionary's pairs to a KeyValuePair[].
		//--------------------------------------------------------------------------------
		public void CopyTo	(KeyValuePair<string, JsonElement>[] array, int arrayIndex)
		{
			// Writes deep copies, not the stored elements, starting at arrayIndex; an array
			// shorter than arrayIndex plus Count throws IndexOutOfRangeException partway through,
			// with earlier slots already written.
			int count = 0;
			// Enumerates in the dictionary's own order, the same order used by Keys, GetEnumerator
			// and Append.
			foreach ( var pair in _elements )
			{
				// Primitive and null values come back from DeepCopy as the same instances; nested
				// JsonObjects are copied afresh.
				array[ arrayIndex + count ] = new KeyValuePair<string, JsonElement>( pair.Key, pair.Value.DeepCopy() );
				count++;
			}
		}
		//--------------------------------------------------------------------------------
		// Removes a key value pair from the dictionary. 
		// Returns the bool result.
		//--------------------------------------------------------------------------------
		public bool Remove( KeyValuePair<string, JsonElement> item ) { return Contains( item ) && _elements.Remove( item.Key ); }
		
		#endregion // IDictionary methods

		//================================================================================
		// Array methods
		//================================================================================
		#region Array methods

		/// <summary>
		/// Gets or sets the element identified by the specified key.
		/// Returns a JsonElement object.
		/// If the key value does not exist, it is added with the supplied value.
		/// </summary>
		public JsonElement this[string key]
		{
			// Reading a missing key throws KeyNotFoundException, unlike the Get overloads, which
			// return a default.
			get { return _elements[key]; }
			// Setting overwrites an existing key instead of throwing, unlike Add.
			set { _elements[key]= value; }
		}
		//--------------------------------------------------------------------------------
		// Returns if the dictionary contains a value for the specified key value.
		// (Converts to dictionary.ContainsKey())
		//--------------------------------------------------------------------------------
		public bool ContainsKey	( string key )							{ return _elements.ContainsKey( key ); }

		//--------------------------------------------------------------------------------
		// Adds a new key value pair.
		//--------------------------------------------------------------------------------
		public void Add( string key, JsonElement value )				{ _elements.Add( key,	value		  ); }
		/// <summary>
		/// Stores the serializable's ToJsonObject result as a nested object, so it reads back with
		/// Get&lt;T&gt;(key, defaultValue, ref outValue).
		/// </summary>
		public void Add( string key, IJsonSerializable value )			{ _elements.Add( key, (JsonElement)value.ToJsonObject( )); }
		/// <summary>
		/// Passes the sequence to the JsonArray constructor and stores the result under the key;
		/// read it back with the custom-type array Get.
		/// </summary>
		public void Add( string key, IEnumerable<IJsonSerializable> value ){_elements.Add( key,new JsonArray( value )		  ); }
		/// <summary>
		/// Like every Add overload, a key that is already present throws ArgumentException; use the
		/// indexer to replace a value.
		/// </summary>
		public void Add( string key, bool value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		public void Add( string key, byte value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		/// <summary>
		/// JsonPrimitive stores a char as a one-character string, so it serializes quoted, e.g. 'x'
		/// as "x", and reads back through the char or string getter.
		/// </summary>
		public void Add( string key, char value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		public void Add( string key, float value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		public void Add( string key, double value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		public void Add( string key, short value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		/// <summary>
		/// Integers keep their exact type inside the primitive, so an int read back with the float
		/// getter goes through parsing, not a cast.
		/// </summary>
		public void Add( string key, int value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		public void Add( string key, long value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		/// <summary>
		/// A null string becomes a JsonPrimitive with a null value and a logged warning, not a
		/// JsonNull.
		/// </summary>
		public void Add( string key, string value )						{ _elements.Add( key, new JsonPrimitive( value ) ); }
		
		//--------------------------------------------------------------------------------
		// Removes a key value pair for a specified key.
		// Returns the bool result.
		//--------------------------------------------------------------------------------
		public bool Remove( string key ) { return _elements.Remove( key ); }
		//--------------------------------------------------------------------------------
		// Returns if has key value pair matching to key.
		// (Converts to dictionary.TryGetValue())
		//--------------------------------------------------------------------------------
		public bool TryGetValue( string key, out JsonElement value ) { return _elements.TryGetValue( key, out value ); }
		#endregion // Array methods

		//================================================================================
		// Getters
		//================================================================================
		#region Getters

		public bool Get( string key, bool defaultValue )
		{
			JsonElement value;
			
			// The typed getters share one shape: a missing key, a non-primitive value or a value
			// of the wrong kind yields defaultValue, so a JSON null or a nested object never
			// throws here.
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				// AsJsonPrimitive cannot throw here because IsJsonPrimitive was just checked.
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// Only a stored bool counts; a string "true" falls back to defaultValue even
				// though AsBool could parse it.
				if ( primitive.IsBoolean )
					return primitive.AsBool();
			}
			return defaultValue;
		}
		
		public byte Get( string key, byte defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// Any number passes, so the narrowing in AsByte applies: with the default
				// unchecked conversion an int 300 returns 44, and a float 2.5 throws
				// FormatException from byte.Parse, which is not caught here.
				if ( primitive.IsNumber )
					return primitive.AsByte();
			}
			return defaultValue;
		}
		
		public char Get( string key, char defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// Chars are stored as strings, so the check is IsString; AsChar returns the first
				// character, so "abc" yields 'a' and "" throws IndexOutOfRangeException.
				if ( primitive.IsString )
					return primitive.AsChar();
			}
			return defaultValue;
		}
		
		public float Get( string key, float defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// A stored double is narrowed to float, while an integer value is parsed from its
				// string form, so an int 7 returns 7f.
				if ( primitive.IsNumber )
					return primitive.AsFloat();
			}
			return defaultValue;
		}
		
		public double Get( string key, double defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// A stored float is widened to double and keeps its float rounding; integer values
				// are parsed from their string form.
				if ( primitive.IsNumber )
					return primitive.AsDouble();
			}
			return defaultValue;
		}
		
		public short Get( string key, short defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// Bytes and shorts convert directly; int and long values are cast down, so 40000
				// returns -25536, and floats parse only when their text is a whole number in
				// range.
				if ( primitive.IsNumber )
					return primitive.AsShort();
			}
			return defaultValue;
		}
		
		public int Get( string key, int defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// A long is cast down, so 4294967297 returns 1; a float such as 3.5 fails in
				// int.Parse.
				if ( primitive.IsNumber )
					return primitive.AsInt();
			}
			return defaultValue;
		}
		
		public long Get( string key, long defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// Every integer kind widens without loss; floats go through long.Parse of their
				// text.
				if ( primitive.IsNumber )
					return primitive.AsLong();
			}
			return defaultValue;
		}
		
		public string Get( string key, string defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonPrimitive )
			{
				JsonPrimitive primitive = value.AsJsonPrimitive();
				// Numbers and bools are not turned into text here; only a stored string, including
				// a stored char, is returned, otherwise defaultValue.
				if ( primitive.IsString )
					return primitive.AsString();
			}
			return defaultValue;
		}
		
		public void Get<T>( string key, T defaultValue, ref T outValue ) where T : IJsonSerializable
		{
			JsonElement value;
			
			// Only a nested JsonObject is used, and it is read into the existing outValue through
			// FromJsonObject, so for a class T the caller must pass a non-null outValue.
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonObject )
			{
				JsonObject subObject = value.AsJsonObject();
				outValue.FromJsonObject( subObject );
				return;
			}
			// Assigned only on the fallback path; when an object is found, outValue stays the same
			// instance, just updated.
			outValue = defaultValue;
		}
		
		/// Array Getters
		/// Bool Array
		public bool[] Get( string key, bool[] defaultValue )
		{
			JsonElement value;
			
			// Array getters follow one pattern: when the key holds a JsonArray, the conversion
			// runs inside try, any exception is logged with the key through Debug.LogWarning, and
			// defaultValue is returned, so a single bad element discards the whole array.
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				// The first catch that matches the exception type wins, so the specific messages
				// come before the general Exception handler.
				try { return value.AsJsonArray().AsBoolArray(); }
				catch ( InvalidCastException	ice	) { Debug.LogWarning( string.Format("Element at key value {0} is not a JsonArray.\nException: {1}", key, ice ) ); }
				catch ( InvalidOperationException ioe	) { Debug.LogWarning( string.Format("Not all JsonArray elements at key value {0} were valid bool values.\nException: {1}",   key, ioe ) ); }
				catch ( NotSupportedException nse	) { Debug.LogWarning( string.Format("Not all JsonArray elements at key value {0} were valid bool values.\nException: {1}",   key, nse ) ); }
				catch ( Exception e									) { Debug.LogWarning( string.Format("Failed to get expected array values from JsonObject at key {0}.\nException: {1}",         key, e   ) ); }
			}
			return defaultValue;
		}
		/// Byte Array
		public byte[] Get( string key, byte[] defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsByteArray(); }
				catch ( InvalidCastException	ice ) { Debug.LogWarning( string.Format("Element at key value {0} is not a JsonArray.\nException: {1}", key, ice ) ); }
				catch ( InvalidOperationException ioe ) { Debug.LogWarning( string.Format("Not all JsonArray elements at key value {0} were valid byte values.\nException: {1}",   key, ioe ) ); }
				catch ( NotSupportedException nse ) { Debug.LogWarning( string.Format("Not all JsonArray elements at key value {0} were valid byte values.\nException: {1}",   key, nse ) ); }
				catch ( Exception e ) { Debug.LogWarning( string.Format("Failed to get expected array values from JsonObject at key {0}.\nException: {1}",         key, e   ) ); }
			}
			// Returns defaultValue itself, not a copy, so callers that share one default array
			// also share its contents.
			return defaultValue;
		}
		/// Char Array
		public char[]  Get( string key, char[]  defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsCharArray(); }
				catch ( InvalidCastException	ice ) { Debug.LogWarning( string.Format("Element at key value {0} is not a JsonArray.\nException: {1}",	key, ice ) ); }
				catch ( InvalidOperationException ioe ) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid char values.\nException: {1}",   key, ioe ) ); }
				catch ( NotSupportedException		nse ) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid char values.\nException: {1}",   key, nse ) ); }
				catch ( Exception								e	) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",         key, e   ) ); }
			}
			return defaultValue;
		}
		/// Float Array
		public float[] Get( string key, float[] defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsFloatArray(); }
				catch ( InvalidCastException	ice	) { Debug.LogWarning( string.Format( "Element at key value {0} is not a JsonArray.\nException: {1}",	key, ice ) ); }
				catch ( InvalidOperationException ioe	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid float values.\nException: {1}",  key, ioe ) ); }
				catch ( NotSupportedException		nse	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid float values.\nException: {1}",  key, nse ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",				  key, e   ) ); }
			}
			// A missing key or a non-array value skips logging entirely and returns defaultValue
			// silently.
			return defaultValue;
		}
		/// Double Array
		public double[] Get( string key, double[] defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsDoubleArray(); }
				catch ( InvalidCastException	ice	) { Debug.LogWarning( string.Format( "Element at key value {0} is not a JsonArray.\nException: {1}",  key, ice ) ); }
				catch ( InvalidOperationException ioe	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid double values.\nException: {1}", key, ioe ) ); }
				catch ( NotSupportedException		nse	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid double values.\nException: {1}", key, nse ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",        key, e   ) ); }
			}
			return defaultValue;
		}
		/// Short Array
		public short[] Get( string key, short[] defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsShortArray(); }
				catch ( InvalidCastException	ice	) { Debug.LogWarning( string.Format("Element at key value {0} is not a JsonArray.\nException: {1}",  key, ice ) ); }
				catch ( InvalidOperationException ioe ) { Debug.LogWarning( string.Format("Not all JsonArray elements at key value {0} were valid short values.\nException: {1}", key, ioe ) ); }
				catch ( NotSupportedException		nse	) { Debug.LogWarning( string.Format("Not all JsonArray elements at key value {0} were valid short values.\nException: {1}", key, nse ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format("Failed to get expected array values from JsonObject at key {0}.\nException: {1}",        key, e   ) ); }
			}
			return defaultValue;
		}
		/// Int	array
		public int[] Get( string key, int[] defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsIntArray(); }
				catch ( InvalidCastException	ice ) { Debug.LogWarning( string.Format( "Element at key value {0} is not a JsonArray.\nException: {1}",	key, ice ) ); }
				catch ( InvalidOperationException ioe	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid int values.\nException: {1}",		key, ioe ) ); }
				catch ( NotSupportedException		nse	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid int values.\nException: {1}",		key, nse ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",				  key, e   ) ); }
			}
			return defaultValue;
		}
		/// Long Array
		public long[] Get( string key, long[] defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsLongArray(); }
				catch ( InvalidCastException	ice ) { Debug.LogWarning( string.Format( "Element at key value {0} is not a JsonArray.\nException: {1}",	key, ice ) ); }
				catch ( InvalidOperationException ioe	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid long values.\nException: {1}",	key, ioe ) ); }
				catch ( NotSupportedException		nse	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid long values.\nException: {1}",	key, nse ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",				  key, e   ) ); }
			}
			return defaultValue;
		}
		/// String Array
		public string[] Get( string key, string[] defaultValue )
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				try { return value.AsJsonArray().AsStringArray(); }
				catch ( InvalidCastException	ice	) { Debug.LogWarning( string.Format( "Element at key value {0} is not a JsonArray.\nException: {1}",	key, ice ) ); }
				catch ( InvalidOperationException ioe	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid string values.\nException: {1}",key, ioe ) ); }
				catch ( NotSupportedException		nse	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid string values.\nException: {1}",key, nse ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",				  key, e   ) ); }
			}
			return defaultValue;
		}
		
		/// Custom Type Array
		public T[] Get<T>( string key, T[] defaultValue, T defaultElementValue ) where T : IJsonSerializable, new()
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				// The conversion to T is done by JsonArray.AsTypeArray; the typeof(T) argument
				// fills the {2} slot, so the warning names the element type.
				try { return value.AsJsonArray().AsTypeArray<T>(); }
				catch ( InvalidCastException ice ) { Debug.LogWarning( string.Format( "Element at key value {0} is not a JsonArray.\nException: {1}", key, ice ) ); }
				catch ( InvalidOperationException ioe ) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid {2} values.\nException: {1}", key, ioe, typeof(T) ) ); }
				catch ( NotSupportedException		nse	) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid {2} values.\nException: {1}", key, nse, typeof(T) ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",			key, e   ) ); }
			}
			return defaultValue;
		}
		
		/// Object Array
		public T[] GetScriptableObjectArray<T>( string key, T[] defaultValue, T defaultElementValue ) where T : ScriptableObject, IJsonSerializable
		{
			JsonElement value;
			
			if ( _elements.TryGetValue( key, out value ) && value.IsJsonArray )
			{
				// Same pattern as the custom-type getter, but for ScriptableObject types through
				// AsScriptableObjectArray.
				try { return value.AsJsonArray().AsScriptableObjectArray<T>(); }
				catch ( InvalidCastException ice ) { Debug.LogWarning( string.Format( "Element at key value {0} is not a JsonArray.\nException: {1}", key, ice ) ); }
				catch ( InvalidOperationException ioe ) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid {2} values.\nException: {1}", key, ioe, typeof(T) ) ); }
				catch ( NotSupportedException		nse ) { Debug.LogWarning( string.Format( "Not all JsonArray elements at key value {0} were valid {2} values.\nException: {1}", key, nse, typeof(T) ) ); }
				catch ( Exception								e		) { Debug.LogWarning( string.Format( "Failed to get expected array values from JsonObject at key {0}.\nException: {1}",			key, e   ) ); }
			}
			return defaultValue;
		}
		#endregion // Getters

		//================================================================================
		// Methods
		//================================================================================
		#region Methods

		public override JsonElement DeepCopy() { return new JsonObject( this ); }
		
		public override bool Equals( object obj )	{ return obj == this || ( obj is JsonObject && _elements.Equals( ((JsonObject)obj)._elements ) ); }
		public override int GetHashCode()			{ return _elements.GetHashCode(); }
		
		public override string ToString()
		{
			// Overrides the base ToString to write straight through Append instead of
			// Json.SerializeFromElement.
			var builder = new StringBuilder ();
			// The same builder is passed down, so nested values append in place rather than
			// building separate strings.
			Append (builder);
			return builder.ToString ();
		}

		internal override void Append( StringBuilder builder )
		{
			builder.Append("{");
			// The counter tracks position so a comma goes after every pair except the last; an
			// empty object writes just {}.
			int count = 0;
			foreach ( var pair in _elements )
			{
				builder.Append("\"");
				// Keys pass through Internal.Json.Escape before quoting; each value writes itself
				// with its own Append, recursing into nested objects.
				builder.Append( Internal.Json.Escape( pair.Key ) );
				// The colon follows the closing quote with no space, so output is compact, e.g.
				// {"a":1,"b":true}.
				builder.Append("\":");
				pair.Value.Append( builder );
				
				if( count != _elements.Count - 1 )
					builder.Append (",");
				
				count ++;
			}
			builder.Append ("}");
		}

		#endregion // Methods
	}
}
