/*
 * Checks the AudioMath helpers, the beat tracker profile and the waveform texture. It covers beat
 * lists built from beat groups, beat callbacks and next-beat times while a playlist plays the
 * profiled clip, SMPTE timecode conversions and column heights drawn by PopulateWave. Most clips
 * are made with AudioClip.Create at 1000 samples per second, so a sample count reads directly as
 * milliseconds. ProfiledPlaylist is shared by both test classes here.
 */
using AudioManagement;
using AudioManagement.BeatTracking;
using UnityEngine;
using Xunit;

public class MathAndBeatTests : EngineTest
{
    [Fact]
    public void InterpolatePitch_eases_and_turns_NaN_into_zero()
    {
        // At t = 0.5 the result between 1 and 3 is 1.5, below the linear midpoint 2, so the change
        // is eased. A t of 2, past the end, still gives the end value 3.
        Assert.Equal(1.5f, AudioMath.InterpolatePitch(1, 3, 0.5f), 4);
        Assert.Equal(3f, AudioMath.InterpolatePitch(1, 3, 2f), 4);
        Assert.Equal(0f, AudioMath.InterpolatePitch(float.NaN, 1, 0.5f));
    }

    static BeatTrackerProfile Profile(float seconds)
    {
        var p = ScriptableObject.CreateInstance<BeatTrackerProfile>();
        // Mono at 1000 samples per second, so a 4 s clip holds 4000 samples.
        p.clip = AudioClip.Create("song", (int)(seconds * 1000), 1, 1000, false);
        return p;
    }

    [Fact]
    public void CreateBeats_gives_every_group_all_its_beats_and_measures_count_each_groups_own_meter()
    {
        var p = Profile(4);
        p.CreateBeatGroup();
        // Group 0 gets 4 beats and, once set to 120 BPM, beats 500 samples (0.5 s) apart. Group 1,
        // with 2 beats per measure, takes the rest of the clip.
        p.ChangeGroupBeats(p.groups[0], 4);
        p.CreateBeatGroup();
        p.groups[1].beatsPerMeasure = 2;

        p.ChangeGroupBPM(p.groups[0], 120);
        var beats = p.CreateBeats();

        Assert.Equal(new[] { 0, 500, 1000, 1500, 2000, 2500, 3000, 3500 }, beats.ConvertAll(b => b.sample));
        // beatLocation counts within each group's own measure: 1 to 4 for group 0's single
        // measure, then 1, 2, 1, 2 for group 1, which gives group 1 its 2 measures.
        Assert.Equal(new[] { 1, 2, 3, 4, 1, 2, 1, 2 }, beats.ConvertAll(b => b.beatLocation));
        Assert.Equal(2, p.groups[1].measuresInGroup);

        p.RemoveBeatGroup(p.groups[0]);
        // Once group 0 is removed, the remaining group starts at sample 0 and holds all 8 beats of
        // the clip.
        Assert.Equal((0, 8), (p.groups[0].startSample, p.groups[0].beatsInGroup));
    }

    /// <summary>A scene whose playlist plays the profile's clip alone at a pitch.</summary>
    internal static void ProfiledPlaylist(BeatTrackerProfile profile, float pitch)
    {
        Play(() =>
        {
            var m = Manager();
            var g = new GameObject("Song");
            g.transform.parent = m.transform;
            // Two AudioSources are added before the Playlist component, the same pair that
            // CreatePlaylist gives in the set-up tests.
            g.AddComponent<AudioSource>();
            g.AddComponent<AudioSource>();
            var list = g.AddComponent<Playlist>();
            list.AddSong(profile.clip);
            // A negative AudioSource pitch plays the clip backwards.
            list.pitch = pitch;
            m.playlists.Add(list);
        });
    }

    [Fact]
    public void A_reversed_profiled_track_reports_the_beat_it_passes()
    {
        var profile = Profile(2);
        profile.CreateBeatGroup();
        profile.groups[0].beatsPerMeasure = 2;
        ProfiledPlaylist(profile, -1);
        int second = 0;
        // In 1.9 s of reversed play over a 2 s clip with 2 beats per measure, the tracker reports
        // beat 2 of a measure twice.
        AudioManager.SubscribeToSpecificBeats(() => second++, 2);

        Host.Wait(1.9f);

        Assert.Equal(2, second);
        Assert.Empty(errors);
    }
}

