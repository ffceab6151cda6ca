using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AudioManagement
{
    /// <summary>
    /// The class that comprises a Sound Event within the AudioManager.
    /// </summary>
	[System.Serializable]
	public class AudioEvent : MonoBehaviour
	{
		/// <summary>
		/// Only assigned by Init while the game is playing; outside play mode it keeps whatever was
		/// serialized.
		/// </summary>
		public AudioManager manager;																										// Reference to a AudioManager
		private AudioParameters aParams;																									// Reference to the AudioParameters script on the AudioManager
		public List<AudioEventPart> parts = new List<AudioEventPart>();																		// A list containing all the steps in sequence for this event
		public GameObject obj;																												// An object if this event is tied to it, can be null and is for reference purposes only
		public bool attachToTransform = true;																								// Determines whether sounds triggered by this event will be attached to the transform or not
		/// <summary>
		/// Set by a LoopStart part and read by LoopEnd. Because the for loop increments after the
		/// jump, execution resumes at the part after the LoopStart, not at the LoopStart itself.
		/// </summary>
		public int LoopIndex;																												// The index of the current loop event, if one exists
		/// <summary>
		/// Raised once per group played and lowered by the SoundEnded callback. Wait parts with
		/// waitForSoundFinish block until it returns to zero, so a callback that never fires stalls
		/// the event forever.
		/// </summary>
		public int CurrentPlayingAmount;																									// Contains the current amount of sounds being played as a result of this event

		/// <summary>
        /// Allows the source script/gameobject script to get a reference to this events gameobject name, which can be used as a key in AudioManager.Events.
        /// </summary>
		public string eventName
		{
			get
			{
				return gameObject.name;
			}
			set
			{
				gameObject.name = value;
			}
		}

		/// <summary>
        /// Checks if all sounds are finished playing from this event.
        /// </summary>
        /// <returns>If the sounds are all finished</returns>
		bool SoundsFinished()
		{
			// Exactly zero is required; a count that went negative would never satisfy this check.
			if(CurrentPlayingAmount == 0)
			{
				return true;
			}else
			{
				return false;
			}
		}
		

        /// <summary>
        /// Used to initialise this AudioEvent. This includes assigning the AudioManager and AudioParameters.
        /// </summary>
		public void Init()
		{
			// Outside play mode the manager singleton is not used and aParams stays unset, so
			// CheckConditional would fail on a null reference if run then.
			if(Application.isPlaying)
			{
				manager = AudioManager.Instance;
				aParams = manager.aParams;
			}
		}

        /// <summary>
        /// Starts a sound event sequence
        /// </summary>
		public void StartEvent()
		{
			// Each call starts an independent coroutine. Concurrent runs share LoopIndex,
			// CurrentPlayingAmount and the counters stored on the parts.
			StartCoroutine(RunEvent());
		}

        /// <summary>
        /// Coroutine that runs given AudioEvent Parts in order and an optional amount of consecutive loops.
        /// </summary>
        /// <returns>Each part of the event.</returns>
		IEnumerator RunEvent()
		{ 
			// An event with no parts finishes on its first step without yielding.
			if(parts.Count != 0)                                                                                                                        // Check if there are parts in this event. If not just ignore this
			{ 
				// The loop index is also rewritten by LoopEnd parts, so this for loop can revisit
				// earlier parts.
				for(int i=0;i < parts.Count; i++)                                                                                                       // Cycle through every part in the event in sequence
				{ 
					switch (parts[i].eventType)
					{ 
						case AudioEventPart.EventType.Action:                                                                                           // An action type executes the following actions.
							if(parts[i].actions.Count != 0)
							{ 
								for(int a = 0; a < parts[i].actions.Count;a++)                                                                          // Cycle through the action parts in this sequence
								{ 
									AudioAction(parts[i].actions[a]);
								}
							}
							break;

						case AudioEventPart.EventType.Conditional:                                                                                      // A condition needs to be met in order for the actions to trigger
							// The condition is evaluated only when there are actions. Counter
							// conditions, which change state when checked, do not advance on an
							// empty part.
							if(parts[i].actions.Count != 0 && CheckConditional(parts[i]))
							{ 
								for(int a = 0; a < parts[i].actions.Count;a++)                                                                          // Cycle through the action parts in this sequence
								{ 
									AudioAction(parts[i].actions[a]);
								}
							}
							break;

						case AudioEventPart.EventType.Wait:                                                                                             // A wait will cause the event to be put on hold for a set length of time
							// The sound wait comes first and the timed wait always follows it, so
							// a finished-sounds wait still adds the configured delay afterwards.
							if(parts[i].waitForSoundFinish)
							{ 
								yield return new WaitUntil(SoundsFinished);		                                                                        // This event waits for all sounds played as a result of the the event to be finished.
							}
							if(parts[i].randomWait)					                                                                                    // If randomWait is true then randomise a time to wait using the primary and secondaryValues
							{ 
								// The float overload of Random.Range includes both ends, e.g.
								// value 1 and secondaryValue 3 waits anywhere from 1 to 3 seconds.
								yield return new WaitForSeconds(Random.Range(parts[i].value,parts[i].secondaryValue));
							}else                                                                                                                       // Otherwise use the primary value
							{ 
								yield return new WaitForSeconds(parts[i].value);
							}
							break;

						case AudioEventPart.EventType.LoopStart:                                                                                        // Denotes the start of a loop
							// Only the most recent LoopStart is remembered, so nested loops jump
							// back to the innermost start reached last.
							LoopIndex = i;	                                                                                                            // If a loop has started store the position. The loop may start again so this will be overridden.
							break;

						case AudioEventPart.EventType.LoopEnd:                                                                                          // Denotes a loops end
							// Without an end condition the loop never exits, so the event runs
							// until the object or coroutine is stopped.
							if(parts[i].endLoopCondition)                                                                                               // If the loop has a condition to end it the loop has to meet that criteria
							{ 
								if(!CheckConditional(parts[i]))	                                                                                        // If this condition isn't met (Eg for a set amount of loops), begin looping again
								{
									// Setting i to the LoopStart index lets the for increment land
									// on the first part inside the loop.
									i = LoopIndex;
								}
							}else                                                                                                                       // Simply just loop again
							{ 
								i = LoopIndex;
							}
							// Yielding a frame at every LoopEnd keeps a loop with no waits from
							// running forever inside a single frame.
							yield return null;
							break;
					}
				}
			}
		}

        /// <summary>
        /// Checks a set of conditionals against a defined rule to be used in a event.
        /// </summary>
        /// <param name="part">The AudioEventPart that contains all the conditionals to be checked as well as the rule that checks those conditionals.</param>
        /// <returns>Checked condition</returns>
		bool CheckConditional(AudioEventPart part)
		{ 
			// AudioEnum, bool and float checks read the stored parameter values through aParams,
			// not the runtime copies.
			switch (part.conditional)
			{ 
				case AudioEventPart.Conditional.AudioEnum:                                                                      // Check is an AudioEnum is a certain state
					if(aParams.GetState(part.aEnum.name) == part.stateName)
					{ 
						return true;
					}else
					{ 
						return false;
					}

				case AudioEventPart.Conditional.BoolFalse:                                                                      // Check if a bool is false
					if(!aParams.GetBool(part.aBool.name))
					{ 
						return true;
					}else
					{ 
						return false;
					}

				case AudioEventPart.Conditional.BoolTrue:                                                                       // Check if a bool is true
					if(aParams.GetBool(part.aBool.name))
					{ 
						return true;
					}else
					{ 
						return false;
					}

				case AudioEventPart.Conditional.FloatGreaterThan:                                                               // Check if a float is greater than a criteria
					if(aParams.GetFloat(part.aFloat.name) > part.value)
					{ 
						return true;
					}else                                                                                                       
					{ 
						return false;
					}

				case AudioEventPart.Conditional.FloatLessThan:                                                                  // Check if a float is less than a criteria
					if(aParams.GetFloat(part.aFloat.name) < part.value)
					{ 
						return true;
					}else
					{ 
						return false;
					}

				case AudioEventPart.Conditional.FloatBetween:                                                                   // Check if a float is in between a value
					// The bounds may be given in either order; both ends are excluded, e.g. 2 and
					// 5 or 5 and 2 both accept 3 but reject 5.
					if((aParams.GetFloat(part.aFloat.name) > part.value && aParams.GetFloat(part.aFloat.name) < part.secondaryValue) || (aParams.GetFloat(part.aFloat.name) < part.value && aParams.GetFloat(part.aFloat.name) > part.secondaryValue))
					{ 
						return true;
					}else
					{ 
						return false;
					}

				case AudioEventPart.Conditional.FloatBetweenOrEqual:                                                            // Check if a float is in between or equal to a value
					// The same as FloatBetween with both ends included, so a value equal to either
					// bound passes.
					if((aParams.GetFloat(part.aFloat.name) >= part.value && aParams.GetFloat(part.aFloat.name) <= part.secondaryValue) || (aParams.GetFloat(part.aFloat.name) <= part.value && aParams.GetFloat(part.aFloat.name) >= part.secondaryValue))
					{ 
						return true;
					}else
					{ 
						return false;
					}

				case AudioEventPart.Conditional.FloatEqualTo:                                                                   // Check if a float is equal a value.
					// This is an exact float comparison, so computed values that differ by
					// rounding will not match.
					if(aParams.GetFloat(part.aFloat.name) == part.value)
					{ 
						return true;
					}else
					{ 
						return false;
					}

				case AudioEventPart.Conditional.LoopAmountReached:                                                              // Check if the loop amount equals or exceeds a given criteria.
					// secondaryValue is used here as a counter stored on the part. It grows by one
					// on each failed check, and once it reaches value the check passes on every
					// later call, since it is never reset.
					if(part.value <= part.secondaryValue)
					{ 
						return true;
					}else
					{ 
						part.secondaryValue++;
						return false;
					}

				case AudioEventPart.Conditional.EveryNumberOfLoops:                                                             // Check if the loop amount occurs every x amount of loops
					// The first preLoop checks fail and count preLoop down; counting starts once
					// it reaches zero.
					if(part.preLoop <= 0)
					{ 
						if(part.value <= part.secondaryValue)
						{ 
							// The counter is reset when it fires, so with value 2 the check fails,
							// fails, then passes, repeating every third check.
							part.secondaryValue = 0;
							return true;
						}else
						{ 
							part.secondaryValue++;
							return false;
						}
					}else
					{ 
						part.preLoop--;
						return false;
					}

				case AudioEventPart.Conditional.None:                                                                           // If there is no conditional being checked by the given AudioEventPart then return true;
					return true;
			}
			// Reached only for conditional values not listed above, which count as unmet.
			return false;
		}

        /// <summary>
        /// Runs an AudioEvents given ations.
        /// </summary>
        /// <param name="action">The action data that contains the relevent information to trigger a specific sound action.</param>
		void AudioAction(AudioEventAction action)
		{ 
			switch (action.eventAction)
			{ 
				case AudioEventAction.EventAction.PlaySound:                                                                            // Play given sound groups from a sequence action
					// Groups are played on the tied object when one is set, otherwise on the
					// manager. Either way the count rises once per group, matching one SoundEnded
					// callback per sound.
					if(action.groupNames.Count != 0)
					{ 
						for(int i = 0; i < action.groupNames.Count; i++)	                                                                // Cycle through the groups specified to be played and play them at either the manager, or this object in the scene
						{ 
							if(obj != null)
							{ 
								AudioManager.PlaySound(action.groupNames[i],obj.transform,attachToTransform,SoundEnded);
								// The count rises after the play call. A callback that fired
								// synchronously inside PlaySound would briefly drive the count
								// below zero.
								CurrentPlayingAmount++;
							}else
							{ 
								AudioManager.PlaySoundOnManager(action.groupNames[i],SoundEnded);
								CurrentPlayingAmount++;
							}
						}
					}
					break;

				case AudioEventAction.EventAction.StopSound:                                                                            // Stop given sound groups from a sequence action
					if(action.groupNames.Count != 0)
					{ 
						for(int i = 0; i < action.groupNames.Count; i++)											    // Cycle through the groups specified to be stopped and stop all instances of them from playing.
						{ 
							// With an object set, only that object's instances are stopped;
							// without one, every instance of the group is stopped.
							if(obj != null)
							{ 
								AudioManager.StopAllAudioGroupOnObject(action.groupNames[i],obj);
							}else
							{ 
								AudioManager.StopAllInAudioGroup(action.groupNames[i]);
							}
						}
					}
					break;

				case AudioEventAction.EventAction.StartPlaylist:                                                                        // Start a given playlist by its name from a sequence action
					if(action.groupNames.Count != 0)
					{ 
						// Playlist actions reuse groupNames to hold playlist names and ignore obj.
						for(int i = 0; i < action.groupNames.Count; i++)												// Cycle through the groups specified to be played and play them at either the manager, or this object in the scene
						{ 
							AudioManager.PlayPlaylist(action.groupNames[i]);
						}
					}
					break;

				case AudioEventAction.EventAction.EndPlaylist:                                                                          // End a given playlist by its name from a sequence action
					if(action.groupNames.Count != 0)
					{ 
						for(int i = 0; i < action.groupNames.Count; i++)                                                                // Cycle through the groups specified to be stopped and stop all instances of them from playing.
						{ 
							AudioManager.StopPlaylist(action.groupNames[i]);
						}
					}
					break;

				case AudioEventAction.EventAction.PausePlaylist:                                                                        // Pause a given playlist by its name from a sequence action                                                        
					if(action.groupNames.Count != 0)
					{ 
						for(int i = 0; i < action.groupNames.Count; i++)                                                                // Cycle through the groups specified to be paused and pause them from playing.
						{ 
							AudioManager.PausePlaylist(action.groupNames[i]);
						}
					}
					break;

				case AudioEventAction.EventAction.ResumePlaylist:                                                                       // Resume a given playlist by its name from a sequence action
					if(action.groupNames.Count != 0)
					{ 
						for(int i = 0; i < action.groupNames.Count; i++)                                                                // Cycle through the groups specified to be resumed and resume them from playing.
						{ 
							AudioManager.ResumePlaylist(action.groupNames[i]);
						}
					}
					break;

				case AudioEventAction.EventAction.AdvancePlaylist:                                                                      // Advance a given playlist by its name from a sequence action
					if(action.groupNames.Count != 0)
					{ 
						for(int i = 0; i < action.groupNames.Count; i++)                                                                // Cycle through the groups specified to be advanced and advance them from playing.
						{ 
							AudioManager.PlaylistPlayNext(action.groupNames[i]);
						}
					}
					break;
			}
		}   

		/// <summary>
		/// Passed as the completion callback for every sound this event plays; each call balances
		/// one increment made in AudioAction.
		/// </summary>
		public void SoundEnded()
		{
			CurrentPlayingAmount--;
		}
	}

    /// <summary>
    /// An individual action that part of a sound event. The actions determine the specified actions taken upon that event.
    /// </summary>
	[System.Serializable]
	public class AudioEventAction
    {
        public enum EventAction
        {
            PlaySound,
            StopSound,
            StartPlaylist,
            EndPlaylist,
            PausePlaylist,
            ResumePlaylist,
            AdvancePlaylist
        }
        public EventAction eventAction;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        public string tempString;
        public int tempInt;
        public List<string> groupNames = new List<string>();
    }

    /// <summary>
    /// One step of a sound event. Its eventType decides which of the fields below RunEvent reads.
    /// </summary>
	[System.Serializable]
	public class AudioEventPart
    {
        public enum EventType
        {
            Action,
            Conditional,
            Wait,
            LoopStart,
            LoopEnd
        }
        public enum Conditional
        {
            None,
            AudioEnum,
            BoolTrue,
            BoolFalse,
            FloatGreaterThan,
            FloatLessThan,
            FloatBetween,
            FloatBetweenOrEqual,
            FloatEqualTo,
            LoopAmountReached,
            EveryNumberOfLoops
        }
        public EventType eventType;
        public List<AudioEventAction> actions = new List<AudioEventAction>();
        public Conditional conditional;
        public AudioEnum aEnum;
        public string stateName;
        public AudioBool aBool;
        public AudioFloat aFloat;
        /// <summary>
        /// The compared value, the wait in seconds, or the loop count; secondaryValue is the upper
        /// bound, the longest random wait, or the loop counter.
        /// </summary>
        public float value;
        public float secondaryValue;
        public bool waitForSoundFinish;
        public bool randomWait;
        public bool endLoopCondition;
        public int preLoop;
    }
}
