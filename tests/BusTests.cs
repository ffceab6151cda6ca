/*
 * Checks busses. Volume multiplies along a send chain, and a send that would make a loop is
 * refused. Master and bus controls reach every playing sound, including sounds with no bus, which
 * are listed under "_None". Master and bus values are read from and written to PlayerPrefs when
 * createPlayerPrefs is set. A second manager in a later scene hands its groups, actors and
 * playlists to the singleton, and those entries are removed again each time that scene unloads.
 */
using AudioManagement;
using UnityEngine;
using Xunit;

public class BusTests : EngineTest
{
    [Fact]
    public void Volume_follows_the_send_chain_and_a_send_that_would_close_a_loop_is_refused()
    {
        AudioManager m = null;
        Play(() =>
        {
            m = Manager("Voices", "Mix");
            m.Busses[0].busVolume = 0.5f;
            // Voices sends into Mix, so a Voices sound is scaled by both busses.
            m.Busses[0].sendName = "Mix";
            m.Busses[1].busVolume = 0.8f;
            Group(m, "Hi", "Voices", Clip("hi", 1));
        });
        AudioManager.PlaySound("Hi", null);
        var source = m.playingSounds["Voices"][0].sources[0];
        // Voices 0.5 × Mix 0.8 = 0.4, with group and master at 1.
        Assert.Equal(0.4f, source.volume, 4);

        var voices = m.busses["Voices"];
        var mix = m.busses["Mix"];
        // Refused, because Voices already sends into Mix and this would close the loop; the
        // self-send on the next line is refused as well.
        mix.SetSendBus(voices);
        voices.SetSendBus(voices);
        Assert.Null(mix.sendBus);
        Assert.Same(mix, voices.sendBus);
        // Voices can choose only Mix, and Mix can choose nothing: itself is excluded and Voices
        // would make a loop.
        Assert.Equal(new[] { "Mix" }, voices.availableSendBusses());
        Assert.Empty(mix.availableSendBusses());

        AudioManager.ChangeBusVolume("Mix", 0.5f);
        // Mix 0.5 × Voices 0.5 = 0.25, applied without waiting a frame.
        Assert.Equal(0.25f, source.volume, 4);
        AudioManager.MuteBus("Mix");
        // Muting the bus shows as a source volume of 0 rather than through the source's mute flag.
        Assert.Equal(0f, source.volume);
        AudioManager.UnmuteBus("Mix");
        Assert.Equal(0.25f, source.volume, 4);
    }

    [Fact]
    public void Master_volume_mute_and_pause_resume_stop_reach_every_sound_and_are_saved_when_asked()
    {
        AudioManager m = null;
        Play(() =>
        {
            m = Manager("SFX");
            m.createPlayerPrefs = true;
            Group(m, "Hi", "SFX", Clip("hi", 1));
            // An empty bus name puts this group's copies in the "_None" list.
            Group(m, "Hum", "", Clip("hum", 1));
        });
        AudioManager.PlaySound("Hi", null);
        AudioManager.PlaySound("Hum", null);
        var source = m.playingSounds["SFX"][0].sources[0];
        var noBus = m.playingSounds["_None"][0].sources[0];

        AudioManager.ChangeMasterVolume(0.5f, true);
        Assert.Equal(0.5f, source.volume);
        // The true argument also saves the value under "AMMasterVolume", because createPlayerPrefs
        // is on.
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("AMMasterVolume"));
        AudioManager.MuteEverything(true);
        Assert.True(source.mute && AudioManager.GetMasterMute());
        Assert.Equal(1, PlayerPrefs.GetInt("AMMasterMute"));
        AudioManager.UnmuteEverything();
        Assert.False(source.mute);
        // UnmuteEverything, called without a save flag, leaves the stored mute at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("AMMasterMute"));

