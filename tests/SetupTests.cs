/*
 * Exercises the editor-side set-up calls. It covers actor lines with single or grouped clips,
 * parameter and enum-state editing with effects unbinding, effect curve keys, inspector previews,
 * playlist song names and order, bus and object removal, and the cached name lists. Most tests
 * build objects directly without Play. Two call Play to check the set-up results at runtime.
 */
using System.Collections.Generic;
using System.Linq;
using AudioManagement;
using UnityEngine;
using Xunit;

/// <summary>The calls an editor makes, in edit mode (the engine not playing).</summary>
public class SetupTests : EngineTest
{
    [Fact]
    public void Actor_lines_are_added_moved_switched_and_removed_keeping_positions_in_step()
    {
        var actor = new GameObject("Alex").AddComponent<ActorGroup>();
        var a = actor.AddLine();
        var b = actor.AddLine();
        var c = actor.AddLine();
        actor.AddLineFile(a, "Clips/Pop");
        // Each SwitchGroupType moves the line's clip between the grouped and single lists at the
        // line's index. The first switch makes b single, the second puts Clips/Ice in
        // groupedLines[1], and the third puts it back in singleLines[1].
        actor.SwitchGroupType(b);
        actor.AddLineFile(b, "Clips/Ice");
        Assert.Equal(ActorGroup.LineGroup.groupType.single, b.type);
        actor.SwitchGroupType(b);
        Assert.Equal("Clips/Ice", actor.groupedLines[1].clips[0].clip);
        actor.SwitchGroupType(b);
        Assert.Equal("Clips/Ice", actor.singleLines[1].clip);
        Assert.Equal("Clips/Pop", a.clips[0].clip);

        // Moving a down swaps it with Line_1, and positions are renumbered 0, 1, 2 to match the
        // list order.
        actor.MoveLineDown(a);
        Assert.Equal(new[] { "Line_1", "Line_0", "Line_2" }, actor.lines.Select(l => l.lineName));
        Assert.Equal(new[] { 0, 1, 2 }, actor.lines.Select(l => l.position));
        actor.MoveLineUp(actor.lines[0]);
        // These moves are at the list's edges: the top line moved up and the bottom line c moved
        // down, and c stays last.
        actor.MoveLineDown(c);
        Assert.Same(c, actor.lines[2]);

        // Removing a renumbers the remaining lines to positions 0 and 1.
        actor.RemoveLine(a);
        Assert.Equal(new[] { "Line_1", "Line_2" }, actor.lines.Select(l => l.lineName));
        Assert.Equal(new[] { 0, 1 }, actor.lines.Select(l => l.position));
    }

    [Fact]
    public void Parameters_are_added_their_states_moved_and_a_removed_one_unbinds_its_effects()
    {
        var m = new GameObject("AudioManager").AddComponent<AudioManager>();
        var p = m.aParams;
        p.AddEnum();
        var e = p.aEnums.Last();
        p.AddEnumState(e, string.Empty);
        p.AddEnumState(e, "Loud");
        // The empty name becomes State 0. Moving state 0 down gives Loud, State 0, and moving the
        // top state up leaves that order as it is.
        p.MoveStateDown(e, 0);
        p.MoveStateUp(e, 0);
        Assert.Equal(new[] { "Loud", "State 0" }, e.states);
        // statePos 1 points at State 0. Moving the last state down changes nothing, and after it
        // is removed the current state falls back to Loud.
        e.statePos = 1;
        p.MoveStateDown(e, 1);
        p.RemoveEnumState(e, 1);
        Assert.Equal(new[] { "Loud" }, e.states);
        Assert.Equal("Loud", e.state());
        p.AddEnumState(e, "Soft");
        e.statePos = 1;
        // With statePos at 1, removing state 0 keeps Soft as the current state, so the position
        // follows the removal.
        p.RemoveEnumState(e, 0);
        Assert.Equal("Soft", e.state());
        p.AddBool();
        p.AddFloat();
        Assert.True(p.ContainsEnum("Audio Enum") && p.ContainsBool("Audio Bool") && p.ContainsFloat("Audio Float"));

        m.AddAudioGroup();
        var group = m.audioGroups[0];
        var effect = group.gameObject.AddComponent<ParameterEffect>();
        effect.aParams = p;
        effect.parameter = AudioParameterType.aEnum;
        Assert.Contains("Audio Enum", effect.pNames);
        effect.parameterName = "Audio Enum";
        group.volumeParam = effect;
        group.volumeParamSet = true;
        // Removing the enum unbinds every effect that used it, leaving parameter None and an empty
        // name.
        p.RemoveEnum(e);

        Assert.Equal(AudioParameterType.None, effect.parameter);
        Assert.Equal(string.Empty, effect.parameterName);
        Assert.False(p.ContainsEnum("Audio Enum"));
    }

