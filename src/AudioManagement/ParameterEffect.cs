/*
 * Drives one audio property (volume, pitch or spatial blend) of an audio group or playlist, named
 * by aGroup, from a runtime parameter held in AudioParameters that is a bool, an enum or a float.
 * Init caches the object's current values, takes the parameter store from its manager and hooks
 * the matching PropertyChanged overload to the parameter's change event. Remove and RemoveEvent
 * unhook it again. The mapping itself is curve: its X axis is the parameter value (0 or 1, a state
 * index, or minValue to maxValue) and its Y axis is the property value. Float changes are applied
 * at once through the curve, while bool and enum changes build a two-key tempCurve from the
 * current property value to the curve's key and fade along it in a coroutine over TransitionTime.
 * The parameter, property and object type enums are mirrored in int fields so that GetEnumInts and
 * SetEnumInts can restore and store them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace AudioManagement
{
    /// <summary>
    /// Fades are coroutines started on this component with StartCoroutine, so bool and enum changes
    /// only fade while its GameObject is active.
    /// </summary>
    [Serializable]
    public class ParameterEffect : MonoBehaviour 
    {
        /// <summary>
        /// Name of the target group or playlist, copied from the AudioObject in Init. It is passed
        /// as the key to every AudioManager getter and setter below.
        /// </summary>
        public string aGroup;
        #pragma warning disable 0414
        /// <summary>
        /// Which audio property is driven. It is set from text by SetProperty or from sProperty by
        /// GetEnumInts, and it picks the branch in every property switch.
        /// </summary>
        [SerializeField] private AudioPropertyType property;
        /// <summary>
        /// Backing field of parameter. Write through the property so the cached references and
        /// pNames are reset on a change of type.
        /// </summary>
        [SerializeField] private AudioParameterType _parameter;
        #pragma warning restore 0414
        /// <summary>
        /// Selected index into pNames. GetParameterNames resets it to 0 whenever the list is
        /// rebuilt.
        /// </summary>
        public int pNameIndex;
        /// <summary>
        /// Cleared by CheckParameter when the named parameter no longer exists in the store.
        /// </summary>
        public bool parameterSet;
        /// <summary>
        /// Key used to look the parameter up in the aEnumNames, aBoolNames and aFloatNames tables
        /// and in the GetBool, GetStateIndex and GetFloat reads.
        /// </summary>
        public string parameterName;
        /// <summary>
        /// Chooses between the group and the playlist calls on AudioManager. Any other value makes
        /// the inner switches write nothing.
        /// </summary>
        public AudioObjectType objectType;

        /// <summary>
        /// Parameter store, taken from the manager in Init or from AudioManager.Instance in
        /// CheckParameter. It must be set before any other method that reads it, because only
        /// CheckParameter fills it in when it is null.
        /// </summary>
        public AudioParameters aParams;
        /// <summary>
        /// Cached reference to the chosen parameter component. Only the one matching parameter is
        /// used. The parameter setter nulls all three, so AddEvent and RemoveEvent fetch them again
        /// by parameterName.
        /// </summary>
        public AudioEnum aEnum;
        public AudioBool aBool;
        public AudioFloat aFloat;

        /// <summary>
        /// Length of the fade in seconds for bool and enum changes. A value of zero or less skips
        /// the loop in FadeProperty and applies the target at once.
        /// </summary>
        public float TransitionTime;
        /// <summary>
        /// Fade progress, computed as timer divided by TransitionTime. On the last frame of a fade
        /// it can pass 1.
        /// </summary>
        public float TimelinePosition;
        float ToPosition;
        /// <summary>
        /// Seconds elapsed in the current fade. FadeProperty resets it at the start.
        /// </summary>
        float timer;
        /// <summary>
        /// True while a fade coroutine runs. It stays true if that coroutine is stopped from
        /// outside, as UpdateImmediate does. PropertyChanged then takes its else branch, which
        /// stops and restarts the fade anyway.
        /// </summary>
        bool fading;
        /// <summary>
        /// Handle of the running fade, kept so PropertyChanged and UpdateImmediate can stop it.
        /// </summary>
        Coroutine fadeRoutine;

        /// <summary>
        /// Mapping from parameter value (X) to property value (Y), built by SetInitialCurve and
        /// edited through ChangeKeyframeValue. The bool and enum handlers read its keys by index,
        /// so key i must be the one at time i.
        /// </summary>
        [SerializeField] public AnimationCurve curve = new AnimationCurve();
        float posCurve, negCurve;
        /// <summary>
        /// Two-key curve rebuilt on each bool or enum change. Key 0 at time 0 holds the property's
        /// current value, and key 1 at time 1 holds the target.
        /// </summary>
        AnimationCurve tempCurve = new AnimationCurve();
        /// <summary>
        /// Names of the parameters of the selected type, filled by GetParameterNames and indexed by
        /// pNameIndex.
        /// </summary>
        public string[] pNames = new string[0];
        /// <summary>
        /// Property values of the AudioObject cached by Init. SetInitialCurve uses the one matching
        /// property as the flat starting value of every key.
        /// </summary>
        public float aVolume, aPitch, aBlend;

        #pragma warning disable 0414
        /// <summary>
        /// Int mirrors of parameter, property and objectType. SetEnumInts writes them and
        /// GetEnumInts reads them back.
        /// </summary>
        [SerializeField] int sParameter;
        [SerializeField] int sProperty;
        [SerializeField] int sObject;
        #pragma warning restore 0414

        /// <summary>
        /// Maps a property name to AudioPropertyType. Any other string, including a different
        /// letter case such as volume, leaves property unchanged.
        /// </summary>
        public void SetProperty(string prop) {
            if (prop == "Volume") property = AudioPropertyType.Volume;
            if (prop == "Pitch") property = AudioPropertyType.Pitch;
            if (prop == "SpatialBlend") property = AudioPropertyType.SpatialBlend;
        }

        public AudioParameterType parameter {
            get { return this._parameter; }
            set {
                // Setting the same type does nothing. A new type drops all three cached
                // references, which belong to the old type, and rebuilds pNames, which needs
                // aParams to be set.
                if (value != this._parameter) {
                    this._parameter = value;
                    this.aEnum = null;
                    this.aBool = null;
                    this.aFloat = null;
                    this.GetParameterNames();
                }
            }
        }

        /// <summary>
        /// Initialize the Parameter Effect with the AudioManager and Audio Group AudioObject
        /// </summary>
        /// <param name="obj">The Audio Group being changed</param>
        public void Init(AudioObject obj) {
            // Restores the enums from their int mirrors first, so the switches below act on the
            // saved parameter, property and object type.
            this.GetEnumInts();
            // Cached as the baseline that SetInitialCurve later spreads over every key.
            aVolume = obj.volume;
            aPitch = obj.pitch;
            aBlend = obj.spatialBlend;
            aParams = obj.manager.aParams;
            // Only in play mode are references fetched by name and subscribed through AddEvent.
            // Outside play mode the references already stored on the component are used as they
            // are.
            if (Application.isPlaying) {
                AddEvent();
            }
            aGroup = obj.name;
            // Subscribes through the rtaBools, rtaEnums or rtaFloats tables, keyed by the
            // referenced component's name. That reference must therefore be non-null for the
            // chosen type.
            switch (parameter) {
                // Add the PropertyChanged event to the parameter that this effect is using
                case AudioParameterType.aBool:
                    if (aParams.rtaBools.ContainsKey(aBool.name)) {
                        aParams.rtaBools[aBool.name].notifyPropertyChanged += PropertyChanged;
                    }
                    break;
                case AudioParameterType.aEnum:
                    if (aParams.rtaEnums.ContainsKey(aEnum.name)) {
                        aParams.rtaEnums[aEnum.name].notifyPropertyChanged += PropertyChanged;
                    }
                    break;
                case AudioParameterType.aFloat:
                    if (aParams.rtaFloats.ContainsKey(aFloat.name)) {
                        aParams.rtaFloats[aFloat.name].notifyPropertyChanged += PropertyChanged;
                    }
                    break;
            }
            // Applies the parameter's current value through curve straight away, so the property
            // is right before any change event arrives.
            UpdateImmediate();
        }

        /// <summary>
        /// Remove the PropertyChanged event from the parameter being used.
        /// </summary>
        public void Remove() {
            // Unsubscribes through the same name-keyed rta tables that Init used. A name missing
            // from its table is skipped without error.
            switch (parameter) {
                case AudioParameterType.aBool:
                    if (aParams.rtaBools.ContainsKey(aBool.name)) {
                        aParams.rtaBools[aBool.name].notifyPropertyChanged -= PropertyChanged;
                    }
                    break;
                case AudioParameterType.aEnum:
                    if (aParams.rtaEnums.ContainsKey(aEnum.name)) {
                        aParams.rtaEnums[aEnum.name].notifyPropertyChanged -= PropertyChanged;
                    }
                    break;
                case AudioParameterType.aFloat:
                    if (aParams.rtaFloats.ContainsKey(aFloat.name)) {
                        aParams.rtaFloats[aFloat.name].notifyPropertyChanged -= PropertyChanged;
                    }
                    break;
            }
        }
        /// <summary>
        /// Converts the int serialized data to enums 
        /// </summary>
        public void GetEnumInts() {
            // Goes through the parameter setter, so a restored type that differs from the current
            // one clears the cached references and rebuilds pNames.
            this.parameter = (AudioParameterType)sParameter;
            // The casts do no range check. An int outside the enum gives a value that no case
            // matches, so the switches that use it do nothing.
            this.property = (AudioPropertyType)sProperty;
            this.objectType = (AudioObjectType)sObject;
        }
        /// <summary>
        /// Converts the enums to int types for serialized data
        /// </summary>
        public void SetEnumInts() {
            // Call this after changing parameter, property or objectType. Otherwise the next
            // GetEnumInts, as in Init, reverts them to the old stored ints.
            this.sParameter = (int)parameter;
            this.sProperty = (int)property;
            this.sObject = (int)objectType;
        }
        /// <summary>
        /// Adds the PropertyChanged event to the parameter being used
        /// </summary>
        public void AddEvent() {
            // Fetches and subscribes only when the cached reference is null and parameterName is
            // known. An already set reference is neither fetched nor subscribed here.
            switch (parameter) {
                case AudioParameterType.aEnum:
                    if (aEnum == null) {
                        if (aParams.aEnumNames.ContainsKey(parameterName)) {
                            aEnum = aParams.aEnumNames[parameterName];
                            aEnum.notifyPropertyChanged += PropertyChanged;
                        }
                    }
                    break;
                case AudioParameterType.aBool:
                    if (aBool == null) {
                        if (aParams.aBoolNames.ContainsKey(parameterName)) {
                            aBool = aParams.aBoolNames[parameterName];
                            aBool.notifyPropertyChanged += PropertyChanged;
                        }
                    }
                    break;
                case AudioParameterType.aFloat:
                    if (aFloat == null) {
                        if (aParams.aFloatNames.ContainsKey(parameterName)) {
                            aFloat = aParams.aFloatNames[parameterName];
                            aFloat.notifyPropertyChanged += PropertyChanged;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes the PropertyChanged event from the parameter being used
        /// </summary>
        public void RemoveEvent() {
            // Unlike AddEvent, the name lookup here has no ContainsKey check, so parameterName
            // must be present whenever the reference is null. Removing a handler that was never
            // added leaves the event unchanged.
            switch (parameter) {
                case AudioParameterType.aEnum:
                    if (aEnum == null) { aEnum = aParams.aEnumNames[parameterName]; }
                    aEnum.notifyPropertyChanged -= PropertyChanged;
                    break;
                case AudioParameterType.aBool:
                    if (aBool == null) { aBool = aParams.aBoolNames[parameterName]; }
                    aBool.notifyPropertyChanged -= PropertyChanged;
                    break;
                case AudioParameterType.aFloat:
                    if (aFloat == null) { aFloat = aParams.aFloatNames[parameterName]; }
                    aFloat.notifyPropertyChanged -= PropertyChanged;
                    break;
            }
        }

        /// <summary>
        /// Creates the standard curve based on parameter, then sets it to the current 
        /// audio value (volume, pitch, or spatial blend)
        /// </summary>
        public void SetInitialCurve() {
            // Stays 0 for any property that none of the cases name.
            float val = 0;
            // Starts from an empty curve so that SetCurveLength lays keys at times 0, 1, 2 and so
            // on, matching the indexes the change handlers read.
            this.curve = new AnimationCurve();
            switch (property) {
                case AudioPropertyType.Volume:
                    val = aVolume;
                    break;
                case AudioPropertyType.Pitch:
                    val = aPitch;
                    break;
                case AudioPropertyType.SpatialBlend:
                    val = aBlend;
                    break;
            }
            // Set all the keys of the animation curve
            SetInitialKeys(val);
        }
        /// <summary>
        /// Changes all of the keys in the animation curve to the current value
        /// </summary>
        /// <param name="val">The current value, such as a volume or pitch</param>
        public void SetInitialKeys(float val) {
            switch (parameter) {
                case AudioParameterType.aEnum:
                    // Gives one key per state, at a time equal to its index. Example: three states
                    // and a cached volume of 0.8 give keys (0, 0.8), (1, 0.8) and (2, 0.8).
                    this.SetCurveLength(this.aEnum.states.Count);
                    for (int i = 0; i < curve.length; i++) {
                        this.ChangeKeyframeValue(i, val, i);
                    }
                    break;
                case AudioParameterType.aBool:
                case AudioParameterType.aFloat:
                    // Bool uses the two keys at times 0 (false) and 1 (true). Float moves the same
                    // two keys to minValue and maxValue.
                    this.SetCurveLength(2);
                    if (parameter == AudioParameterType.aBool) {
                        for (int i = 0; i < curve.length; i++) {
                            this.ChangeKeyframeValue(i, val, i);
                        }
                    }
                    else {
                        // The key at time 1 goes first, so placing minValue cannot displace it.
                        this.ChangeKeyframeValue(1, val, aFloat.maxValue);
                        // Example: with minValue 0, maxValue 10 and val 0.5, the keys end at (0,
                        // 0.5) and (10, 0.5). The property then stays 0.5 over the whole float
                        // range until the keys are edited.
                        this.ChangeKeyframeValue(0, val, aFloat.minValue);
                    }
                    break;
            }
        }
        /// <summary>
        /// Changes a key in the global animation curve.
        /// </summary>
        /// <param name="pos">The position of the keyframe being chanegd</param>
        /// <param name="val">The value to change</param>
        /// <param name="time">The time to change</param>
        public void ChangeKeyframeValue(int pos, float val, float time) {            
            // Clamps to the range GetCurveMinMaxOnY reports: 0 to 1 for volume and spatial blend,
            // and -3 to 3 for pitch. For example, a volume of 1.4 is stored as 1 and a pitch of -5
            // as -3.
            switch (property) {
                case AudioPropertyType.Volume:
                    val = Mathf.Clamp01(val);
                    break;
                case AudioPropertyType.Pitch:
                    val = Mathf.Clamp(val, -3f, 3f);
                    break;
                case AudioPropertyType.SpatialBlend:
                    val = Mathf.Clamp01(val);
                    break;
            }
            // pos is an index, not a time. The key at that index is removed, then a new key is
            // added at time. AnimationCurve keeps keys sorted by time, so the new key's index
            // follows from its time, not from pos. If another key already sits at that time,
            // AddKey adds nothing.
            curve.RemoveKey(pos);
            curve.AddKey(time, val);
        }
        /// <summary>
        /// Changes a key in the temporary animation curve.
        /// </summary>
        /// <param name="pos">The position of the keyframe being chanegd</param>
        /// <param name="val">The value to change</param>
        /// <param name="time">The time to change</param>
        public void ChangeTempKeyframeValue(int pos, float val, float time) {
            // Same remove-then-add as ChangeKeyframeValue, but with no clamping. The values passed
            // in come from curve keys and from AudioManager's current readings.
            tempCurve.RemoveKey(pos);
            tempCurve.AddKey(time, val);
        }
        /// <summary>
        /// Sets the length of the animation curve.
        /// </summary>
        /// <param name="length">The length of the animation curve</param>
        public void SetCurveLength(int length) {
            // Trims keys from the end, or appends keys with value 0 at a time equal to the current
            // key count. Example: going from one key at time 0 to length 3 adds (1, 0) and (2, 0);
            // going from 5 keys to 2 removes the last three.
            while (curve.length != length) {
                if (curve.length > length) {
                    curve.RemoveKey(curve.length - 1);
                }
                if (curve.length < length) {
                    curve.AddKey(curve.length, 0);
                }
            }
        }
        /// <summary>
        /// Gets the minumum and maximum value of where the curve is on the X axis
        /// </summary>
        /// <returns>The minimum and maximum values of the curve on the X axis</returns>
        public Vector2 GetCurveMinMaxOnX() {
            // X starts at 0, so None or an unlisted type returns (0, 0).
            Vector2 val = new Vector2();
            val.x = 0;
            switch (parameter) {
                case AudioParameterType.aEnum:
                    // The upper bound is the state count. For example, three states give (0, 3).
                    val.y = aEnum.states.Count;
                    break;
                case AudioParameterType.aBool:
                    val.y = 1;
                    break;
                case AudioParameterType.aFloat:
                    val.x = aFloat.minValue;
                    val.y = aFloat.maxValue;
                    break;
            }
            return val;
        }
        /// <summary>
        /// Gets the minumum and maximum value of where the curve is on the Y axis
        /// </summary>
        /// <returns>The minimum and maximum values of the curve on the Y axis</returns>
        public Vector2 GetCurveMinMaxOnY() {
            // Y range per property, matching the clamps in ChangeKeyframeValue. An unlisted
            // property returns (0, 0).
            Vector2 val = new Vector2();
            val.x = 0;
            switch (property) {
                case AudioPropertyType.Volume:
                    val.y = 1;
                    break;
                case AudioPropertyType.Pitch:
                    val.x = -3f;
                    val.y = 3f;
                    break;
                case AudioPropertyType.SpatialBlend:
                    val.y = 1;
                    break;
            }
            return val;
        }
        /// <summary>
        /// Gets the names of every variable with a specific type.
        /// </summary>
        public void GetParameterNames() {
            aParams.PopulateDictionaries();
            // The list is rebuilt from scratch on every call. For None or an unlisted type it ends
            // empty.
            Array.Resize(ref this.pNames, 0);
            List<string> tempNames = new List<string>();
            switch (parameter) {
                case AudioParameterType.aEnum:
                    if (aParams.aEnums.Count != 0) {
                        for (int i = 0; i < aParams.aEnums.Count; i++) {
                            tempNames.Add(aParams.aEnums[i].name);
                        }
                    }
                    break;
                case AudioParameterType.aBool:
                    if (aParams.aBools.Count != 0) {
                        for (int i = 0; i < aParams.aBools.Count; i++) {
                            tempNames.Add(aParams.aBools[i].name);
                        }
                    }
                    break;
                case AudioParameterType.aFloat:
                    if (aParams.aFloats.Count != 0) {
                        for (int i = 0; i < aParams.aFloats.Count; i++) {
                            tempNames.Add(aParams.aFloats[i].name);
                        }
                    }
                    break;
            }
            this.pNames = tempNames.ToArray();
            // The selection goes back to the first name, so any earlier pNameIndex is lost.
            pNameIndex = 0;
        }
        /// <summary>
        /// Gets the parameter from the RTA class compopnents.
        /// </summary>
        public void GetParameter() {
            // These are indexer lookups with no ContainsKey check, so parameterName must name a
            // parameter of the current type.
            switch (parameter) {
                case AudioParameterType.aEnum:
                    this.aEnum = aParams.aEnumNames[parameterName];
                    break;
                case AudioParameterType.aBool:
                    this.aBool = aParams.aBoolNames[parameterName];
                    break;
                case AudioParameterType.aFloat:
                    this.aFloat = aParams.aFloatNames[parameterName];
                    break;
            }
        }
        /// <summary>
        /// Check whether the parameter still exists.
        /// </summary>
        public void CheckParameter() {
            // Falls back to the AudioManager singleton's store when none was assigned, as when
            // this runs before Init.
            if (aParams == null) {
                aParams = AudioManager.Instance.aParams;
            }
            // Starts true so that a parameter of type None is never reset.
            bool val = true;
            switch (parameter) {
                case AudioParameterType.aEnum:
                    val = aParams.ContainsEnum(parameterName);
                    break;
                case AudioParameterType.aBool:
                    val = aParams.ContainsBool(parameterName);
                    break;
                case AudioParameterType.aFloat:
                    val = aParams.ContainsFloat(parameterName);
                    break;
            }
            if (val == false) {
                // Going through the setter also clears the cached references and rebuilds pNames,
                // which comes out empty for None.
                this.parameter = AudioParameterType.None;
                this.parameterName = string.Empty;
                this.parameterSet = false;
            }
        }
        /// <summary>
        /// The PropertyChanged event used when the parameter is an enum, and the state has changed
        /// </summary>
        /// <param name="prop">The current state</param>
        public void PropertyChanged(int prop) {
            // Pads tempCurve to two keys at times 0 and 1, so the index-based edits below always
            // have a key to replace.
            while (tempCurve.length < 2) { tempCurve.AddKey(tempCurve.length, 0); }
            // The target is the value of curve's key at the state index, not an evaluation of the
            // curve, so curve needs at least one key per state. Example: keys valued 1, 0.5 and
            // 0.2 and a change to state 2 give a target of 0.2.
            this.ChangeTempKeyframeValue(1, curve.keys[prop].value,1);
            // Key 0 takes the property's current value from AudioManager, so the fade starts from
            // what is playing now. Continuing the example, a group volume of 1 gives tempCurve
            // from (0, 1) to (1, 0.2).
            switch (property) {
                case AudioPropertyType.Volume:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetAudioGroupVolume(aGroup), 0);
                            break;
                        case AudioObjectType.Playlist:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetPlaylistVolume(aGroup), 0);
                            break;
                    }                    
                    break;
                case AudioPropertyType.Pitch:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetAudioGroupPitch(aGroup), 0);
                            break;
                        case AudioObjectType.Playlist:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetPlaylistPitch(aGroup), 0);
                            break;
                    }
                    break;
                case AudioPropertyType.SpatialBlend:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetAudioGroupSpatialBlend(aGroup), 0);
                            break;
                        case AudioObjectType.Playlist:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetPlaylistSpatialBlend(aGroup), 0);
                            break;
                    }
                    break;
            }
            // A fade already running is stopped before the new one starts, so only one coroutine
            // writes the property. The new fade starts from whatever value the old one had
            // reached.
            if (!fading) {
                fadeRoutine = StartCoroutine(FadeProperty());
            }
            else {
                if (fadeRoutine != null) { StopCoroutine(fadeRoutine); }
                fadeRoutine = StartCoroutine(FadeProperty());
            }
        }
        /// <summary>
        /// The PropertyChanged event used when the parameter is an float, and the state has changed
        /// </summary>
        /// <param name="prop">The current value</param>
        public void PropertyChanged(float prop) {
            // Float changes skip the fade and apply curve.Evaluate at the new value at once. When
            // an RTAudioFloat ramps over time, its coroutine raises this every frame, so the
            // property follows the ramp.
            switch (property) {
                case AudioPropertyType.Volume:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            AudioManager.ChangeAudioGroupVolume(aGroup, curve.Evaluate(prop));
                            break;
                        case AudioObjectType.Playlist:
                            AudioManager.ChangePlaylistVolume(aGroup, curve.Evaluate(prop));
                            break;
                    }
                    break;
                case AudioPropertyType.Pitch:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            AudioManager.ChangeAudioGroupPitch(aGroup, curve.Evaluate(prop), true);
                            break;
                        case AudioObjectType.Playlist:
                            AudioManager.ChangePlaylistPitch(aGroup, curve.Evaluate(prop));
                            break;
                    }
                    break;
                case AudioPropertyType.SpatialBlend:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            AudioManager.ChangeAudioGroupSpatialBlend(aGroup, curve.Evaluate(prop), true);
                            break;
                        case AudioObjectType.Playlist:
                            AudioManager.ChangePlaylistSpatialBlend(aGroup, curve.Evaluate(prop));
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// The PropertyChanged event used when the parameter is an bool, and the state has changed
        /// </summary>
        /// <param name="prop">The current bool value</param>
        public void PropertyChanged(bool prop) {
            // False reads curve key 0 and true reads key 1, the two keys SetInitialKeys places at
            // times 0 and 1.
            int pos = 0;
            if (prop == true) { pos = 1; }
            while (tempCurve.length < 2) { tempCurve.AddKey(tempCurve.length, 0); }
            this.ChangeTempKeyframeValue(1, curve.keys[pos].value, 1);
            switch (property) {
                case AudioPropertyType.Volume:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetAudioGroupVolume(aGroup), 0);
                            break;
                        case AudioObjectType.Playlist:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetPlaylistVolume(aGroup), 0);
                            break;
                    }
                    break;
                case AudioPropertyType.Pitch:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetAudioGroupPitch(aGroup), 0);
                            break;
                        case AudioObjectType.Playlist:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetPlaylistPitch(aGroup), 0);
                            break;
                    }
                    break;
                case AudioPropertyType.SpatialBlend:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetAudioGroupSpatialBlend(aGroup), 0);
                            break;
                        case AudioObjectType.Playlist:
                            this.ChangeTempKeyframeValue(0, AudioManager.GetPlaylistSpatialBlend(aGroup), 0);
                            break;
                    }
                    break;
            }
            // Same restart rule as the enum handler: a running fade is stopped before a new one
            // starts from the current value.
            if (!fading) {
                fadeRoutine = StartCoroutine(FadeProperty());
            }
            else {
                if (fadeRoutine != null) { StopCoroutine(fadeRoutine); }
                fadeRoutine = StartCoroutine(FadeProperty());
            }
        }
        /// <summary>
        /// Changes the property gradually over time
        /// </summary>
        IEnumerator FadeProperty() {
            // Set before the loop, so a change that arrives mid-fade stops this run before
            // starting another.
            fading = true;
            timer = 0;
            // With TransitionTime at 0 or below the loop never runs. There is then no division by
            // zero, and only the final write below takes effect.
            while (timer < TransitionTime) {
                timer += Time.deltaTime;
                // Example: TransitionTime 0.5 and frames of 0.2 s give positions 0.4, 0.8 and 1.2,
                // so the last step overshoots 1.
                TimelinePosition = timer / TransitionTime;

                switch (property) {
                    case AudioPropertyType.Volume:
                        switch (objectType) {
                            case AudioObjectType.Group:
                                AudioManager.ChangeAudioGroupVolume(this.aGroup, tempCurve.Evaluate(TimelinePosition));
                                break;
                            case AudioObjectType.Playlist:
                                AudioManager.ChangePlaylistVolume(this.aGroup, tempCurve.Evaluate(TimelinePosition));
                                break;
                        }
                        break;
                    case AudioPropertyType.Pitch:
                        switch (objectType) {
                            case AudioObjectType.Group:
                                // Pitch is not read from tempCurve during the fade.
                                // AudioMath.InterpolatePitch gets the start and target key values
                                // and the position instead.
                                AudioManager.ChangeAudioGroupPitch(this.aGroup, AudioMath.InterpolatePitch(tempCurve.keys[0].value, tempCurve.keys[1].value, TimelinePosition), true);
                                break;
                            case AudioObjectType.Playlist:
                                AudioManager.ChangePlaylistPitch(this.aGroup, AudioMath.InterpolatePitch(tempCurve.keys[0].value, tempCurve.keys[1].value, TimelinePosition));
                                break;
                        }
                        break;
                    case AudioPropertyType.SpatialBlend:
                        switch (objectType) {
                            case AudioObjectType.Group:
                                AudioManager.ChangeAudioGroupSpatialBlend(this.aGroup, tempCurve.Evaluate(TimelinePosition), true);
                                break;
                            case AudioObjectType.Playlist:
                                AudioManager.ChangePlaylistSpatialBlend(this.aGroup, tempCurve.Evaluate(TimelinePosition));
                                break;
                        }
                        break;
                }
                // Waits one frame between steps.
                yield return null;
            }
            // After the loop the value at time 1 is written once more, so the property ends
            // exactly on the target whatever the last position was.
            switch (property) {
                case AudioPropertyType.Volume:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            AudioManager.ChangeAudioGroupVolume(this.aGroup, tempCurve.Evaluate(1));
                            break;
                        case AudioObjectType.Playlist:
                            AudioManager.ChangePlaylistVolume(this.aGroup, tempCurve.Evaluate(1));
                            break;
                    }
                    break;
                case AudioPropertyType.Pitch:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            AudioManager.ChangeAudioGroupPitch(this.aGroup, tempCurve.Evaluate(1), true);
                            break;
                        case AudioObjectType.Playlist:
                            AudioManager.ChangePlaylistPitch(this.aGroup, tempCurve.Evaluate(1));
                            break;
                    }
                    break;
                case AudioPropertyType.SpatialBlend:
                    switch (objectType) {
                        case AudioObjectType.Group:
                            AudioManager.ChangeAudioGroupSpatialBlend(this.aGroup, tempCurve.Evaluate(1), true);
                            break;
                        case AudioObjectType.Playlist:
                            AudioManager.ChangePlaylistSpatialBlend(this.aGroup, tempCurve.Evaluate(1));
                            break;
                    }
                    break;
            }
            // Cleared only on normal completion. StopCoroutine leaves it true.
            fading = false;
        }
        /// <summary>
        /// Applies the current parameter value through curve with no fade. A bool reads as time 0
        /// or 1, an enum as its state index and a float as its own value. Nothing is written for
        /// None.
        /// </summary>
        public void UpdateImmediate() {
            // A fade started by the same change would otherwise go on from where it was.
            if (fadeRoutine != null) { StopCoroutine(fadeRoutine); }
            bool val = false;
            int time = 0;
            switch (parameter) {
                case AudioParameterType.aBool:
                    switch (property) {
                        case AudioPropertyType.Volume:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    // Example: a true value gives time 1, so the property takes
                                    // the value of curve at time 1.
                                    val = aParams.GetBool(parameterName);
                                    time = 0;
                                    if (val == true) { time = 1; }
                                    AudioManager.ChangeAudioGroupVolume(this.aGroup, curve.Evaluate(time));
                                    break;
                                case AudioObjectType.Playlist:
                                    val = aParams.GetBool(parameterName);
                                    time = 0;
                                    if (val == true) { time = 1; }
                                    AudioManager.ChangePlaylistVolume(this.aGroup, curve.Evaluate(time));
                                    break;
                            }
                            break;
                        case AudioPropertyType.Pitch:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    val = aParams.GetBool(parameterName);
                                    time = 0;
                                    if (val == true) { time = 1; }
                                    AudioManager.ChangeAudioGroupPitch(this.aGroup, curve.Evaluate(time), true);
                                    break;
                                case AudioObjectType.Playlist:
                                    val = aParams.GetBool(parameterName);
                                    time = 0;
                                    if (val == true) { time = 1; }
                                    AudioManager.ChangePlaylistPitch(this.aGroup, curve.Evaluate(time));
                                    break;
                            }
                            break;
                        case AudioPropertyType.SpatialBlend:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    val = aParams.GetBool(parameterName);
                                    time = 0;
                                    if (val == true) { time = 1; }
                                    AudioManager.ChangeAudioGroupSpatialBlend(this.aGroup, curve.Evaluate(time), true);
                                    break;
                                case AudioObjectType.Playlist:
                                    val = aParams.GetBool(parameterName);
                                    time = 0;
                                    if (val == true) { time = 1; }
                                    AudioManager.ChangePlaylistSpatialBlend(this.aGroup, curve.Evaluate(time));
                                    break;
                            }
                            break;
                    }
                    break;
                case AudioParameterType.aEnum:
                    switch (property) {
                        case AudioPropertyType.Volume:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    // The state index is used as the X position, matching the key
                                    // times that SetInitialKeys lays out.
                                    AudioManager.ChangeAudioGroupVolume(this.aGroup, curve.Evaluate(aParams.GetStateIndex(parameterName)));
                                    break;
                                case AudioObjectType.Playlist:
                                    AudioManager.ChangePlaylistVolume(this.aGroup, curve.Evaluate(aParams.GetStateIndex(parameterName)));
                                    break;
                            }
                            break;
                        case AudioPropertyType.Pitch:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    AudioManager.ChangeAudioGroupPitch(this.aGroup, curve.Evaluate(aParams.GetStateIndex(parameterName)), true);
                                    break;
                                case AudioObjectType.Playlist:
                                    AudioManager.ChangePlaylistPitch(this.aGroup, curve.Evaluate(aParams.GetStateIndex(parameterName)));
                                    break;
                            }
                            break;
                        case AudioPropertyType.SpatialBlend:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    AudioManager.ChangeAudioGroupSpatialBlend(this.aGroup, curve.Evaluate(aParams.GetStateIndex(parameterName)), true);
                                    break;
                                case AudioObjectType.Playlist:
                                    AudioManager.ChangePlaylistSpatialBlend(this.aGroup, curve.Evaluate(aParams.GetStateIndex(parameterName)));
                                    break;
                            }
                            break;
                    }
                    break;
                case AudioParameterType.aFloat:
                    switch (property) {
                        case AudioPropertyType.Volume:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    // The float is evaluated as it is, on a curve that
                                    // SetInitialKeys spans from minValue to maxValue.
                                    AudioManager.ChangeAudioGroupVolume(this.aGroup, curve.Evaluate(aParams.GetFloat(parameterName)));
                                    break;
                                case AudioObjectType.Playlist:
                                    AudioManager.ChangePlaylistVolume(this.aGroup, curve.Evaluate(aParams.GetFloat(parameterName)));
                                    break;
                            }
                            break;
                        case AudioPropertyType.Pitch:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    AudioManager.ChangeAudioGroupPitch(this.aGroup, curve.Evaluate(aParams.GetFloat(parameterName)), true);
                                    break;
                                case AudioObjectType.Playlist:
                                    AudioManager.ChangePlaylistPitch(this.aGroup, curve.Evaluate(aParams.GetFloat(parameterName)));
                                    break;
                            }
                            break;
                        case AudioPropertyType.SpatialBlend:
                            switch (objectType) {
                                case AudioObjectType.Group:
                                    AudioManager.ChangeAudioGroupSpatialBlend(this.aGroup, curve.Evaluate(aParams.GetFloat(parameterName)), true);
                                    break;
                                case AudioObjectType.Playlist:
                                    AudioManager.ChangePlaylistSpatialBlend(this.aGroup, curve.Evaluate(aParams.GetFloat(parameterName)));
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }
    }
}
