/*
 * Plays a list of clips back to back through two AudioSources used in turn: one plays the current
 * track while the other holds the next one, started with PlayScheduled at the end of the current
 * clip plus a gap. Update notices when the current source stops, swaps the two sources and queues
 * the track after; currentClip always names the next track to queue rather than the one playing.
 * Init attaches a BeatTracker to every track whose clip has a BeatTrackerProfile, and each tracker
 * is started on the source its track will use and handed to the manager while that track plays. A
 * one-track list is padded with a second copy of its entry so the handover has a clip to queue,
 * and an inspector preview stores the order in playlistOrder so it can be put back later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AudioManagement.BeatTracking;

namespace AudioManagement
{
    [System.Serializable]
    public class Playlist : AudioObject
    {
        /// <summary>
        /// The play order; StartPlaylist and AdvancePlaylist shuffle it in place when
        /// shufflePlaylist is set.
        /// </summary>
        public List<PlaylistClip> playlist;
        /// <summary>
        /// Copy of the order taken by PlayInInspector; Init and StopPlaylist copy it back and clear
        /// it, undoing shuffling and one-track padding.
        /// </summary>
        List<PlaylistClip> playlistOrder = new List<PlaylistClip>();
        public bool shufflePlaylist;
        public bool playOnStart = true;
        /// <summary>
        /// Index of the next track to queue; after PlayFirst or a handover it is one past the track
        /// now playing, wrapped.
        /// </summary>
        int currentClip = 0;
        bool playlistPlaying = false;
        /// <summary>
        /// nextSource and currentSource always hold 0 and 1 in some order and are swapped by
        /// SwitchSources.
        /// </summary>
        int nextSource = 1;
        int currentSource = 0;
        /// <summary>
        /// Set only in play-mode Start when the AudioManager instance exists; OnDestroy unregisters
        /// only then.
        /// </summary>
        bool managerExists = false;
        public float gapBetweenTracks;
        float betweenTracksTimer;
        /// <summary>
        /// DSP time at which the queued source starts; Update uses it to time the track after that
        /// one.
        /// </summary>
        double nextStartTime;
        /// <summary>
        /// Follows the loop state last applied with SetLoop; while it is true no follow-up track is
        /// queued.
        /// </summary>
        bool isLooping = false;
        PlaylistClip currentlyPlaying;
        /// <summary>
        /// Set when the scene unload finds the playlist still playing; Update destroys the object
        /// once it has stopped.
        /// </summary>
        bool destroyWhenStopped = false;
        List<BeatTracker> beatTrackers = new List<BeatTracker>();

        /// <summary>
        /// The name is the GameObject's name, which is also the key in the manager's playlistNames.
        /// </summary>
        public string playlistName
        {
            get
            {
                return gameObject.name;
            }
            set
            {
                gameObject.name = value;
            }
        }

        public override void Init()
        {
            base.Init();
            Resources.Load("BeatProfiles");
            BeatTrackerProfile[] profiles = GameObject.FindObjectsOfType<BeatTrackerProfile>();
            if(playlistOrder.Count != 0)
            {
                // A snapshot one shorter than the list is the one-track case: [A] stored, list
                // padded to [A, A]; A is copied back to index 0 and the padding removed, leaving
                // [A].
                if (playlistOrder.Count == playlist.Count || playlistOrder.Count + 1 == playlist.Count)
                {
                    for (int i = 0; i < playlistOrder.Count; i++)
                    {
                        if (playlistOrder[i] != null)
                            playlist[i] = playlistOrder[i];
                    }
                    if (playlistOrder.Count == 1)
                        playlist.RemoveAt(1);
                    playlistOrder.Clear();
                }
            }
            // Each profile whose clip is the same AudioClip object as a track's clip gets a new
            // BeatTracker component on this GameObject, which is also stored on that track.
            for (int i = 0; i < profiles.Length; i++)
            {
                for (int j = 0; j < playlist.Count; j++)
                {
                    if (profiles[i].clip == playlist[j].clip)
                    {
                        BeatTracker newTracker = gameObject.AddComponent<BeatTracker>();
                        newTracker.clipName = profiles[i].clip.name;
                        newTracker.beats = profiles[i].CreateBeats();
                        newTracker.manager = manager;
                        beatTrackers.Add(newTracker);
                        playlist[j].beatTracker = newTracker;
                    }
                }
            }
            // Removed again in OnDestroy.
            SceneManager.sceneUnloaded += LevelUnloaded;
            initialized = true;
        }

        private void Start()
        {
            // Skipped in the editor, where PlayInInspector starts playback instead.
            if (Application.isPlaying)
            {
                if (AudioManager.Instance != null)
                {
                    managerExists = true;
                }
                if (managerExists && Bus != string.Empty)
                {
                    busVolume = AudioManager.GetBusVolume(Bus);
                }
                if (sources.Length < 2)
                {
                    Debug.LogError("Playlist requires 2 audio sources to work.");
                }
                // Padding a one-track list with the same entry lets the second source queue that
                // track again.
                if (playlist.Count == 1)
                    playlist.Add(playlist[0]);
                if (playlist.Count == 0)
                {
                    if (manager.ignoreMissing == false)
                    {
                        Debug.LogError("Playlist " + playlistName + " Contains no tracks");
                    }
                    return;
                }
                AdjustVolume();
                SetPitch(pitch);
                // Looping is off so a finished track stops its source, which is what Update waits
                // for.
                sources[0].loop = false;
                sources[1].loop = false;
                currentClip = 0;
                if (playOnStart == true)
                {
                    StartPlaylist();
                }
            }
        }

        void LevelUnloaded(Scene scene)
        {
            // Only the scene the playlist belongs to triggers removal; a playlist still playing is
            // stopped first and destroyed by Update once it has finished stopping.
            if (destroyAfterLevel == true && scene.name == startingLevel.name)
            {
                if (isPlaying() == false)
                {
                    manager.RemovePlaylist(this);
                    if (manager.logEvents == true)
                    {
                        Debug.Log("Playlist " + playlistName + " removed from manager.");
                    }
                    Destroy(gameObject);
                }
                else
                {
                    StopPlaylist();
                    destroyWhenStopped = true;
                }
            }
        }

        /// <summary>
        /// Registers this playlist under its name and parents it to the manager's GameObject; if a
        /// playlist with that name is already registered, this copy is destroyed instead.
        /// </summary>
        public void LoadToManager()
        {
            manager = AudioManager.Instance;
            underManager = true;
            destroyAfterLevel = true;
            gameObject.transform.SetParent(AudioManager.Instance.gameObject.transform);
            if (manager.playlistNames.ContainsKey(playlistName) == false)
            {
                manager.playlists.Add(this);
                manager.playlistNames.Add(playlistName, this);
                Init();
                if (manager.logEvents == true)
                {
                    Debug.Log("Playlist " + playlistName + " added to manager.");
                }
            }
            else if (manager.playlistNames[playlistName].destroyAfterLevel == true)
            {
                // The registered playlist's startingLevel moves to the active scene, so its
                // removal now waits for that scene to unload.
                manager.playlistNames[playlistName].startingLevel = SceneManager.GetActiveScene();
                Destroy(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Cancels any running fade and restores originalVolume before playing. Shuffling only at
        /// index 0 means a restart partway through keeps the current order.
        /// </summary>
        public void StartPlaylist()
        {
            stopped = false;
            StopCoroutine("FadeVolume");
            fading = false;
            volume = originalVolume;
            if (currentClip == 0 && shufflePlaylist == true)
            {
                Shuffle(playlist);
            }
            SetSpatialBlend(spatialBlend);
            PlayFirst();
        }

        public void StopPlaylist()
        {
            if (fadeOutOnStop == true && paused == false)
            {
                Stop();
                if (currentlyPlaying != null && currentlyPlaying.beatTracker != null)
                {
                    currentlyPlaying.beatTracker.StopTracker();
                    manager.beatTracker = null;
                }
                playlistPlaying = false;
                currentlyPlaying = null;
            }
            else
            {
                Stop();
                if (currentlyPlaying != null && currentlyPlaying.beatTracker != null)
                {
                    currentlyPlaying.beatTracker.StopTracker();
                    manager.beatTracker = null;
                }
                playlistPlaying = false;
                currentlyPlaying = null;
            }
            // Same restore as in Init, for a preview that is stopped. An empty snapshot can pass
            // this check when the list has one track or none; nothing is then copied.
            if (playlistOrder.Count == playlist.Count || playlistOrder.Count + 1 == playlist.Count)
            {
                for (int i = 0; i < playlist.Count; i++)
                {
                    if(i < playlistOrder.Count)
                        playlist[i] = playlistOrder[i];
                }
                if(playlistOrder.Count == 1)
                    playlist.RemoveAt(1);
                playlistOrder.Clear();
            }
        }

        //Interrupt the current clip and instead start playing the next clip
        public void PlayNext()
        {
            if (paused == false && sources[0].isPlaying == false && sources[1].isPlaying == false)
            {
                StartPlaylist();
            }
            else
            {
                SetLoop(false);
                isLooping = false;
                sources[currentSource].Stop();
                // The track being left loses its tracker, unless the next track is the same entry
                // (a padded one-track list), in which case that tracker moves to the source that
                // starts now. For a different next track, ScheduleNext already started its
                // tracker.
                if (currentlyPlaying.beatTracker != null)
                {
                    currentlyPlaying.beatTracker.StopTracker();
                    if (currentlyPlaying == playlist[currentClip])
                        currentlyPlaying.beatTracker.StartTracker(sources[nextSource]);
                }
                // The idle source is started at once rather than at its scheduled time;
                // ScheduleNext loads the next clip onto it when queuing.
                sources[nextSource].PlayScheduled(AudioSettings.dspTime);
                currentlyPlaying = playlist[currentClip];
                if (currentlyPlaying.beatTracker != null)
                {
                    manager.beatTracker = currentlyPlaying.beatTracker;
                }
                if (manager.logEvents == true)
                {
                    Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): played next track");
                }
                SwitchSources();
                AdvancePlaylist();
                // A looping track schedules no follow-up, as in PlayFirst.
                if (currentlyPlaying.loopClip == true)
                {
                    isLooping = true;
                    SetLoop(true);
                }
                else
                {
                    ScheduleNext();
                }
            }
        }

        //Temporarily stops the playlist
        public void PausePlaylist()
        {
            // The queued source is stopped rather than paused, so ResumePlaylist queues it again
            // from the time left on the paused clip.
            if (sources[currentSource].isPlaying == true)
            {
                sources[currentSource].Pause();
                sources[nextSource].Stop();
                paused = true;
                if (manager.logEvents == true)
                {
                    Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): paused");
                }
            }
        }

        //Resumes the play back of a paused playlist
        public void ResumePlaylist()
        {
            if (paused == true)
            {
                sources[currentSource].Play();
                ScheduleNext();
                paused = false;
                if (manager.logEvents == true)
                {
                    Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): resumed");
                }
            }
        }

        /// <summary>
        /// Loads the track at currentClip onto the current source and advances the index, so the
        /// ScheduleNext below queues the track after it. When fading in, all source volumes start
        /// at 0 and StartFade is then called with the target volume and fadeInTime.
        /// </summary>
        void PlayFirst()
        {
            currentlyPlaying = playlist[currentClip];
            sources[currentSource].clip = currentlyPlaying.clip;
            AdvancePlaylist();
            // With pitch at or below 0 the current source is set to loop before it starts playing.
            if (pitch <= 0)
            {
                isLooping = true;
                SetLoop(true);
                if (fadeInOnStart == true)
                {
                    fading = true;
                    sources[currentSource].volume = 0;
                    sources[0].volume = 0;
                    sources[1].volume = 0;
                }
                sources[currentSource].Play();
                if (fadeInOnStart == true)
                {
                    StartFade(volume, fadeInTime);
                }
                if (currentlyPlaying.beatTracker != null)
                {
                    currentlyPlaying.beatTracker.StartTracker(sources[currentSource]);
                    manager.beatTracker = currentlyPlaying.beatTracker;
                }
                if (manager.logEvents == true)
                {
                    Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): played");
                }
            }
            else
            {
                if (fadeInOnStart == true)
                {
                    fading = true;
                    sources[currentSource].volume = 0;
                    sources[0].volume = 0;
                    sources[1].volume = 0;
                }
                sources[currentSource].Play();
                if (fadeInOnStart == true)
                {
                    StartFade(volume, fadeInTime);
                }
                if (currentlyPlaying.beatTracker != null)
                {
                    currentlyPlaying.beatTracker.StartTracker(sources[currentSource]);
                    manager.beatTracker = currentlyPlaying.beatTracker;
                }
                if (manager.logEvents == true)
                {
                    Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): played");
                }
            }
            if (currentlyPlaying.loopClip == true)
            {
                isLooping = true;
                SetLoop(true);
            }
            else
            {
                isLooping = false;
                SetLoop(false);
                ScheduleNext();
            }
            // Update only starts watching for a finished track once this is true.
            playlistPlaying = true;
        }

        //Lets the current song loop forever until it is done playing
        public void SetCurrentSongLoop(bool loop)
        {
            PlaylistClip currentSong;
            if (currentlyPlaying != null)
            {
                currentSong = currentlyPlaying;
            }
            else
            {
                // Before anything has played, this is the next track to play.
                currentSong = playlist[currentClip];
            }
            // Nothing changes while the playlist isn't playing, not even the entry's loopClip.
            // Turning the loop on stops the queued source so no handover happens; turning it off
            // queues the next track again from the time left.
            if (isPlaying())
            {
                if (loop == true && isLooping == false)
                {
                    isLooping = true;
                    SetLoop(true);
                    currentSong.loopClip = true;
                    sources[nextSource].Stop();
                    if (manager.logEvents == true)
                    {
                        Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): set loop to true");
                    }
                }
                else if (loop == false && isLooping == true)
                {
                    isLooping = false;
                    SetLoop(false);
                    currentSong.loopClip = false;
                    ScheduleNext();
                    if (manager.logEvents == true)
                    {
                        Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): set loop to false");
                    }
                }
            }
        }

        //Lets a specific song loop forever until it is done playing
        public void SetSongLoopByName(string songName, bool loop)
        {
            int foundLoops = 0;
            // Every entry with that name has its loopClip changed; the live loop and queue change
            // only when that entry is the track playing now.
            foreach (PlaylistClip clip in playlist)
            {
                if (clip.clipName == songName)
                {
                    foundLoops++;
                    clip.loopClip = loop;
                    if (loop == true && isLooping == false && isPlaying() == true && clip == currentlyPlaying)
                    {
                        isLooping = true;
                        SetLoop(true);
                        sources[nextSource].Stop();
                    }
                    else if (loop == false && isLooping == true && isPlaying() == true && clip == currentlyPlaying)
                    {
                        isLooping = false;
                        SetLoop(false);
                        ScheduleNext();
                    }
                    if (manager.logEvents == true)
                    {
                        Debug.Log(playlistName + "(" + songName + "): set loop to " + loop);
                    }
                }
            }
            if (foundLoops == 0 && manager.ignoreMissing == false)
            {
                Debug.LogWarning("Couldn't find song " + songName + ". No loop variable set.");
            }
        }

        public override void Update()
        {
            //Check to see if the clip stopped playing by itself and then schedule the next clip if one is available.
            if (paused == false && playlistPlaying == true && (sources[currentSource].isPlaying == false))
            {
                // The previous tracker stops here. The new track's tracker was already started by
                // ScheduleNext when it was queued; a one-track list plays the same clip again, and
                // its tracker goes on with the source that starts now.
                if (currentlyPlaying.beatTracker != null)
                {
                    if (currentlyPlaying == playlist[currentClip])
                        currentlyPlaying.beatTracker.source = sources[nextSource];
                    else
                        currentlyPlaying.beatTracker.StopTracker();
                }
                currentlyPlaying = playlist[currentClip];
                if (currentlyPlaying.beatTracker != null)
                {
                    manager.beatTracker = currentlyPlaying.beatTracker;
                }
                else
                {
                    manager.beatTracker = null;
                }
                if (manager.logEvents == true)
                {
                    Debug.Log(playlistName + "(" + currentlyPlaying.clipName + "): played next track");
                }
                SwitchSources();
                AdvancePlaylist();
                // Example at pitch 1: queued start at DSP 100, now 98.5, gap 2 s, new clip 60 s
                // and not yet started: wait 1.5 plus ScheduleTime 62 puts the following track at
                // 98.5 + 1.5 + 62 = 162. Max clamps wait at 0 once the start has passed.
                if (currentlyPlaying.loopClip == true)
                {
                    isLooping = true;
                    SetLoop(true);
                }
                else
                {
                    // The new current track may still be waiting out the gap before it starts.
                    ScheduleNext(System.Math.Max(0, nextStartTime - AudioSettings.dspTime));
                }
            }

            // Counts the gap down in frame time from the value ScheduleNext set.
            if (betweenTracksTimer > 0)
            {
                betweenTracksTimer -= Time.deltaTime;
            }
            base.Update();
            // The destroy deferred by LevelUnloaded happens once isPlaying reports false, checked
            // after base.Update.
            if (destroyWhenStopped == true && isPlaying() == false)
            {
                manager.RemovePlaylist(this);
                if (manager.logEvents == true)
                {
                    Debug.Log("Playlist " + playlistName + " removed to manager.");
                }
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// The result is clip volume × playlist volume × bus volume × master volume, e.g. 0.5 × 0.8
        /// × 1 × 1 = 0.4. In play mode the bus comes from the live manager's busses by name; in the
        /// editor it is searched in manager.Busses with 1 as the default, and without a manager
        /// only the playlist volume is returned.
        /// </summary>
        public override float Volume()
        {
            if (Application.isPlaying)
            {
                busVolume = AudioManager.Instance.busses[Bus].Volume();
                if (currentlyPlaying != null)
                    return currentlyPlaying.clipVolume * volume * busVolume * AudioManager.Instance.MasterVolume;
                else
                    return volume * busVolume * AudioManager.Instance.MasterVolume;
            }
            else
            {
                busVolume = 1;
                if (manager != null)
                {
                    foreach (AudioManager.Bus b in manager.Busses)
                    {
                        if (b.busName == Bus)
                        {
                            busVolume = b.busVolume;
                        }
                    }
                    if (currentlyPlaying != null)
                        return currentlyPlaying.clipVolume * volume * busVolume * manager.MasterVolume;
                    else
                        return volume * busVolume * manager.MasterVolume;
                }
                else
                    return volume;
            }
        }

        //Finds the time that the next clip can be scheduled taking into account time left on the clip and gap between tracks.
        float ScheduleTime()
        {
            // Remaining clip seconds are divided by pitch since the source plays faster or slower;
            // e.g. length 180 s, position 170 s, pitch 2 gives 5 s, plus a gap of 1 gives 6 s.
            return (gapBetweenTracks + (sources[currentSource].clip.length - sources[currentSource].time) / sources[currentSource].pitch);
        }

        //Schedule the next clip, wait seconds before the current one starts
        void ScheduleNext(double wait = 0)
        {
            // Loads the track at currentClip onto the idle source and starts its beat tracker
            // early. The tracker waits until that source is actually playing. The clip playing now
            // (a one-track list) keeps its tracker until the hand-over.
            sources[nextSource].clip = playlist[currentClip].clip;
            if (playlist[currentClip].beatTracker != null && playlist[currentClip] != currentlyPlaying)
            {
                playlist[currentClip].beatTracker.StartTracker(sources[nextSource]);
            }
            // An absolute DSP time; wait pushes it later when the current source has not started
            // yet.
            nextStartTime = AudioSettings.dspTime + wait + ScheduleTime();
            sources[nextSource].PlayScheduled(nextStartTime);
            // On the first track PlayFirst calls this before setting playlistPlaying, so the timer
            // is not set then.
            if (playlistPlaying)
            {
                betweenTracksTimer = gapBetweenTracks;
            }
        }

        /// <summary>
        /// True only while the playlist plays and the countdown set by ScheduleNext hasn't run out.
        /// </summary>
        public bool isBetweenTracks()
        {
            if (isPlaying() && betweenTracksTimer > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        void AdvancePlaylist()
        {
            currentClip++;
            //reset the playlist to index 0 if we reach the end.
            if (currentClip == playlist.Count)
            {
                currentClip = 0;
                // Taken before shuffling: with currentClip just past the end, the last entry is
                // the track most recently queued. Example: [A, B, C] reshuffled to [C, A, B] after
                // C: index 0 matches C, so A at index 1 is next. With a padded [A, A] both entries
                // match and A plays again.
                string lastClipName = playlist[playlist.Count - 1].clip.name;
                if (shufflePlaylist == true)
                {
                    Shuffle(playlist);
                }
                //if the first clip after shuffling has the same name as the last clip played then advance playlist again.
                if (playlist[currentClip].clip.name == lastClipName)
                {
                    currentClip++;
                }
            }
        }

        void SwitchSources()
        {
            if (currentSource == 0)
            {
                currentSource = 1;
                nextSource = 0;
            }
            else
            {
                currentSource = 0;
                nextSource = 1;
            }
        }

        /// <summary>
        /// Position i swaps with a random index from i to the end (the int overload of Random.Range
        /// excludes its maximum), so an entry may stay where it is.
        /// </summary>
        void Shuffle(List<PlaylistClip> clips)
        {
            for (int i = 0; i < clips.Count; i++)
            {
                PlaylistClip p = clips[i];
                int newIndex = Random.Range(i, clips.Count);
                clips[i] = clips[newIndex];
                clips[newIndex] = p;
            }
        }

        public override void ChangeVolumeUnderManager()
        {
            //leave empty to overwrite the superclass method
        }

        /// <summary>
        /// Only a track not set to loop is affected. ScheduleTime divides by pitch, so a queued
        /// start is computed only for pitch above 0; at 0 or below the queued source is stopped and
        /// the current clip loops instead.
        /// </summary>
        public override void PitchChanged()
        {
            if (isPlaying())
            {
                if (pitch > 0 && currentlyPlaying.loopClip == false)
                {
                    ScheduleNext();
                    isLooping = false;
                    SetLoop(false);
                }
                else if (pitch <= 0 && currentlyPlaying.loopClip == false)
                {
                    sources[nextSource].Stop();
                    isLooping = true;
                    SetLoop(true);
                }
            }
        }

        /// <summary>
        /// Empty while nothing is playing, including after StopPlaylist.
        /// </summary>
        public string GetCurrentSongName()
        {
            if (currentlyPlaying != null)
            {
                return currentlyPlaying.clipName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reflects the list as it stands, so a shuffled order and, for a one-track list, the
        /// padded duplicate both show.
        /// </summary>
        public string[] GetSongNamesInPlayingOrder()
        {
            List<string> names = new List<string>(); 
            for (int i = 0; i < playlist.Count; i++)
            {
                names.Add(playlist[i].clipName);
            }
            return names.ToArray();
        }

        //Remove the Playlist from the manager when it is destroyed, and stop listening for scene unloads
        public override void OnDestroy()
        {
            base.OnDestroy();
            SceneManager.sceneUnloaded -= LevelUnloaded;
            // managerExists is only set during play-mode Start.
            if (managerExists == true)
            {
                manager.RemovePlaylist(this);
            }
        }

        /// <summary>
        /// Editor preview: the current order is stored in playlistOrder first, so the padding and
        /// shuffling below can be undone by StopPlaylist or Init. With playStereoInEditor set, the
        /// spatial blend is temporarily 0 instead of the configured one.
        /// </summary>
        public void PlayInInspector()
        {
            if (playlist.Count > 0)
            {
                if (sources.Length < 2)
                {
                    // With fewer than two sources assigned, the GameObject's own AudioSource
                    // components are used.
                    sources = gameObject.GetComponents<AudioSource>();
                }
                playlistOrder.Clear();
                for (int i = 0; i < playlist.Count; i++)
                {
                    playlistOrder.Add(playlist[i]);
                }
                if (playlist.Count == 1)
                    playlist.Add(playlist[0]);
                currentClip = 0;
                if (currentClip == 0 && shufflePlaylist == true)
                {
                    Shuffle(playlist);
                }
                if (manager.playStereoInEditor == false)
                {
                    SetSpatialBlend(spatialBlend);
                }
                playingInInspector = true;
                if (manager.playStereoInEditor == true)
                {
                    TempSpatialBlend(0);
                }
                PlayFirst();
            }
        }

        /// <summary>
        /// Swaps an entry with its neighbour above; index 0 is left as it is.
        /// </summary>
        public void MoveClipUp(int clipLocation)
        {
            if (clipLocation > 0)
            {
                PlaylistClip temp = playlist[clipLocation];
                PlaylistClip temp2 = playlist[clipLocation - 1];
                playlist[clipLocation] = temp2;
                playlist[clipLocation - 1] = temp;
            }
        }

        /// <summary>
        /// Swaps an entry with its neighbour below; the last index is left as it is.
        /// </summary>
        public void MoveClipDown(int clipLocation)
        {
            if (clipLocation + 1 < playlist.Count)
            {
                PlaylistClip temp = playlist[clipLocation];
                PlaylistClip temp2 = playlist[clipLocation + 1];
                playlist[clipLocation] = temp2;
                playlist[clipLocation + 1] = temp;
            }
        }

        /// <summary>
        /// The new entry is named after its clip; the duplicate check then renames the other
        /// entries, e.g. adding a second "Theme" turns the existing one into
        /// "Theme(DuplicateName)".
        /// </summary>
        public void AddSong(AudioClip clip) {
            PlaylistClip newSong = new PlaylistClip();
            newSong.clip = clip;
            newSong.SetPlaylist(this);
            newSong.clipName = clip.name;
            playlist.Add(newSong);
            newSong.CheckForDuplicateNames();
        }

        /// <summary>
        /// One track: its clip, name, own volume factor, loop flag and the BeatTracker that Init
        /// attaches when a profile matches.
        /// </summary>
        [System.Serializable]
        public class PlaylistClip
        {
            /// <summary>
            /// Back-reference set by SetPlaylist; the duplicate check does nothing while it is
            /// unset.
            /// </summary>
            Playlist playlist;
            public string clipName;
            public AudioClip clip;
            /// <summary>
            /// Multiplied into Volume() while this track is playing.
            /// </summary>
            public float clipVolume = 1f;
            public bool loopClip = false;
            public BeatTracker beatTracker;
            public bool foldout;


            public void SetPlaylist(Playlist pList)
            {
                playlist = pList;
            }

            public void Awake()
            {
                CheckForDuplicateNames();
            }

            /// <summary>
            /// Each other entry sharing this name gets "(DuplicateName)" appended and one warning
            /// is logged per match; this entry keeps its own name.
            /// </summary>
            public void CheckForDuplicateNames()
            {
                if (playlist != null)
                {
                    foreach (PlaylistClip clip in playlist.playlist)
                    {
                        if (clip != this)
                        {
                            if (clip.clipName == clipName)
                            {
                                clip.clipName += "(DuplicateName)";
                                Debug.LogWarning("All songs in a playlist must have a unique name.");
                            }
                        }
                    }
                }
            }
        }
    }
}
