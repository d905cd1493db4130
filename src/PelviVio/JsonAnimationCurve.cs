/*
 * Wraps a Unity AnimationCurve so it can be written to and read from a JsonObject as
 * {"keys":[...]}, with each Keyframe passed through JsonKeyframe. The implicit conversions copy
 * the key array into a new curve in both directions, so later edits on either side stay separate.
 */
using System;
using UnityEngine;

namespace PelviVio
{
	[Serializable]
	public class JsonAnimationCurve : IJsonSerializable
	{
		[SerializeField]
		private AnimationCurve m_Value;
		public JsonAnimationCurve() { m_Value = new AnimationCurve(); }
		
		public JsonAnimationCurve( params Keyframe[] keys ) { m_Value = new AnimationCurve( keys ); }
		
		
		public static implicit operator AnimationCurve( JsonAnimationCurve animationCurve )
		{ return new AnimationCurve( animationCurve.m_Value.keys ); }
		
		public static implicit operator JsonAnimationCurve( AnimationCurve animationCurve )
		{ return new JsonAnimationCurve() { m_Value = new AnimationCurve( animationCurve.keys ) }; }
		
		
		public void FromJsonObject( JsonObject obj )
		{
			if ( obj == null )
				throw new ArgumentNullException( "obj" );
			
			// Replaces every key at once; a missing "keys" entry, or one that is not an array,
			// falls back to JsonKeyframe.DefaultArray.
			m_Value.keys = Array.ConvertAll(
				obj.Get( "keys", JsonKeyframe.DefaultArray, JsonKeyframe.Default ),
				jk => (Keyframe)jk );
		}
		
		public JsonObject ToJsonObject()
		{
			JsonArray	kf = new JsonArray( m_Value.keys.Length );
			foreach ( Keyframe key in m_Value.keys )
				kf.Add( (JsonKeyframe)key );
			
			return new JsonObject()
			{
				{ "keys", kf }
			};
		}
	}
}
