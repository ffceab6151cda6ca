/*
 * Serializable named list of string states with a current index. Changing the index raises
 * notifyPropertyChanged with the new position, then notifyStateChanged with that state's string.
 * Assigning the same index raises neither.
 */
using UnityEngine;
using AudioManagement;
using System.Collections.Generic;

namespace AudioManagement {
	[System.Serializable]
	public class AudioEnum {
		
		private int _statePos;
		
		public delegate void NotifyStateChanged(string state);
		public event NotifyStateChanged notifyStateChanged;
		
		public delegate void NotifyPropertyChanged(int pos);
		public event NotifyPropertyChanged notifyPropertyChanged;
		
		public string name;
		public List<string> states;
		
		public int startingState = 0;

		public string tempState;
		public string state() {
			if(states[statePos] != null) {
				return states[statePos];
			}
			return string.Empty;
		}

		public int statePos {
			get {
				return _statePos;
			}
			
			set {
				if(value != _statePos) {
					_statePos = value;
					if(notifyPropertyChanged != null) {
						notifyPropertyChanged(_statePos);
					}
					
					if(notifyStateChanged != null) {
						notifyStateChanged(state());
					}
				}
			}
		}
		
		/// <summary>
		/// Matches by exact string and takes the first equal entry, so with duplicate names only
		/// the lower index is reachable. No match, or an empty list, leaves the position unchanged
		/// and logs a warning.
		/// </summary>
		public void SetState(string s) {
			if(states.Count != 0) {
				for(int i = 0; i < states.Count; i++) {
					if(states[i] == s) {
						statePos = i;
						return;
					}
				}
			} else {
				Debug.LogWarning("No States in Audio Enum");
				return;
			}
			Debug.LogWarning ("State " + s + " does not exist in " + name);
		}
	}
}
