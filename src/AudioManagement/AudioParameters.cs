using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace AudioManagement
{
    /// <summary>
    /// Container for AudioParameters in a ScriptableObject script, a AudioParameters container contains all AudioEnums, AudioBools and AudioFloats.
    /// </summary>
    [System.Serializable]
    public class AudioParameters : ScriptableObject
    {
        /// <summary>
        /// Used as the parent for runtime copies and to read ignoreMissing. When it is null,
        /// lookups for missing names always log a warning.
        /// </summary>
        public AudioManager manager;
        public List<AudioEnum> aEnums = new List<AudioEnum>();                                                                                      // A list of all the AudioEnums in the script
        /// <summary>
        /// The name-keyed dictionaries are not serialized by Unity, so they are rebuilt from the
        /// lists by PopulateDictionaries.
        /// </summary>
        public Dictionary<string, AudioEnum> aEnumNames = new Dictionary<string, AudioEnum>();                                                      // A dictionary containing a reference to all the AudioEnums with its key as their name.           
        /// <summary>
        /// Filled only by Init. Setters write here only while playing, so a name missing from this
        /// dictionary then throws KeyNotFoundException.
        /// </summary>
        public Dictionary<string, RTAudioEnum> rtaEnums = new Dictionary<string, RTAudioEnum>();                                                    // A dictionary containing a reference to all the RTAudioEnums, connected to clone of each AudioEnum.
        public List<AudioBool> aBools = new List<AudioBool>();                                                                                      // A list of all the AudioBools in the script
        public Dictionary<string, AudioBool> aBoolNames = new Dictionary<string, AudioBool>();                                                      // A dictionary containing a reference to all the AudioBools with its key as their name.
        public Dictionary<string, RTAudioBool> rtaBools = new Dictionary<string, RTAudioBool>();                                                    // A dictionary containing a reference to all the RTAudioBools, connected to clone of each AudioBool.
        public List<AudioFloat> aFloats = new List<AudioFloat>();                                                                                   // A list of all the AudioFloats in the script
        public Dictionary<string, AudioFloat> aFloatNames = new Dictionary<string, AudioFloat>();                                                   // A dictionary containing a reference to all the AudioFloats with its key as their name.
        public Dictionary<string, RTAudioFloat> rtaFloats = new Dictionary<string, RTAudioFloat>();                                                 // A dictionary containing a reference to all the RTAudioFloats, connected to clone of each AudioFloat.
        
        /// <summary>
        /// Initialises AudioParameters by cloning an instance of the set-up AudioParameters into an Audio Manager and its contained AudioParameters dictionaries which will be referenced at run-time.
        /// </summary>
        public void Init()
        {
            // Init runs once per manager. A second call, from a manager in a later scene, adds
            // another parent and replaces the runtime copies of the manager that came before.
            GameObject parent = new GameObject();
            parent.transform.parent = manager.transform;																									// Keep the skeleton clone parameters all nested under the AudioParameters GameObject for cleanliness
            parent.name = "AudioParameters";
            // Dictionaries are rebuilt before cloning so that the setters and getters used later
            // agree with the lists.
            PopulateDictionaries();																															// Call PopulateDictionaries() in case a bug or error has causes the dictionaries to not be initialised
            rtaFloats.Clear();
            rtaEnums.Clear();
            rtaBools.Clear();

            foreach (AudioFloat audioFloat in aFloats)	                                                                                                    // For AudioFloats in AudioParameters list
            {
                // As in PopulateDictionaries, the first of several parameters with one name wins;
                // the same holds for the enum and bool loops below.
                if (rtaFloats.ContainsKey(audioFloat.name))
                {
                    continue;
                }
                // Only floats that change over time are handed the manager through Init.
                if (audioFloat.ChangeValueOverTime)
                {
                    audioFloat.Init(manager);
                }
                GameObject floatObj = new GameObject ();                                                                                                    // Create a new GameObject for each RTAudioFloat that is created
                RTAudioFloat rtaFloat = floatObj.AddComponent<RTAudioFloat> ();                                                                             // Add a RTAudioFloat to the created object
                rtaFloat.pName = audioFloat.name;
                rtaFloat.minValue = audioFloat.minValue;
                rtaFloat.maxValue = audioFloat.maxValue;
                rtaFloat.value = audioFloat.value;
                rtaFloat.valueChangePerSecond = audioFloat.valueChangePerSecond;
                rtaFloat.ChangeValueOverTime = audioFloat.ChangeValueOverTime;
                rtaFloat.transform.parent = parent.transform;
                floatObj.name = audioFloat.name;
                rtaFloat.hideFlags = HideFlags.HideInInspector;
                rtaFloats.Add (audioFloat.name, rtaFloat);                                                                                                  // Add this new RTAudioFloat to the dictionary with the same key as the AudioFloat for quick referencing.	
            }
            foreach (AudioEnum audioEnum in aEnums)	                                                                                                        // For AudioEnums in AudioParameters list
            {
                if (rtaEnums.ContainsKey(audioEnum.name))
                {
                    continue;
                }
                GameObject enumObj = new GameObject ();																										// Create a new GameObject for each RTAudioEnum that is created
                RTAudioEnum rtaEnum = enumObj.AddComponent<RTAudioEnum> ();																					// Add a RTAudioEnum to the created object
                rtaEnum.pName = audioEnum.name;
                // This assigns the same list reference, so states added or removed on the asset
                // also change the runtime copy.
                rtaEnum.states = audioEnum.states;
                rtaEnum.statePos = audioEnum.statePos;
                rtaEnum.transform.parent = parent.transform;
                enumObj.name = audioEnum.name;
                rtaEnum.hideFlags = HideFlags.HideInInspector;
                rtaEnums.Add (audioEnum.name, rtaEnum);																										// Add this new RTAudioEnum to the dictionary with the same key as the AudioEnum for quick referencing.
            }
            foreach (AudioBool audioBool in aBools)	                                                                                                        // For AudioBools in AudioParameters list
            {
                if (rtaBools.ContainsKey(audioBool.name))
                {
                    continue;
                }
                GameObject boolObj = new GameObject ();																										// Create a new GameObject for each RTAudioBool that is created
                RTAudioBool rtaBool = boolObj.AddComponent<RTAudioBool> ();																					// Add a RTAudioBool to the created object
                rtaBool.pName = audioBool.name;
                rtaBool.value = audioBool.value;
                rtaBool.transform.parent = parent.transform;
                boolObj.name = audioBool.name;
                rtaBool.hideFlags = HideFlags.HideInInspector;
                rtaBools.Add (audioBool.name, rtaBool);	                                                                                                    // Add this new RTAudioBool to the dictionary with the same key as the AudioBool for quick referencing.
            }
        }

        /// <summary>
        /// Populates and error checks the AudioParameter dictionaries with the parameters from the lists set-up in this class.
        /// </summary>
        public void PopulateDictionaries()
        {
            // Clearing first lets the method be rerun after list edits without stale or duplicate
            // keys.
            aEnumNames.Clear();
            aBoolNames.Clear();
            aFloatNames.Clear();
            foreach (AudioEnum audioEnum in aEnums)
            {
                // For duplicate names the first entry wins; later ones are logged and never
                // reachable by name.
                if(aEnumNames.ContainsKey(audioEnum.name))																									// Make sure the AudioEnum being added isn't already in the dictionary using its name as a unique identifier
                {
                    Debug.LogError("Multiple AudioEnums with name " + audioEnum.name + " exist under the AudioManager");
                }else
                {
                    aEnumNames.Add(audioEnum.name, audioEnum);
                }
            }

            foreach(AudioBool audioBool in aBools)																											// Make sure every bool in the dictionary is unique
            {
                if(aBoolNames.ContainsKey(audioBool.name))
                {
                    Debug.LogError("Multiple AudioBools with name " + audioBool.name + " exist under the AudioManager");                                    
                }else
                {
                    aBoolNames.Add(audioBool.name, audioBool);
                }
            }

            foreach(AudioFloat audioFloat in aFloats)																										// Make sure every float in the dictionary is unique
            {
                if(aFloatNames.ContainsKey(audioFloat.name))
                {
                    Debug.LogError("Multiple AudioFloats with name " + audioFloat.name + " exist under the AudioManager");                                    
                }else
                {
                    aFloatNames.Add(audioFloat.name, audioFloat);
                }
            }
        }

        /// <summary>
        /// Sets the state of an AudioEnum from the given key and new state name from a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioEnum.</param>
        /// <param name="state">The name of the state to change the AudioEnum to.</param>
        public void SetState(string aName, string state)
        {
            // Both the stored value and the runtime copy are updated so that GetState, which reads
            // the stored one, stays consistent.
            if (aEnumNames.ContainsKey (aName)) 
            {
                aEnumNames [aName].SetState (state);
                if(Application.isPlaying)
                {
                    rtaEnums[aName].SetState (state);
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioEnum: " + aName);
            }
        }

        /// <summary>
        /// Sets the state of an AudioEnum from the given key and new state in the array of states from a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioEnum.</param>
        /// <param name="state">The index of the state to change the AudioEnum to.</param>
        public void SetState(string aName, int state)
        {
            if (aEnumNames.ContainsKey (aName)) 
            {
                // The index is not range checked; an index outside states goes straight into
                // statePos.
                aEnumNames [aName].statePos = state;
                if (Application.isPlaying) 
                {
                    rtaEnums [aName].statePos = state;
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioEnum: " + aName);
            }
        }

        /// <summary>
        /// Sets the state of an AudioEnum to a new state and forces an immediate update on all Audio Clips simultaneously from a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioEnum.</param>
        /// <param name="state">The name of the state to change the AudioEnum to.</param>
        public void SetStateImmediate(string aName, string state)
        {
            if (aEnumNames.ContainsKey (aName)) 
            {
                aEnumNames [aName].SetState (state);
                if (Application.isPlaying) 
                {
                    rtaEnums [aName].SetState (state);
                    // Runs only in play mode. Edit-time calls change the stored value without the
                    // forced update.
                    AudioManager.Instance.ParameterChangeImmediate (aName);
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioEnum: " + aName);
            }
        }


        /// <summary>
        /// Sets the state of an AudioEnum to a new state and forces an immediate update on all Audio Clips simultaneously from a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioEnum.</param>
        /// <param name="state">The index of the state to change the AudioEnum to.</param>
        public void SetStateImmediate(string aName, int state)
        {
            if (aEnumNames.ContainsKey (aName)) 
            {
                aEnumNames [aName].statePos = state;
                if (Application.isPlaying) 
                {
                    rtaEnums [aName].statePos = state;
                    AudioManager.Instance.ParameterChangeImmediate (aName);
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioEnum: " + aName);
            }
        }
        
        /// <summary>
        /// Gets the state from an AudioEnum from a script
        /// </summary>
        /// <param name="aName">The key name of the AudioEnum.</param>
        /// <returns>Returns the state of the AudioEnum.</returns>
        public string GetState(string aName)
        {
            if (aEnumNames.ContainsKey (aName)) 
            {
                // Reads the stored AudioEnum, not the runtime copy, so edits made directly on an
                // RTAudioEnum are not seen here.
                return aEnumNames [aName].state ();
            }else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioEnum: " + aName);
            }
            // A missing enum yields an empty string. A condition comparing against an empty state
            // name would therefore match it.
            return string.Empty;
        }

        /// <summary>
        /// Gets the state index from an AudioEnum from a script
        /// </summary>
        /// <param name="aName">The key name of the AudioEnum.</param>
        /// <returns>Returns the state index of the AudioEnum in its array.</returns>
        public int GetStateIndex(string aName)
        {
            if (aEnumNames.ContainsKey (aName)) {
                return aEnumNames [aName].statePos;
            }else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioEnum: " + aName);
            }
            // A missing enum returns 0, which cannot be told apart from an enum at its first
            // state.
            return 0;
        }

        /// <summary>
        /// Checks if an AudioEnum with a key name exists from a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioEnum.</param>
        /// <returns>If it exists.</returns>
        public bool ContainsEnum(string aName)
        {
            // This scans the list rather than the dictionary, so it also finds names that were
            // logged as duplicates or added since the last PopulateDictionaries.
            if (aEnums.Any (p => p.name == aName)) 
            {
                return true;
            } else 
            {
                return false;
            }
        }

        /// <summary>
        /// Adds an AudioEnum to the list of enums on an AudioParameters script.
        /// </summary>
        public void AddEnum()
        {
            AudioEnum newEnum = new AudioEnum ();
            newEnum.name = "Audio Enum";
            newEnum.states = new List<string> ();
            newEnum.statePos = 0;
            newEnum.startingState = 0;
            // A new enum has no states, so statePos 0 points at nothing until a state is added.
            newEnum.tempState = string.Empty;
            aEnums.Add (newEnum);
        }

        /// <summary>
        /// Removes an AudioEnum from the list of enums on an AudioParameters script.
        /// </summary>
        /// <param name="aEnum">The AudioEnum to be removed.</param>
        public void RemoveEnum(AudioEnum aEnum)
        {
            aEnums.Remove (aEnum);
            if (manager != null) {
                // The lists change but the name dictionaries do not; lookups still find the
                // removed entry until PopulateDictionaries runs again.
                manager.ParameterRemoved ();
            }
        }

        /// <summary>
        /// Adds a new state to an AudioEnum on an AudioParameters script.
        /// </summary>
        /// <param name="aEnum">The AudioEnum to have a new state added to it.</param>
        /// <param name="name">The name of the new state.</param>
        public void AddEnumState(AudioEnum aEnum, string name)
        {
            if (name == string.Empty) {
                // Default names use the count before adding, giving State 0, State 1, and so on,
                // which can repeat after removals.
                aEnum.states.Add ("State " + aEnum.states.Count.ToString ());
            } else {
                aEnum.states.Add (name);
            }
        }

        /// <summary>
        /// Removes a state of an AudioEnum of a specified state position from an AudioParameters script.
        /// </summary>
        /// <param name="aEnum">The AudioEnum to have a state removed from it.</param>
        /// <param name="pos">The position in the array of the state to removed. pos = 0 is the first position.</param>
        public void RemoveEnumState(AudioEnum aEnum, int pos)
        {
            // statePos and startingState keep their state when an earlier one goes, and move back
            // one when theirs was the last.
            aEnum.states.RemoveAt (pos);
            if (aEnum.statePos > 0 && (pos < aEnum.statePos || aEnum.statePos == aEnum.states.Count))
            {
                aEnum.statePos--;
            }
            if (aEnum.startingState > 0 && (pos < aEnum.startingState || aEnum.startingState == aEnum.states.Count))
            {
                aEnum.startingState--;
            }
        }

        /// <summary>
        /// Moves a state of a specified state position up one place in the array.
        /// </summary>
        /// <param name="aEnum">The AudioEnum that contains the state to move.</param>
        /// <param name="pos">The position in the array of the state to move. pos = 0 is the first postition.</param>
        public void MoveStateUp(AudioEnum aEnum, int pos)
        {
            // The first state cannot move up; a pos past the end still throws on the index.
            if (pos > 0) 
            {
                string temp = aEnum.states [pos];
                string temp2 = aEnum.states [pos - 1];
                aEnum.states [pos] = temp2;
                aEnum.states [pos - 1] = temp;
            }
        }

        /// <summary>
        /// Moves a state of a specified state position down one place in the array.
        /// </summary>
        /// <param name="aEnum">The AudioEnum that contains the state to move.</param>
        /// <param name="pos">The position in the array of the state to move. pos = 0 is the first postition.</param>
        public void MoveStateDown(AudioEnum aEnum, int pos)
        {
            // The last state cannot move down. statePos is not moved with the swapped entry.
            if (pos < aEnum.states.Count - 1) 
            {
                string temp = aEnum.states [pos];
                string temp2 = aEnum.states [pos + 1];
                aEnum.states [pos] = temp2;
                aEnum.states [pos + 1] = temp;
            }
        }

        /// <summary>
        /// Sets the value of an AudioBool based on its key name of a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioBool.</param>
        /// <param name="value">The value to change the AudioBool to.</param>
        public void SetBool(string aName, bool value)
        {
            if (aBoolNames.ContainsKey (aName)) 
            {
                aBoolNames [aName].value = value;
                if (Application.isPlaying) 
                {
                    rtaBools [aName].value = value;
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioBool: " + aName);
            }
        }

        /// <summary>
        /// Sets the value of an AudioBool based on its key name will force an immediate update on the AudioClip(s) to correspond to the new AudioBool value.
        /// </summary>
        /// <param name="aName">The key name of the AudioBool.</param>
        /// <param name="value">The value to change the AudioBool to.</param>
        public void SetBoolImmediate(string aName, bool value)
        {
            if (aBoolNames.ContainsKey (aName)) 
            {
                aBoolNames [aName].value = value;
                if (Application.isPlaying) 
                {
                    rtaBools [aName].value = value;
                    AudioManager.Instance.ParameterChangeImmediate (aName);
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioBool: " + aName);
            }
        }

        /// <summary>
        /// Gets the value of an AudioBool based on its key name from a script
        /// </summary>
        /// <param name="aName">The key name of the AudioBool.</param>
        /// <returns>Returns the value of the AudioBool.</returns>
        public bool GetBool(string aName)
        {
            if (aBoolNames.ContainsKey (aName)) {
                return aBoolNames [aName].value;
            }else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioBool: " + aName);
            }
            // A missing bool returns false, so BoolFalse conditions pass for names that do not
            // exist.
            return false;
        }

        /// <summary>
        /// Checks if an AudioBool with a key name exists from a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioBool.</param>
        /// <returns>If it exists.</returns>
        public bool ContainsBool(string aName)
        {
            if (aBools.Any (p => p.name == aName)) 
            {
                return true;
            } else 
            {
                return false;
            }
        }

        /// <summary>
        /// Adds an AudioBool to the list of Bools on an AudioParameters script.
        /// </summary>
        public void AddBool()
        {
            AudioBool newBool = new AudioBool ();
            newBool.name = "Audio Bool";
            newBool.value = false;
            aBools.Add (newBool);
        }

        /// <summary>
        /// Removes an AudioBool from the list of Bools on an AudioParameters script.
        /// </summary>
        /// <param name="aBool">The AudioBool to be removed.</param>
        public void RemoveBool(AudioBool aBool)
        {
            aBools.Remove (aBool);
            if (manager != null) {
                manager.ParameterRemoved ();
            }
        }

        /// <summary>
        /// Sets the value of an AudioFloat based on its key name of a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioFloat.</param>
        /// <param name="value">The value to change the AudioFloat to.</param>
        public void SetFloat(string aName, float value)
        {
            if (aFloatNames.ContainsKey (aName)) 
            {
                aFloatNames [aName].value = value;
                if (Application.isPlaying) 
                {
                    rtaFloats [aName].value = value;
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioFloat: " + aName);
            }
        }

        /// <summary>
        /// Sets the value of an AudioFloat based on its key name will force an immediate update on the AudioClip(s) to correspond to the new AudioFloat value.
        /// </summary>
        /// <param name="aName">The key name of the AudioFloat.</param>
        /// <param name="value">The value to change the AudioFloat to.</param>
        public void SetFloatImmediate(string aName, float value)
        {
            if (aFloatNames.ContainsKey (aName)) 
            {
                aFloatNames [aName].value = value;
                if (Application.isPlaying) 
                {
                    rtaFloats [aName].value = value;
                    AudioManager.Instance.ParameterChangeImmediate(aName);
                }
            } else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioFloat: " + aName);
            }
        }

        /// <summary>
        /// Gets the value of an AudioFloat based on its key.
        /// </summary>
        /// <param name="aName">The key name of the AudioFloat.</param>
        /// <returns>Returns the value of the AudioFloat.</returns>
        public float GetFloat(string aName)
        {
            if (aFloatNames.ContainsKey (aName)) {
                return aFloatNames [aName].value;
            }else if ((manager != null && !manager.ignoreMissing) || manager == null) 
            {
                Debug.LogWarning ("AudioParameters does not contain AudioFloat: " + aName);
            }
            // A missing float returns 0, which FloatEqualTo with value 0 treats as a match.
            return 0;
        }

        /// <summary>
        /// Checks if an AudioFloat with a key name exists from a script.
        /// </summary>
        /// <param name="aName">The key name of the AudioFloat.</param>
        /// <returns>If it exists.</returns>
        public bool ContainsFloat(string aName)
        {
            if (aFloats.Any (p => p.name == aName)) 
            {
                return true;
            } else 
            {
                return false;
            }
        }

        /// <summary>
        /// Adds an AudioFloat to the list of Floats on an AudioParameters script.
        /// </summary>
        public void AddFloat()
        {
            AudioFloat newFloat = new AudioFloat ();
            newFloat.name = "Audio Float";
            // Min, max and change rate are left at their defaults, which are copied to runtime
            // copies by Init.
            newFloat.value = 0;
            aFloats.Add (newFloat);
        }

        /// <summary>
        /// Removes an AudioFloat from the list of Floats on an AudioParameters script.
        /// </summary>
        /// <param name="aFloat">The AudioFloat to be removed.</param>
        public void RemoveFloat(AudioFloat aFloat)
        {
            aFloats.Remove (aFloat);
            if (manager != null) {
                manager.ParameterRemoved ();
            }
        }
    }
}
