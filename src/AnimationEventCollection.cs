/*
 * Holds designer-edited lists of named events for each animator state and, once at runtime, turns
 * them into arrays keyed by state-name hash. InitInGame must run before GetEventsforState.
 * GetEventsforState returns null for any state that has no events or no entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AnimationEventCollection : ScriptableObject
{
    [Serializable]
    public class AnimatorEvent
    {
        public string Name;
        public float NormalizedTime;
    }

    public struct AnimatorEventStruct
    {
        public string Name;
        public float NormalizedTime;

        public AnimatorEventStruct(AnimatorEvent inEvent)
        {
            this.Name = inEvent.Name;
            this.NormalizedTime = inEvent.NormalizedTime;
        }
    }
    
    [Serializable]
    public class AnimationEventsForState
    {
        public string StateName;
        public List<AnimatorEvent> Events = new List<AnimatorEvent>();
    }
    public List<AnimationEventsForState> AnimationEventsForStates = new List<AnimationEventsForState>();


    /// <summary>
    /// This map is built from the list only at runtime. The struct arrays are copies, so later
    /// edits to the list do not reach it.
    /// </summary>
    Dictionary<int, AnimatorEventStruct[]> _StateToEventMap = new Dictionary<int, AnimatorEventStruct[]>();

    public void InitInGame()
    {
        // Runs only while the map is still empty, so repeated calls from several broadcasters
        // sharing this asset build it once.
        if (AnimationEventsForStates.Count > 0 && _StateToEventMap.Count == 0)
        {
            foreach (AnimationEventsForState eventsForState in AnimationEventsForStates)
            {
                // StateName must hash to the same value that AnimatorStateInfo.nameHash reports
                // for the state, or its events are never found. A repeated name overwrites the
                // earlier entry.
                int stateNameHash = Animator.StringToHash(eventsForState.StateName);
                int numEventsInState = eventsForState.Events.Count;
                if (numEventsInState > 0)
                {
                    AnimatorEventStruct[] stateEvents = new AnimatorEventStruct[numEventsInState];
                    for (int eventIndex = 0; eventIndex < numEventsInState; eventIndex++)
                    {
                        AnimatorEvent eventInState = eventsForState.Events[eventIndex];
                        stateEvents[eventIndex] = new AnimatorEventStruct(eventInState);
                    }
                    _StateToEventMap[stateNameHash] = stateEvents;
                }
            }
        }
    }

    public AnimatorEventStruct[] GetEventsforState(int inStateNameHash)
    {
        AnimatorEventStruct[] eventStructs = null;
        _StateToEventMap.TryGetValue(inStateNameHash, out eventStructs);

        return eventStructs;
    }
}
