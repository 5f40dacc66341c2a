/*
 * Holds a character's active states and folds their type bits into currentStates on each Update.
 * Removal is deferred: RemoveState only queues, and the next Update drops the queued states before
 * ticking the rest. This lets states ask for removal while the list is being iterated. Has reads
 * the mask built by the last Update, so a state added since then is not reported until the next
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStateManager {
	private List<CharacterState> states;

	private List<CharacterState> removedStates;
	private int currentStates;


	public CharacterStateManager()
	{
		states = new List<CharacterState>();
		removedStates = new List<CharacterState>();
	}


	public T Add<T> (float duration) where T : CharacterState, new()
	{
		T state = new T();
		state.Create(this, duration);
		states.Add(state);
        return state;
	}

	public void RemoveState(CharacterState state)
	{
		removedStates.Add(state);
	}

	public bool Has (int state)
	{
		return (currentStates & state) == state;
	}

	public T[] GetStates<T>() where T : CharacterState
	{
		// Returns null when there are no states at all, but an empty array when states exist and
		// none match; callers must handle both.
		if(states.Count == 0)
		{
			return null;
		}
		List<T> matchingStates = new List<T>();
		foreach(CharacterState state in states)
		{
			if(typeof(T).IsAssignableFrom(state.GetType()))
			{
				matchingStates.Add((T) state);
			}
		}
		return matchingStates.ToArray();
	}
	

	public void Update () {
		currentStates = 0;
		for(int i = 0;i < removedStates.Count;i++)
		{
			states.Remove(removedStates[i]);
		}
		if(removedStates.Count > 0)
		{
			removedStates.Clear();

		}

        for(int i = 0;i < states.Count;i++)
		{
			// A state that expires during this tick adds no bit and is removed at the start of the
			// next Update, before any ticking.
			if(states[i].Update())
			{
				currentStates |= states[i].type;
			}
		}
	}
}
