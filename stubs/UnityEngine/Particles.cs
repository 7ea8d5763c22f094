// Stand-in for Unity's particle system (UnityEngine.ParticleSystem, legacy start* properties). Written from the
// game's calls; no particles are simulated or drawn: the playing state, emission switch and colours are kept.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public float startRotation;
		bool emissionEnabled = true;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }
		public EmissionModule emission { get { return new EmissionModule (this); } }

		public void Play () { playing = true; }
		public void Stop () { playing = false; }
		public void Pause () { playing = false; }
		public void Clear () { }
		/// <summary>
		/// Emit adds no particles in this stub, unlike Unity, which emits count particles.
		/// </summary>
		public void Emit (int count) { }

		/// <summary>A view of the system's emission settings: writes go through to the system.</summary>
		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule (ParticleSystem system) { this.system = system; }

			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
		}
	}
}