        AudioManager.PauseEverything();
        // 1.5 s is longer than the 1 s clips, so the single copy left in each list shows that
        // paused sounds are kept.
        Host.Wait(1.5f);
        Assert.Single(m.playingSounds["SFX"]);
        Assert.Single(m.playingSounds["_None"]);
        AudioManager.ResumeEverything();
        Assert.True(source.isPlaying && noBus.isPlaying);
        AudioManager.StopEverything();
        Host.Frame();
        Assert.Empty(m.playingSounds["SFX"]);
        Assert.Empty(m.playingSounds["_None"]);
    }

    [Fact]
    public void Saved_master_and_bus_values_win_over_the_scenes_when_player_prefs_are_on()
    {
        // Stored before the scene loads, so the manager finds these values when it starts; keys
        // follow the form "AM" + name + "Mute" or "Volume".
        PlayerPrefs.SetInt("AMMasterMute", 1);
        PlayerPrefs.SetFloat("AMMasterVolume", 0.7f);
        PlayerPrefs.SetInt("AMSFXMute", 1);
        PlayerPrefs.SetFloat("AMSFXVolume", 0.3f);
        AudioManager m = null;
        Play(() =>
        {
            m = Manager("SFX", "Music");
            m.createPlayerPrefs = true;
            Group(m, "Hi", "SFX", Clip("hi", 1));
        });

        Assert.True(AudioManager.GetMasterMute());
        Assert.Equal(0.7f, AudioManager.GetMasterVolume());
        Assert.True(AudioManager.isBusMuted("SFX"));
        Assert.Equal(0.3f, AudioManager.GetBusVolume("SFX"));
        // A muted bus is expected to mark its groups as muted too.
        Assert.True(m.soundGroups["Hi"].mute);
        // Music had no stored value, so loading writes its default of 1.
        Assert.Equal(1f, PlayerPrefs.GetFloat("AMMusicVolume"));

        Host.Reset();
        AudioManager.Instance = null;
        // This manager leaves createPlayerPrefs unset and comes up unmuted with a bus volume of 1.
        Play(() => Manager("SFX"));
        Assert.False(AudioManager.GetMasterMute());
        Assert.Equal(1f, AudioManager.GetBusVolume("SFX"));
    }

    [Fact]
    public void A_second_manager_hands_its_content_to_the_first_and_it_goes_once_each_time_its_scene_unloads()
    {
        AudioManager first = null;
        Host.RegisterScene("Menu", () =>
        {
            var m = Manager("SFX");
            m.MakeSingleton = true;
            // The ?? keeps the first manager seen, because Menu is loaded again later and builds a
            // new one.
            first = first ?? m;
        });
        Host.RegisterScene("Level", () =>
        {
            var m = Manager("SFX");
            Group(m, "Hit", "SFX", Clip("hit", 1));
            Actor(m, "Guard", "");
            var list = new GameObject("Theme");
            list.transform.parent = m.transform;
            list.AddComponent<AudioSource>();
            // The playlist object is given two AudioSources before its Playlist component, as in
            // the event tests.
            list.AddComponent<AudioSource>();
            var playlist = list.AddComponent<Playlist>();
            playlist.AddSong(Clip("theme", 1));
            playlist.playOnStart = false;
            m.playlists.Add(playlist);
        });
        Host.Play("Menu");
        first.logEvents = true;
        int removed = 0;
        // Counts the "removed from manager." messages, which appear because logEvents is set on
        // the first manager.
        Application.LogCallback count = (text, stack, type) => { if (text.EndsWith("removed from manager.")) removed++; };
        Application.logMessageReceived += count;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
        Host.Frames(2);

        // After Level loads, only the Menu manager is left, and it now holds Level's group, actor
        // and playlist.
        Assert.Same(first, AudioManager.Instance);
        Assert.Single(Object.FindObjectsOfType<AudioManager>());
        Assert.True(first.soundGroups.ContainsKey("Hit") && first.actorNames.ContainsKey("Guard") && first.playlistNames.ContainsKey("Theme"));
        AudioManager.PlaySound("Hit", null);
        Assert.Single(first.playingSounds["SFX"]);

        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Host.Frames(2);
        // Unloading Level takes those three entries back out.
        Assert.False(first.soundGroups.ContainsKey("Hit") || first.actorNames.ContainsKey("Guard") || first.playlistNames.ContainsKey("Theme"));
        Assert.Empty(first.audioGroups);
        foreach (var scene in new[] { "Level", "Menu" })
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            Host.Frames(2);
        }
        Application.logMessageReceived -= count;
        // Three entries removed on each of two Level unloads gives 6.
        Assert.Equal(6, removed);
        Assert.Empty(errors);
    }
}
