/*
 * Keeps a registry of sound groups, playlists, dialogue actors, events and volume buses, and
 * exposes them through static methods that look things up by name. Awake makes the first manager
 * the shared Instance; a later manager passes its groups on through SyncManagers and destroys
 * itself. In play mode, Awake builds the name dictionaries from the inspector lists in this order:
 * buses, then groups, actors, playlists and events, and then applies saved bus settings. Playing a
 * sound clones a registered template group and files the clone in a per-bus list. Stop, pause,
 * mute and pitch calls then reach clones by matching groupName in that list, and buses chain their
 * volumes through sendBus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;
using AudioManagement;
using AudioManagement.BeatTracking;

namespace AudioManagement
{
	/// <summary>
	/// Because of ExecuteInEditMode, Awake also runs in the editor. There it sets Instance and
	/// links the parameter asset, but the Application.isPlaying guard skips every dictionary and
	/// bus setup step, so name lookups find nothing outside play mode.
	/// </summary>
	[ExecuteInEditMode]
	public class AudioManager : MonoBehaviour
	{
		/// <summary>
		/// Four parameterless callback types, one for each beat notification. specificBeats is also
		/// the type stored in beatList for callbacks tied to a particular beat number.
		/// </summary>
		public delegate
		void macroBeats ();

		public delegate
		void microBeats ();

		public delegate
		void allBeats ();

		public delegate
		void specificBeats ();

		/// <summary>
		/// Serializable so the inspector can hold buses inside Busses. A bus's effective level is
		/// its own adjusted level multiplied by every bus up its sendBus chain.
		/// </summary>
		[System.Serializable]
		public class Bus
		{
			public string busName;
			public bool mute;
			public float busVolume = 1;
			/// <summary>
			/// Holds busVolume, or 0 when muted, as last computed by AdjustVolume. Volume reads
			/// this field rather than busVolume, so a change to busVolume or mute has no effect
			/// until AdjustVolume runs again.
			/// </summary>
			float adjustedVolume = 1;
			public AudioMixerGroup mixerGroup;

			/// <summary>
			/// Set by Awake and AddBus. FindSend and availableSendBusses dereference it, so both
			/// need it assigned first.
			/// </summary>
			public AudioManager manager;

			/// <summary>
			/// Parent bus whose level multiplies into this one. sendName keeps the link by name so
			/// that FindSend can restore the reference at startup.
			/// </summary>
			public Bus sendBus;

			public string sendName;

			public int sendBusIndex;

			public bool foldout;

			public bool sendBusSet ()
			{
				if (sendBus != null)
					return true;
				return false;
			}

			/// <summary>
			/// Resolves sendBus from sendName only when no reference is held yet. List.Find returns
			/// null when no bus carries that name, which leaves the bus unlinked instead of
			/// failing.
			/// </summary>
			public void FindSend ()
			{
				if (sendBus == null && sendName != string.Empty)
					sendBus = manager.Busses.Find (p => p.busName == sendName);
			}

			/// <summary>
			/// Recurses up the send chain. Example: bus A with level 0.5 sends to bus B with level
			/// 0.8, so A.Volume() is 0.5 × 0.8 = 0.4. Muting B sets B's adjusted level to 0, so A
			/// also returns 0. The recursion ends because SetSendBus refuses links that would form
			/// a loop.
			/// </summary>
			public float Volume ()
			{
				if (sendBus != null) {
					return adjustedVolume * sendBus.Volume ();
				} else {
					return adjustedVolume;
				}
			}

			/// <summary>
			/// Returns false when linking to bus would close a loop. That happens when bus is this
			/// bus, or when walking up bus's chain reaches this bus. Example: A already sends to B,
			/// and B.canSetSendBus(A) is called. A is not B, but A.sendBus is B, so the result is
			/// false. The walk stops with true once a bus in the chain has no sendBus.
			/// </summary>
			public bool canSetSendBus (Bus bus)
			{
				Bus testBus = this;
				Bus checkBus = bus;
				bool checker = true;
				bool potential = false;
				while (checker) {
					if (bus == testBus || checkBus.sendBus == testBus) {
						checker = false;
						potential = true;
					} else if (checkBus.sendBus == null) {
						checker = false;	
					} else {
						checkBus = checkBus.sendBus;
					}
				}
				return !potential;
			}

			/// <summary>
			/// Lists, in Busses order, the names of buses this one may send to. This bus and any
			/// bus whose chain already leads back here are left out.
			/// </summary>
			public string[] availableSendBusses ()
			{
				List<string> temp = new List<string> ();
				foreach (Bus b in manager.Busses) {
					if (canSetSendBus (b)) {
						temp.Add (b.busName);
					}
				}
				return temp.ToArray ();
			}

			/// <summary>
			/// A bus that would create a loop is ignored without any message. sendName is updated
			/// together with sendBus so the link survives a later FindSend.
			/// </summary>
			public void SetSendBus (Bus bus)
			{
				if (canSetSendBus (bus)) {
					sendBus = bus;
					sendName = sendBus.busName;
				}
			}

			/// <summary>
			/// Follows the send chain to its root bus and adopts the root's mixer group when the
			/// root has one. Example: with A sending to B and B sending to C, both A and B take C's
			/// group. A bus with no send keeps its own mixerGroup.
			/// </summary>
			public void FindMixerGroup ()
			{
				if (sendBus != null) {
					Bus checkBus = sendBus;
					bool checker = true;
					while (checker) {
						if (checkBus.sendBus != null) {
							checkBus = checkBus.sendBus;
						} else {
							checker = false;
						}
					}
					if (checkBus.mixerGroup != null) {
						mixerGroup = checkBus.mixerGroup;
					}
				}
			}

			/// <summary>
			/// PlayerPrefs keys are built from the bus name, so a bus "Music" uses "AMMusicMute"
			/// and "AMMusicVolume". Renaming a bus therefore loses access to its saved values.
			/// </summary>
			public string mutePref ()
			{
				return "AM" + busName + "Mute";
			}

			public string volumePref ()
			{
				return "AM" + busName + "Volume";
			}

			/// <summary>
			/// Muting only zeroes adjustedVolume and leaves busVolume alone, so unmuting restores
			/// the earlier level. The call goes through the static Instance rather than the manager
			/// field. In play mode it needs busName to be registered, because UpdateBus indexes the
			/// per-bus dictionaries by that name.
			/// </summary>
			public void AdjustVolume ()
			{
				if (!mute) {
					adjustedVolume = busVolume;
				} else {
					adjustedVolume = 0;
				}
				// Pushes the new level to every sound, playlist and actor on this bus and on the
				// buses that send into it.
				Instance.UpdateBus (busName);
			}
		}

		/// <summary>
		/// The first manager whose Awake runs. Every static method below dereferences it without a
		/// null check, so they all need a manager to have woken first.
		/// </summary>
		public static AudioManager Instance;

		/// <summary>
		/// When set, Awake keeps the manager across scene loads in play mode.
		/// </summary>
		public bool MakeSingleton;

		public static Transform trans;

		/// <summary>
		/// MoveParams advances each enumerator in this list once per frame and ignores the result
		/// of MoveNext. A finished enumerator therefore stays in the list until something removes
		/// it.
		/// </summary>
		public List<IEnumerator> move = new List<IEnumerator>();

		public AudioParameters aParams;

		/// <summary>
		/// Master level in the range 0 to 1 when set through ChangeMasterVolume. Awake may replace
		/// the inspector value with a saved one.
		/// </summary>
		public float MasterVolume = 1;
		public bool MasterMute;
		/// <summary>
		/// Gates every PlayerPrefs read and write in this class, both in Awake and in the setPref
		/// branches.
		/// </summary>
		public bool createPlayerPrefs;

		public BeatTracker beatTracker;

		/// <summary>
		/// When set, name lookups that miss skip the error log. The calls still do nothing, or
		/// return their default value.
		/// </summary>
		public bool ignoreMissing;

		public bool logEvents;

		/// <summary>
		/// These inspector lists are the editable data. Awake copies them into the name
		/// dictionaries below, and the editor-side Add/Remove methods keep them current.
		/// </summary>
		public List<AudioGroup> audioGroups = new List<AudioGroup>();
		public List<Bus> Busses = new List<Bus>();
		public List<Playlist> playlists = new List<Playlist>();
		public List<ActorGroup> actors = new List<ActorGroup>();
		public List<AudioEvent> events = new List<AudioEvent>();
			

		/// <summary>
		/// Filled only by Awake in play mode. Entries with duplicate names are left out, so each
		/// name maps to the first list entry that used it.
		/// </summary>
		public Dictionary<string, AudioEvent> eventNames = new Dictionary<string, AudioEvent>();
		public Dictionary<string, ActorGroup> actorNames = new Dictionary<string, ActorGroup>();
		public Dictionary<string, Playlist> playlistNames = new Dictionary<string, Playlist>();
		public Dictionary<string, AudioGroup> soundGroups = new Dictionary<string, AudioGroup>();
		/// <summary>
		/// Holds a default "_None" bus plus each named bus from Busses. A bus named "_None" in the
		/// inspector is rejected by Awake.
		/// </summary>
		public Dictionary<string, Bus> busses = new Dictionary<string, Bus>();

		string mutePref = "AMMasterMute";
		string volumePref = "AMMasterVolume";

		/// <summary>
		/// Per-bus lists of live clones and actor instances, keyed by bus name. Awake adds a
		/// "_None" key to all three dictionaries, but adds a key for each named bus only to
		/// playingSounds and actorBusses.
		/// </summary>
		public Dictionary<string, List<AudioGroup>> playingSounds = new Dictionary<string, List<AudioGroup>> ();
		public Dictionary<string, List<Playlist>> playlistBusses = new Dictionary<string, List<Playlist>> ();
		public Dictionary<string, List<ActorGroup>> actorBusses = new Dictionary<string, List<ActorGroup>> ();


		public List<bool> audioGroupFoldouts = new List<bool> ();
		public List<bool> actorFoldouts = new List<bool> ();
		public List<bool> playlistFoldouts = new List<bool> ();

		/// <summary>
		/// While these flags are false, PlaylistList and GroupList rebuild their arrays on every
		/// call. Once a flag is true, the matching method returns the stored array as it stands,
		/// which is null if it was never built.
		/// </summary>
		public bool populatedPL;
		public bool populatedGL;
		string[] PL;
		string[] GL;

		public bool playStereoInEditor = true;
		/// <summary>
		/// One entry per subscription. A callback subscribed for three beats therefore appears
		/// three times, once with each beat number.
		/// </summary>
		private List<beatDel> beatList = new List<beatDel>();

		private class beatDel {
			public int beat;
			public specificBeats del;
		}

		/// <summary>
		/// The Subscribe methods add to these events, and the Hit methods raise them.
		/// </summary>
		private event macroBeats MacroBeats;
		private event microBeats MicroBeats;
		private event allBeats AllBeats;
		private event specificBeats SpecificBeats;

		/// <summary>
		/// Static helpers let callers subscribe without holding a manager reference. They
		/// dereference Instance.
		/// </summary>
		public static void SubscribeToMacroBeats (macroBeats call)
		{
			Instance.MacroBeats += call;
		}

		public static void SubscribeToMicroBeats (microBeats call)
		{
			Instance.MicroBeats += call;
		}

		public static void SubscribeToAllBeats (allBeats call)
		{
			Instance.AllBeats += call;
		}

		/// <summary>
		/// Subscribing the same callback and beat twice stores two entries, so that callback runs
		/// twice on that beat.
		/// </summary>
		public static void SubscribeToSpecificBeats (specificBeats call, int beat)
		{
			beatDel temp = new beatDel ();
			temp.del = call;
			temp.beat = beat;
			Instance.beatList.Add (temp);
		}

		public static void SubscribeToSpecificBeats (specificBeats call, int[] beats)
		{
			foreach (int i in beats) {
				beatDel temp = new beatDel ();
				temp.del = call;
				temp.beat = i;
				Instance.beatList.Add (temp);
			}
		}

		/// <summary>
		/// A field-like event with no subscribers is null, and invoking it would throw. The same
		/// guard appears in each Hit method.
		/// </summary>
		public void MacroBeatsHit ()
		{
			if (MacroBeats != null) {
				MacroBeats ();	
			}
		}

		public void MicroBeatsHit ()
		{
			if (MicroBeats != null) {
				MicroBeats ();	
			}
		}

		public void AllBeatsHit ()
		{
			if (AllBeats != null) {
				AllBeats ();	
			}
		}

		/// <summary>
		/// Builds a temporary multicast delegate. Each callback registered for this beat is added
		/// to SpecificBeats, the event is invoked once, and the same delegates are then removed so
		/// the event is empty before the next beat. Example: beatList holds (1,f), (3,g) and (1,h).
		/// On beat 1, f and h run in list order and g does not.
		/// </summary>
		public void SpecificBeatsHit (int beat)
		{
			if (beatList.Count != 0) {
				List<specificBeats> delList = new List<specificBeats> ();
				foreach (beatDel i in beatList) {
					if (i.beat == beat) {
						SpecificBeats += i.del;
						delList.Add (i.del);
					}
				}
				if (SpecificBeats != null) {
					SpecificBeats ();
				}
				foreach (var j in delList) {
					SpecificBeats -= j;
				}
			}
		}

		/// <summary>
		/// Without a beat tracker, returns 0.
		/// </summary>
		public static float GetDistanceToBeat ()
		{
			if (Instance.beatTracker != null) {
				return Instance.beatTracker.DistanceToBeat ();
			}
			return 0;
		}

		//aParamFunctions
		public static void SetEnumParameter (string aName, string state)
		{
			// Every parameter wrapper from here to GetFloatParameter first checks aParams. With no
			// parameter asset, setters do nothing and getters return an empty string, 0 or false.
			if (Instance.aParams != null) {
				Instance.aParams.SetState (aName, state);
			}
		}

		/// <summary>
		/// This overload selects the state by its index instead of by its name.
		/// </summary>
		public static void SetEnumParameter (string aName, int state)
		{
			if (Instance.aParams != null) {
				Instance.aParams.SetState (aName, state);
			}
		}

		public static void SetEnumParameterImmediate (string aName, string state)
		{
			if (Instance.aParams != null) {
				Instance.aParams.SetStateImmediate (aName, state);
			}
		}

		public static void SetEnumParameterImmediate (string aName, int state)
		{
			if (Instance.aParams != null) {
				Instance.aParams.SetStateImmediate (aName, state);
			}
		}

		public static string GetEnumParameter (string aName)
		{
			if (Instance.aParams != null) {
				return Instance.aParams.GetState (aName);
			}
			return string.Empty;
		}

		public static int GetEnumParameterCurrentIndex(string aName) {
			if (Instance.aParams != null) {
				return Instance.aParams.GetStateIndex (aName);
			}
			return 0;
		}

		public static void SetBoolParameter (string aName, bool value)
		{
			if (Instance.aParams != null) {
				Instance.aParams.SetBool (aName, value);
			}
		}

		public static void SetBoolParameterImmediate (string aName, bool value)
		{
			if (Instance.aParams != null) {
				Instance.aParams.SetBoolImmediate (aName, value);
			}
		}

		public static bool GetBoolParameter (string aName)
		{
			if (Instance.aParams != null) {
				return Instance.aParams.GetBool (aName);
			}
			return false;
		}

		public static void SetFloatParameter (string aName, float value)
		{
			if (Instance.aParams != null) {
				Instance.aParams.SetFloat (aName, value);
			}
		}

		public static void SetFloatParameterImmediate (string aName, float value)
		{
			if (Instance.aParams != null) {
				Instance.aParams.SetFloatImmediate (aName, value);
			}
		}

		public static float GetFloatParameter (string aName)
		{
			if (Instance.aParams != null) {
				return Instance.aParams.GetFloat (aName);
			}
			return 0;
		}

		/// <summary>
		/// Asks every template group and playlist to recheck its parameter effects. Awake calls
		/// this in both editor and play mode after linking the asset.
		/// </summary>
		public void ParameterRemoved ()
		{
			if (audioGroups.Count != 0) {
				for (int i = 0; i < audioGroups.Count; i++) {
					audioGroups [i].CheckParamEffects ();
				}
			}
			if (playlists.Count != 0) {
				for (int i = 0; i < playlists.Count; i++) {
					playlists [i].CheckParamEffects ();
				}
			}
		}

		/// <summary>
		/// Refreshes only the pitch, volume or spatial-blend bindings whose parameterName matches.
		/// It walks template groups and playlists. Live clones are not reached, because the play
		/// methods null out their bindings.
		/// </summary>
		public void ParameterChangeImmediate (string aName)
		{
			if (audioGroups.Count != 0) {
				for (int i = 0; i < audioGroups.Count; i++) {
					if (audioGroups [i].pitchParam != null && audioGroups[i].pitchParam.parameterName == aName) {
						audioGroups [i].pitchParam.UpdateImmediate ();
					}
					if (audioGroups [i].volumeParam != null && audioGroups[i].volumeParam.parameterName == aName) {
						audioGroups [i].volumeParam.UpdateImmediate ();
					}
					if (audioGroups [i].spatialBlendParam != null && audioGroups[i].spatialBlendParam.parameterName == aName) {
						audioGroups [i].spatialBlendParam.UpdateImmediate ();
					}
				}

			}
			if (playlists.Count != 0) {
				for (int i = 0; i < playlists.Count; i++) {
					if (playlists [i].pitchParam != null && playlists[i].pitchParam.parameterName == aName) {
						playlists [i].pitchParam.UpdateImmediate ();
					}
					if (playlists [i].volumeParam != null && playlists[i].volumeParam.parameterName == aName) {
						playlists [i].volumeParam.UpdateImmediate ();
					}
					if (playlists [i].spatialBlendParam != null && playlists[i].spatialBlendParam.parameterName == aName) {
						playlists [i].spatialBlendParam.UpdateImmediate ();
					}
				}
			}
		}

		public void GetAudioParams ()
		{
			// Resources.Load returns null when no asset named "AudioParams" exists or the asset is
			// a different type. In that case aParams stays null and the parameter wrappers do
			// nothing.
			if (aParams == null && Resources.Load ("AudioParams") as AudioParameters != null) {
				aParams = Resources.Load ("AudioParams") as AudioParameters;
			}
		}

		// Use this for initialization
		void Awake ()
		{
			// Runs when a manager already exists. This duplicate passes its own groups, playlists
			// and actors through LoadToManager and then destroys its GameObject without
			// registering anything.
			if (Instance != null) {
				if (Instance.logEvents) {
					Debug.Log ("Syncing manager instances");
				}
				SyncManagers ();
				if (Instance.logEvents) {
					Debug.Log ("Managers synced, getting rid of extra manager");
				}
				Destroy (gameObject);
			} else {
				// From here on, the static methods route to this manager.
				Instance = this;

				if (aParams == null) {
					GetAudioParams ();
				}

				// With no asset assigned and none in Resources, the parameter calls answer empty.
				if (aParams != null) {
					aParams.manager = this;
				}
				// Runs after aParams is linked, so groups and playlists check their effects
				// against the current asset.
				ParameterRemoved ();

				// The rest of Awake builds runtime state and is skipped in the editor.
				if (Application.isPlaying) {
			
					if (MakeSingleton) {
						DontDestroyOnLoad (gameObject);
					}
					if (aParams != null) {
						aParams.Init ();
					}
					// MoveParams loops forever and lives as long as this component.
					StartCoroutine (MoveParams ());
					// "_None" is a fresh bus at level 1 that never enters Busses. Groups and
					// actors with an empty Bus are filed under it, and loops that walk Busses do
					// not visit it.
					busses.Add ("_None", new Bus ());
					playingSounds.Add ("_None", new List<AudioGroup> ());
					actorBusses.Add ("_None", new List<ActorGroup> ());
					playlistBusses.Add ("_None", new List<Playlist> ());
					// On the first run, the inspector's master mute and volume are written to
					// PlayerPrefs. On later runs the saved values replace them. Any non-zero saved
					// mute value counts as muted.
					if (createPlayerPrefs) {
						if (!PlayerPrefs.HasKey (mutePref)) {
							if (!MasterMute) {
								PlayerPrefs.SetInt (mutePref, 0);
							} else {
								PlayerPrefs.SetInt (mutePref, 1);
							}
						} else {
							if (PlayerPrefs.GetInt (mutePref) == 0) {
								MasterMute = false;
							} else {
								MasterMute = true;
							}
						}

						if (!PlayerPrefs.HasKey (volumePref)) {
							PlayerPrefs.SetFloat (volumePref, MasterVolume);
						} else {
							MasterVolume = PlayerPrefs.GetFloat (volumePref);
						}
					}
					// Buses and their per-bus lists are registered before any group initialises, so
					// the groups can look up their bus. Dictionary.Add throws if two buses share a name.
					foreach (Bus i in Busses) {
						// A bus named "_None" is logged and left out of the dictionaries. Its
						// loop-two lookup busses["_None"] then lands on the default bus.
						if (i.busName == "_None") {
							Debug.LogError ("Can't use bus name '_None'");
						} else {
							busses.Add (i.busName, i);
							playingSounds.Add (i.busName, new List<AudioGroup> ());
							actorBusses.Add (i.busName, new List<ActorGroup> ());
							i.manager = this;
							i.FindSend ();
						}
					}
					// cnt also increases for skipped duplicates, so indexPosition matches each
					// group's position in audioGroups. Example: groups [A, A, B] give the first A
					// index 0, the second A only a log entry, and B index 2.
					int cnt = 0;
					foreach (AudioGroup i in audioGroups) {
						if (soundGroups.ContainsKey (i.groupName)) {
							Debug.LogError ("Multiple AudioGroups with name '" + i.groupName + "' exist under the AudioManager");
							cnt++;
						} else {
							i.SetIsUnderManager ();
							// An empty Bus is mapped to "_None" before Init. A Bus naming no
							// registered bus is not caught here; later lookups into playingSounds
							// with that name throw KeyNotFoundException.
							if (i.Bus == string.Empty) {
								i.Bus = "_None";
							}
							soundGroups.Add (i.groupName, i);
							soundGroups [i.groupName].indexPosition = cnt;
							i.Init ();
							cnt++;
						}
					}
					// Duplicate actor names are logged and skipped. Actors get no index position.
					foreach (ActorGroup i in actors) {
						if (actorNames.ContainsKey (i.actorName)) {
							Debug.LogError ("Multiple Dialogue Actors with name '" + i.actorName + "' exist under the Audio Manager");
						} else {
							i.SetIsUnderManager ();
							i.manager = this;
							if (i.Bus == string.Empty) {
								i.Bus = "_None";
							}
							actorNames.Add (i.actorName, i);
							i.Init ();
						}
					}
					foreach (Playlist i in playlists) {
						if (playlistNames.ContainsKey (i.playlistName)) {
							Debug.LogError ("Multiple Playlists with name '" + i.playlistName + "' exist under the AudioManager");
						} else {
							i.SetIsUnderManager ();
							if (i.Bus == string.Empty) {
								i.Bus = "_None";
							}
							i.manager = this;
							playlistNames.Add (i.playlistName, i);
							i.Init ();
						}
					}
					// Events have no bus. Only their names are registered before Init.
					foreach (AudioEvent i in events) {
						if (eventNames.ContainsKey (i.eventName)) {
							Debug.LogError ("Multiple Events with name '" + i.eventName + "' exist under the AudioManager");
						} else {
							eventNames.Add (i.eventName, i);
							i.Init ();
						}
					}
					// Saved mute and volume replace the inspector values before AdjustVolume applies
					// them.
					foreach (Bus i in Busses) {
						// This check, together with the dictionary lookup below, keeps a bus named
						// "_None" from reading or writing prefs under that name.
						if (i.busName != "_None") {
							if (createPlayerPrefs) {
								if (PlayerPrefs.HasKey (i.mutePref ())) {
									if (PlayerPrefs.GetInt (i.mutePref ()) == 0) {
										i.mute = false;
									} else {
										i.mute = true;
									}
								} else {
									if (i.mute) {
										PlayerPrefs.SetInt (i.mutePref (), 1);
									} else {
										PlayerPrefs.SetInt (i.mutePref (), 0);
									}
								}
								if (PlayerPrefs.HasKey (i.volumePref ())) {
									i.busVolume = PlayerPrefs.GetFloat (i.volumePref ());
								} else {
									PlayerPrefs.SetFloat (i.volumePref (), i.busVolume);
								}
							}

						}
						// Runs after every group, actor and playlist has been initialised, because
						// AdjustVolume calls UpdateBus, which walks them. FindMixerGroup can
						// follow full chains because the first bus loop already ran FindSend on
						// every bus.
						busses [i.busName].AdjustVolume ();
						busses [i.busName].FindMixerGroup ();
					}
					// One of these two always runs, so any per-group or per-playlist mute set in
					// the inspector is replaced by the master mute state at start.
					if (MasterMute) {
						MuteEverything ();
					} else {
						UnmuteEverything ();
					}

					if (logEvents) {
						Debug.Log ("Audio Manager Initialized");
					}
				}
			}	 
		}

		public void SyncManagers ()
		{
			// Runs on the manager about to be destroyed. Each of its groups, playlists and actors
			// is asked to LoadToManager.
			foreach (AudioGroup i in audioGroups) {
				i.LoadToManager ();
			}
			foreach (Playlist i in playlists) {
				i.LoadToManager ();
			}
			foreach (ActorGroup i in actors) {
				i.LoadToManager ();
			}
		}

		/// <summary>
		/// Steps each queued enumerator once per frame. yield return null resumes this loop on the
		/// next frame.
		/// </summary>
		IEnumerator MoveParams() {
			while (true) {
				if (move.Count != 0) {
					for (int i = 0; i < move.Count; i++) {
						move[i].MoveNext ();
					}
				}
				yield return null;
			}
		}

		/// <summary>
		/// busName must be a key in both playingSounds and actorBusses, or the indexer throws.
		/// Playlists are matched by name because they are not kept in per-bus lists. Buses that
		/// send into this one are updated too.
		/// </summary>
		public void UpdateBus (string busName)
		{
			// Example: bus A sends to bus B, and ChangeBusVolume("B", x) calls UpdateBus("B"). B's
			// own clones, playlists and actors are updated first, and then the last loop calls
			// UpdateBus("A").
			foreach (AudioGroup i in playingSounds[busName]) {
				i.AdjustVolume ();
			}
			// Playlists are pushed the bus's chained Volume through busVolume before AdjustVolume.
			// For group clones and actors this method only calls AdjustVolume.
			foreach (Playlist i in playlists) {
				if (i.Bus == busName) {
					i.busVolume = busses [busName].Volume ();
					i.AdjustVolume ();
				}
			}
			foreach (ActorGroup i in actorBusses[busName]) {
				i.AdjustVolume ();
			}
			foreach (Bus i in Busses) {
				// The busses indexer throws when busName is not registered. Recursion ends because
				// SetSendBus never allows send loops.
				if (i.sendBus == busses [busName]) {
					UpdateBus (i.busName);
				}
			}
		}

		/// <summary>
		/// Changes one clip's volume on each live clone of the group on the group's bus. The
		/// template is untouched, and clipPosition must be a valid index into every clone's sounds.
		/// </summary>
		public void UpdateClipVolume(AudioGroup group, int clipPosition, float volume) {
			foreach (AudioGroup i in playingSounds[group.Bus]) {
				if (i.groupName == group.groupName) {
					i.sounds [clipPosition].volume = volume;
				}
			}
		}
	  
		public static void ChangeMasterVolume (float volume, bool setPref = false)
		{
			// Clamps to 0..1 and then re-adjusts the clones and actors on each bus in Busses, plus
			// every playlist. The level is saved only when both setPref and createPlayerPrefs are
			// true.
			Instance.MasterVolume = Mathf.Clamp01 (volume);
			foreach (Bus i in Instance.Busses) {
				foreach (AudioGroup j in Instance.playingSounds[i.busName]) {
					j.AdjustVolume ();
				}
				foreach (ActorGroup j in Instance.actorBusses[i.busName]) {
					j.AdjustVolume ();
				}
			}
			foreach (Playlist i in Instance.playlists) {
				i.AdjustVolume ();
			}
			if (setPref && Instance.createPlayerPrefs) {
				PlayerPrefs.SetFloat (Instance.volumePref, Instance.MasterVolume);
			}
		}

		public static float GetMasterVolume ()
		{
			return Instance.MasterVolume;
		}

		public static bool GetMasterMute ()
		{
			return Instance.MasterMute;
		}

		public static void PauseEverything ()
		{
			// Walks every per-bus list, "_None" included, and then every playlist. Dialogue actor
			// instances are not paused. Resume and Stop follow the same pattern.
			foreach (List<AudioGroup> i in Instance.playingSounds.Values) {
				foreach (AudioGroup j in i) {
					j.PauseSound ();
				}
			}
			foreach (Playlist i in Instance.playlists) {
				i.PausePlaylist ();
			}
		}

		public static void ResumeEverything ()
		{
			foreach (List<AudioGroup> i in Instance.playingSounds.Values) {
				foreach (AudioGroup j in i) {
					j.ResumeSound ();
				}
			}
			foreach (Playlist i in Instance.playlists) {
				i.ResumePlaylist ();
			}
		}

		public static void StopEverything ()
		{
			foreach (List<AudioGroup> i in Instance.playingSounds.Values) {
				foreach (AudioGroup j in i) {
					j.Stop ();
				}
			}
			foreach (Playlist i in Instance.playlists) {
				i.StopPlaylist ();
			}
		}

		/// <summary>
		/// Each group is muted by name, so the registered template and its live clones change
		/// together. MasterMute is set after the loops, and the saved value uses 1 for muted.
		/// </summary>
		public static void MuteEverything (bool setPref = false)
		{
			foreach (AudioGroup i in Instance.audioGroups) {
				MuteAudioGroup (i.groupName);
			}
			foreach (Playlist i in Instance.playlists) {
				i.mute = true;
				i.AdjustVolume ();
			}
			Instance.MasterMute = true;
			if (setPref && Instance.createPlayerPrefs) {
				PlayerPrefs.SetInt (Instance.mutePref, 1);
			}
		}

		/// <summary>
		/// Mirror of MuteEverything. It clears every group and playlist mute flag, including mutes
		/// set individually.
		/// </summary>
		public static void UnmuteEverything (bool setPref = false)
		{
			foreach (AudioGroup i in Instance.audioGroups) {
				UnmuteAudioGroup (i.groupName);
			}
			foreach (Playlist i in Instance.playlists) {
				i.mute = false;
				i.AdjustVolume ();
			}
			Instance.MasterMute = false;
			if (setPref && Instance.createPlayerPrefs) {
				PlayerPrefs.SetInt (Instance.mutePref, 0);
			}
		}

		/// <summary>
		/// Plays a clone placed at the manager and parented to it. When limitInstances is on and
		/// maxInstances is already met, nothing happens and nothing is logged. Example: with
		/// maxInstances 3 and three clones live, a fourth call is dropped; with maxInstances 0
		/// every call is dropped.
		/// </summary>
		public static void PlaySoundOnManager (string groupName)
		{
			bool shouldPlaySound = true;
			if (Instance.soundGroups.ContainsKey (groupName)) {
				if (Instance.soundGroups [groupName].limitInstances && Instance.soundGroups [groupName].maxInstances <= Instance.numberSourcesPlaying (Instance.soundGroups [groupName])) {
					shouldPlaySound = false;
				}
				if (shouldPlaySound) {
					AudioGroup temp = Instance.soundGroups [groupName];
					// Instantiate copies the template's component values. The clone is then marked
					// as not under the manager, so it is not treated as a registered template.
					GameObject newAudioGroup = Instantiate (Instance.soundGroups [groupName].gameObject);
					newAudioGroup.transform.position = Instance.gameObject.transform.position;
					newAudioGroup.transform.parent = Instance.gameObject.transform;
					if (temp.Bus == string.Empty) {
						temp.Bus = "_None";
					}
					AudioGroup temp2 = newAudioGroup.GetComponent<AudioGroup> ();
					temp2.SetIsNotUnderManager ();
					// Clones drop their parameter bindings, so parameter changes reach templates
					// and playlists but not sounds that are already playing.
					temp2.pitchParam = null;
					temp2.spatialBlendParam = null;
					temp2.volumeParam = null;
					temp2.Play (groupName);
					// Filing the clone under its bus lets stop, pause, mute and volume calls find
					// it by name. RemoveFromPlaying takes it out again.
					Instance.playingSounds [temp2.Bus].Add (temp2);
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Same as the overload above, but the callback is attached only to the new clone, never to
		/// the template.
		/// </summary>
		public static void PlaySoundOnManager (string groupName, AudioGroup.CallBack callBack) {
			bool shouldPlaySound = true;
			if (Instance.soundGroups.ContainsKey (groupName)) {
				if (Instance.soundGroups [groupName].limitInstances && Instance.soundGroups [groupName].maxInstances <= Instance.numberSourcesPlaying (Instance.soundGroups [groupName])) {
					shouldPlaySound = false;
				}
				if (shouldPlaySound) {
					AudioGroup temp = Instance.soundGroups [groupName];
					GameObject newAudioGroup = Instantiate (Instance.soundGroups [groupName].gameObject);
					newAudioGroup.transform.position = Instance.gameObject.transform.position;
					newAudioGroup.transform.parent = Instance.gameObject.transform;
					if (temp.Bus == string.Empty) {
						temp.Bus = "_None";
					}
					AudioGroup temp2 = newAudioGroup.GetComponent<AudioGroup> ();
					temp2.SetIsNotUnderManager ();
					if (callBack != null) {
						temp2.callBack += callBack;
					}
					temp2.pitchParam = null;
					temp2.spatialBlendParam = null;
					temp2.volumeParam = null;
					temp2.Play (groupName);
					Instance.playingSounds [temp2.Bus].Add (temp2);
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// With a transform, the clone starts at its position and, when attachToTransform is true,
		/// becomes its child and moves with it. With null, the clone keeps the position copied from
		/// the template and has no parent.
		/// </summary>
		public static void PlaySound (string groupName, Transform transform, bool attachToTransform = true, AudioGroup.CallBack callBack = null)
		{
			bool shouldPlaySound = true;
			if (Instance.soundGroups.ContainsKey (groupName)) {
				if (Instance.soundGroups [groupName].limitInstances && Instance.soundGroups [groupName].maxInstances <= Instance.numberSourcesPlaying (Instance.soundGroups [groupName])) {
					shouldPlaySound = false;
				}
				if (shouldPlaySound) {
					AudioGroup temp = Instance.soundGroups [groupName];
					if (temp.Bus == string.Empty) {
						temp.Bus = "_None";
					}
					GameObject newAudioGroup = Instantiate (Instance.soundGroups [groupName].gameObject);
					if (transform != null) {
						newAudioGroup.transform.position = transform.position;
						if (attachToTransform) {
							newAudioGroup.transform.parent = transform;
						}
					}	
					AudioGroup temp2 = newAudioGroup.GetComponent<AudioGroup> ();
					temp2.SetIsNotUnderManager ();
					if (callBack != null) {
						temp2.callBack += callBack;
					}
					temp2.pitchParam = null;
					temp2.spatialBlendParam = null;
					temp2.volumeParam = null;
					temp2.Play (groupName);
					Instance.playingSounds [temp2.Bus].Add (temp2);
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// The given level is clamped to 0..1 and set on the clone before Play. The template's
		/// volume is unchanged.
		/// </summary>
		public static void PlaySound (string groupName, Transform transform, float Volume, bool attachToTransform = true, AudioGroup.CallBack callBack = null)
		{
			bool shouldPlaySound = true;
			if (Instance.soundGroups.ContainsKey (groupName)) {
				if (Instance.soundGroups [groupName].limitInstances && Instance.soundGroups [groupName].maxInstances <= Instance.numberSourcesPlaying (Instance.soundGroups [groupName])) {
					shouldPlaySound = false;
				}
				if (shouldPlaySound) {
					AudioGroup temp = Instance.soundGroups [groupName];
					if (temp.Bus == string.Empty) {
						temp.Bus = "_None";
					}
					GameObject newAudioGroup = Instantiate (Instance.soundGroups [groupName].gameObject);
					if (transform != null) {
						newAudioGroup.transform.position = transform.position;
						if (attachToTransform) {
							newAudioGroup.transform.parent = transform;
						}
					}	
					AudioGroup temp2 = newAudioGroup.GetComponent<AudioGroup> ();
					temp2.SetIsNotUnderManager ();
					temp2.volume = Mathf.Clamp01 (Volume);
					if (callBack != null) {
						temp2.callBack += callBack;
					}
					temp2.pitchParam = null;
					temp2.spatialBlendParam = null;
					temp2.volumeParam = null;
					temp2.Play (groupName);
					Instance.playingSounds [temp2.Bus].Add (temp2);
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Clones are looked up in the template's bus list, so a clone whose Bus has been changed
		/// since it was filed is not reached.
		/// </summary>
		public static void StopAllInAudioGroup (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.Stop ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		public static void PauseAllInAudioGroup (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.PauseSound ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		public static void ResumeAllInAudioGroup (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.ResumeSound ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Searches obj and its children for any AudioGroup with this name, whether or not it is in
		/// playingSounds. GetComponentsInChildren without arguments skips inactive objects.
		/// </summary>
		public static void StopAllAudioGroupOnObject (string groupName, GameObject obj)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				AudioGroup[] soundComponent = obj.GetComponentsInChildren<AudioGroup> ();
				for (int i = 0; i < soundComponent.Length; i++) {
					if (soundComponent [i].groupName == groupName) {
						soundComponent [i].Stop ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Mutes the group, and then every live clone of it.
		/// </summary>
		public static void MuteAudioGroup (string groupName)
		{
			// The template is muted too, so clones created later start muted.
			if (Instance.soundGroups.ContainsKey (groupName)) {
				Instance.soundGroups [groupName].SetMute(true);
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.SetMute (true);
						temp.AdjustVolume ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		public static void UnmuteAudioGroup (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				Instance.soundGroups [groupName].SetMute(false);
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.SetMute (false);
						temp.AdjustVolume ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Audio Group " + groupName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Pitch is clamped to -3..3. The template always changes, so later clones use the new
		/// pitch; live clones change only when includePlaying is true.
		/// </summary>
		public static void ChangeAudioGroupPitch (string groupName, float pitch, bool includePlaying = false)
		{
			pitch = Mathf.Clamp (pitch, -3, 3);
			if (Instance.soundGroups.ContainsKey (groupName)) {
				Instance.soundGroups [groupName].pitch = pitch;
				if (includePlaying) {
					string bus = Instance.soundGroups [groupName].Bus;
					for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
						AudioGroup temp = Instance.playingSounds[bus][i];
						if (temp.groupName == groupName) {
							temp.SetPitch (pitch);
						}
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Live clones always glide. The template glides only when includeNotPlaying is true, which
		/// is the default.
		/// </summary>
		public static void GlideAudioGroupToPitch (string groupName, float pitch, bool includeNotPlaying = true)
		{
			pitch = Mathf.Clamp (pitch, -3, 3);
			if (Instance.soundGroups.ContainsKey (groupName)) {
				if (includeNotPlaying) {
					Instance.soundGroups [groupName].GlidePitch (pitch);
				}
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.GlidePitch (pitch);
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Resets the template and every live clone of the group.
		/// </summary>
		public static void ResetAudioGroupPitch (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				Instance.soundGroups [groupName].ResetPitch ();
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.ResetPitch ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene!");
				}
			}
		}

		public static void GlideResetAudioGroupPitch (string groupName) {
			if (Instance.soundGroups.ContainsKey (groupName)) {
				Instance.soundGroups [groupName].GlideResetPitch ();
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.GlideResetPitch ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Clamps to 0..1 and writes the field on the template and on every live clone. Unlike
		/// pitch and spatial blend, this has no switch to leave clones alone.
		/// </summary>
		public static void ChangeAudioGroupVolume (string groupName, float volume)
		{
			volume = Mathf.Clamp01 (volume);
			if (Instance.soundGroups.ContainsKey (groupName)) {
				Instance.soundGroups [groupName].volume = volume;
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.volume = volume;
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// The template jumps to the target level at once, so new clones start there. Live clones
		/// fade over time instead.
		/// </summary>
		public static void FadeAudioGroupToVolume (string groupName, float volume, float time)
		{ 
			volume = Mathf.Clamp01 (volume);
			if (Instance.soundGroups.ContainsKey (groupName)) {
				Instance.soundGroups [groupName].volume = volume;
				string bus = Instance.soundGroups [groupName].Bus;
				for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
					AudioGroup temp = Instance.playingSounds[bus][i];
					if (temp.groupName == groupName) {
						temp.StartFade (volume, time);
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Reports the template's value, not that of any clone. A missing name gives 0.
		/// </summary>
		public static float GetAudioGroupVolume (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				return Instance.soundGroups [groupName].volume;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene! Returning 0 instead.");
				}
			}
			return 0;
		}

		public static float GetAudioGroupSpatialBlend(string groupName) {
			if (Instance.soundGroups.ContainsKey (groupName)) {
				return Instance.soundGroups [groupName].spatialBlend;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene! Returning 0 instead.");
				}
			}
			return 0;
		}

		/// <summary>
		/// The blend is clamped only after the name is found. Live clones change only when
		/// includePlaying is true.
		/// </summary>
		public static void ChangeAudioGroupSpatialBlend(string groupName, float blend, bool includePlaying = false) {
			if (Instance.soundGroups.ContainsKey (groupName)) {
				blend = Mathf.Clamp01 (blend);
				Instance.soundGroups [groupName].spatialBlend = blend;
				if (includePlaying) {
					string bus = Instance.soundGroups [groupName].Bus;
					for (int i = 0; i < Instance.playingSounds[bus].Count; i++) {
						AudioGroup temp = Instance.playingSounds[bus][i];
						if (temp.groupName == groupName) {
							temp.SetSpatialBlend (blend);
						}
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene!");
				}
			}
		}

		public static float GetAudioGroupPitch (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				return Instance.soundGroups [groupName].pitch;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist in current scene! Returning 0 instead.");
				}
			}
			return 0;
		}

		/// <summary>
		/// Any AudioGroup with this name under obj counts. No playback state is read.
		/// </summary>
		public static bool isAudioGroupPlayingOnObject (string groupName, GameObject obj)
		{	
			AudioGroup[] soundComponent = obj.GetComponentsInChildren<AudioGroup> ();
			if (Instance.soundGroups.ContainsKey (groupName)) {
				for (int i = 0; i < soundComponent.Length; i++) {
					if (soundComponent [i].groupName == groupName) {
						return true;
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist!");
				}
			}
			return false;
		}

		/// <summary>
		/// True while any clone of the group remains in its bus list. This relies on clones
		/// removing themselves through RemoveFromPlaying.
		/// </summary>
		public static bool isAudioGroupPlaying (string groupName)
		{
			if (Instance.soundGroups.ContainsKey (groupName)) {
				foreach (AudioGroup i in Instance.playingSounds[Instance.soundGroups[groupName].Bus]) {
					if (i.groupName == groupName) {
						return true;
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("AudioGroup " + groupName + " does not exist!");
				}
			}
			return false;
		}

		/// <summary>
		/// Looks up the line's index by name through linePositions and plays it on a new actor
		/// clone. The line tables are assigned from the template, and linePositions is shared by
		/// reference. With noOverlap, earlier instances of the actor are stopped before the new one
		/// is filed, so the new one keeps playing. Missing actors or lines return an empty string.
		/// </summary>
		public static string PlayDialogue (string actorName, string dialogueName, Transform transform, GameObject endReceiver = null)
		{
			if (Instance.actorNames.ContainsKey (actorName)) {
				if (Instance.actorNames [actorName].linePositions.ContainsKey (dialogueName)) {
					ActorGroup temp = Instance.actorNames [actorName];
					if (temp.Bus == string.Empty) {
						temp.Bus = "_None";
					}
					GameObject newActor = Instantiate (Instance.actorNames [actorName].gameObject);
					if (transform != null) {
						newActor.transform.position = transform.position;
						newActor.transform.parent = transform;
					}	
					ActorGroup temp2 = newActor.GetComponent<ActorGroup> ();
					temp2.SetIsNotUnderManager ();
					temp2.endReceiver = endReceiver;
					temp2.actorName = actorName;
					temp2.gameObject.name = actorName;
					temp2.linePositions = temp.linePositions;
					temp2.groupedLines = temp.groupedLines;
					temp2.singleLines = temp.singleLines;
					if (temp2.noOverlap) {
						StopAllActorDialogue (actorName);
					}
					Instance.actorBusses [temp2.Bus].Add (temp2);
					return temp2.Play (actorName, temp2.linePositions [dialogueName]);
				} else {
					if (!Instance.ignoreMissing) {
						Debug.LogError ("Dialogue line " + dialogueName + " doesn't exist under " + actorName + "!");
					}
					return string.Empty;
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Dialogue Actor " + actorName + " doesn't exist in current scene!");
				}
				return string.Empty;
			}
		}

		public static string PlayDialogue(string actorName, int dialogueIndex, Transform transform, GameObject endReceiver = null) {
			if (Instance.actorNames.ContainsKey (actorName)) {
				// Valid indices run from 0 to lines.Count - 1. Example: with 4 lines, index 4 is
				// rejected and logged.
				if (dialogueIndex >= 0 && dialogueIndex < Instance.actorNames [actorName].lines.Count) {
					ActorGroup temp = Instance.actorNames [actorName];
					if (temp.Bus == string.Empty) {
						temp.Bus = "_None";
					}
					GameObject newActor = Instantiate (Instance.actorNames [actorName].gameObject);
					if (transform != null) {
						newActor.transform.position = transform.position;
						newActor.transform.parent = transform;
					}	
					ActorGroup temp2 = newActor.GetComponent<ActorGroup> ();
					temp2.SetIsNotUnderManager ();
					temp2.endReceiver = endReceiver;
					temp2.actorName = actorName;
					temp2.gameObject.name = actorName;
					temp2.linePositions = temp.linePositions;
					temp2.groupedLines = temp.groupedLines;
					temp2.singleLines = temp.singleLines;
					if (temp2.noOverlap) {
						StopAllActorDialogue (actorName);
					}
					Instance.actorBusses [temp2.Bus].Add (temp2);
					return temp2.Play (actorName, dialogueIndex);
				} else {
					if (!Instance.ignoreMissing) {
						Debug.LogError ("Dialogue index position '" + dialogueIndex.ToString() + "' doesn't exist under " + actorName + "!");
					}
					return string.Empty;
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Dialogue Actor " + actorName + " doesn't exist in current scene!");
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Stops instances filed in the actor's bus list. Pause and Resume below walk the same
		/// list.
		/// </summary>
		public static void StopAllActorDialogue (string actorName)
		{
			if (Instance.actorNames.ContainsKey (actorName)) {
				string bus = Instance.actorNames[actorName].Bus;
				for (int i = 0; i < Instance.actorBusses[bus].Count; i++) {
					ActorGroup temp = Instance.actorBusses[bus][i];
					if (temp.actorName == actorName) {
						temp.Stop ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Dialogue Actor " + actorName + " doesn't exist in current scene!");
				}
			}
		}

		public static void PauseAllActorDialogue (string actorName)
		{
			if (Instance.actorNames.ContainsKey (actorName)) {
				string bus = Instance.actorNames[actorName].Bus;
				for (int i = 0; i < Instance.actorBusses[bus].Count; i++) {
					ActorGroup temp = Instance.actorBusses[bus][i];
					if (temp.actorName == actorName) {
						temp.PauseSound ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Dialogue Actor " + actorName + " doesn't exist in current scene!");
				}
			}
		}

		public static void ResumeAllActorDialogue (string actorName)
		{
			if (Instance.actorNames.ContainsKey (actorName)) {
				string bus = Instance.actorNames[actorName].Bus;
				for (int i = 0; i < Instance.actorBusses[bus].Count; i++) {
					ActorGroup temp = Instance.actorBusses[bus][i];
					if (temp.actorName == actorName) {
						temp.ResumeSound ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Dialogue Actor " + actorName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Matches any ActorGroup under obj with this name, found through its components rather
		/// than through actorBusses.
		/// </summary>
		public static void StopAllActorDialogueOnObject (string actorName, GameObject obj)
		{
			if (Instance.actorNames.ContainsKey (actorName)) {
				ActorGroup[] actorComponent = obj.GetComponentsInChildren<ActorGroup> ();
				for (int i = 0; i < actorComponent.Length; i++) {
					if (actorComponent [i].actorName == actorName) {
						actorComponent [i].Stop ();
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Dialogue Actor " + actorName + " doesn't exist in current scene!");
				}
			}
		}

		/// <summary>
		/// True while any instance of the actor remains in its bus list.
		/// </summary>
		public static bool isDialogueActorPlaying (string actorName)
		{
			if (Instance.actorNames.ContainsKey (actorName)) {
				foreach (ActorGroup i in Instance.actorBusses[Instance.actorNames[actorName].Bus]) {
					if (i.actorName == actorName) {
						return true;
					}
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Actor " + actorName + " does not exist!");
				}
			}
			return false;
		}

		/// <summary>
		/// Playlists are not cloned, so this and the other playlist wrappers act on the registered
		/// playlist directly.
		/// </summary>
		public static void MutePlaylist (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].SetMute (true);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static void UnmutePlaylist (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].SetMute (false);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static void ChangePlaylistPitch (string playlistName, float pitch)
		{
			// Clamped to -3..3 before the lookup, like the other pitch setters.
			pitch = Mathf.Clamp (pitch, -3, 3);
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].SetPitch (pitch);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static void GlidePlaylistToPitch (string playlistName, float pitch)
		{
			pitch = Mathf.Clamp (pitch, -3, 3);
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].GlidePitch (pitch);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static void ResetPlaylistPitch (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].ResetPitch ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static void GlideResetPlaylistPitch (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].GlideResetPitch ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Writes the clamped field directly. No AdjustVolume call is made here.
		/// </summary>
		public static void ChangePlaylistVolume (string playlistName, float volume)
		{
			volume = Mathf.Clamp01 (volume);
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].volume = volume;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static void FadePlaylistToVolume (string playlistName, float volume, float time)
		{
			// Clamped to 0..1, then the playlist fades from its current level over the given time.
			volume = Mathf.Clamp01 (volume);
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].StartFade (volume, time);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static void ChangePlaylistSpatialBlend (string playlistName, float blend)
		{
			blend = Mathf.Clamp01(blend);
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].SetSpatialBlend (blend);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene!");
				}
			}
		}

		public static float GetPlaylistVolume (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				return Instance.playlistNames [playlistName].volume;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in current scene! Returning 0 instead.");
				}
			}
			return 0;
		}


		public static float GetPlaylistPitch (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				return Instance.playlistNames [playlistName].pitch;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene! Returning 0 instead.");
				}
			}
			return 0;
		}

		public static float GetPlaylistSpatialBlend (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				return Instance.playlistNames [playlistName].spatialBlend;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene! Returning 0 instead.");
				}
			}
			return 0;
		}

		public static void SetCurrentPlaylistSongLoop (string playlistName, bool setLoop)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].SetCurrentSongLoop (setLoop);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
		}

		public static void SetPlaylistSongLoopByName (string playlistName, string songName, bool setLoop)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].SetSongLoopByName (songName, setLoop);
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
		}

		public static bool isPlaylistPlaying (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				return Instance.playlistNames [playlistName].isPlaying ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
			return false;
		}

		public static bool isPlaylistBetweenTracks (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				return Instance.playlistNames [playlistName].isBetweenTracks ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
			return false;
		}

		public static void PlayPlaylist (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].StartPlaylist ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
		}

		public static void StopPlaylist (string playlistName)
		{	
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].StopPlaylist ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
		}

		public static void PausePlaylist (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].PausePlaylist ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
		}

		public static void ResumePlaylist (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].ResumePlaylist ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
		}

		public static void PlaylistPlayNext (string playlistName)
		{
			if (Instance.playlistNames.ContainsKey (playlistName)) {
				Instance.playlistNames [playlistName].PlayNext ();
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Playlist " + playlistName + " does not exist in scene!");
				}
			}
		}

		public static void CallEvent (string eventName)
		{
			// The log line is written only after StartEvent returns, and only when logEvents is
			// set.
			if (Instance.eventNames.ContainsKey (eventName)) {
				Instance.eventNames [eventName].StartEvent ();
				if (Instance.logEvents) {
					Debug.Log ("Event: " + eventName + " called.");
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Event " + eventName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Muting leaves busVolume alone. AdjustVolume spreads the zero level to this bus and every
		/// bus that sends into it.
		/// </summary>
		public static void MuteBus (string busName, bool setPref = false) {
			if (Instance.busses.ContainsKey (busName)) {
				Instance.busses [busName].mute = true;
				Instance.busses [busName].AdjustVolume ();
				if (setPref && Instance.createPlayerPrefs) {
					PlayerPrefs.SetInt (Instance.busses [busName].mutePref (), 1);
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Bus " + busName + " does not exist in current scene!");
				}
			}
		}

		public static void UnmuteBus (string busName, bool setPref = false) {
			if (Instance.busses.ContainsKey (busName)) {
				Instance.busses [busName].mute = false;
				Instance.busses [busName].AdjustVolume ();
				if (setPref && Instance.createPlayerPrefs) {
					PlayerPrefs.SetInt (Instance.busses [busName].mutePref (), 0);
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Bus " + busName + " does not exist in current scene!");
				}
			}
		}

		public static void ChangeBusVolume (string busName, float volume, bool setPref = false) {
			// Example: ChangeBusVolume("Music", 1.5f) stores 1. The saved pref holds the clamped
			// value.
			volume = Mathf.Clamp01 (volume);
			if (Instance.busses.ContainsKey (busName)) {
				Instance.busses [busName].busVolume = volume;
				Instance.busses [busName].AdjustVolume ();
				if (setPref && Instance.createPlayerPrefs) {
					PlayerPrefs.SetFloat (Instance.busses [busName].volumePref (), Instance.busses [busName].busVolume);
				}
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Bus " + busName + " does not exist in current scene!");
				}
			}
		}

		/// <summary>
		/// Returns the bus's own setting, not its chained or muted level. Example: if A is at 0.5
		/// and sends to B at 0.8, this returns 0.5 for A while A plays at 0.4.
		/// </summary>
		public static float GetBusVolume (string busName) {
			if (Instance.busses.ContainsKey (busName)) {
				return Instance.busses [busName].busVolume;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Bus " + busName + " does not exist! returning 0 instead.");
				}
			}
			return 0;
		}

		public static bool isBusMuted (string busName) {
			if (Instance.busses.ContainsKey (busName)) {
				return Instance.busses [busName].mute;
			} else {
				if (!Instance.ignoreMissing) {
					Debug.LogError ("Bus " + busName + " does not exist in current scene! returned false.");
				}
			}
			return false;
		}

		public void RemoveFromPlaying (AudioGroup group)
		{
			// Dictionaries are empty outside play mode, so the guard keeps the indexer from
			// throwing there. The group must still have the Bus it was filed under.
			if (Application.isPlaying && playingSounds[group.Bus].Contains (group)) {
				playingSounds[group.Bus].Remove (group);
			}
		}

		public void RemoveFromPlaying (ActorGroup actor)
		{
			if (Application.isPlaying && actorBusses[actor.Bus].Contains (actor)) {
				actorBusses[actor.Bus].Remove (actor);
			}
		}

		public void RemoveAudioGroup (AudioGroup group)
		{
			// The list entry is removed in both modes and the name only in play mode. The
			// GameObject is not destroyed here.
			audioGroups.Remove (group);
			if (Application.isPlaying) {
				soundGroups.Remove (group.groupName);
			}
		}

		public void RemoveActor (ActorGroup actor)
		{
			actors.Remove (actor);
			if (Application.isPlaying) {
				actorNames.Remove (actor.actorName);
			}
		}

		public void CreateActor ()
		{
			// Resources.Load returns null if the prefab is missing, and Instantiate then throws.
			// The same holds for the playlist, event and audio group creators below.
			GameObject dialogueActor = Resources.Load ("DialogueActor") as GameObject;
			GameObject temp = Instantiate (dialogueActor);
			ActorGroup temp2 = temp.GetComponent<ActorGroup> ();
			temp.transform.parent = gameObject.transform;
			temp.name = "Actor";
			temp2.SetIsUnderManager ();
			temp2.manager = this;
			actors.Add (temp2);
		}

		public void CreatePlaylist ()
		{
			GameObject playlist = Resources.Load ("PlaylistController") as GameObject;
			GameObject temp = Instantiate (playlist);
			temp.transform.parent = gameObject.transform;
			temp.name = "Playlist";
			temp.GetComponent<Playlist> ().SetManager (this);
			temp.GetComponent<Playlist> ().instantiatedObject = false;
			playlists.Add (temp.GetComponent<Playlist> ());
		}

		public void CreateEvent ()
		{
			GameObject eve = Resources.Load ("AudioEvent") as GameObject;
			GameObject temp = Instantiate (eve);
			temp.transform.parent = gameObject.transform;
			temp.name = "Event";
			temp.GetComponent<AudioEvent>().manager = this;
			events.Add (temp.GetComponent<AudioEvent> ());
		}

		public void RemoveEvent (AudioEvent aEvent)
		{
			GameObject temp = aEvent.gameObject;
			events.Remove (aEvent);
			// Unlike the other Remove methods, this one also destroys the object immediately,
			// which works in the editor. eventNames is left unchanged.
			DestroyImmediate (temp);
		}

		public void RemovePlaylist (Playlist pList)
		{
			playlists.Remove (pList);
			if (Application.isPlaying) {
				// Removes the name only in play mode, since playlistNames is empty in the editor.
				playlistNames.Remove (pList.playlistName);
			}
		}

		public void AddAudioGroup ()
		{
			GameObject audioGroupObject = Resources.Load ("AudioObject") as GameObject;
			GameObject temp = Instantiate (audioGroupObject);
			temp.transform.parent = gameObject.transform;
			temp.name = "AudioGroup";
			// SetManager links the new group before it joins audioGroups, so it is already bound
			// when the list next changes.
			temp.GetComponent<AudioGroup> ().SetManager (this);
			audioGroups.Add (temp.GetComponent<AudioGroup> ());
		}

		public void AddBus (string busName)
		{
			// The name is not checked here. Awake later rejects "_None", and Dictionary.Add
			// rejects duplicate names.
			Bus temp = new Bus ();
			Busses.Add (temp);
			temp.busName = busName;
			temp.busVolume = 1;
			temp.manager = this;
		}

		public void RemoveBus (Bus bus)
		{
			// Only the Busses entry is removed. Runtime dictionaries are left as they are.
			Busses.Remove (bus);
		}

		/// <summary>
		/// Sums the per-bus clone lists for buses in Busses. Clones filed under "_None" are not
		/// counted, and null entries are.
		/// </summary>
		public int numberSourcesPlaying () {
			int temp = 0;
			foreach (Bus i in Busses) {
				if (playingSounds.ContainsKey (i.busName)) {
					temp = temp + playingSounds [i.busName].Count;
				}
			}
			return temp;
		}

		public int numberSourcesPlaying (AudioGroup group)
		{
			int soundsInGroup = 0;
			foreach (AudioGroup i in playingSounds[group.Bus]) {
				// Destroyed Unity objects compare equal to null, so entries for clones that were
				// destroyed but never removed are skipped.
				if (i != null && i.groupName == group.groupName) {
					soundsInGroup++;
				}
			}
			return soundsInGroup;
		}

		/// <summary>
		/// When populatedPL is false, builds the names in playlist order. Duplicate names are kept.
		/// </summary>
		public string[] PlaylistList ()
		{
			if (!populatedPL) {
				List<string> temp = new List<string> ();
				for (int i = 0; i < playlists.Count; i++) {
					temp.Add (playlists [i].playlistName);
				}
				PL = temp.ToArray ();
			}
			return PL;
		}

		public string[] GroupList ()
		{
			// Same caching rule as PlaylistList, applied to audioGroups and populatedGL.
			if (!populatedGL) {
				List<string> temp = new List<string> ();
				for (int i = 0; i < audioGroups.Count; i++) {
					temp.Add (audioGroups [i].groupName);
				}
				GL = temp.ToArray ();
			}
			return GL;
		}
	}
}
