// Stand-in for Unity's legacy Particle and ParticleEmitter (UnityEngine): the particles a script hands over, for running the game headless.

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position { get; set; }
		public Color color { get; set; }
		public float size { get; set; }
		public float energy { get; set; }
	}

	/// <summary>Keeps the particles it is given, copied both ways as Unity does.</summary>
	public class ParticleEmitter : Component
	{
		Particle[] _particles = new Particle[0];

		public Particle[] particles { get { return (Particle[])_particles.Clone(); } set { _particles = value == null ? new Particle[0] : (Particle[])value.Clone(); } }
	}
}
