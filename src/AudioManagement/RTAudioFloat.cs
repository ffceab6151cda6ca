using UnityEngine;
using System.Collections;
using System;

namespace AudioManagement
{
    /// <summary>
    /// A watchable float kept within minValue..maxValue, which can optionally ramp toward new
    /// values at a fixed rate.
    /// </summary>
    [Serializable]
    public class RTAudioFloat : MonoBehaviour
    {
        public string pName;
        float _value = 1f;
        /// <summary>
        /// The main float value on the RTAudioFloat.
        /// </summary>
        public float value {
            get { return this._value; }
            set {
                // Clamps before comparing, so setting a value beyond a bound that is already held
                // raises no event.
                float val = Mathf.Clamp(value, this.minValue, this.maxValue);
                if (val != this._value) {
                    if (!ChangeValueOverTime) {
                        this._value = val;
                        if (notifyPropertyChanged != null) {
                            notifyPropertyChanged(this._value);
                        }
                    }
                    else {
                        if (Application.isPlaying) {
                            // During a ramp, a new set only moves the target. The running
                            // coroutine picks it up without restarting.
                            _toValue = val;
                            if (!changing) {
                                changeRoutine = StartCoroutine(ChangeValue());
                                changing = true;
                            }
                        }
                        else if (!Application.isPlaying) { this._value = val; }
                    }
                }
            }
        }
        /// <summary>
        /// The minimum float value allowed to be set to value.
        /// </summary>
        public float minValue;
        /// <summary>
        /// The maximum float value allowed to be set to value.
        /// </summary>
        public float maxValue = 1f;

        bool changing;
        Coroutine changeRoutine;
        /// <summary>
        /// Whether to change the value over time (true), or to change it immediately (false).
        /// </summary>
        public bool ChangeValueOverTime;
        float _toValue;
        /// <summary>
        /// The value to change per second if ChangeValueOverTime is true.
        /// </summary>
        public float valueChangePerSecond;

        /// <summary>
        /// Changes the current value instantly to a value
        /// </summary>
        /// <param name="f">The float value being changed to</param>
        public void SetImmediate(float f) {
            // Stops any ramp and sets the value without raising the change event.
            this.changing = false;
            if (this.changeRoutine != null) { StopCoroutine(this.changeRoutine); }
            _value = Mathf.Clamp(f, minValue, maxValue);
        }

        /// <summary>
        /// Disabling the object ends a running ramp, so the next value set starts a new one.
        /// </summary>
        void OnDisable() {
            changing = false;
        }

        /// <summary>
        /// Coroutine which changes the value over a period of time.
        /// </summary>
        IEnumerator ChangeValue() {
            // Moves by valueChangePerSecond × deltaTime each frame and snaps to the target on
            // overshoot. For example, at a rate of 2, going from 0 to 1 takes 0.5 s. A rate of 0
            // never arrives.
            while (this._value != this._toValue) {
                float timePassed = Time.deltaTime;
                float val = _value;
                if (val < _toValue) {
                    val += valueChangePerSecond * timePassed;
                    if (val > _toValue) {
                        val = _toValue;
                    }
                }
                else {
                    val -= valueChangePerSecond * timePassed;
                    if (val < _toValue) {
                        val = _toValue;
                    }
                }
                _value =  val;

                // Listeners are notified on every intermediate frame, not just when the target is
                // reached.
                if (notifyPropertyChanged != null) {
                    notifyPropertyChanged(this._value);
                }

                yield return null;
            }
            changing = false;
        }
        /// <summary>
        /// The NotifyPropertyChanged event returning value.
        /// </summary>
        /// <param name="property"></param>
        public delegate void NotifyPropertyChanged(float property);
        public event NotifyPropertyChanged notifyPropertyChanged;
    }
}
