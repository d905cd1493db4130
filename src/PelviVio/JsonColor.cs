/*
 * Wraps a Unity Color for reading and writing as a JsonObject with "r", "g", "b" and "a" float
 * channels; the implicit conversions pass the Color struct by value.
 */
using System;
using UnityEngine;

namespace PelviVio
{
	[Serializable]
	public class JsonColor : IJsonSerializable
	{
		[SerializeField]
		private Color m_Value;
		public JsonColor() { m_Value = new Color(); }
		
		public JsonColor( float r, float g, float b ) { m_Value = new Color( r, g, b ); }
		public JsonColor( float r, float g, float b, float a ) { m_Value = new Color( r, g, b, a ); }
		
		
		public static implicit operator Color( JsonColor color )
		{ return color.m_Value; }
		
		public static implicit operator JsonColor( Color color )
		{ return new JsonColor() { m_Value = color }; }
		
		
		public void FromJsonObject( JsonObject obj )
		{
			if ( obj == null )
				throw new ArgumentNullException( "obj" );
			
			m_Value.r = obj.Get( "r", 0.0f );
			m_Value.g = obj.Get( "g", 0.0f );
			m_Value.b = obj.Get( "b", 0.0f );
			// Alpha also defaults to 0 when absent, so {"r":1} reads as (1, 0, 0, 0), a fully
			// transparent red.
			m_Value.a = obj.Get( "a", 0.0f );
		}
		
		public JsonObject ToJsonObject()
		{
			return new JsonObject()
			{
				{ "r", m_Value.r },
				{ "g", m_Value.g },
				{ "b", m_Value.b },
				{ "a", m_Value.a }
			};
		}
	}
}
