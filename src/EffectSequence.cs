/*
 * ScriptableObject template holding a list of timed character effects. Create builds a new
 * instance holding a copy of each effect made by effect.Create(this), and sorts that list. Run
 * fires, in list order, every head effect whose time is below the given time, then removes it. Run
 * returns false while a list exists and true once it is gone, so calling it on the template itself
 * returns true at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class EffectSequence : ScriptableObject {
    public List<TimedCharacterEffect> effects;
    private List<TimedCharacterEffect> sequence;

    public bool disposable;

    public EffectSequence Create()
    {
        EffectSequence sequence = ScriptableObject.CreateInstance<EffectSequence>();
        if(effects != null && effects.Count > 0)
        {
            sequence.sequence = new List<TimedCharacterEffect>();
            foreach (TimedCharacterEffect effect in effects)
            {
                sequence.sequence.Add(effect.Create(this));
            }
            // The sort uses TimedCharacterEffect's own comparison. Run only checks the head of the
            // list, so this order decides when each effect can fire.
            sequence.sequence.Sort();
        }
        return sequence;
    }

    public bool Run(GameCharacter character, float time)
    {
        if(sequence != null)
        {
            if(sequence.Count > 0)
            {
                while(sequence.Count > 0 && sequence[0].time < time)
                {
                    TimedCharacterEffect effect = sequence[0];
                    effect.Run(character);
                    sequence.RemoveAt(0);
                }

            }
            else
            {
                // Emptying takes two calls: the call that finds the list empty drops it and still
                // returns false, and only the next call returns true.
                sequence = null;
            }
            return false;
        }
        return true;
    }

}
