/*
 * Abstract base for playable audio components. It owns the GameObject's AudioSources and applies
 * volume, pitch, spatial blend, mute, mixer group and loop to each of them. Subclasses supply
 * Volume(), the target level, and base Init must run first to collect the sources, resolve the bus
 * and mixer group, and record the original pitch and volume. Fades and pitch glides run as
 * coroutines started by name and share timer fields, while the stopped and fading flags tie Stop,
 * StartFade and Update together. Update pulls the source volume back to Volume() when not paused,
 * fading or stopping.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace AudioManagement
{
    [Serializable]
    [ExecuteInEditMode]
    public abstract class AudioObject : MonoBehaviour
    {
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute = false;
        public float spatialBlend = 1f;

        /// <summary>
        /// Optional parameter-driven effects, each used only when its matching Set flag is also
        /// true.
        /// </summary>
        public ParameterEffect volumeParam;
        public ParameterEffect pitchParam;
        public ParameterEffect spatialBlendParam;

        public bool volumeParamSet = false;
        public bool pitchParamSet = false;
        public bool spatialBlendParamSet = false;

        public string Bus;
        public AudioMixerGroup mixerGroup;
        public AudioSource[] sources;

        /// <summary>
        /// Pitch glide state shared by GlidePitch and GlidePitchEnum.
        /// </summary>
        bool isGliding = false;
        float glideTimer = 0f;
        float glideTotalTime;
        float pitchStart;
        float toPitch;
        public float pitchGlide = 5f;

        public bool fading = false;
        /// <summary>
        /// Fade state shared by StartFade and FadeVolume.
        /// </summary>
        float fadeStartVolume;
        float fadeTimer;
        float fadeTime;
        public float fadeOutTime = 0.1f;
        public float fadeInTime = 1f;
        public bool fadeOutOnStop;
        public bool fadeInOnStart;
        /// <summary>
        /// True while a fade-out started by Stop is running. It blocks new fades and Update's
        /// volume sync.
        /// </summary>
        public bool stopped = false;

        public bool playingInInspector = false;

        public AudioManager manager;

        public bool underManager;
        public bool paused = false;

        /// <summary>
        /// Captured by Init; ResetPitch and the end of a stop fade restore them.
        /// </summary>
        public float originalPitch = 1f;
        public float originalVolume = 1f;

        /// <summary>
        /// When true, Update destroys the GameObject once it stops playing while outside the
        /// manager.
        /// </summary>
        public bool instantiatedObject = true;

        public bool destroyAfterLevel = false;
        /// <summary>
        /// Scene active at Init; subclasses compare the names of unloaded scenes against it.
        /// </summary>
        public Scene startingLevel;

        public float busVolume = 1f;
        public bool initialized = false;

        public abstract float Volume();
        public abstract void ChangeVolumeUnderManager();
        public abstract void PitchChanged();

        /// <summary>
        /// Requires manager.busses to hold the key "_None", because an unknown Bus falls back to it
        /// and is then indexed. An explicit mixerGroup takes priority over the bus's group.
        /// </summary>
        public virtual void Init()
        {
            if (manager == null)
            {
                manager = AudioManager.Instance;
            }
            startingLevel = SceneManager.GetActiveScene();
            sources = this.GetComponents<AudioSource>();
            originalPitch = pitch;
            originalVolume = volume;

            if (!manager.busses.ContainsKey(Bus))
            {
                Bus = "_None";
            }
            if (mixerGroup != null)
            {
                SetMixerGroup(mixerGroup);
            }
            else
            {
                if (manager.busses[Bus].mixerGroup != null)
                {
                    SetMixerGroup(AudioManager.Instance.busses[Bus].mixerGroup);
                }
            }
            if (volumeParamSet && volumeParam != null)
            {
                volumeParam.Init(this);
            }
            if (pitchParamSet && pitchParam != null)
            {
                pitchParam.Init(this);
            }
            if (spatialBlendParamSet && spatialBlendParam != null)
            {
                spatialBlendParam.Init(this);
            }
        }

        /// <summary>
        /// Fades from the current source volume toward Volume() as recomputed each frame. volume is
        /// set first so that Volume() already returns the target. Ignored while a stop-fade is
        /// running; a fade still running is replaced.
        /// </summary>
        public void StartFade(float setVolume, float time)
        {
            if (!stopped)
            {
                // Coroutines are started and stopped by name, so a fade already running is
                // replaced rather than doubled.
                StopCoroutine("FadeVolume");
                foreach (AudioSource src in sources)
                {
                    // With several sources, the start level is the last source's volume.
                    fadeStartVolume = src.volume;
                }
                fadeTimer = time;
                fadeTime = time;
                fading = true;

                volume = setVolume;

                StartCoroutine("FadeVolume");
            }
        }

        /// <summary>
        /// Restores the pitch captured at Init on every source at once; PitchChanged runs once per
        /// source.
        /// </summary>
        public void ResetPitch()
        {
            pitch = originalPitch;
            foreach (AudioSource src in sources)
            {
                src.pitch = pitch;
                PitchChanged();
            }
        }

        /// <summary>
        /// Glides back to the pitch captured by Init.
        /// </summary>
        public void GlideResetPitch()
        {
            GlidePitch(originalPitch);
        }

        /// <summary>
        /// Glide length = sqrt(|pitch change|) × pitchGlide. Going from 1 to 2 with pitchGlide 5
        /// takes 5 s, and 1 to 1.25 takes 2.5 s. A request for the current pitch, or for the target
        /// of a glide still running, is ignored.
        /// </summary>
        public void GlidePitch(float glideToPitch)
        {
            if (glideToPitch != pitch && (!isGliding || glideToPitch != toPitch))
            {
                if (isGliding)
                {
                    StopCoroutine("GlidePitchEnum");
                }

                isGliding = true;
                glideTimer = 0;

                // The start pitch is read from the sources, from the last one if there are
                // several.
                foreach (AudioSource src in sources)
                {
                    pitchStart = src.pitch;
                }
                toPitch = glideToPitch;
                float calcPitch = toPitch - pitchStart;
                calcPitch = Mathf.Sqrt(Mathf.Abs(calcPitch));
                glideTotalTime = calcPitch * pitchGlide;
                StartCoroutine("GlidePitchEnum");
            }
        }

        /// <summary>
        /// NaN is ignored, and other values are clamped to [-3, 3], so 4.5 becomes 3. If the
        /// sources array is empty, the sources are fetched again.
        /// </summary>
        public void SetPitch(float newPitch)
        {
            if (!float.IsNaN(newPitch))
            {
                newPitch = Mathf.Clamp(newPitch, -3f, 3f);

                pitch = newPitch;
                if (sources.Length == 0)
                {
                    sources = GetComponents<AudioSource>();
                }
                foreach (AudioSource src in sources)
                {
                    src.pitch = newPitch;
                    PitchChanged();
                }
            }
        }
        /// <summary>
        /// Stores the blend and applies it to every source. Outside play mode, and not during an
        /// inspector preview, an empty sources array is first refilled from the components.
        /// </summary>
        public void SetSpatialBlend(float newSpatialBlend)
        {
            if (!Application.isPlaying && !playingInInspector)
            {
                spatialBlend = newSpatialBlend;
                if (sources.Length == 0)
                {
                    sources = GetComponents<AudioSource>();
                }
                foreach (AudioSource src in sources)
                {
                    src.spatialBlend = newSpatialBlend;
                }
            }
            else
            {
                spatialBlend = newSpatialBlend;
                foreach (AudioSource src in sources)
                {
                    src.spatialBlend = spatialBlend;
                }
            }
        }
        public void SetLoop(bool loop)
        {
            foreach (AudioSource src in sources)
            {
                src.loop = loop;
            }
        }
        public void SetMute(bool Mute)
        {
            mute = Mute;
            foreach (AudioSource src in sources)
            {
                src.mute = Mute;
            }
        }
        public void PauseSound()
        {
            paused = true;

            foreach (AudioSource src in sources)
            {
                src.Pause();
            }
        }
        public void ResumeSound()
        {
            paused = false;

            foreach (AudioSource src in sources)
            {
                src.Play();
            }
        }
        /// <summary>
        /// With fadeOutOnStop set, in play mode and with an audible first source, Stop starts a
        /// fade to 0 and leaves the hard stop to FadeEnded; repeated calls during that fade do
        /// nothing. Otherwise every source stops at once and the paused flag is cleared.
        /// </summary>
        public void Stop()
        {
            if (fadeOutOnStop && sources[0].volume > 0 && Application.isPlaying)
            {
                if (!stopped)
                {
                    StartFade(0f, fadeOutTime);
                    // Set after StartFade, which ignores requests while stopped is true.
                    stopped = true;
                }
            }
            else
            {
                foreach (AudioSource src in sources)
                {
                    src.Stop();
                }
                paused = false;
            }
        }

        /// <summary>
        /// Mathf.Lerp clamps time to [0, 1].
        /// </summary>
        void Fade(float start, float end, float time)
        {
            foreach (AudioSource src in sources)
            {
                src.volume = Mathf.Lerp(start, end, time);
            }
        }

        /// <summary>
        /// Each frame the blend factor is 1 − remaining/total, so 0.25 s into a 1 s fade it is
        /// 0.25. The end level is Volume(), read again each frame, so bus or master changes during
        /// a fade are followed. The last call uses a factor of 1 to land exactly on the target.
        /// </summary>
        public IEnumerator FadeVolume()
        {
            while (fadeTimer > 0)
            {
                fadeTimer -= Time.deltaTime;
                Fade(fadeStartVolume, Volume(), Mathf.Abs(1 - (fadeTimer / fadeTime)));
                yield return null;
            }

            Fade(fadeStartVolume, Volume(), 1);
            FadeEnded();
        }

        /// <summary>
        /// After a stop fade, stopped is cleared and Stop runs again. The source volume is now 0,
        /// so Stop takes the hard-stop branch, and volume then returns to the value captured at
        /// Init.
        /// </summary>
        void FadeEnded()
        {
            if (stopped)
            {
                stopped = false;
                Stop();
                volume = originalVolume;
            }
            fading = false;
        }

        /// <summary>
        /// Interpolates with AudioMath.InterpolatePitch and writes the result to every source and
        /// to pitch. isGliding is cleared once the end pitch is reached exactly.
        /// </summary>
        void GlidePitchGroup(float start, float end, float time)
        {
            float interpolated = AudioMath.InterpolatePitch(start, end, time);

            foreach (AudioSource src in sources)
            {
                src.pitch = interpolated;
                pitch = src.pitch;
            }

            PitchChanged();

            if (pitch == end)
            {
                isGliding = false;
            }
        }

        /// <summary>
        /// Progress is elapsed time divided by total time. When glideTotalTime is 0, the loop is
        /// skipped and the final step jumps straight to the target.
        /// </summary>
        public IEnumerator GlidePitchEnum()
        {
            while (glideTimer < glideTotalTime)
            {
                glideTimer += Time.deltaTime;
                GlidePitchGroup(pitchStart, toPitch, glideTimer / glideTotalTime);
                yield return null;
            }

            GlidePitchGroup(pitchStart, toPitch, 1);
            isGliding = false;
        }

        /// <summary>
        /// In play mode, syncing the source volume to Volume() is skipped while paused, fading or
        /// stopping, and under the manager a change is also reported through
        /// ChangeVolumeUnderManager. Outside the manager, under the same conditions, an
        /// instantiated object destroys itself once its first AudioSource stops. In the editor the
        /// volume is synced whenever sources exist.
        /// </summary>
        public virtual void Update()
        {
            if (Application.isPlaying)
            {
                if (!underManager)
                {
                    if (!paused)
                    {
                        if (!fading)
                        {
                            if (!stopped)
                            {
                                if (!GetComponent<AudioSource>().isPlaying && instantiatedObject)
                                {
                                    Destroy(gameObject);
                                }
                                if (sources[0].volume != Volume())
                                {
                                    AdjustVolume();
                                }
                            }
                        }
                    }
                }

                if (underManager)
                {
                    if (!paused)
                    {
                        if (!fading)
                        {
                            if (!stopped)
                            {
                                if (sources[0].volume != Volume())
                                {
                                    AdjustVolume();
                                    ChangeVolumeUnderManager();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (sources.Length > 0)
                {
                    if (sources[0].volume != Volume())
                    {
                        AdjustVolume();
                    }
                }
            }
        }
        /// <summary>
        /// Volume() is evaluated for each source, and every source gets the same value.
        /// </summary>
        public void AdjustVolume()
        {
            foreach (AudioSource src in sources)
            {
                src.volume = Volume();
            }
        }
        public void SetMixerGroup(AudioMixerGroup group)
        {
            foreach (AudioSource source in sources)
            {
                source.outputAudioMixerGroup = group;
            }
        }
        /// <summary>
        /// Returns true if any source is playing.
        /// </summary>
        public bool isPlaying()
        {
            foreach (AudioSource src in sources)
            {
                if (src.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }
        public void SetIsNotUnderManager()
        {
            underManager = false;
        }
        public void SetIsUnderManager()
        {
            underManager = true;
        }
        public void SetManager(AudioManager Manager)
        {
            manager = Manager;
        }
        /// <summary>
        /// Lets each active parameter effect check its parameter again.
        /// </summary>
        public void CheckParamEffects()
        {
            if (volumeParamSet && volumeParam != null)
            {
                volumeParam.CheckParameter();
            }
            if (pitchParamSet && pitchParam != null)
            {
                pitchParam.CheckParameter();
            }
            if (spatialBlendParamSet && spatialBlendParam != null)
            {
                spatialBlendParam.CheckParameter();
            }
        }
        /// <summary>
        /// Parameter effects are removed only in play mode, so destroying the object in the editor
        /// leaves them alone.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (volumeParamSet && Application.isPlaying)
            {
                if (volumeParam != null)
                {
                    volumeParam.Remove();
                }
            }
            if (pitchParamSet && Application.isPlaying)
            {
                if (pitchParam != null)
                {
                    pitchParam.Remove();
                }
            }
            if (spatialBlendParamSet && Application.isPlaying)
            {
                if (spatialBlendParam != null)
                {
                    spatialBlendParam.Remove();
                }
            }
        }
        /// <summary>
        /// Sets the blend on the sources only and leaves the stored spatialBlend, so a later
        /// SetSpatialBlend can restore it.
        /// </summary>
        public void TempSpatialBlend(float tempBlend)
        {
            if (sources.Length == 0)
            {
                sources = GetComponents<AudioSource>();
            }
            foreach (AudioSource src in sources)
            {
                src.spatialBlend = tempBlend;
            }
        }
    }
}
