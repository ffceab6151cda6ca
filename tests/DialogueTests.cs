/*
 * Checks dialogue played through an actor. A line's subtitle is returned and shown by a
 * DialogueOnClick caption, and its clip plays at the line's own volume on the actor's bus. Each
 * new line stops the earlier one unless overlap is allowed. Pause, resume and stop reach the
 * playing lines. Unknown actors or lines, and lines with no clip, return an empty subtitle and log
 * an error unless ignoreMissing is set.
 */
using AudioManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogueTests : EngineTest
{
    AudioManager m;
    DialogueOnClick caption;

    void Scene(bool noOverlap = true)
    {
        Play(() =>
        {
            m = Manager("Voice");
            var actor = Actor(m, "Alex", "Voice");
            actor.noOverlap = noOverlap;
            var line = actor.AddLine();
            line.lineName = "Pop";
            line.type = ActorGroup.LineGroup.groupType.single;
            actor.AddLineFile(line, "Clips/AlexPop");
            // Line data is stored in singleLines at the line's position, not looked up by name.
            actor.singleLines[line.position].dialogue = "Pop goes the weasel";
            actor.singleLines[line.position].volume = 0.5f;
            actor.AddLine();
            caption = new GameObject("Caption").AddComponent<DialogueOnClick>();
            caption.text = caption.gameObject.AddComponent<Text>();
            caption.actorName = "Alex";
            caption.lineName = "Pop";
        });
    }

    [Fact]
    public void A_line_shows_its_subtitle_plays_its_clip_and_DialogueEnded_clears_it()
    {
        Scene();

        Host.Click(caption.gameObject);

        // The click fills the caption with the line's subtitle right away.
        Assert.Equal("Pop goes the weasel", caption.text.text);
        Assert.True(AudioManager.isDialogueActorPlaying("Alex"));
        var source = Assert.Single(m.actorBusses["Voice"]).sources[0];
        Assert.Equal(("AlexPop", 0.5f), (source.clip.name, source.volume));
        Host.Wait(2.1f);
        Assert.False(AudioManager.isDialogueActorPlaying("Alex"));
        Assert.Equal(string.Empty, caption.text.text);
        Assert.Empty(errors);
    }

    [Fact]
    public void A_new_line_stops_the_earlier_one_unless_overlap_is_allowed()
    {
        Scene();
        // Index 0 and the name "Pop" reach the same line, so the second call has to stop the
        // first.
        AudioManager.PlayDialogue("Alex", 0, null);
        var first = m.actorBusses["Voice"][0];
        AudioManager.PlayDialogue("Alex", "Pop", null);
        Assert.False(first.sources[0].isPlaying);
        // The stopped copy leaves the Voice list only after a frame.
        Host.Frame();
        Assert.Single(m.actorBusses["Voice"]);

        // Calling Scene again builds a new scene and reassigns m and caption, this time with
        // overlap allowed.
        Scene(noOverlap: false);
        AudioManager.PlayDialogue("Alex", "Pop", null);
        AudioManager.PlayDialogue("Alex", "Pop", null);
        Host.Frame();
        Assert.Equal(2, m.actorBusses["Voice"].Count);
    }

    [Fact]
    public void Pause_resume_and_stop_reach_the_playing_lines()
    {
        Scene();
        AudioManager.PlayDialogue("Alex", "Pop", null);
        var source = m.actorBusses["Voice"][0].sources[0];

        AudioManager.PauseAllActorDialogue("Alex");
        Host.Wait(3);
        Assert.True(AudioManager.isDialogueActorPlaying("Alex"));
        AudioManager.ResumeAllActorDialogue("Alex");
        Assert.True(source.isPlaying);
        AudioManager.StopAllActorDialogue("Alex");
        Host.Frame();
        Assert.False(AudioManager.isDialogueActorPlaying("Alex"));
    }

    [Fact]
    public void An_unknown_actor_or_line_or_a_line_with_no_clip_gives_no_subtitle_and_logs_it_unless_missing_ones_are_ignored()
    {
        Scene();
        Assert.Equal(string.Empty, AudioManager.PlayDialogue("Bob", "Pop", null));
        Assert.Equal(string.Empty, AudioManager.PlayDialogue("Alex", "Hello", null));
        // Index 2 is out of range, because the actor has only two lines.
        Assert.Equal(string.Empty, AudioManager.PlayDialogue("Alex", 2, null));
        Assert.Empty(m.actorBusses["Voice"]);
        // "Line_1" exists but has no clip. Together with the unknown actor, the unknown name and
        // the bad index, it makes four errors.
        Assert.Equal(string.Empty, AudioManager.PlayDialogue("Alex", "Line_1", null));
        Assert.Equal(4, errors.Count);

        m.ignoreMissing = true;
        AudioManager.PlayDialogue("Bob", "Pop", null);
        Assert.Equal(4, errors.Count);
    }
}
