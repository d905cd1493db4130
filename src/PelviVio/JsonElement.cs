/*
 * Base of the JSON element tree. It offers type tests, typed value getters that throw
 * NotSupportedException unless a subclass overrides them, and downcasts to each element kind that
 * throw InvalidCastException on a mismatch. It also declares the DeepCopy contract and an internal
 * Append hook, which JsonObject calls on each of its values to build text recursively into one
 * StringBuilder.
 */
using System;
using System.Text;

namespace PelviVio
{
	/// <summary> Abstract class for defining all Json types. </summary>
	/// 
	/// <see cref="JsonPrimitive" />
	/// <see cref="JsonNull" />
	/// <see cref="JsonObject" />
	/// <see cref="JsonArray" />

	public abstract class JsonElement
	{
		
		//================================================================================
		// Properties
		//================================================================================
		
		#region Properties
		
		public bool IsJsonPrimitive	{ get { return this is JsonPrimitive;	} }
		public bool IsJsonNull		{ get { return this is JsonNull;		} }
		public bool IsJsonArray		{ get { return this is JsonArray;		} }
		public bool IsJsonObject	{ get { return this is JsonObject;		} }
		#endregion // Properties

		//================================================================================
		// Methods
		//================================================================================
		#region Methods

		public virtual bool		AsBool()	{ throw new NotSupportedException( GetType().Name ); }
		/// <summary>
		/// Each getter throws with the runtime type name unless overridden; JsonPrimitive overrides
		/// all of them and JsonNull only AsString, so calling AsInt on a JsonObject or a JsonNull
		/// fails.
		/// </summary>
		public virtual byte		AsByte()	{ throw new NotSupportedException( GetType().Name ); }
		public virtual char		AsChar()	{ throw new NotSupportedException( GetType().Name ); }
		public virtual float	AsFloat()	{ throw new NotSupportedException( GetType().Name ); }
		public virtual double	AsDouble()	{ throw new NotSupportedException( GetType().Name ); }
		public virtual short	AsShort()	{ throw new NotSupportedException( GetType().Name ); }
		public virtual int		AsInt()		{ throw new NotSupportedException( GetType().Name ); }
		public virtual long		AsLong()	{ throw new NotSupportedException( GetType().Name ); }
		public virtual string	AsString()	{ throw new NotSupportedException( GetType().Name ); }
		
		/// <summary>
		/// Tests IsJsonArray before the as cast, so the result is never null; a mismatch throws
		/// InvalidCastException naming the actual type.
		/// </summary>
		public JsonArray	AsJsonArray()		{ if ( IsJsonArray ) return this as JsonArray;			throw new InvalidCastException		  (string.Format("{0} is not a JsonArray.", GetType()      )); }
		public JsonNull		AsJsonNull()		{ if ( IsJsonNull ) return this as JsonNull;			throw new InvalidCastException	   (string.Format("{0} is not a JsonNull.", GetType()      )); }
		public JsonObject	AsJsonObject()		{ if ( IsJsonObject ) return this as JsonObject;		throw new InvalidCastException	   (string.Format("{0} is not a JsonObject.", GetType()    )); }
		public JsonPrimitive AsJsonPrimitive()	{ if ( IsJsonPrimitive ) return this as JsonPrimitive;	throw new InvalidCastException (string.Format("{0} is not a JsonPrimitive.", GetType())); }
		
		/// <summary>
		/// Each subclass decides how deep to go: JsonNull and JsonPrimitive return shared
		/// instances, while JsonObject builds a new dictionary of copied values.
		/// </summary>
		public abstract JsonElement DeepCopy();
		
		/// <summary>
		/// Delegates to Json.SerializeFromElement; JsonNull, JsonObject and JsonPrimitive override
		/// this and produce their text themselves.
		/// </summary>
		public override string ToString() { return Json.SerializeFromElement( this ); }
		//================================================================================

		internal virtual void Append( StringBuilder builder ) { }
		
		#endregion // Methods
	}
}
