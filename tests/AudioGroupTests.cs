/*
 * Checks that static AudioManager calls reach audio groups. The calls tested cover playing a
 * copied group at combined group, bus and master volume, clip order and random-choice rules,
 * instance limits and missing-group logging, delayed fade-in, and group-wide controls and queries.
 * It also checks that muting stays isolated after a group is removed. Each test builds its scene
 * through Play, then calls the static API and inspects the manager's playingSounds lists, keyed by
 * bus name, to see which copies exist and how their AudioSources are set.
 */
using System.Linq;
using AudioManagement;
using UnityEngine;
using Xunit;

public class AudioGroupTests : EngineTest
{
    [Fact]
    public void PlaySound_plays_a_clone_at_group_times_bus_times_master_volume_that_removes_itself_and_calls_back()
    {
        // Declared outside the lambda so the scene builder can assign them and the test can read
        // them once the scene has loaded.
        AudioManager m = null;
        AudioGroup template = null;
        Play(() =>
        {
            m = Manager("SFX");
            m.MasterVolume = 0.5f;
            m.Busses[0].busVolume = 0.8f;
            template = Group(m, "Pop", "SFX", Clip("pop", 0.1f));
            template.volume = 0.5f;
        });
        bool called = false;

        // The callback only flips a flag, so the test can later prove that it ran when the copy
        // finished.
        AudioManager.PlaySound("Pop", m.transform, true, () => called = true);

        var clone = Assert.Single(m.playingSounds["SFX"]);
        var source = clone.GetComponent<AudioSource>();
        // The playing object has its own AudioSource rather than the template's, so it is a copy
        // and not the group object itself.
        Assert.NotSame(template.sources[0], clone.sources[0]);
        Assert.True(source.isPlaying);
        Assert.Equal("pop", source.clip.name);
        // Group 0.5 × bus 0.8 × master 0.5 gives 0.2, compared to four decimals.
        Assert.Equal(0.2f, source.volume, 4);
        // The clip is 0.1 s long (100 samples at 1000 Hz), so waiting 0.2 s runs past its end.
        Host.Wait(0.2f);
        Assert.True(called);
        // Unity's overloaded == reports a destroyed object as null, which shows the copy removed
        // itself.
        Assert.True(clone == null);
        Assert.Empty(m.playingSounds["SFX"]);
        Assert.Empty(errors);
    }
}

public class AudioGroupRuleTests : EngineTest
{
    /// <summary>
    /// Set by Scene and shared by every test in this class.
    /// </summary>
    AudioManager m;
    AudioGroup steps;

    /// <summary>
    /// Builds one SFX bus and a "Steps" group of three 5-second clips, so no copy ends on its own
    /// during these tests.
    /// </summary>
    void Scene()
    {
        Play(() =>
        {
            m = Manager("SFX");
            steps = Group(m, "Steps", "SFX", Clip("a", 5), Clip("b", 5), Clip("c", 5));
        });
    }

    /// <summary>
    /// Plays Steps once and reads the clip of the last entry in the SFX list, which these tests
    /// treat as the newest copy.
    /// </summary>
    string Played()
    {
        AudioManager.PlaySoundOnManager("Steps");
        return m.playingSounds["SFX"][m.playingSounds["SFX"].Count - 1].sources[0].clip.name;
    }

    [Fact]
    public void Random_play_never_repeats_the_last_clip_and_in_order_play_wraps()
    {
        Scene();
        // With the seed fixed at 7 by the base class, these 30 random picks repeat on every run.
        var random = Enumerable.Range(0, 30).Select(i => Played()).ToList();
        // Zip pairs each pick with the next one, so every neighbouring pair must differ.
        Assert.All(random.Zip(random.Skip(1)), p => Assert.NotEqual(p.First, p.Second));
        Assert.Equal(3, random.Distinct().Count());

        steps.playRandom = false;
        // After this call, in-order play is expected to start at "a" and wrap from "c" back to
        // "a".
        steps.SetOrder(-1, 0);
        Assert.Equal(new[] { "a", "b", "c", "a" }, Enumerable.Range(0, 4).Select(i => Played()));
    }

    [Fact]
    public void The_instance_limit_drops_requests_and_a_missing_group_logs_and_does_nothing()
    {
        Scene();
        steps.limitInstances = true;
        steps.maxInstances = 2;
        // With a limit of 2, the third request is dropped; the 0.5 passed here becomes each copy's
        // source volume, because bus and master are left at their defaults.
        for (int i = 0; i < 3; i++) AudioManager.PlaySound("Steps", null, 0.5f);
        Assert.Equal(2, m.playingSounds["SFX"].Count);
        Assert.All(m.playingSounds["SFX"], g => Assert.Equal(0.5f, g.sources[0].volume));

        // An unknown group logs one error from PlaySound and one from StopAllInAudioGroup, giving
        // the count of 2 below.
        AudioManager.PlaySound("Nope", null);
        AudioManager.StopAllInAudioGroup("Nope");
        Assert.Equal(2, errors.Count);
        // With ignoreMissing set, the same lookup logs nothing and plays nothing, so both counts
        // stay at 2.
        m.ignoreMissing = true;
        AudioManager.PlaySoundOnManager("Nope");
        Assert.Equal(2, errors.Count);
        Assert.Equal(2, m.playingSounds["SFX"].Count);
    }