/// <summary>
/// Uses ProfiledPlaylist from MathAndBeatTests to start a playlist on the profiled clip.
/// </summary>
public class BeatAndWaveTests : EngineTest
{
    [Fact]
    public void Beat_subscriptions_fire_while_a_profiled_track_plays_and_the_distance_to_a_beat_follows_the_playhead()
    {
        var profile = ScriptableObject.CreateInstance<BeatTrackerProfile>();
        profile.clip = AudioClip.Create("song", 2000, 1, 1000, false);
        profile.CreateBeatGroup();
        profile.groups[0].beatsPerMeasure = 2;
        MathAndBeatTests.ProfiledPlaylist(profile, 1);
        int macro = 0, micro = 0, all = 0, first = 0, second = 0;
        AudioManager.SubscribeToMacroBeats(() => macro++);
        AudioManager.SubscribeToMicroBeats(() => micro++);
        AudioManager.SubscribeToAllBeats(() => all++);
        AudioManager.SubscribeToSpecificBeats(() => first++, 1);
        // Passing {2, 2} registers beat 2 twice, so second counts each beat 2 twice and ends at 4
        // while first ends at 2.
        AudioManager.SubscribeToSpecificBeats(() => second++, new[] { 2, 2 });

        Host.Wait(1.04f);
        Assert.InRange(AudioManager.GetDistanceToBeat(), 0.8f, 1f);
        // Beats here lie 0.5 s apart. At 1.04 s the next beat is at 1.5 s, about 0.46 s ahead, and
        // the next beat 1 (macro) is at 2.0 s, about 0.96 s ahead.
        Assert.InRange(AudioManager.Instance.beatTracker.NextBeatStartTime() - AudioSettings.dspTime, 0.44, 0.5);
        Assert.InRange(AudioManager.Instance.beatTracker.NextSpecificBeatStartTime(3) - AudioSettings.dspTime, 0.44, 0.5);
        Assert.InRange(AudioManager.Instance.beatTracker.NextMacroStartTime() - AudioSettings.dspTime, 0.94, 1);
        Assert.InRange(AudioManager.Instance.beatTracker.NextSpecificBeatStartTime(1) - AudioSettings.dspTime, 0.94, 1);
        Host.Wait(0.22f);
        Assert.InRange(AudioManager.GetDistanceToBeat(), 0f, 0.2f);
        Host.Wait(0.6f);
        Assert.Equal(0f, AudioManager.GetDistanceToBeat());
        // At 1.86 s the next beat is at 2.0 s, 0.14 s ahead, and the next beat 2 is at 2.5 s, 0.64
        // s ahead.
        Assert.InRange(AudioManager.Instance.beatTracker.NextBeatStartTime() - AudioSettings.dspTime, 0.14, 0.18);
        Assert.InRange(AudioManager.Instance.beatTracker.NextSpecificBeatStartTime(2) - AudioSettings.dspTime, 0.64, 0.68);

        // Beats at 0, 0.5, 1.0 and 1.5 s give 4 in all: beat 1 twice (macro) and beat 2 twice
        // (micro).
        Assert.Equal(2, macro);
        Assert.Equal(2, micro);
        Assert.Equal(4, all);
        Assert.Equal(2, first);
        Assert.Equal(4, second);
        Host.Wait(2);
        // Four more beats fire in the next 2 s as play goes on.
        Assert.Equal(8, all);
    }

    [Fact]
    public void CreateBeats_puts_one_marker_at_a_cadenza_and_goes_on_after_it()
    {
        var p = ScriptableObject.CreateInstance<BeatTrackerProfile>();
        p.clip = AudioClip.Create("song", 4000, 1, 1000, false);
        p.CreateBeatGroup();
        // Group 0 gets one measure, which takes the first 4 beats, samples 0 to 1500.
        p.ChangeGroupMeasures(p.groups[0], 1);
        p.CreateBeatGroup();
        p.groups[1].groupType = BeatTrackerProfile.BeatGroup.GroupType.cadenza;
        // The cadenza group puts one cadenza marker at its start, sample 2000. Its end at 2.5 s
        // becomes the start of group 2, which fills the clip with 3 beats at 2500, 3000 and 3500.
        p.ChangeCadenzaEndTime(p.groups[1], 2.5f);
        p.CreateBeatGroup();

        var beats = p.CreateBeats();

        Assert.Equal(new[] { 0, 500, 1000, 1500, 2000, 2500, 3000, 3500 }, beats.ConvertAll(b => b.sample));
        Assert.Equal(BeatTrackerProfile.Beat.BeatType.cadenza, beats[4].beatType);
        Assert.Equal(BeatTrackerProfile.Beat.BeatType.macro, beats[5].beatType);
        Assert.Equal(2500, p.groups[2].startSample);
        Assert.Equal(3, p.groups[2].beatsInGroup);
    }

