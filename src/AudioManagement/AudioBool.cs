/*
 * Serializable named bool whose setter stores a new value and raises notifyPropertyChanged with it
 * only when it differs from the current one.
 */
using AudioManagement;

namespace AudioManagement {
	[System.Serializable]
	public class AudioBool {
		
		private bool _value;
		
		public delegate void NotifyPropertyChanged(bool property);
		public event NotifyPropertyChanged notifyPropertyChanged;
		public bool value {
			get {
				return _value;
			} 
			set {
				if(value != _value) {
					_value = value;
					if(notifyPropertyChanged != null) {
						notifyPropertyChanged(_value);
					}
				}
			}
		}
		
		public string name;
	}
}