    [Fact]
    public void A_delayed_fading_in_play_starts_later_and_rises_to_its_volume()
    {
        Scene();
        steps.useDelay = true;
        // Setting min and max to the same value makes the delay exactly 0.5 s.
        steps.minDelay = steps.maxDelay = 0.5f;
        steps.fadeInOnStart = true;
        steps.fadeInTime = 1;
        steps.randomPitch = true;
        AudioManager.PlaySoundOnManager("Steps");
        var source = m.playingSounds["SFX"][0].sources[0];

        // randomPitch is expected to keep the pitch within ±0.04 of 1.
        Assert.InRange(source.pitch, 0.96f, 1.04f);
        Host.Wait(0.4f);
        // At 0.4 s the 0.5 s delay has not ended, so the clip has not advanced.
        Assert.Equal(0f, source.time);
        // A volume of 0.3–0.5 at 0.4 s fits a 1 s fade counted from the request, not from the
        // delayed start.
        Assert.InRange(source.volume, 0.3f, 0.5f);
        Host.Wait(0.7f);
        Assert.True(source.time > 0);
        // By 1.1 s the clip has started and the fade has reached full volume.
        Assert.Equal(1f, source.volume);
    }

    [Fact]
    public void Group_controls_reach_the_playing_copies_and_the_queries_answer()
    {
        Scene();
        var holder = new GameObject("Holder");
        // The first copy hangs under holder and the second has no parent, so copies[0] is the
        // holder's and copies[1] the free one.
        AudioManager.PlaySound("Steps", holder.transform);
        AudioManager.PlaySound("Steps", null);
        var copies = m.playingSounds["SFX"].ToList();
        Assert.True(AudioManager.isAudioGroupPlayingOnObject("Steps", holder));

        AudioManager.PauseAllInAudioGroup("Steps");
        // Six seconds is longer than the 5 s clips, so the count of 2 shows that paused copies are
        // not removed.
        Host.Wait(6);
        Assert.Equal(2, m.playingSounds["SFX"].Count);
        AudioManager.ResumeAllInAudioGroup("Steps");
        Assert.All(copies, c => Assert.True(c.sources[0].isPlaying));

        AudioManager.MuteAudioGroup("Steps");
        Assert.True(copies[1].sources[0].mute && steps.mute);
        AudioManager.UnmuteAudioGroup("Steps");
        Assert.False(copies[1].sources[0].mute);

        AudioManager.ChangeAudioGroupVolume("Steps", 0.5f);
        AudioManager.ChangeAudioGroupSpatialBlend("Steps", 0.3f, true);
        AudioManager.ChangeAudioGroupPitch("Steps", 5, true);
        // The frame lets the volume, blend and pitch changes reach the copies before they are
        // read.
        Host.Frame();
        Assert.Equal(0.5f, copies[1].sources[0].volume);
        // With instantiatedObject cleared, a volume set on the template is expected to show up in
        // the copy's own volume field after a frame.
        steps.instantiatedObject = false;
        steps.volume = 0.7f;
        Host.Frame();
        Assert.Equal(0.7f, copies[1].volume);
        Assert.Equal(0.3f, AudioManager.GetAudioGroupSpatialBlend("Steps"));
        // A requested pitch of 5 reads back as 3.
        Assert.Equal(3f, AudioManager.GetAudioGroupPitch("Steps"));
        Assert.All(copies, c => Assert.Equal((3f, 0.3f), (c.sources[0].pitch, c.sources[0].spatialBlend)));
        AudioManager.ResetAudioGroupPitch("Steps");
        Assert.Equal(1f, AudioManager.GetAudioGroupPitch("Steps"));

        // The glide and fade run for this copy; after 1.1 s both have reached their targets of
        // pitch 2 and volume 0.2.
        copies[1].pitchGlide = 1;
        AudioManager.GlideAudioGroupToPitch("Steps", 2, false);
        AudioManager.FadeAudioGroupToVolume("Steps", 0.2f, 0.5f);
        Host.Wait(1.1f);
        Assert.Equal(2f, copies[1].sources[0].pitch);
        Assert.Equal(0.2f, copies[1].sources[0].volume, 4);
        Assert.Equal(0.2f, AudioManager.GetAudioGroupVolume("Steps"));

        // Only the copy under holder stops, which leaves copies[1].
        AudioManager.StopAllAudioGroupOnObject("Steps", holder);
        Host.Frame();
        Assert.Same(copies[1], Assert.Single(m.playingSounds["SFX"]));
        AudioManager.StopAllInAudioGroup("Steps");
        Host.Frame();
        Assert.False(AudioManager.isAudioGroupPlaying("Steps"));
        Assert.Empty(errors);
    }

    /// <summary>
    /// Checks that after "A" leaves the manager, muting or unmuting one group by name does not
    /// touch any other group.
    /// </summary>
    [Fact]
    public void Muting_a_group_mutes_it_alone_after_another_group_is_removed()
    {
        Play(() =>
        {
            m = Manager("SFX");
            foreach (var name in new[] { "A", "B", "C" }) Group(m, name, "SFX", Clip(name, 1));
        });
        m.RemoveAudioGroup(m.soundGroups["A"]);
        AudioManager.MuteAudioGroup("B");
        Assert.False(m.soundGroups["C"].mute);
        AudioManager.MuteAudioGroup("C");
        AudioManager.UnmuteAudioGroup("B");
        // Unmuting B must leave C's own mute in place.
        Assert.True(m.soundGroups["C"].mute);
    }
}
