/*
 * Stores beat timing for an audio clip as an ordered list of sections, each either a steady-tempo
 * group or a free-time cadenza, and turns them into a flat list of beat markers. Positions chain:
 * each group starts where the previous one ends. For a normal group that end is its start plus
 * beatsInGroup beats; for a cadenza it is cadenzaEndSample. The edit methods change one group,
 * recompute the start of each later group from its predecessor, and refit the final normal group
 * to run to the clip's end. All conversions read clip.frequency or clip.samples, so clip must be
 * assigned first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AudioManagement.BeatTracking {
	public class BeatTrackerProfile : ScriptableObject {
		public AudioClip clip;
		public string clipName;
		/// <summary>
		/// CreateBeats places its first beat here rather than at the first group's startSample.
		/// </summary>
		public int sampleOffset;

		/// <summary>
		/// Kept in time order, because edits find later groups by startSample and chain each one
		/// from the entry at i-1.
		/// </summary>
		public List<BeatGroup> groups = new List<BeatGroup>();
		public List<Beat> beats = new List<Beat>();

		[System.Serializable]
		public class BeatGroup {
			public float bpm = 120;
			public int beatsPerMeasure = 4;
			public int beatsInGroup = 0;
			public int measuresInGroup = 0;
			public int startSample = 0;
			/// <summary>
			/// cadenzaEndSample is startSample plus cadenzaLength seconds converted to samples;
			/// cadenzaEndTime is that end point in seconds.
			/// </summary>
			public float cadenzaEndTime = 0;
			public float cadenzaLength = 0;
			public int cadenzaEndSample = 0;
			public bool displayAsMeasures = true;
			public bool foldout = false;

			public enum GroupType { normal, cadenza};
			public GroupType groupType = GroupType.normal;
		}

		[System.Serializable]
		public class Beat {
			[System.Serializable]
			public enum BeatType {macro, beat, special, cadenza};

			public int sample = 0;
			public bool macro = false;
			public bool ignore = false;
			/// <summary>
			/// 1-based position within the measure; cadenza beats always get 1.
			/// </summary>
			public int beatLocation = 0;
			public string name;
			public BeatType beatType = BeatType.beat;
		}
		
		/// <summary>
		/// Creates a beat group.
		/// </summary>
		public void CreateBeatGroup() {
			// Example at 44100 Hz: the default 120 bpm gives 22050 samples per beat. On an empty
			// list, a 441000-sample clip then yields 20 beats and 5 measures, and integer division
			// drops any partial beat or measure.
			BeatGroup g = new BeatGroup();

			if(groups.Count > 0) {
				BeatGroup lastGroup = groups[groups.Count-1];
				if(lastGroup.groupType == BeatGroup.GroupType.normal) {
					g.startSample = (lastGroup.beatsInGroup * bpmToSamples(lastGroup.bpm)) + lastGroup.startSample;
				} else if(lastGroup.groupType == BeatGroup.GroupType.cadenza) {
					g.startSample = lastGroup.cadenzaEndSample;
				}
				g.beatsInGroup = (clip.samples - g.startSample) / bpmToSamples(g.bpm);
				g.measuresInGroup = g.beatsInGroup / g.beatsPerMeasure;
				groups.Add(g);
			} else {
				g.startSample = 0;
				g.beatsInGroup = clip.samples / bpmToSamples(g.bpm);
				g.measuresInGroup = g.beatsInGroup / g.beatsPerMeasure;
				groups.Add(g);
			}
		}

		/// <summary>
		/// Removes a beat group.
		/// </summary>
		/// <param name="group">Group.</param>
		public void RemoveBeatGroup(BeatGroup group) {
			// Later groups are found by startSample compared with the removed group and
			// recalculated in order, each from the one before it; a new first group starts where
			// the removed one did.
			groups.Remove(group);
			for(int i = 0; i < groups.Count; i++) {
				if(groups[i].startSample > group.startSample) {
					if(i == 0) {
						groups[i].startSample = group.startSample;
					} else if(groups[i-1].groupType == BeatGroup.GroupType.normal) {
						groups[i].startSample = (groups[i-1].beatsInGroup * bpmToSamples(groups[i-1].bpm)) + groups[i-1].startSample;
					} else if(groups[i-1].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].startSample = groups[i-1].cadenzaEndSample;
					}

					if(groups[i].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].cadenzaEndSample = groups[i].startSample + timeToSamples(groups[i].cadenzaLength);
						groups[i].cadenzaEndTime = samplesToTime(groups[i].cadenzaEndSample);
					}
				} 

				// After removal the list no longer holds group. The last remaining group is
				// therefore refitted to the clip end when it is normal, while a trailing cadenza
				// keeps its length.
				if(i == groups.Count-1 && groups[i] != group) {
					if(groups[i].groupType == BeatGroup.GroupType.normal) {
						groups[i].beatsInGroup = (clip.samples - groups[i].startSample) / bpmToSamples(groups[i].bpm);
						groups[i].measuresInGroup = groups[i].beatsInGroup / groups[i].beatsPerMeasure;
					}
				}
			}
		}

		/// <summary>
		/// Changes the group beats.
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="numBeats">Number beats.</param>
		public void ChangeGroupBeats(BeatGroup group, int numBeats) {
			// Measures use integer division, so 10 beats at 4 per measure give 2 measures.
			group.beatsInGroup = numBeats;
			group.measuresInGroup = numBeats / group.beatsPerMeasure;
			for(int i = 0; i < groups.Count; i++) {
				if(groups[i].startSample > group.startSample) {
					if(groups[i-1].groupType == BeatGroup.GroupType.normal) {
						groups[i].startSample = (groups[i-1].beatsInGroup * bpmToSamples(groups[i-1].bpm)) + groups[i-1].startSample;
					} else if(groups[i-1].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].startSample = groups[i-1].cadenzaEndSample;
					}

					if(groups[i].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].cadenzaEndSample = groups[i].startSample + timeToSamples(groups[i].cadenzaLength);
						groups[i].cadenzaEndTime = samplesToTime(groups[i].cadenzaEndSample);
					}
				} 

				// The edited group is skipped here, so the count just set is kept even when that
				// group is last.
				if(i == groups.Count-1 && groups[i] != group) {
					if(groups[i].groupType == BeatGroup.GroupType.normal) {
						// Subtracting one sample means a last group that ends exactly at the clip
						// end gets one beat fewer: (441000-0-1)/22050 is 19, not 20.
						groups[i].beatsInGroup = (clip.samples - groups[i].startSample-1) / bpmToSamples(groups[i].bpm);
						groups[i].measuresInGroup = groups[i].beatsInGroup / groups[i].beatsPerMeasure;
					}
				}
			}
		}

		/// <summary>
		/// Moves the first group, then reuses ChangeGroupBPM with the unchanged tempo to re-chain
		/// later groups and refit the last one. An empty list is left alone.
		/// </summary>
		public void ChangeOffset(int samples) {
			if(groups.Count > 0) {
				groups[0].startSample = samples;
				ChangeGroupBPM(groups[0], groups[0].bpm);
			}
		}

		/// <summary>
		/// Changes the group measures.
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="numMeasures">Number measures.</param>
		public void ChangeGroupMeasures(BeatGroup group, int numMeasures) {
			ChangeGroupBeats(group, numMeasures * group.beatsPerMeasure);
		}

		/// <summary>
		/// Changes the group BPM.
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="bpm">Bpm.</param>
		public void ChangeGroupBPM(BeatGroup group, float bpm) {
			// Slowing from 120 to 60 bpm at 44100 Hz doubles each beat to 44100 samples. Later
			// groups then start later, while the edited group keeps its own start and beat count.
			group.bpm = bpm;
			bool last = true;
			for(int i = 0; i < groups.Count; i++) {
				if(groups[i].startSample > group.startSample) {

					if(groups[i-1].groupType == BeatGroup.GroupType.normal) {
						groups[i].startSample = (groups[i-1].beatsInGroup * bpmToSamples(groups[i-1].bpm)) + groups[i-1].startSample;
					} else if(groups[i-1].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].startSample = groups[i-1].cadenzaEndSample;
					}

					if(groups[i].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].cadenzaEndSample = groups[i].startSample + timeToSamples(groups[i].cadenzaLength);
						groups[i].cadenzaEndTime = samplesToTime(groups[i].cadenzaEndSample);
					}
					last = false;
				} 

				if(i == groups.Count-1 && groups[i] != group) {
					if(groups[i].groupType == BeatGroup.GroupType.normal) {
						groups[i].beatsInGroup = (clip.samples - groups[i].startSample) / bpmToSamples(groups[i].bpm);
						groups[i].measuresInGroup = groups[i].beatsInGroup / groups[i].beatsPerMeasure;
					}
				}
			}

			// last stays true only when no group starts after the edited one. In that case the
			// edited group itself is refitted to the clip end at its new tempo.
			if(last && group.groupType == BeatGroup.GroupType.normal) {
				group.beatsInGroup = (clip.samples - group.startSample) / bpmToSamples(group.bpm);
				group.measuresInGroup = group.beatsInGroup / group.beatsPerMeasure;
			}
		}

		/// <summary>
		/// Changes the cadenza length.
		/// </summary>
		/// <param name="group">Group.</param>
		/// <param name="length">Length in seconds</param>
		public void ChangeCadenzaLength(BeatGroup group, float length) {
			group.cadenzaLength = length;
			// Example: 2.5 s at 44100 Hz adds 110250 samples to the start.
			group.cadenzaEndSample = group.startSample + timeToSamples(length);
			group.cadenzaEndTime = samplesToTime(group.cadenzaEndSample);

			for(int i = 0; i < groups.Count; i++) {
				if(groups[i].startSample > group.startSample) {
					if(groups[i-1].groupType == BeatGroup.GroupType.normal) {
						groups[i].startSample = (groups[i-1].beatsInGroup * bpmToSamples(groups[i-1].bpm)) + groups[i-1].startSample;
					} else if(groups[i-1].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].startSample = groups[i-1].cadenzaEndSample;
					}

					if(groups[i].groupType == BeatGroup.GroupType.cadenza) {
						groups[i].cadenzaEndSample = groups[i].startSample + timeToSamples(groups[i].cadenzaLength);
						groups[i].cadenzaEndTime = samplesToTime(groups[i].cadenzaEndSample);
					}
				} 

				if(i == groups.Count-1 && groups[i] != group) {
					if(groups[i].groupType == BeatGroup.GroupType.normal) {
						groups[i].beatsInGroup = (clip.samples - groups[i].startSample-1) / bpmToSamples(groups[i].bpm);
						groups[i].measuresInGroup = groups[i].beatsInGroup / groups[i].beatsPerMeasure;
					}
				}
			}
		}

		public void ChangeCadenzaEndTime(BeatGroup group, float time) {
			// The absolute end time becomes a length measured from the group start; a time before
			// the start gives a negative length.
			ChangeCadenzaLength(group, time - samplesToTime(group.startSample));
		}

		//Creates beats based on group info.
		public List<Beat> CreateBeats() {
			// Rebuilds the beats field in place and returns that same list. groups must hold at
			// least one entry.
			beats.Clear();

			BeatGroup g = groups[0];
			int index = 1;
			int currentsample = sampleOffset;
			int beatcount = 0;
			int groupcount = 0;
			while(currentsample < clip.samples) {
				if(g.groupType == BeatGroup.GroupType.normal) {
					// A beat is added only if a whole beat fits before the clip end.
					if(currentsample + bpmToSamples(g.bpm) > clip.samples) {
						break;
					}
					Beat b = new Beat();

					// With 4 beats per measure the locations run 1, 2, 3, 4, 1, and each beat at
					// location 1 is marked macro.
					if(beatcount == 0 || beatcount == g.beatsPerMeasure) {
						b.beatType = Beat.BeatType.macro;
						beatcount = 0;
					}
				
					beatcount++;
					b.beatLocation = beatcount;
					
					b.sample = currentsample;
					currentsample += bpmToSamples(g.bpm);
				
					beats.Add(b);

					groupcount++;
					// Moves on once beatsInGroup beats are made and then jumps to the next group's
					// startSample.
					if (groups.Count > index && groupcount == g.beatsInGroup) {
						// When no later group exists the switch never happens, so the last normal
						// group keeps adding beats past beatsInGroup until the clip runs out.
						g = groups[index];
						index++;
						currentsample = g.startSample;
						beatcount = 0;
						groupcount = 0;
					}
				} 
				
				// This check runs in the same pass, so a cadenza reached from a normal group is
				// handled at once. Each cadenza adds a single beat at its start, and a cadenza
				// that is last in the list ends the loop.
				if (g.groupType == BeatGroup.GroupType.cadenza) {
					if (currentsample > clip.samples) {
						break;
					}
					Beat b = new Beat();

					b.beatType = Beat.BeatType.cadenza;
					b.beatLocation = 1;

					b.sample = currentsample;

					beats.Add (b);

					if (groups.Count > index) {
						g = groups [index];
						index++;
						currentsample = g.startSample;
					} else {
						break;
					}
				}				
			}
			return beats;
		}

		/// <summary>
		/// Time to samples.
		/// </summary>
		/// <returns>The samples.</returns>
		/// <param name="time">Time in seconds.</param>
		public int timeToSamples(float time) {
			// Truncates toward zero, so fractions of a sample are dropped.
			return (int)(time * clip.frequency);
		}

		/// <summary>
		/// Samples to time.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="samples">Samples.</param>
		public float samplesToTime(int samples) {
			return samples / (float)clip.frequency;
		}

		/// <summary>
		/// Bpms to samples.
		/// </summary>
		/// <returns>The samples.</returns>
		/// <param name="bpm">Bpm.</param>
		public int bpmToSamples(float bpm) {
			// Samples per beat: 120 bpm is 2 beats per second, so 44100 Hz gives 22050. The result
			// is truncated.
			float beatsPerSecond = bpm / 60.0f;
			int samples = (int)(clip.frequency / beatsPerSecond);
			return samples;
		}
	}

}
