/*
 * Drives the AudioDemo example scene through the host's simulated screen: button presses, slider
 * moves and clicks. It reads the results back through AudioManager queries and the drawn screen
 * items. The last test runs the typed-command start with a script and checks the printed output,
 * including the messages for unknown targets and the stop at "quit".
 */
using System.IO;
using System.Linq;
using AudioManagement;
using UnityEngine;
using Xunit;

/// <summary>The audio demo's scripts, through the example's AudioDemo scene, and the typed-command start.</summary>
public class DemoTests : EngineTest
{
    /// <summary>
    /// Registers the example scenes, plays AudioDemo, runs one more frame and returns the singleton
    /// manager.
    /// </summary>
    AudioManager Demo()
    {
        Scenes.Register();
        Host.Play("AudioDemo");
        Host.Frame();
        return AudioManager.Instance;
    }

    /// <summary>
    /// The frame after each press lets its effects land before the test reads them.
    /// </summary>
    static void Press(string label)
    {
        Host.Press(label);
        Host.Frame();
    }

    /// <summary>
    /// Returns the text of the n-th drawn item of kind "Box"; ElementAt throws if there are fewer.
    /// </summary>
    static string Box(int n) { return Host.Screen.Where(d => d.kind == "Box").ElementAt(n).text; }

    [Fact]
    public void Background_music_plays_Pop_and_Ice_buttons_play_and_the_sliders_set_the_buses()
    {
        var m = Demo();
        Assert.True(AudioManager.isAudioGroupPlaying("BGMusic"));
        Assert.False(m.soundGroups["Ice"].mute);

        Press("Pop");
        Press("Ice");
        // Sorted so the check does not depend on the order the copies were made.
        Assert.Equal(new[] { "Ice", "Pop" }, m.playingSounds["SFX"].Select(g => g.name).OrderBy(n => n));
        // Slider 0 drives the Music bus and slider 1 the SFX bus, as the asserts below show.
        Host.Slide(0, 0.25f);
        Host.Slide(1, 0.5f);
        Host.Frames(2);

        Assert.Equal(0.25f, AudioManager.GetBusVolume("Music"));
        Assert.Equal(0.5f, AudioManager.GetBusVolume("SFX"));
        // The music copy's source follows the Music bus down to 0.25.
        Assert.Equal(0.25f, m.playingSounds["Music"][0].sources[0].volume, 4);
        // After 4.5 s the Pop sound has ended, while the background music is still playing.
        Host.Wait(4.5f);
        Assert.True(AudioManager.isAudioGroupPlaying("BGMusic"));
        Assert.False(AudioManager.isAudioGroupPlaying("Pop"));
    }

    [Fact]
    public void Playlist_buttons_play_pause_resume_stop_and_skip_Metal()
    {
        Demo();
        Press("Play");
        Assert.Equal("MetalIntro", AudioManager.Instance.playlistNames["Metal"].GetCurrentSongName());
        Press("Pause");
        Host.Wait(4);
        // Four seconds of pause leave the playlist on its first song.
        Assert.Equal("MetalIntro", AudioManager.Instance.playlistNames["Metal"].GetCurrentSongName());
        Press("Play");
        Press("Next");
        Assert.Equal("MetalRiff", AudioManager.Instance.playlistNames["Metal"].GetCurrentSongName());
        Press("Stop");
        Assert.False(AudioManager.isPlaylistPlaying("Metal"));
        Host.Frame();
        // Once stopped, a "Play" label is drawn on the screen again.
        Assert.Contains(Host.Screen, d => d.text == "Play");
    }

    [Fact]
    public void ExampleEnum_buttons_glide_the_Metal_pitch_to_the_curve_value()
    {
        Demo();
        Press("Play");
        Press("Slow");
        Assert.Equal("Slow", AudioManager.GetEnumParameter("ExampleEnum"));
        Host.Wait(1.1f);
        // One second of glide is enough for the "Slow" state to move the pitch to the curve's 0.5.
        Assert.Equal(0.5f, AudioManager.GetPlaylistPitch("Metal"), 4);
        // The 2 selects among several controls labelled "Stop"; the one chosen sets the enum,
        // since the playlist is still playing at the end.
        Host.Press("Stop", 2);
        Host.Wait(1.1f);
        Assert.Equal(0f, AudioManager.GetPlaylistPitch("Metal"), 4);
        Press("Reverse");
        Host.Wait(1.1f);
        Assert.Equal(-1f, AudioManager.GetPlaylistPitch("Metal"), 4);
        Assert.True(AudioManager.isPlaylistPlaying("Metal"));
    }

    [Fact]
    public void Play_Dialogue_shows_Alexs_line_until_it_ends()
    {
        Demo();
        Press("Play Dialogue");
        Host.Frame();
        // The seventh Box shows the subtitle until the 2-second wait clears it.
        Assert.Equal("Alex: Did you hear that pop?", Box(6));
        Host.Wait(2.1f);
        Assert.Equal(string.Empty, Box(6));

        var click = Host.Live().First(g => g.name == "DialogueClick");
        Host.Click(click);
        // Two clicks leave only one dialogue copy on the SFX bus.
        Host.Click(click);
        Assert.Equal("Alex: Did you hear that pop?", click.GetComponent<DialogueOnClick>().text.text);
        Assert.Single(AudioManager.Instance.actorBusses["SFX"]);
        Host.Wait(2.1f);
        Assert.Equal(string.Empty, click.GetComponent<DialogueOnClick>().text.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void The_start_reads_typed_commands_and_prints_the_screen()
    {
        var output = new StringWriter();
        // The commands after "quit" are never run, so "> wait 1" is absent from the echoed script.
        Program.Run("AudioDemo", new StringReader("press Pop\nclick Nobody\nslide 9 1\nquit\nwait 1\n"), output);

        string screen = output.ToString();
        Assert.Contains("audio: Pop plays Pop", screen);
        Assert.Contains("No object named 'Nobody'.", screen);
        Assert.Contains("No slider 9 on the screen.", screen);
        Assert.DoesNotContain("> wait 1", screen);
    }
}
