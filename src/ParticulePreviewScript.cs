using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws the recorded trajectory as static particles, one per segment start, in the local space of
/// the preview's parent.
/// </summary>
public class ParticulePreviewScript : MonoBehaviour {
	[HideInInspector]
	public Trajectory mTrajectory;
	
	public List<ParticleSystem.Particle> mParticles;
	
	void Start () {
		int lSize = mTrajectory.Size;
		
		mParticles = new List<ParticleSystem.Particle>();
			
		for(var i = 0; i < lSize - 1; i++){
			// Number of particules: exactly one per segment, so j/lPerSegment is always 0 and each
			// particle sits on point i, whatever the segment's length.
			float lPerSegment = 1.0f;
			
			for(var j = 0; j < lPerSegment; j++){
				ParticleSystem.Particle lPart = new ParticleSystem.Particle();
				//Calcul
				lPart.velocity = Vector3.zero;
				lPart.position = Vector3.Lerp(mTrajectory.GetRaw(i), mTrajectory.GetRaw(i+1), j/lPerSegment);
				// A very long lifetime keeps the manually set particles from expiring between
				// rebuilds.
				lPart.lifetime = 1000.0f;
				lPart.size = 0.2f;
				mParticles.Add(lPart);
			}
		}
		particleSystem.SetParticles(mParticles.ToArray(), mParticles.Count);
	}
	
	// Update is called once per frame
	void Update () {
		int lSize = mTrajectory.Size;
		
		mParticles = new List<ParticleSystem.Particle>();
			
		//Instantiate particules
		for(var i = 0; i < lSize - 1; i++){
			//Number of particules
			float lPerSegment = 1.0f;

			for(var j = 0; j < lPerSegment; j++){
				ParticleSystem.Particle lPart = new ParticleSystem.Particle();
				//Calcul
				lPart.velocity = Vector3.zero;
				lPart.position = Vector3.Lerp(mTrajectory.GetRaw(i), mTrajectory.GetRaw(i+1), j/lPerSegment);
				// Small vertical jitter of up to 0.005 each frame.
				lPart.position += Vector3.up * Random.Range(-0.005f, 0.005f);
				lPart.lifetime = 1000.0f;
				lPart.size = 0.2f;
				
				mParticles.Add(lPart);
			}
		}
		particleSystem.SetParticles(mParticles.ToArray(), mParticles.Count);
		
	}
}
