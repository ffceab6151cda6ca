/*
 * Checks AudioEvent parts run by CallEvent: action lists, playlist control, conditionals on enum,
 * bool and float parameters, waits, and loops. Scene builds a manager with Weather, Night and
 * Speed parameters, Pop and Ice groups of 0.5 s clips, and a two-song playlist "Tune" that does
 * not start by itself. It adds an event "Storm" holding the given parts in order. Playing counts
 * the live copies of one group on the SFX bus, and most asserts use that count.
 */
using System.Collections.Generic;
using AudioManagement;
using UnityEngine;
using Xunit;

public class EventTests : EngineTest
{
    AudioManager m;
    AudioEvent ev;

    /// <summary>
    /// With names given, the part gets one PlaySound action for all of them; with none, its action
    /// list is left empty.
    /// </summary>
    static AudioEventPart Part(AudioEventPart.EventType type, params string[] plays)
    {
        var part = new AudioEventPart { eventType = type };
        if (plays.Length > 0) part.actions.Add(new AudioEventAction { eventAction = AudioEventAction.EventAction.PlaySound, groupNames = new List<string>(plays) });
        return part;
    }

    void Scene(params AudioEventPart[] parts)
    {
        Play(() =>
        {
            m = Manager("SFX");
            var p = m.aParams;
            p.aEnums.Add(new AudioEnum { name = "Weather", states = new List<string> { "Sun", "Rain" } });
            p.aBools.Add(new AudioBool { name = "Night" });
            p.aFloats.Add(new AudioFloat { name = "Speed", maxValue = 10 });
            Group(m, "Pop", "SFX", Clip("pop", 0.5f));
            Group(m, "Ice", "SFX", Clip("ice", 0.5f));
            var radio = new GameObject("Tune");
            radio.transform.parent = m.transform;
            radio.AddComponent<AudioSource>();
            radio.AddComponent<AudioSource>();
            var list = radio.AddComponent<Playlist>();
            list.playOnStart = false;
            list.AddSong(Clip("verse", 5));
            list.AddSong(Clip("chorus", 5));
            m.playlists.Add(list);
            var g = new GameObject("Storm");
            g.transform.parent = m.transform;
            ev = g.AddComponent<AudioEvent>();
            ev.parts.AddRange(parts);
            m.events.Add(ev);
        });
    }

    /// <summary>
    /// Copies are matched by object name, so this counts copies of one group at a time.
    /// </summary>
    int Playing(string group) { return m.playingSounds["SFX"].FindAll(g => g.name == group).Count; }

    [Fact]
    public void CallEvent_runs_its_actions_and_a_missing_event_is_logged()
    {
        Scene(Part(AudioEventPart.EventType.Action, "Pop", "Ice"));
        AudioManager.CallEvent("Storm");
        Assert.Equal(1, Playing("Pop"));
        Assert.Equal(1, Playing("Ice"));
        // An unknown event name logs exactly one error.
        AudioManager.CallEvent("Calm");
        Assert.Single(errors);
    }

    /// <summary>
    /// Each action gets its own AudioEventAction with a single name.
    /// </summary>
    static AudioEventPart Do(params (AudioEventAction.EventAction action, string name)[] actions)
    {
        var part = Part(AudioEventPart.EventType.Action);
        foreach (var a in actions) part.actions.Add(new AudioEventAction { eventAction = a.action, groupNames = new List<string> { a.name } });
        return part;
    }

    [Fact]
    public void Actions_start_pause_resume_advance_and_end_playlists_and_stop_sounds()
    {
        var wait = Part(AudioEventPart.EventType.Wait);
        // This one wait part is reused between the steps, giving 0.1 s gaps.
        wait.value = 0.1f;
        Scene(Do((AudioEventAction.EventAction.StartPlaylist, "Tune"), (AudioEventAction.EventAction.PlaySound, "Pop")), wait,
            Do((AudioEventAction.EventAction.PausePlaylist, "Tune"), (AudioEventAction.EventAction.StopSound, "Pop")), wait,
            Do((AudioEventAction.EventAction.ResumePlaylist, "Tune"), (AudioEventAction.EventAction.AdvancePlaylist, "Tune")), wait,
            Do((AudioEventAction.EventAction.EndPlaylist, "Tune")));
        var tune = m.playlistNames["Tune"];
        Host.Frame();

        // Step one starts Tune and plays Pop at once; each later step follows one 0.1 s wait.
        AudioManager.CallEvent("Storm");
        Assert.True(tune.isPlaying());
        Assert.Equal(1, Playing("Pop"));
        Host.Wait(0.1f);
        Assert.True(tune.paused);
        Host.Frame();
        // StopSound took effect in the second step, and the frame lets the copy leave the list.
        Assert.Equal(0, Playing("Pop"));
        Host.Wait(0.1f);
        // The third step resumed and advanced, moving from "verse" to "chorus".
        Assert.Equal("chorus", tune.GetCurrentSongName());
        Host.Wait(0.1f);
        Assert.False(tune.isPlaying());
    }

