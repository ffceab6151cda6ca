using UnityEngine;
using System.Collections.Generic;
using System;

namespace AudioManagement
{
    /// <summary>
    /// A watchable named state chosen by index into states.
    /// </summary>
    [Serializable]
    public class RTAudioEnum : MonoBehaviour
    {
        public string pName;
        /// <summary>
        /// All the states available.
        /// </summary>
        public List<string> states;

        int _statePos;
        /// <summary>
        /// The main integer (statePos) on the RTAudioEnum, which is the position of the current state in the (states) List.
        /// </summary>
        public int statePos {
            get { return _statePos; }
            set {
                // Both events fire only when the index changes: first with the index, then with
                // the state name.
                if (value != this._statePos) {
                    this._statePos = value;
                    if (notifyPropertyChanged != null) {
                        notifyPropertyChanged(this._statePos);
                    }
                    if (notifyStateChanged != null) {
                        notifyStateChanged(this.state());
                    }
                }
            }
        }
        /// <summary>
        /// The starting state. Useful for refreshing current state to starting state.
        /// </summary>
        public int startingState;

        /// <summary>
        /// Temporary state when changing the state with the Inspector.
        /// </summary>
        public string tempState;

        /// <summary>
        /// Goes to string state based the the integer (statePos).
        /// </summary>
        /// <returns>Returns the current (state) of the (statePos)</returns>
        public string state() {
            // The index is not range-checked. A statePos outside states throws here and inside the
            // statePos setter's event.
            if (states[statePos] != null) {
                return states[statePos];
            }
            return string.Empty;
        }

        /// <summary>
        /// The NotifyPropertyChanged event returning statePos.
        /// </summary>
        /// <param name="pos">The current (statePos)</param>
        public delegate void NotifyPropertyChanged(int pos);
        public event NotifyPropertyChanged notifyPropertyChanged;

        /// <summary>
        /// The NotifyStateChanged event returning the current state.
        /// </summary>
        /// <param name="state">The current state</param>
        public delegate void NotifyStateChanged(string state);
        public event NotifyStateChanged notifyStateChanged;

        /// <summary>
        /// Sets the current state by using a string value.
        /// </summary>
        /// <param name="s">The current state in string value.</param>
        public void SetState(string s) {
            // Picks the first matching entry, so with duplicate names the later ones can never be
            // selected by name.
            if (states.Count != 0) {
                for (int pos = 0; pos < states.Count; pos++) {
                    if (states[pos] == s) {
                        statePos = pos;
                        return;
                    }
                }
            }
            else { Debug.LogWarning("No States in Audio Enum"); return; }
            Debug.LogWarning("State " + s + " does not exist in " + this.name);
        }
    }
}