    [Fact]
    public void Curve_keys_are_clamped_to_the_property_and_span_the_parameter()
    {
        var p = ScriptableObject.CreateInstance<AudioParameters>();
        p.aFloats.Add(new AudioFloat { name = "Speed", minValue = 2, maxValue = 8 });
        p.aEnums.Add(new AudioEnum { name = "Mood", states = new List<string> { "A", "B", "C" } });
        var effect = new GameObject("Fx").AddComponent<ParameterEffect>();
        effect.aParams = p;
        effect.parameter = AudioParameterType.aFloat;
        effect.parameterName = "Speed";
        effect.GetParameter();
        effect.SetProperty("Pitch");
        effect.aPitch = 1;
        // Speed spans 2 to 8, so the initial curve puts its keys at x 2 and x 8.
        effect.SetInitialCurve();
        Assert.Equal(new[] { 2f, 8f }, effect.curve.keys.Select(k => k.time));
        Assert.Equal(new Vector2(2, 8), effect.GetCurveMinMaxOnX());
        // For the Pitch property, the curve's Y range is -3 to 3.
        Assert.Equal(new Vector2(-3, 3), effect.GetCurveMinMaxOnY());
        effect.ChangeKeyframeValue(1, 4, 8);
        // Setting key 1 to 4 at x 8 evaluates to 3, the top of the pitch range.
        Assert.Equal(3f, effect.curve.Evaluate(8));
        effect.SetProperty("Volume");
        effect.ChangeKeyframeValue(0, -0.2f, 2);
        // Under Volume, a key value of -0.2 is held at 0.
        Assert.Equal(0f, effect.curve.Evaluate(2));

        effect.parameter = AudioParameterType.aEnum;
        // Switching to an enum parameter drops the float reference, and pNames then lists only
        // enum names.
        Assert.Null(effect.aFloat);
        Assert.Equal(new[] { "Mood" }, effect.pNames);
        effect.parameterName = "Mood";
        effect.GetParameter();
        effect.SetInitialCurve();
        Assert.Equal(new[] { 0f, 1f, 2f }, effect.curve.keys.Select(k => k.time));
        // Three states give keys at indices 0, 1 and 2 and an X range of 0 to 3.
        Assert.Equal(new Vector2(0, 3), effect.GetCurveMinMaxOnX());
        effect.SetCurveLength(1);
        Assert.Equal(1, effect.curve.length);
    }

    [Fact]
    public void Previews_play_in_stereo_and_a_playlist_preview_puts_its_order_back_on_stop_or_on_Init()
    {
        var m = new GameObject("AudioManager").AddComponent<AudioManager>();
        m.AddAudioGroup();
        var group = m.audioGroups[0];
        group.AddSound(Resources.Load<AudioClip>("Clips/Pop"));
        group.PlayInInspector();
        Assert.True(group.sources[0].isPlaying);
        // The preview plays with spatialBlend 0 on the source, while the group keeps its own
        // setting of 1.
        Assert.Equal(0f, group.sources[0].spatialBlend);
        Assert.Equal(1f, group.spatialBlend);

        m.CreatePlaylist();
        var list = m.playlists[0];
        foreach (var name in new[] { "Pop", "Ice", "Female", "Male" }) list.AddSong(Resources.Load<AudioClip>("Clips/" + name));
        list.shufflePlaylist = true;
        list.PlayInInspector();
        Assert.True(list.isPlaying());
        list.StopPlaylist();
        Assert.False(list.isPlaying());
        // Stopping a shuffled preview restores the order the songs were added in.
        Assert.Equal(new[] { "Pop", "Ice", "Female", "Male" }, list.GetSongNamesInPlayingOrder());

        Play(() => Manager("Music"));
        var radio = new GameObject("Radio");
        radio.AddComponent<AudioSource>();
        radio.AddComponent<AudioSource>();
        list = radio.AddComponent<Playlist>();
        list.Bus = "Music";
        list.SetManager(AudioManager.Instance);
        list.AddSong(Resources.Load<AudioClip>("Clips/Pop"));
        list.PlayInInspector();
        // LoadToManager after a preview puts the song order back and marks the playlist
        // initialized.
        list.LoadToManager();
        Assert.Equal(new[] { "Pop" }, list.GetSongNamesInPlayingOrder());
        Assert.True(list.initialized);
    }

