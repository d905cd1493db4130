/*
 * A shared JSON null value that serializes to the literal null, returns null from AsString instead
 * of throwing, and copies to the single Instance.
 */
using System.Text;

namespace PelviVio
{
	public sealed class JsonNull : JsonElement
	{
		//================================================================================
		// Fields
		//================================================================================
		#region Fields

		public static readonly string		NullString		= "null";
		public static readonly JsonNull		Instance		= new JsonNull();
 
		#endregion

		//================================================================================
		// Methods
		//================================================================================
		#region Methods

		public override bool Equals( object obj ) { return this == obj || obj is JsonNull; }
		/// <summary>
		/// The hash comes from the type, so every JsonNull hashes alike; this matches Equals, which
		/// treats any JsonNull as equal, even one built apart from Instance.
		/// </summary>
		public override int GetHashCode() { return GetType().GetHashCode(); }

		public override string AsString() { return null; }
		
		/// <summary>
		/// Returns the shared Instance, so copies of a tree all point to the same null object.
		/// </summary>
		public override JsonElement DeepCopy() { return Instance; }
		public override string ToString() { return NullString; }
		//================================================================================
		
		internal override void Append( StringBuilder builder ) { builder.Append( NullString ); }
		
		#endregion // Methods
	}
}
