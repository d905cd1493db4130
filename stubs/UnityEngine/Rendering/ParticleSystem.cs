// Stand-in for Unity's ParticleSystem (UnityEngine): keeps the particles it is asked to emit and ages them, for running the game headless.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2
	}

	/// <summary>
	/// Emit adds particle records that a test can read back with GetParticles; they age each frame (unless paused)
	/// and by Simulate, moving by their velocity, and are dropped when their lifetime is over. Nothing emits on its own.
	/// </summary>
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float startSize { get; set; }
			public float startLifetime { get; set; }
			public float remainingLifetime { get; set; }
			public Color startColor { get; set; }
			public float rotation { get; set; }
			public Vector3 axisOfRotation { get; set; }
			public float angularVelocity { get; set; }
			public uint randomSeed { get; set; }
		}

		/// <summary>Values left unset take the system's start values.</summary>
		public struct EmitParams
		{
			Vector3? _position, _velocity, _axisOfRotation;
			float? _startSize, _startLifetime, _rotation, _angularVelocity;
			Color? _startColor;
			uint? _randomSeed;

			public Vector3 position { get { return _position ?? Vector3.zero; } set { _position = value; } }
			public Vector3 velocity { get { return _velocity ?? Vector3.zero; } set { _velocity = value; } }
			public Vector3 axisOfRotation { get { return _axisOfRotation ?? Vector3.forward; } set { _axisOfRotation = value; } }
			public float startSize { get { return _startSize ?? 0f; } set { _startSize = value; } }
			public float startLifetime { get { return _startLifetime ?? 0f; } set { _startLifetime = value; } }
			public float rotation { get { return _rotation ?? 0f; } set { _rotation = value; } }
			public float angularVelocity { get { return _angularVelocity ?? 0f; } set { _angularVelocity = value; } }
			public Color startColor { get { return _startColor ?? Color.white; } set { _startColor = value; } }
			public uint randomSeed { get { return _randomSeed ?? 0u; } set { _randomSeed = value; } }

			internal Particle ToParticle(ParticleSystem system)
			{
				float lifetime = _startLifetime ?? system._startLifetime;
				return new Particle
				{
					position = position, velocity = velocity, axisOfRotation = axisOfRotation,
					startSize = _startSize ?? system._startSize, startLifetime = lifetime, remainingLifetime = lifetime,
					rotation = rotation, angularVelocity = angularVelocity,
					startColor = _startColor ?? system._startColor, randomSeed = randomSeed
				};
			}
		}

		/// <summary>A view onto the system: a copy of the struct still writes through to it.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system)
			{
				_system = system;
			}

			public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
		}

		[SerializeField]
		Color _startColor = Color.white;
		[SerializeField]
		float _startSize = 1f;
		[SerializeField]
		float _startLifetime = 5f;
		[SerializeField]
		int _maxParticles = 1000;
		[SerializeField]
		ParticleSystemSimulationSpace _simulationSpace;
		[SerializeField]
		bool _emissionEnabled = true;
		readonly List<Particle> _particles = new List<Particle>();
		bool _stopped, _paused;

		public Color startColor { get { return _startColor; } set { _startColor = value; } }
		public int maxParticles { get { return _maxParticles; } set { _maxParticles = value; } }
		public ParticleSystemSimulationSpace simulationSpace { get { return _simulationSpace; } set { _simulationSpace = value; } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public int particleCount { get { return _particles.Count; } }
		public bool isPlaying { get { return !_stopped && !_paused; } }

		/// <summary>Adds count particles (up to maxParticles) as emitParams describe; this works whether or not the system plays, as in Unity.</summary>
		public void Emit(EmitParams emitParams, int count)
		{
			for (int i = 0; i < count && _particles.Count < _maxParticles; i++)
				_particles.Add(emitParams.ToParticle(this));
		}

		public int GetParticles(Particle[] particles)
		{
			int n = Mathf.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_particles.Clear();
			for (int i = 0; i < size && i < _maxParticles; i++)
				_particles.Add(particles[i]);
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		/// <summary>Stopping ends the play state; the particles live out their lifetime.</summary>
		public void Stop(bool withChildren = true)
		{
			foreach (var s in Systems(withChildren))
				s._stopped = true;
		}

		public void Clear(bool withChildren = true)
		{
			foreach (var s in Systems(withChildren))
				s._particles.Clear();
		}

		/// <summary>Advances the particles by t seconds (after a Clear when restart is set), then pauses the system, as Unity does.</summary>
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (var s in Systems(withChildren))
			{
				if (restart)
					s._particles.Clear();
				s.Advance(t);
				s._paused = true;
			}
		}

		void Advance(float t)
		{
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				var p = _particles[i];
				p.remainingLifetime -= t;
				p.position += p.velocity * t;
				p.rotation += p.angularVelocity * t;
				if (p.remainingLifetime <= 0f)
					_particles.RemoveAt(i);
				else
					_particles[i] = p;
			}
		}

		void Update()
		{
			if (!_paused)
				Advance(Time.deltaTime);
		}
	}
}