    [Fact]
    public void SMPTE_conversions_go_both_ways()
    {
        // At 44100 Hz, 2712150 samples is 61.5 s, which is 1 minute 1 second plus 0.5 s. That half
        // second is 12 frames at 24 fps and 12.5 at 25 fps.
        Assert.Equal("00:01:01:12.000", AudioMath.SampleToSMPTE24(2712150));
        Assert.Equal("00:01:01:12.500", AudioMath.SampleToSMPTE25(2712150));
        Assert.Equal("01:00:00:00.000", AudioMath.SampleToSMPTE30(44100 * 3600));
        // 66150 samples is 1.5 s. The half second is 14.985 frames at 29.97 fps and 15 frames at
        // 30 fps.
        Assert.Equal("00:00:01:14.985", AudioMath.SampleToSMPTE29(66150));
        Assert.Equal(2712150, AudioMath.SMPTE24ToSample(0, 1, 1, 12));
        Assert.Equal(2712150, AudioMath.SMPTE25ToSample(0, 1, 1, 12.5f));
        Assert.Equal(66150, AudioMath.SMPTE30ToSample(0, 0, 1, 15));
        Assert.InRange(AudioMath.SMPTE2997ToSample(0, 0, 1, 14.985f), 66149, 66150);
        // The expected value equals 2 × 0.5 s × 44100 + 10, that is 44100 + 10.
        Assert.Equal(44110, AudioMath.BeatPosition(2, 120, 44100, 10));
    }

    [Fact]
    public void PopulateWave_draws_the_loud_part_taller_than_the_quiet_part()
    {
        var clip = AudioClip.Create("wave", 1000, 1, 1000, false);
        var data = new float[1000];
        for (int i = 0; i < 1000; i++) data[i] = i < 500 ? 0.8f : 0.1f;
        clip.SetData(data, 0);
        // 1000 samples over a width of 5 gives 200 samples a column, so columns 0 and 1 come from
        // the 0.8 level and column 4 from the 0.1 level.
        var wave = new Waveform { width = 5, height = 100, clip = clip };

        var tex = (Texture2D)wave.PopulateWave();

        // Counts the fully green pixels in one column of the texture.
        int Green(int x) { int n = 0; for (int y = 0; y < 100; y++) if (tex.GetPixel(x, y).g == 1) n++; return n; }
        Assert.True(Green(0) > 4 * Green(4));
        Assert.True(Green(4) > 0);
        // Row 0 of the quiet column is gray, not green.
        Assert.Equal(Color.gray, tex.GetPixel(4, 0));
    }

    [Fact]
    public void PopulateWave_scales_to_the_peak_sample_summarises_a_new_clip_and_spreads_a_short_one_a_block_a_column()
    {
        var wave = new Waveform { width = 5, height = 100 };
        int Green(Texture2D tex, int x) { int n = 0; for (int y = 0; y < 100; y++) if (tex.GetPixel(x, y).g == 1) n++; return n; }
        AudioClip Clip(float level, int spikeAt)
        {
            var clip = AudioClip.Create("wave" + level, 1100, 1, 1000, false);
            var data = new float[1100];
            // A spikeAt of -1 matches no index, so that clip is flat.
            for (int i = 0; i < data.Length; i++) data[i] = i == spikeAt ? 1 : level;
            clip.SetData(data, 0);
            return clip;
        }

        wave.clip = Clip(0.1f, 50);
        // Column 0 holds the full-scale spike at sample 50, so it draws more than 90 of its 100
        // pixels green.
        Assert.True(Green((Texture2D)wave.PopulateWave(), 0) > 90);
        wave.clip = Clip(0.5f, -1);
        // Assigning a new flat 0.5 clip gives column 0 a height of 51 pixels rather than the
        // previous clip's tall column, so the new clip is summarised afresh.
        Assert.Equal(51, Green((Texture2D)wave.PopulateWave(), 0));

        wave.width = 12;
        var tex = (Texture2D)wave.PopulateWave();
        // At width 12, each of the first 10 columns shows the same 51-pixel height.
        Assert.All(System.Linq.Enumerable.Range(0, 10), x => Assert.Equal(51, Green(tex, x)));
    }
}
