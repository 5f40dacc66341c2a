/*
 * Makes the particle emitter emit a burst, then schedules the next burst after a random delay
 * between minimumTime and maximumTime. The first burst can be delayed the same way.
 */
using UnityEngine;

public class EmitOneShot : MonoBehaviour
{
	public bool delayBeforeFirstEmit;
	public float minimumTime;
	public float maximumTime;

	ParticleEmitter emitter;
	void Start()
	{
		emitter = GetComponent<ParticleEmitter> ();
		if(delayBeforeFirstEmit)
		{
			Invoke("Emit", Random.Range (minimumTime, maximumTime));
		}
		else
		{
			Emit ();
		}
	}

	void Emit()
	{
		emitter.Emit();
		// Rescheduling itself keeps the bursts repeating.
		Invoke("Emit", Random.Range (minimumTime, maximumTime));
	}
}
