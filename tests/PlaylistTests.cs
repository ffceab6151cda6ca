/*
 * Builds a scene with one playlist on a Music bus and checks several behaviours against it. These
 * are track hand-over after a gap, shuffle order across passes, looping a song, zero and negative
 * pitch, and volume, pitch and spatial blend changes applied to the playlist's two sources. Scene
 * stores the playlist in list for the tests, and Current picks out the source that is audibly
 * playing.
 */
using System.Collections.Generic;
using System.Linq;
using AudioManagement;
using UnityEngine;
using Xunit;

public class PlaylistTests : EngineTest
{
    Playlist list;

    void Scene(float gap, params string[] songs)
    {
        Play(() =>
        {
            var m = Manager("Music");
            var g = new GameObject("Radio");
            g.transform.parent = m.transform;
            g.AddComponent<AudioSource>();
            g.AddComponent<AudioSource>();
            list = g.AddComponent<Playlist>();
            list.Bus = "Music";
            list.gapBetweenTracks = gap;
            foreach (var s in songs) list.AddSong(Clip(s, 1));
            m.playlists.Add(list);
        });
        // One extra frame passes after Play before any state is read.
        Host.Frame();
    }

    /// <summary>
    /// Among the sources that are playing, returns the one furthest into its clip. First throws if
    /// no source is playing.
    /// </summary>
    AudioSource Current() { return list.sources.OrderByDescending(s => s.time).First(s => s.isPlaying); }

    [Fact]
    public void Tracks_hand_over_after_the_gap()
    {
        Scene(0.5f, "a", "b", "c");
        Assert.Equal("a", AudioManager.Instance.playlistNames["Radio"].GetCurrentSongName());

        // At 1.2 s, b is already the current song, but the playlist is inside its 0.5 s gap and
        // b's source still sits at time 0.
        Host.Wait(1.2f);
        Assert.Equal("b", list.GetCurrentSongName());
        Assert.True(AudioManager.isPlaylistBetweenTracks("Radio"));
        Assert.Equal(0f, Current().time);
        Host.Wait(0.5f);
        Assert.False(AudioManager.isPlaylistBetweenTracks("Radio"));
        Assert.Equal("b", Current().clip.name);
        // Once the gap ends, b has been playing for between 0.1 and 0.3 s.
        Assert.InRange(Current().time, 0.1f, 0.3f);
        Host.Wait(1);
        Assert.Equal("c", list.GetCurrentSongName());
        Assert.Equal(0f, Current().time);
        Host.Wait(0.5f);
        Assert.InRange(Current().time, 0.1f, 0.3f);
    }

    [Fact]
    public void Shuffle_never_starts_a_pass_with_the_song_that_ended_the_last()
    {
        Scene(0, "a", "b", "c");
        list.shufflePlaylist = true;
        var heard = new List<string>();
        for (int i = 0; i < 40; i++)
        {
            AudioManager.PlaylistPlayNext("Radio");
            heard.Add(list.GetCurrentSongName());
        }
        // Zip pairs each pick with the next one, so no two consecutive PlayNext calls give the
        // same song, even across the end of one shuffled pass. The 40 draws also reach all three
        // songs.
        Assert.All(heard.Zip(heard.Skip(1)), p => Assert.NotEqual(p.First, p.Second));
        Assert.Equal(3, heard.Distinct().Count());
        Assert.Equal(3, list.GetSongNamesInPlayingOrder().Distinct().Count());
    }

    [Fact]
    public void A_song_loops_by_name_or_as_the_current_one_and_zero_or_negative_pitch_loops_it_too()
    {
        Scene(0, "a", "b");
        // With a set to loop by name, a is still current at 2.5 s. Clearing the loop on the
        // current song lets b follow within 1 s.
        AudioManager.SetPlaylistSongLoopByName("Radio", "a", true);
        Host.Wait(2.5f);
        Assert.Equal("a", list.GetCurrentSongName());
        AudioManager.SetCurrentPlaylistSongLoop("Radio", false);
        Host.Wait(1);
        Assert.Equal("b", list.GetCurrentSongName());

        // At pitch 0 and at pitch -1, b stays current for 2 s each while the playlist reports
        // playing. Back at pitch 1, a follows within 1.1 s.
        AudioManager.ChangePlaylistPitch("Radio", 0);
        Host.Wait(2);
        Assert.Equal("b", list.GetCurrentSongName());
        AudioManager.ChangePlaylistPitch("Radio", -1);
        Host.Wait(2);
        Assert.Equal("b", list.GetCurrentSongName());
        Assert.True(AudioManager.isPlaylistPlaying("Radio"));
        AudioManager.ChangePlaylistPitch("Radio", 1);
        Host.Wait(1.1f);
        Assert.Equal("a", list.GetCurrentSongName());

        // With b looping, PlayNext moves to b, which is still current 1.5 s later with only one
        // source playing.
        AudioManager.SetPlaylistSongLoopByName("Radio", "b", true);
        AudioManager.PlaylistPlayNext("Radio");
        Host.Wait(1.5f);
        Assert.Equal("b", list.GetCurrentSongName());
        Assert.Single(list.sources, s => s.isPlaying);

        // An unknown song name logs no error.
        AudioManager.SetPlaylistSongLoopByName("Radio", "zzz", true);
        Assert.Empty(errors);
    }

    [Fact]
    public void Volume_fade_pitch_glide_and_blend_change_the_playlists_sources()
    {
        Scene(0, "a", "b");
        list.pitchGlide = 1;
        AudioManager.ChangePlaylistVolume("Radio", 0.5f);
        Host.Frame();
        Assert.Equal(0.5f, Current().volume);
        AudioManager.FadePlaylistToVolume("Radio", 0.2f, 0.5f);
        AudioManager.GlidePlaylistToPitch("Radio", 0.5f);
        AudioManager.ChangePlaylistSpatialBlend("Radio", 0.3f);
        Host.Wait(0.75f);

        // After 0.75 s the fade has reached 0.2 on both the playlist and its current source, and
        // the glide and blend apply to both sources.
        Assert.Equal(0.2f, AudioManager.GetPlaylistVolume("Radio"));
        Assert.Equal(0.2f, Current().volume, 4);
        Assert.Equal(0.5f, AudioManager.GetPlaylistPitch("Radio"));
        Assert.All(list.sources, s => Assert.Equal(0.5f, s.pitch));
        Assert.All(list.sources, s => Assert.Equal(0.3f, s.spatialBlend));
        // ResetPlaylistPitch returns the pitch to 1 at once. A second glide then reaches 0.5
        // again.
        AudioManager.ResetPlaylistPitch("Radio");
        Assert.Equal(1f, AudioManager.GetPlaylistPitch("Radio"));
        AudioManager.GlidePlaylistToPitch("Radio", 0.5f);
        Host.Wait(0.75f);
        Assert.Equal(0.5f, AudioManager.GetPlaylistPitch("Radio"));
        AudioManager.MutePlaylist("Radio");
        Assert.True(Current().mute);
    }
}
