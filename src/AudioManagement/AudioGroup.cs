/*
 * Plays one clip from a list on each Play call, on the object's first AudioSource, with optional
 * loop, random pitch, start delay and fade-in. Clips are picked at random without repeating the
 * previous pick, or in a fixed rotation. LoadToManager registers the group by name with
 * AudioManager, keeping the first registered group and destroying later duplicates. The registered
 * group removes itself when the scene it started in unloads. After each play in play mode, the
 * rotation state is copied onto the registered group of that name, and PlayInInspector lets the
 * editor preview the sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AudioManagement
{
    [Serializable]
    public class AudioGroup : AudioObject
    {
        /// <summary>
        /// An AudioClip with its own volume factor, which Volume() multiplies in.
        /// </summary>
        [Serializable]
        public class Clip
        {
            public AudioClip clip;
            public float volume = 1f;
        }

        public List<Clip> sounds;

        public string groupName
        {
            get { return name; }
            set { name = value; }
        }

        public bool loop;
        public bool randomPitch = false;
        public bool useDelay = false;
        public float maxDelay = 0.1f;
        public float minDelay = 0f;
        public float lowPitch = -0.05f;
        public float highPitch = 0.05f;
        public bool playRandom = true;
        /// <summary>
        /// Last random pick, excluded from the next one; -1 means nothing has been picked yet.
        /// </summary>
        [HideInInspector]
        public int lastPlayed = -1;
        /// <summary>
        /// Next index to play in ordered mode.
        /// </summary>
        [HideInInspector]
        public int orderedPlay = 0;
        public int currentClip = 0;
        public int maxInstances = 4;
        public bool limitInstances = false;
        public int indexPosition;

        public delegate void CallBack();

        /// <summary>
        /// Invoked from OnDestroy in play mode only.
        /// </summary>
        public event CallBack callBack;

        public override void Init()
        {
            base.Init();

            SceneManager.sceneUnloaded += LevelUnloaded;

            initialized = true;
        }

        /// <summary>
        /// Acts only when destroyAfterLevel is set and the unloaded scene has the name of the scene
        /// that was active at Init.
        /// </summary>
        void LevelUnloaded(Scene scene)
        {
            if (destroyAfterLevel && scene.name == startingLevel.name)
            {
                AudioManager.StopAllInAudioGroup(groupName);
                manager.RemoveAudioGroup(this);
                if (manager.logEvents)
                {
                    Debug.Log("AudioGroup " + groupName + " removed from manager.");
                }
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// If a group with this name is already registered, this object is destroyed and the
        /// registered one is kept. When the registered one is scene-bound, its startingLevel moves
        /// to the active scene, so it now goes away with the current scene instead.
        /// </summary>
        public void LoadToManager()
        {
            manager = AudioManager.Instance;
            underManager = true;
            destroyAfterLevel = true;

            gameObject.transform.SetParent(AudioManager.Instance.gameObject.transform);

            if (!manager.soundGroups.ContainsKey(groupName))
            {
                manager.audioGroups.Add(this);
                manager.soundGroups.Add(groupName, this);

                Init();

                if (manager.logEvents)
                {
                    Debug.Log("AudioGroup " + groupName + " added to manager.");
                }
            }
            else
            {
                if (manager.soundGroups[groupName].destroyAfterLevel)
                {
                    manager.soundGroups[groupName].startingLevel = SceneManager.GetActiveScene();
                    Destroy(gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// group renames the GameObject and thus groupName, which the final SetOrder lookup uses.
        /// </summary>
        public void Play(string group)
        {
            name = group;

            sources[0].loop = loop;
            SetMute(mute);

            if (sounds.Count == 0)
            {
                if (!manager.ignoreMissing)
                {
                    Debug.LogError(groupName + " does not contain any AudioClips!");
                }
                return;
            }


            // check for single elements 
            if (sounds.Count > 1 && playRandom)
            {
                // Random mode picks any index except the previous random pick.
                currentClip = PickRandom();
                sources[0].clip = sounds[currentClip].clip;
            }
            else if (sounds.Count > 1 && !playRandom)
            {
                // Ordered mode plays orderedPlay and then advances it, so with 3 clips successive
                // calls play 0, 1, 2, 0.
                sources[0].clip = sounds[orderedPlay].clip;
                currentClip = orderedPlay;
                IncreaseOrder();
            }
            else
            {
                sources[0].clip = sounds[0].clip;
                currentClip = 0;
            }

            // Sets the source volume from Volume() for the newly chosen clip.
            AdjustVolume();

            // Skipped during an inspector preview, so the temporary blend set by PlayInInspector
            // is kept.
            if (!playingInInspector)
                sources[0].spatialBlend = spatialBlend;

            if (randomPitch)
            {
                sources[0].pitch = RandomPitch();
            }
            else
            {
                sources[0].pitch = pitch;
            }

            // The source starts silent, and StartFade, called after playback starts, ramps it from
            // 0 to Volume(). Setting fading also stops Update from resetting the volume in the
            // meantime.
            if (fadeInOnStart)
            {
                sources[0].volume = 0;
                fading = true;
            }

            if (useDelay)
            {
                double delayTime = AudioSettings.dspTime + UnityEngine.Random.Range(minDelay, maxDelay);
                sources[0].PlayScheduled(delayTime);

                if (manager.logEvents)
                {
                    Debug.Log(groupName + "(" + sources[0].clip.name + "): played with delay of " + delayTime + "s");
                }
            }
            else
            {
                sources[0].Play();

                if (manager.logEvents)
                {
                    Debug.Log(groupName + "(" + sources[0].clip.name + "): played");
                }
            }

            if (fadeInOnStart)
            {
                StartFade(volume, fadeInTime);
            }

            // Copies the rotation state onto the group registered under groupName; this runs only
            // in play mode.
            if (Application.isPlaying)
            {
                AudioManager.Instance.soundGroups[groupName].SetOrder(lastPlayed, orderedPlay);
            }
        }
        /// <summary>
        /// In play mode the result is clip volume × group volume × bus volume × master volume, e.g.
        /// 0.5 × 0.8 × 0.5 × 1 = 0.2. In the editor the bus is looked up by name in manager.Busses,
        /// defaulting to 1, and with no manager only clip × group volume is used. An empty list
        /// returns 0.
        /// </summary>
        public override float Volume()
        {
            if (sounds.Count == 0)
            {
                return 0;
            }

            if (Application.isPlaying)
            {
                busVolume = AudioManager.Instance.busses[Bus].Volume();
                return (sounds[currentClip].volume * volume) * busVolume * AudioManager.Instance.MasterVolume;
            }
            else
            {
                busVolume = 1f;

                if (manager != null)
                {
                    foreach (AudioManager.Bus bus in manager.Busses)
                    {
                        if (bus.busName == Bus)
                        {
                            busVolume = bus.busVolume;
                        }
                    }
                    return (sounds[currentClip].volume * volume) * busVolume * manager.MasterVolume;
                }
                else
                {
                    return (sounds[currentClip].volume * volume);
                }
            }
        }
        public void SetOrder(int playedLast, int order)
        {
            lastPlayed = playedLast;
            orderedPlay = order;
        }
        /// <summary>
        /// Wraps to 0 when the index reaches the clip count.
        /// </summary>
        void IncreaseOrder()
        {
            orderedPlay += 1;
            if (orderedPlay == sounds.Count)
            {
                orderedPlay = 0;
            }
        }
        /// <summary>
        /// Returns pitch × 2^r, with r drawn from [lowPitch, highPitch]. The defaults give roughly
        /// 0.966 to 1.035 times pitch.
        /// </summary>
        private float RandomPitch()
        {
            float random = UnityEngine.Random.Range(lowPitch, highPitch);
            random = pitch * Mathf.Pow(2.0f, random);
            return random;
        }
        /// <summary>
        /// Draws again until the index differs from lastPlayed. Play calls this only with two or
        /// more clips, so the loop ends. The pick becomes the new lastPlayed.
        /// </summary>
        int PickRandom()
        {
            int soundPos = UnityEngine.Random.Range(0, sounds.Count);

            while (soundPos == lastPlayed)
            {
                soundPos = UnityEngine.Random.Range(0, sounds.Count);
            }
            lastPlayed = soundPos;

            return soundPos;
        }
        /// <summary>
        /// Reports the group's volume to the manager by name. AudioObject.Update calls this when,
        /// under the manager, the source volume drifts from Volume().
        /// </summary>
        public override void ChangeVolumeUnderManager()
        {
            AudioManager.ChangeAudioGroupVolume(groupName, volume);
        }

        public override void PitchChanged()
        {
        }

        /// <summary>
        /// Stops listening for scene unloads. Fires the callback only in play mode, so destroying
        /// the object in the editor does not trigger game logic.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            SceneManager.sceneUnloaded -= LevelUnloaded;
            if (Application.isPlaying)
            {
                if (callBack != null)
                {
                    callBack();
                }
            }

            // Guards the case where no manager instance exists any more.
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.RemoveFromPlaying(this);
            }
        }

        /// <summary>
        /// Unregisters the group, then destroys the GameObject immediately. A
        /// MissingReferenceException for an object that is already destroyed is caught and
        /// discarded.
        /// </summary>
        public void RemoveFromManager()
        {
            manager.RemoveAudioGroup(this);

            try
            {
                if (gameObject != null)
                    DestroyImmediate(gameObject);
            }
            catch (MissingReferenceException e)
            {
                e.ToString();
            }
        }
        /// <summary>
        /// Editor preview: makes sure sources has an entry, taken from the first AudioSource
        /// component, then plays with playingInInspector set. With playStereoInEditor the sources
        /// get blend 0 and the stored spatialBlend is left alone; otherwise the stored value is
        /// applied. SetSpatialBlend runs before playingInInspector is set, so it takes its
        /// edit-mode branch.
        /// </summary>
        public void PlayInInspector()
        {
            if (sounds.Count > 0)
            {
                if (sources.Length < 1)
                {
                    Array.Resize(ref sources, 1);
                    sources[0] = gameObject.GetComponent<AudioSource>();
                }

                if (!manager.playStereoInEditor)
                    SetSpatialBlend(spatialBlend);

                playingInInspector = true;

                if (manager.playStereoInEditor)
                    TempSpatialBlend(0f);

                Play(groupName);
            }
        }
        /// <summary>
        /// Appends a clip with a volume factor of 1.
        /// </summary>
        public void AddSound(AudioClip clip)
        {
            Clip newClip = new Clip();
            newClip.clip = clip;
            newClip.volume = 1f;
            sounds.Add(newClip);
        }
    }
}
