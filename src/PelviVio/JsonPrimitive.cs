/*
 * Holds one JSON scalar (a bool, number or string) in a private object field set only by the
 * constructors. It converts the value on demand to the requested .NET type, casting when the
 * stored type allows and otherwise parsing its string form. Chars are stored as one-character
 * strings, and unsupported types become a null value with a logged warning. Text output quotes and
 * escapes strings and formats everything else with the invariant culture.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace PelviVio
{
	/// Class that defines a Json primitive.
	/// <see cref="JsonElement" />
	/// <see cref="JsonNull" />
	/// <see cref="JsonObject" />
	/// <see cref="JsonArray" />
	
	public sealed class JsonPrimitive : JsonElement
	{
		//================================================================================
		// Fields
		//================================================================================
		#region Fields
		
		private static readonly string		_FalseString	= "false";
		private static readonly string		_TrueString		= "true";

		/// <summary>
		/// Value types accepted as they are; char is listed, but SetValue turns it into a string
		/// before this table is consulted.
		/// </summary>
		private static readonly Type[]	_PrimitiveTypes= new Type[]
		{
			typeof(byte), typeof(short), typeof(int), typeof(long),
			typeof(float), typeof(double),
			typeof(bool),
			typeof(char)
		};
		
		private object _value;

		#endregion // Fields

		//================================================================================
		// Constructors
		//================================================================================
		#region Constructors
		
		public JsonPrimitive( bool	value ) { SetValue(value); }
		public JsonPrimitive( byte	value ) { SetValue(value); }
		public JsonPrimitive( char	value ) { SetValue(value); }
		public JsonPrimitive( float	value ) { SetValue(value); }
		public JsonPrimitive( double value ) { SetValue(value); }
		public JsonPrimitive( short	value ) { SetValue(value); }
		public JsonPrimitive( int		value ) { SetValue(value); }
		public JsonPrimitive( long	value ) { SetValue(value); }
		public JsonPrimitive( string	value ) { SetValue(value); }
		
		internal JsonPrimitive( object	value ) { SetValue(value); }

		#endregion // Constructors
		//================================================================================
		// Properties
		//================================================================================
		#region Properties
		
		public bool IsBoolean	{ get { return		_value is bool		; } }
		public bool IsNumber	{ get { return	_value is byte		 || _value is short || _value is int || _value is long || _value is float  || _value is double; } }
		public bool IsString	{ get { return		_value is string	; } }
		public object Value		{ get { return	_value; } }

		#endregion // Properties
		
		//================================================================================
		// Methods
		//================================================================================
		#region Methods
		
		private void SetValue( object value )
		{
			if ( value is char ) 
				_value = ((char)value).ToString( CultureInfo.InvariantCulture );
			
			else if( value != null && ( value is string || Array.FindIndex( _PrimitiveTypes, t => t == value.GetType() ) != -1 ) )
				_value = value;
			
			else
			{
				// Unsupported inputs, including a null string, a decimal or a uint, end here;
				// AsString then returns null, and the numeric getters fail when parsing it.
				_value = null;
				Debug.LogWarning( "Unable to store unsupported type as JsonPrimitive" );
			}
		}

		/// <summary>
		/// Returns the same instance, since _value is assigned only from the constructors and
		/// cannot change afterwards.
		/// </summary>
		public override JsonElement DeepCopy()
		{
			return this;
		}
		
		#region JsonElement value conversion methods
		
		public override bool		AsBool()
		{
			return( IsBoolean ? (bool)_value : bool.Parse( AsString() ) );
		}
		
		/// <summary>
		/// Integer kinds are narrowed with the default unchecked conversion, so an int 300 yields
		/// 44; floats, doubles and strings go through byte.Parse of their string form, where 2.0f
		/// formats as "2" and parses, while 2.5f throws.
		/// </summary>
		public override byte		AsByte()
		{
			if		( _value is byte	) return (byte)_value;
			else if ( _value is short	) return (byte)(short)_value;
			else if ( _value is int	) return (byte)(int)_value;
			else if ( _value is long	) return (byte)(long)_value;
			return byte.Parse( AsString() );
		}
		
		public override char		AsChar()
		{
			// Takes the first character of the string form, so an empty string throws
			// IndexOutOfRangeException and a number 42 yields '4'.
			return AsString()[0];
		}
		
		public override float		AsFloat()
		{
			if		( _value is float	) return (float)_value;
			else if ( _value is double) return (float)(double)_value;
			return float.Parse( AsString() );
		}
		
		public override double	AsDouble()
		{
			// A stored float is widened, so 0.1f comes back as about 0.10000000149, not 0.1.
			if		( _value is float	) return (float)_value;
			else if ( _value is double) return (double)_value;
			return double.Parse( AsString() );
		}
		
		public override short	AsShort()
		{
			if		( _value is byte	) return (byte)	_value;
			else if ( _value is short	) return (short)	_value;
			else if ( _value is int	) return (short)	(int)_value;
			else if ( _value is long	) return (short)	(long)_value;
			return short.Parse( AsString() );
		}
		
		public override int		AsInt()
		{
			if		( _value is byte		) return (byte)_value;
			else if ( _value is short	) return (short)_value;
			else if ( _value is int		) return (int)	_value;
			else if ( _value is long	) return (int)(long)_value;
			return int.Parse( AsString() );
		}
		
		public override long		AsLong()
		{
			if		( _value is byte		) return (byte)_value;
			else if ( _value is short	) return (short)_value;
			else if ( _value is int		) return (int)_value;
			else if ( _value is long	) return (long)_value;
			return long.Parse( AsString() );
		}
		
		public override string	AsString()
		{
			// A null _value from an unsupported input yields null here instead of throwing.
			return IsString ? (string)_value : _value?.ToString();
		}

		#endregion // JsonElement value conversion methods

		public override string ToString()
		{
			// Strings are quoted and escaped, bools print as true or false, and every other value
			// uses the invariant culture, so 1.5 never prints as 1,5 whatever the machine's
			// locale.
			if		 ( IsString	) return "\"" + Internal.Json.Escape( (string)_value ) + "\"";
			else if( IsBoolean ) return (bool)_value ? _TrueString : _FalseString;
			else						 return Convert.ToString( _value, CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// Produces the same text as ToString but appends it to the shared builder used by
		/// JsonObject.Append.
		/// </summary>
		internal override void Append( StringBuilder builder )
		{
			if ( IsString)
			{
				builder.Append( "\"" );
				builder.Append( Internal.Json.Escape( (string)_value ) );
				builder.Append( "\"" );
			}
			else if ( IsBoolean )
				builder.Append( (bool) _value ? _TrueString : _FalseString );
			else
				builder.Append( Convert.ToString( _value, CultureInfo.InvariantCulture ) );
		}

		#endregion //Methods
	}
}
