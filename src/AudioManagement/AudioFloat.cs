/*
 * Serializable named float kept within [minValue, maxValue]. It either jumps to a new value at
 * once or, with ChangeValueOverTime set during play, ramps toward it through an enumerator added
 * to the manager's move list. Init must supply that manager before any ramp starts.
 */
using UnityEngine;
using System.Collections;
using AudioManagement;

namespace AudioManagement {
	[System.Serializable]
	public class AudioFloat {
		
		private float _value = 1;
		
		public delegate void NotifyPropertyChanged(float property);
		public event NotifyPropertyChanged notifyPropertyChanged;
		
		public string name;
		public float minValue;
		public float maxValue = 1;
		
		private IEnumerator e;
		private bool changing;
		public bool ChangeValueOverTime;
		private float _toValue;
		public float valueChangePerSecond;
		
		private AudioManager manager;
				
		public void Init(AudioManager m) {
			manager = m;
			changing = false;
		}
		
		public float value {
			get {
				return _value;
			} 
			
			set {
				float newValue = Mathf.Clamp(value, minValue, maxValue);
				if(newValue != _value) {
					if(!ChangeValueOverTime)  {
						_value = newValue;
						if(notifyPropertyChanged != null) {
							notifyPropertyChanged(_value);
						}
					} else {
						if(Application.isPlaying) {
							_toValue = newValue;
							if(!changing) {
								// Only one enumerator runs at a time. A new target set mid-ramp is
								// still reached, because ChangeValue rereads _toValue on each
								// step.
								e = ChangeValue();
								manager.move.Add(e);
								changing = true;
							}
						} else if(!Application.isPlaying) {
							_value = newValue;
						}
					}
				}
			}
		}
		
		public float ToValue {
			get {
				return _toValue;
			}
		}

		/// <summary>
		/// Cancels any running ramp and stores the clamped value without raising
		/// notifyPropertyChanged.
		/// </summary>
		public void SetImmediate(float f) {
			changing = false;
			manager.move.Remove(e);
			e = null;
			_value = Mathf.Clamp(f, minValue, maxValue);
		}
		
		private IEnumerator ChangeValue() {
			while(_value != _toValue) {
				float timePassed = Time.deltaTime;
								
				float val = _value;
				
				if(val < _toValue) {
					// Example: at rate 0.5 and deltaTime 0.1, a value of 0.2 heading to 1 becomes
					// 0.25 on this step. Any overshoot is clamped to the target.
					val += valueChangePerSecond * timePassed;
					
					if(val > _toValue) {
						val = _toValue;
					}
				} else {
					val -= valueChangePerSecond * timePassed;
					
					
					if(val < _toValue) {
						val = _toValue;
					}
				}	
				
				_value = val;
				if(notifyPropertyChanged != null) {
					notifyPropertyChanged(_value);
				}
				yield return null;	
			}
			changing = false;
			manager.move.Remove(e);
			e = null;
		}
	}
}
