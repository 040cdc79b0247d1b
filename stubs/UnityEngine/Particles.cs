// Part of the Unity engine stand-in: the legacy particle emitter. It draws nothing, but emits,
// moves and ages its particles with game time, worked out when its particles are asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position;
		public Vector3 velocity;
		public float energy;
		public float startEnergy;
		public float size;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool useWorldSpace = true;
		public float minSize = 0.1f, maxSize = 0.1f;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		List<Particle> list = new List<Particle>();
		float lastTime = -1f, pending;

		/// <summary>A copy of the live particles; setting it replaces them.</summary>
		public Particle[] particles
		{
			get { Advance(); return list.ToArray(); }
			set { Advance(); list = new List<Particle>(value ?? new Particle[0]); }
		}

		public int particleCount { get { Advance(); return list.Count; } }

		public void ClearParticles() { list.Clear(); }

		/// <summary>Emits as many particles as one burst at the emission rate gives.</summary>
		public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

		public void Emit(int count)
		{
			Advance();
			for (int i = 0; i < count; i++) list.Add(NewParticle());
		}

		// Runs the particles on by that many seconds: ages, moves and emits them.
		void Simulate(float deltaTime)
		{
			for (int i = list.Count - 1; i >= 0; i--)
			{
				Particle p = list[i];
				p.energy -= deltaTime;
				if (p.energy <= 0f) { list.RemoveAt(i); continue; }
				p.position += p.velocity * deltaTime;
				list[i] = p;
			}
			if (!emit) { pending = 0f; return; }
			// Only particles born within the longest lifetime can still be alive.
			float window = Math.Min(deltaTime, Math.Max(minEnergy, maxEnergy));
			pending += Random.Range(minEmission, maxEmission) * window;
			int count = (int)pending;
			pending -= count;
			for (int k = 0; k < count; k++)
			{
				// Spread over the time step: each new particle has already lived a part of it.
				float age = window * (k + 0.5f) / count;
				Particle p = NewParticle();
				p.energy -= age;
				p.position += p.velocity * age;
				if (p.energy > 0f) list.Add(p);
			}
		}

		// Catches up with game time since the last look, while the object is active.
		void Advance()
		{
			float now = Time.time;
			float dt = lastTime < 0f ? 0f : Math.Max(0f, now - lastTime);
			lastTime = now;
			if (dt > 0f && gameObject != null && gameObject.activeInHierarchy) Simulate(dt);
		}

		Particle NewParticle()
		{
			Particle p = new Particle();
			p.position = useWorldSpace ? transform.position : Vector3.zero;
			p.velocity = worldVelocity + transform.TransformDirection(localVelocity)
				+ new Vector3(Random.Range(-rndVelocity.x, rndVelocity.x), Random.Range(-rndVelocity.y, rndVelocity.y), Random.Range(-rndVelocity.z, rndVelocity.z));
			p.energy = p.startEnergy = Random.Range(minEnergy, maxEnergy);
			p.size = Random.Range(minSize, maxSize);
			p.color = Color.white;
			return p;
		}
	}
}