    [Fact]
    public void Each_conditional_plays_its_actions_only_when_its_parameter_test_holds()
    {
        Scene();
        // Speed is set to 6 below. So "> 5" holds and "> 6" does not; "< 6" does not and "< 7"
        // does; Between 8 and 5 holds, so bound order does not matter; Between 6 and 8 excludes 6,
        // while BetweenOrEqual includes it.
        var cases = new (AudioEventPart.Conditional kind, float value, float second, bool expected)[]
        {
            (AudioEventPart.Conditional.AudioEnum, 0, 0, true),
            (AudioEventPart.Conditional.BoolTrue, 0, 0, true),
            (AudioEventPart.Conditional.BoolFalse, 0, 0, false),
            (AudioEventPart.Conditional.FloatGreaterThan, 5, 0, true),
            (AudioEventPart.Conditional.FloatGreaterThan, 6, 0, false),
            (AudioEventPart.Conditional.FloatLessThan, 6, 0, false),
            (AudioEventPart.Conditional.FloatLessThan, 7, 0, true),
            (AudioEventPart.Conditional.FloatBetween, 8, 5, true),
            (AudioEventPart.Conditional.FloatBetween, 6, 8, false),
            (AudioEventPart.Conditional.FloatBetweenOrEqual, 6, 8, true),
            (AudioEventPart.Conditional.FloatEqualTo, 6, 0, true),
            (AudioEventPart.Conditional.None, 0, 0, true),
        };
        AudioManager.SetEnumParameter("Weather", "Rain");
        AudioManager.SetBoolParameter("Night", true);
        AudioManager.SetFloatParameter("Speed", 6);
        // For each case, the event's parts are replaced, any leftover Pop copy is stopped and
        // cleared with a frame, and the event is called again.
        foreach (var c in cases)
        {
            var part = Part(AudioEventPart.EventType.Conditional, "Pop");
            part.conditional = c.kind;
            part.value = c.value;
            part.secondaryValue = c.second;
            part.aEnum = m.aParams.aEnums[0];
            part.stateName = "Rain";
            part.aBool = m.aParams.aBools[0];
            part.aFloat = m.aParams.aFloats[0];
            ev.parts.Clear();
            ev.parts.Add(part);
            AudioManager.StopAllInAudioGroup("Pop");
            Host.Frame();
            AudioManager.CallEvent("Storm");
            // The message names the case, so a failure shows which test failed.
            Assert.True(c.expected == (Playing("Pop") == 1), c.kind + " " + c.value + " " + c.second);
        }
    }

    [Fact]
    public void Waits_hold_the_event_for_their_time_a_random_time_or_until_its_sounds_end()
    {
        var timed = Part(AudioEventPart.EventType.Wait);
        timed.value = 0.5f;
        var random = Part(AudioEventPart.EventType.Wait);
        random.randomWait = true;
        random.value = 0.2f;
        random.secondaryValue = 0.4f;
        var sounds = Part(AudioEventPart.EventType.Wait);
        sounds.waitForSoundFinish = true;
        // Timeline: Pop plays at 0.5 s, then waits 0.2–0.4 s at random, then waits for Pop's 0.5 s
        // clip to end near 1.0 s, and only then plays Ice.
        Scene(timed, Part(AudioEventPart.EventType.Action, "Pop"), random, sounds, Part(AudioEventPart.EventType.Action, "Ice"));

        AudioManager.CallEvent("Storm");
        Host.Wait(0.4f);
        Assert.Equal(0, Playing("Pop"));
        Host.Wait(0.2f);
        Assert.Equal(1, Playing("Pop"));
        Host.Wait(0.3f);
        // At 0.9 s Pop is still playing, so Ice has not started.
        Assert.Equal(0, Playing("Ice"));
        Host.Wait(0.3f);
        Assert.Equal(0, Playing("Pop"));
        Assert.Equal(1, Playing("Ice"));
        // At 1.2 s Pop has ended and Ice is the one sound the event has playing.
        Assert.Equal(1, ev.CurrentPlayingAmount);
    }

    [Fact]
    public void Loops_repeat_until_their_count_and_every_number_of_loops_waits_its_pre_loops_then_skips_between_passes()
    {
        var end = Part(AudioEventPart.EventType.LoopEnd);
        end.endLoopCondition = true;
        end.conditional = AudioEventPart.Conditional.LoopAmountReached;
        end.value = 5;
        var every = Part(AudioEventPart.EventType.Conditional, "Ice");
        every.conditional = AudioEventPart.Conditional.EveryNumberOfLoops;
        every.value = 1;
        every.preLoop = 1;
        // Each pass plays Pop; the "every" conditional plays Ice on some passes; the loop end
        // closes the loop once its pass count reaches 5.
        Scene(Part(AudioEventPart.EventType.LoopStart), Part(AudioEventPart.EventType.Action, "Pop"), every, end);

        AudioManager.CallEvent("Storm");
        Host.Wait(0.2f);

        // All six passes run within 0.2 s, before any 0.5 s Pop ends, so six copies are live; Ice
        // gets through on two of them.
        Assert.Equal(6, Playing("Pop"));
        Assert.Equal(2, Playing("Ice"));
        // The loop end stores its pass count, 5, in secondaryValue.
        Assert.Equal(5f, end.secondaryValue);
    }
}