    [Fact]
    public void Playlist_songs_keep_unique_names_and_move_and_the_name_lists_are_cached_once_populated()
    {
        var m = new GameObject("AudioManager").AddComponent<AudioManager>();
        m.CreatePlaylist();
        var list = m.playlists[0];
        list.AddSong(Resources.Load<AudioClip>("Clips/Pop"));
        list.AddSong(Resources.Load<AudioClip>("Clips/Pop"));
        list.AddSong(Resources.Load<AudioClip>("Clips/Ice"));
        // Adding Pop twice leaves one entry named Pop(DuplicateName), so song names stay unique.
        Assert.Equal(new[] { "Pop(DuplicateName)", "Pop", "Ice" }, list.GetSongNamesInPlayingOrder());
        // From [Dup, Pop, Ice], moving index 0 down gives [Pop, Dup, Ice] and moving 2 up gives
        // [Pop, Ice, Dup]. Moving the last one down then changes nothing.
        list.MoveClipDown(0);
        list.MoveClipUp(2);
        list.MoveClipDown(2);
        Assert.Equal(new[] { "Pop", "Ice", "Pop(DuplicateName)" }, list.GetSongNamesInPlayingOrder());

        m.AddAudioGroup();
        m.audioGroups[0].name = "Hit";
        Assert.Equal(new[] { "Hit" }, m.GroupList());
        Assert.Equal(new[] { "Playlist" }, m.PlaylistList());
        // Once populatedGL and populatedPL are set, GroupList and PlaylistList return their
        // earlier results, so the added group and the removed playlist do not show.
        m.populatedGL = m.populatedPL = true;
        m.AddAudioGroup();
        m.RemovePlaylist(list);
        Assert.Equal(new[] { "Hit" }, m.GroupList());
        Assert.Equal(new[] { "Playlist" }, m.PlaylistList());

        m.AddBus("Music");
        m.AddBus("Voice");
        // The Music bus lists Voice as its only available send bus.
        Assert.Equal(new[] { "Voice" }, m.Busses[0].availableSendBusses());
        m.RemoveBus(m.Busses[1]);
        m.RemoveBus(m.Busses[0]);
        m.CreateActor();
        m.RemoveActor(m.actors[0]);
        // The group takes itself out of the manager's list, leaving one of the two groups.
        m.audioGroups[1].RemoveFromManager();
        Assert.Empty(m.Busses);
        Assert.Empty(m.actors);
        Assert.Single(m.audioGroups);
    }

    [Fact]
    public void Events_and_playlists_made_by_the_set_up_calls_keep_their_own_lists()
    {
        var m = new GameObject("AudioManager").AddComponent<AudioManager>();
        m.CreateEvent();
        m.CreateEvent();
        m.events[0].parts.Add(new AudioEventPart());
        // Each created event has its own parts list, and each created playlist its own songs.
        Assert.Empty(m.events[1].parts);
        m.CreatePlaylist();
        m.CreatePlaylist();
        m.playlists[0].AddSong(Resources.Load<AudioClip>("Clips/Pop"));
        Assert.Empty(m.playlists[1].GetSongNamesInPlayingOrder());
    }

    [Fact]
    public void Single_lines_follow_their_lines_when_lines_are_moved_or_removed()
    {
        Play(() =>
        {
            var alex = Actor(Manager("Voice"), "Alex", "Voice");
            var first = alex.AddLine();
            first.type = ActorGroup.LineGroup.groupType.single;
            alex.AddLineFile(first, "Clips/Pop");
            alex.AddLineFile(alex.AddLine(), "Clips/Ice");
            // Line_0 (single, Pop) moves below Line_1 (Ice), and a third line is moved up and then
            // removed. Playing Line_0 and then Line_1 still yields Pop then Ice, so single clips
            // stay with their lines.
            alex.MoveLineDown(first);
            var gone = alex.AddLine();
            alex.MoveLineUp(gone);
            alex.RemoveLine(gone);
        });
        AudioManager.PlayDialogue("Alex", "Line_0", null);
        AudioManager.PlayDialogue("Alex", "Line_1", null);
        // The Voice bus list holds the played dialogue in play order, and the first source of each
        // shows which clip played.
        var voices = AudioManager.Instance.actorBusses["Voice"];
        Assert.Equal(new[] { "Pop", "Ice" }, voices.Select(a => a.sources[0].clip.name));
    }
}
