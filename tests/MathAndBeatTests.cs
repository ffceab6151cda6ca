using AudioManagement;
using AudioManagement.BeatTracking;
using UnityEngine;
using Xunit;

public class MathAndBeatTests : EngineTest
{
    [Fact]
    public void InterpolatePitch_eases_and_turns_NaN_into_zero()
    {
        Assert.Equal(1.5f, AudioMath.InterpolatePitch(1, 3, 0.5f), 4);
        Assert.Equal(3f, AudioMath.InterpolatePitch(1, 3, 2f), 4);
        Assert.Equal(0f, AudioMath.InterpolatePitch(float.NaN, 1, 0.5f));
    }

    static BeatTrackerProfile Profile(float seconds)
    {
        var p = ScriptableObject.CreateInstance<BeatTrackerProfile>();
        p.clip = AudioClip.Create("song", (int)(seconds * 1000), 1, 1000, false);
        return p;
    }

    [Fact]
    public void CreateBeats_gives_every_group_all_its_beats_and_measures_count_each_groups_own_meter()
    {
        var p = Profile(4);
        p.CreateBeatGroup();
        p.ChangeGroupBeats(p.groups[0], 4);
        p.CreateBeatGroup();
        p.groups[1].beatsPerMeasure = 2;

        p.ChangeGroupBPM(p.groups[0], 120);
        var beats = p.CreateBeats();

        Assert.Equal(new[] { 0, 500, 1000, 1500, 2000, 2500, 3000, 3500 }, beats.ConvertAll(b => b.sample));
        Assert.Equal(new[] { 1, 2, 3, 4, 1, 2, 1, 2 }, beats.ConvertAll(b => b.beatLocation));
        Assert.Equal(2, p.groups[1].measuresInGroup);
    }

    [Fact]
    public void A_reversed_profiled_track_reports_the_beat_it_passes()
    {
        var profile = Profile(2);
        profile.CreateBeatGroup();
        profile.groups[0].beatsPerMeasure = 2;
        Playlist list = null;
        Play(() =>
        {
            var m = Manager();
            var g = new GameObject("Song");
            g.transform.parent = m.transform;
            g.AddComponent<AudioSource>();
            g.AddComponent<AudioSource>();
            list = g.AddComponent<Playlist>();
            list.playlist = new System.Collections.Generic.List<Playlist.PlaylistClip>();
            list.AddSong(profile.clip);
            list.pitch = -1;
            m.playlists.Add(list);
        });
        int second = 0;
        AudioManager.SubscribeToSpecificBeats(() => second++, 2);

        Host.Wait(1.9f);

        Assert.Equal(2, second);
        Assert.Empty(errors);
    }
}
