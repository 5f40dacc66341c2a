/*
 * Plays effect sequences tied to character events. SetCurrentPhase collects every pair whose event
 * matches, creates a fresh run of each sequence and resets the clock. Update advances the clock
 * and runs each sequence until all report done or EndSequence is called, then returns to None.
 * Disposable sequences are dropped from the list after their first use.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectSequencer : MonoBehaviour
{
	public List<EventSequencePair> sequences;
	private float timeElapsed;
	private GameCharacter character;
	private CharacterEvent currentEvent = CharacterEvent.None;
	private List<EffectSequence> currentSequences;
	private bool _endSequence;
	
	public void EndSequence()
	{
		_endSequence = true;
	}
	
	private void Awake()
	{
		SetCurrentPhase (CharacterEvent.Awake);
		character = GetComponent<GameCharacter>();
	}
	
	public void SetCurrentPhase(CharacterEvent currentEvent)
	{
		// Asking for the phase already running is ignored, so that phase is not restarted.
		if(this.currentEvent == currentEvent)
		{
			return;
		}
		
		if(sequences == null)
		{
			return;
		}
		
		this.currentEvent = currentEvent;
		if(currentSequences == null)
		{
			currentSequences = new List<EffectSequence>();
		}
		else
		{
			currentSequences.Clear();
		}
		
		List<EventSequencePair> removeSequence = new List<EventSequencePair>();
		
		foreach(EventSequencePair pair in sequences)
		{
			if(pair.characterEvent == currentEvent)
			{
				currentSequences.Add(pair.sequence.Create());
				if(pair.sequence.disposable)
				{
					removeSequence.Add (pair);
				}
			}
		}
		
		// Removal happens after the loop because a list cannot be changed while foreach enumerates
		// it.
		foreach(EventSequencePair pair in removeSequence)
		{
			sequences.Remove (pair);
		}
		timeElapsed = 0;
	}
	
	private void Update()
	{
		if(currentEvent == CharacterEvent.None)
		{
			return;
		}
		
		timeElapsed += Time.deltaTime;
		bool complete = true;
		// With no matching sequences, complete stays true and the phase ends on the first Update.
		if(currentSequences != null)
		{
			foreach(EffectSequence sequence in currentSequences)
			{
				// Any sequence returning false keeps the phase running for another frame.
				if(!sequence.Run (character, timeElapsed))
				{
					complete = false;
				}
			}
		}

		if(_endSequence || complete)
		{
			_endSequence = false;
			SetCurrentPhase (CharacterEvent.None);
		}
	}
}
