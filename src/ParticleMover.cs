/*
 * Each frame, pulls every particle of this object's legacy emitter straight toward a target
 * transform at a fixed speed.
 */
using UnityEngine;

public class ParticleMover : MonoBehaviour {

	public Transform targetTransform;
	public ParticleEmitter particleEmitter;
	public float speed;

	// Use this for initialization
	void Awake () 
	{
		// This takes the emitter from this object, replacing any emitter set in the inspector.
		particleEmitter = GetComponent<ParticleEmitter>();
	}

	void Start()
	{
	}

	// Update is called once per frame
	void Update () 
	{
		if(particleEmitter != null && targetTransform != null)
		{
			Particle[] particles = particleEmitter.particles;
			
			for(int i = 0; i < particles.Length; ++i)
			{
				// A particle moves at most speed × deltaTime units a frame, so speed is in units
				// per second, and it stops on the target rather than passing it.
				particles[i].position = Vector3.MoveTowards(particles[i].position, targetTransform.position, speed * Time.deltaTime);
			}
			
			// The moved copies are written back here, which is how the new positions reach the
			// emitter.
			particleEmitter.particles = particles;
		}
	}
}
