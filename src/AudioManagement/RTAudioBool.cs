using UnityEngine;
using System;

namespace AudioManagement
{
    /// <summary>
    /// A watchable boolean. Every real change is announced to its listeners.
    /// </summary>
    [Serializable]
    public class RTAudioBool : MonoBehaviour
    {
        public string pName;

        bool _value;
        /// <summary>
        /// The main value on the RTAudioBool.
        /// </summary>
        public bool value {
            get { return this._value; }
            set {
                // Setting the same value again raises no event.
                if (value != this._value) {
                    this._value = value;
                    if (notifyPropertyChanged != null) {
                        notifyPropertyChanged(this._value);
                    }
                }
            }
        }

        /// <summary>
        /// The NotifyPropertyChanged event returning value.
        /// </summary>
        /// <param name="property"></param>
        public delegate void NotifyPropertyChanged(bool property);
        public event NotifyPropertyChanged notifyPropertyChanged;
    }
}
