/*
 * Follows an AudioSource's playhead against a list of beat sample positions and tells the
 * AudioManager each time a beat is crossed, by polling in a coroutine about every 15 ms.
 * StartTracker binds the source and starts the loop; StopTracker, or a change of clip on the
 * source, ends it. nextBeat is the beat expected next when playing forward and lastBeat the one
 * expected next when playing backward, and both wrap around the list so a looping clip keeps being
 * tracked. The query methods turn the distance from the playhead to a chosen upcoming beat into an
 * absolute DSP time, for scheduling other sounds on the beat.
 */
using AudioManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AudioManagement.BeatTracking
{
    public class BeatTracker : MonoBehaviour
    {
        /// <summary>
        /// Bound by StartTracker and cleared by StopTracker; the query methods read it directly, so
        /// they are only to be called while a source is bound.
        /// </summary>
        public AudioSource source;
        /// <summary>
        /// Tracking runs only while the bound source's clip has this name; Playlist sets it from
        /// the matching profile's clip.
        /// </summary>
        public string clipName;
        /// <summary>
        /// The search and wrap logic treat this list as sorted by sample, with index 0 the earliest
        /// beat.
        /// </summary>
        public List<BeatTrackerProfile.Beat> beats = new List<BeatTrackerProfile.Beat>();
        public AudioManager manager;
        /// <summary>
        /// Index of the beat the playhead reaches next in forward playback; 0 after the last beat
        /// means the next beat is in the clip's following pass.
        /// </summary>
        int nextBeat;
        /// <summary>
        /// Counterpart of nextBeat for reverse playback: the beat reached next as the playhead
        /// moves backward, normally nextBeat - 1 with wrap.
        /// </summary>
        int lastBeat;

        /// <summary>
        /// True once the last beat has passed: nextBeat is already 0, so every beat is in the
        /// clip's next pass.
        /// </summary>
        bool PastLastBeat
        {
            get { return nextBeat == 0 && source.timeSamples > beats[beats.Count - 1].sample; }
        }

        /// <summary>
        /// Returns 1 on a beat and 0 halfway between two beats. Example: previous beat 1000, next
        /// 3000, playhead 2000 gives a fraction of 0.5 and |0.5 - 0.5| * 2 = 0; playhead 3000 gives
        /// 1. A fraction above 1, when the playhead has passed the next beat before the coroutine
        /// catches up, is folded back by one span.
        /// </summary>
        public float DistanceToBeat()
        {
            // Before the first beat and after the last one (nextBeat 0) no beat pair is around the
            // playhead, and the answer is 0.
            if (source.isPlaying && source.clip.name == clipName && nextBeat > 0)
            {
                float distance = beats[nextBeat].sample - beats[nextBeat - 1].sample;
                distance = (source.timeSamples - beats[nextBeat - 1].sample) / distance;
                if (distance > 1)
                {
                    distance -= 1;
                }
                distance = Mathf.Abs(distance - .5f) * 2;
                return distance;
            }
            else
            {
                return 0;
            }
        }

        public void StartTracker(AudioSource aSource)
        {
            source = aSource;
            StartCoroutine("BeatTrack");
            // Tracking restarts from the first beat; a playhead already further in is moved to the
            // right beat by the resync in BeatTrack.
            nextBeat = 0;
            lastBeat = beats.Count - 1;
        }

        public void StopTracker()
        {
            StopCoroutine("BeatTrack");
            // Clearing the source also makes a still running pass of BeatTrack end at its null
            // check.
            source = null;
        }

        /// <summary>
        /// Returns the DSP time of the next macro beat, for use with PlayScheduled; 0, with a
        /// warning unless ignoreMissing is set, when the source isn't playing.
        /// </summary>
        public double NextMacroStartTime()
        {
            if (source.isPlaying)
            {
                int macroBeat = nextBeat;
                // Scans forward for a macro beat, wrapping to the start of the list; with none,
                // the next beat is used.
                while (beats[macroBeat].beatType != BeatTrackerProfile.Beat.BeatType.macro)
                {
                    macroBeat = (macroBeat + 1) % beats.Count;
                    if (macroBeat == nextBeat)
                    {
                        break;
                    }
                }
                return BeatStartTime(macroBeat);
            }
            else
            {
                if (manager.ignoreMissing == false)
                {
                    Debug.LogWarning("No playing source found on Beat Tracker");
                }
                return 0;
            }
        }

        /// <summary>
        /// The DSP time of nextBeat itself, with the same 0 result when the source isn't playing.
        /// </summary>
        public double NextBeatStartTime()
        {
            if (source.isPlaying)
            {
                return BeatStartTime(nextBeat);
            }
            else
            {
                if (manager.ignoreMissing == false)
                {
                    Debug.LogWarning("No playing source found on Beat Tracker");
                }
                return 0;
            }
        }

        /// <summary>
        /// beat is compared with beatLocation, the same number that SpecificBeatsHit receives for
        /// ordinary beats.
        /// </summary>
        public double NextSpecificBeatStartTime(int beat)
        {
            if (source.isPlaying)
            {
                int specificBeat = nextBeat;
                // Moves forward through the list, wrapping to its start, looking for a matching
                // beatLocation. If none matches, the next beat is used.
                while (beats[specificBeat].beatLocation != beat)
                {
                    specificBeat = (specificBeat + 1) % beats.Count;
                    if (specificBeat == nextBeat)
                    {
                        return NextBeatStartTime();
                    }
                }
                return BeatStartTime(specificBeat);
            }
            else
            {
                if (manager.ignoreMissing == false)
                {
                    Debug.LogWarning("No playing source found on Beat Tracker");
                }
                return 0;
            }
        }

        /// <summary>
        /// Converts the sample distance to the beat at this index to seconds and adds it to the DSP
        /// clock, so the result can be passed straight to PlayScheduled. A beat before nextBeat
        /// (found after the wrap), or any beat once the last one has passed, is in the clip's next
        /// pass.
        /// </summary>
        double BeatStartTime(int beat)
        {
            // Example: frequency 48000, clip 480000 samples, playhead 456000, target beat at 24000
            // with an index below nextBeat: 24000 - 456000 + 480000 = 48000 samples, so the result
            // is dspTime + 1 second.
            return (AudioSettings.dspTime + SamplesToTime(beats[beat].sample - source.timeSamples + (beat < nextBeat || PastLastBeat ? source.clip.samples : 0)));
        }

        public float SamplesToTime(int samples)
        {
            // Integer samples to seconds at the clip's rate, e.g. 24000 samples at 44100 Hz is
            // about 0.544 s.
            return (float)samples / source.clip.frequency;
        }

        /// <summary>
        /// Each pass first resyncs the index when the playhead has jumped, then fires at most one
        /// beat, so beats closer together than the poll interval are reported on successive passes.
        /// </summary>
        IEnumerator BeatTrack()
        {
            while (true)
            {
                // StopCoroutine on this coroutine's own name does not end the current pass, so the
                // pass ends here.
                if (source == null || source.clip.name != clipName)
                {
                    StopCoroutine("BeatTrack");
                    yield break;
                }
                // A source queued with PlayScheduled sits at sample 0 until it starts, so skipping
                // sample 0 keeps a tracker that was started early idle until then.
                if (source.isPlaying && source.timeSamples != 0)
                {
                    if (source.pitch > 0)
                    {
                        // Resync when the playhead is beyond the beat after nextBeat (but before
                        // the last beat) or behind the beat before it. Example: beats at 0, 1000,
                        // 2000, 3000, nextBeat 1, seek to 2500: 2500 is above 2000 and below 3000,
                        // so the scan stops at index 3 and lastBeat becomes 2.
                        if ((nextBeat < beats.Count - 1 && source.timeSamples > beats[nextBeat + 1].sample && source.timeSamples < beats[beats.Count - 1].sample) || (nextBeat > 1 && source.timeSamples < beats[nextBeat - 1].sample))
                        {
                            nextBeat = 0;
                            while (beats[nextBeat].sample < source.timeSamples)
                            {
                                nextBeat++;
                            }
                            if (nextBeat == 0)
                            {
                                lastBeat = beats.Count - 1;
                            }
                            else
                            {
                                lastBeat = nextBeat - 1;
                            }
                        }
                        // With nextBeat 0 the playhead must lie between beats 0 and 1, so the tail
                        // of the clip after the last beat does not fire beat 0 before the clip
                        // wraps.
                        if ((nextBeat != 0 && source.timeSamples >= beats[nextBeat].sample) || (nextBeat == 0 && source.timeSamples >= beats[nextBeat].sample && source.timeSamples < beats[nextBeat + 1].sample))
                        {
                            // Macro beats report location 1 to SpecificBeatsHit; a beat of any
                            // other type than macro or beat fires nothing but is still stepped
                            // over.
                            if (beats[nextBeat].beatType == BeatTrackerProfile.Beat.BeatType.macro)
                            {
                                manager.MacroBeatsHit();
                                manager.AllBeatsHit();
                                manager.SpecificBeatsHit(1);
                            }
                            else if (beats[nextBeat].beatType == BeatTrackerProfile.Beat.BeatType.beat)
                            {
                                manager.MicroBeatsHit();
                                manager.AllBeatsHit();
                                manager.SpecificBeatsHit(beats[nextBeat].beatLocation);
                            }
                            // Both indices step forward together and wrap at the end of the list.
                            nextBeat++;
                            if (nextBeat == beats.Count)
                            {
                                nextBeat = 0;
                            }
                            lastBeat++;
                            if (lastBeat == beats.Count)
                            {
                                lastBeat = 0;
                            }
                        }
                    }
                    else if (source.pitch < 0)
                    {
                        // Reverse playback mirrors the forward case: lastBeat is resynced to the
                        // last beat at or before the playhead, and nextBeat to the one after it,
                        // or 0 when that is past the end.
                        if ((lastBeat > 1 && source.timeSamples < beats[lastBeat - 1].sample && source.timeSamples > beats[1].sample) || (lastBeat < beats.Count - 1 && source.timeSamples > beats[lastBeat + 1].sample))
                        {
                            lastBeat = beats.Count - 1;
                            while (beats[lastBeat].sample > source.timeSamples)
                            {
                                lastBeat--;
                            }
                            if (lastBeat == beats.Count - 1)
                            {
                                nextBeat = 0;
                            }
                            else
                            {
                                nextBeat = lastBeat + 1;
                            }
                        }
                        // The fired beat is the one at lastBeat, and both indices step down
                        // together with wrap.
                        if ((lastBeat != 0 && source.timeSamples <= beats[lastBeat].sample) || (lastBeat == 0 && source.timeSamples <= source.clip.samples && source.timeSamples > beats[beats.Count - 1].sample))
                        {
                            if (beats[lastBeat].beatType == BeatTrackerProfile.Beat.BeatType.macro)
                            {
                                manager.MacroBeatsHit();
                                manager.AllBeatsHit();
                                manager.SpecificBeatsHit(1);
                            }
                            else if (beats[lastBeat].beatType == BeatTrackerProfile.Beat.BeatType.beat)
                            {
                                manager.MicroBeatsHit();
                                manager.AllBeatsHit();
                                manager.SpecificBeatsHit(beats[lastBeat].beatLocation);
                            }
                            nextBeat--;
                            if (nextBeat < 0)
                            {
                                nextBeat += beats.Count;
                            }
                            lastBeat--;
                            if (lastBeat < 0)
                            {
                                lastBeat += beats.Count;
                            }
                        }
                    }
                }
                // With this interval a beat is reported up to about 15 ms plus one frame late.
                yield return new WaitForSeconds(.015f);
            }
        }
    }
}
