/*
 * Checks the example game through its Menu and Game scenes: the menu fade and panel animations,
 * options saved across restarts, the difficulty choice and scene loads, round setup and hints,
 * right and wrong picks, anxiety and losing, and hover outlines. Find looks up components by
 * object name among live objects. Game sets the difficulty before loading, because the game reads
 * it from GlobalVars.
 */
using System.Linq;
using AudioManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The game's jobs, through the example's scenes as the program builds them.</summary>
public class GameTests : EngineTest
{
    static T Find<T>(string name) where T : Component
    {
        // First throws if no live object has the name; GetComponent returns null if the object
        // lacks T.
        return Host.Live().First(g => g.name == name).GetComponent<T>();
    }

    static GameManager Game(GlobalVars.Difficulty difficulty = GlobalVars.Difficulty.Easy)
    {
        GlobalVars.difficulty = difficulty;
        Scenes.Register();
        Host.Play("Game");
        Host.Frame();
        return Find<GameManager>("GameManager");
    }

    /// <summary>
    /// Any person who is not the target; the first one found is used.
    /// </summary>
    static Person Wrong(GameManager gm) { return gm.people.First(p => !p.isPerson); }

    [Fact]
    public void Menu_fades_in_then_panels_play_In_and_Out_and_hide_a_quarter_second_later()
    {
        Scenes.Register();
        Host.Play("Menu");
        var menu = Find<MenuManager>("MenuManager");
        Assert.False(menu.optionsP.activeSelf);
        Host.Wait(1.1f);
        // The white fade is hidden once it has run for 1.1 s.
        Assert.False(menu.whiteFade.gameObject.activeSelf);

        menu.FadeOptionsIn();
        Assert.True(menu.optionsP.activeSelf);
        Assert.Equal("In", menu.options[0].state);
        menu.FadeOptionsOut();
        Assert.Equal("Out", menu.options[0].state);
        Host.Wait(0.2f);
        // At 0.2 s after fading out, the panel is still shown; by 0.3 s it is hidden.
        Assert.True(menu.optionsP.activeSelf);
        Host.Wait(0.1f);
        Assert.False(menu.optionsP.activeSelf);
    }

    [Fact]
    public void Menu_options_change_the_buses_and_the_next_start_shows_and_applies_them()
    {
        Scenes.Register();
        Host.Play("Menu");
        var menu = Find<MenuManager>("MenuManager");
        menu.musicS.value = 0.3f;
        // Setting the controls directly goes through their callbacks, which change the busses.
        menu.SfxT.isOn = true;
        Assert.Equal(0.3f, AudioManager.GetBusVolume("Music"));
        Assert.True(AudioManager.isBusMuted("SFX"));

        // Restarting twice checks that a start which reads the saved options also keeps them for
        // the next start.
        for (int restart = 0; restart < 2; restart++)
        {
            Host.Reset();
            AudioManager.Instance = null;
            Scenes.Register();
            Host.Play("Menu");
            Host.Frame();
            menu = Find<MenuManager>("MenuManager");

            Assert.Equal(0.3f, menu.musicS.value);
            Assert.Equal(0.3f, AudioManager.GetBusVolume("Music"));
            Assert.True(menu.SfxT.isOn);
            Assert.True(AudioManager.isBusMuted("SFX"));
            Assert.False(menu.musicT.isOn);
        }
    }

    [Fact]
    public void Menu_play_sets_the_difficulty_fades_to_white_and_loads_the_game_even_during_the_fade_in_and_Quit_quits()
    {
        Scenes.Register();
        Host.Play("Menu");
        Host.Wait(0.5f);
        var menu = Find<MenuManager>("MenuManager");
        // Dropdown index 2 maps to AxietyRush and index 1 to Hard.
        menu.diff.value = 2;
        Assert.Equal(GlobalVars.Difficulty.AxietyRush, GlobalVars.difficulty);
        menu.diff.value = 1;
        Assert.Equal(GlobalVars.Difficulty.Hard, GlobalVars.difficulty);

        // Called 0.5 s in, while the 1 s menu fade-in is still running.
        menu.PlayStage("Game");
        Host.Wait(0.3f);
        // 0.3 s later the white fade is still running and Menu is still active; by 0.6 s Game has
        // loaded.
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Host.Wait(0.3f);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Equal(GlobalVars.Difficulty.Hard, Find<GameManager>("GameManager").difficulty);

        SceneManager.LoadScene("Menu");
        Host.Frame();
        Find<MenuManager>("MenuManager").Quit();
        // Quit only sets the host's quit flag.
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void A_round_sets_up_distinct_people_one_target_their_parts_and_a_true_first_hint()
    {
        var gm = Game();

        Assert.Equal(6, gm.people.Count);
        Assert.Single(gm.people, p => p.isPerson);
        // usedPeople lists six distinct entries, one for each person.
        Assert.Equal(6, gm.usedPeople.Distinct().Count());
        var target = gm.people.Single(p => p.isPerson);
        Assert.Equal(target.hairColorS(), gm.HairColor);
        Assert.Equal(target.sexS(), gm.Sex);
        // On Easy, the first hint is one of the four wordings, and it matches the target's traits.
        Assert.Contains(gm.messageText.text, new[] { "Find the person with " + gm.HairColor + " hair.", "Their hair is " + gm.HairType + ".",
            "They are dressed " + gm.DressType + ".", "The person is " + gm.Sex + "." });
        foreach (var p in gm.people)
        {
            // Each person shows the model for their sex.
            Assert.True((p.sex == Person.Sex.Female ? p.female : p.male).activeSelf);
            // Material slot 1 starts with the plain shader, not the outline one.
            Assert.Equal("Standard", p.mat.materials[1].shader.name);
        }
        Assert.True(gm.whiteFade.color.a > 0.9f);
        Host.Wait(2.6f);
        // The round's white fade goes from near-opaque to clear within 2.6 s.
        Assert.True(gm.whiteFade.color.a <= 0);
    }

    [Fact]
    public void Harder_rounds_word_the_hints_with_a_wrong_trait()
    {
        var gm = Game(GlobalVars.Difficulty.Hard);
        var target = gm.people.Single(p => p.isPerson);

        // On Hard, every hint trait differs from the target's, so no true wording can appear.
        Assert.NotEqual(target.hairColorS(), gm.HairColor);
        Assert.NotEqual(target.hairTypeS(), gm.HairType);
        Assert.NotEqual(target.dressTypeS(), gm.DressType);
        Assert.NotEqual(target.sexS(), gm.Sex);
        Assert.DoesNotContain(gm.messageText.text, new[] { "Find the person with " + gm.HairColor + " hair.", "Their hair is " + gm.HairType + ".",
            "They are dressed " + gm.DressType + ".", "The person is " + gm.Sex + "." });
    }

    [Fact]
    public void A_right_pick_waves_wins_fades_to_white_and_loads_the_next_level_even_during_the_fade_in()
    {
        var gm = Game();

        Host.Click(gm.people.Single(p => p.isPerson).gameObject);
        // The hand waves at once; "You Win" appears by 1.1 s; by 3.7 s Menu has loaded.
        Assert.Equal("Wave", gm.hand.state);
        Host.Wait(1.1f);
        Assert.Equal("You Win", gm.messageText.text);
        Host.Wait(2.6f);

        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Empty(errors);
    }

    [Fact]
    public void A_wrong_pick_speaks_raises_anxiety_and_gives_a_new_hint()
    {
        var gm = Game();
        var wrong = Wrong(gm);
        string hint = gm.messageText.text;

        Host.Click(wrong.gameObject);

        // The wrong person speaks by playing the "Female" or "Male" group.
        var voice = Assert.Single(AudioManager.Instance.playingSounds["SFX"]);
        Assert.Equal(wrong.sex == Person.Sex.Female ? "Female" : "Male", voice.name);
        // Anxiety stays 0 until the pick finishes, then rises by 20 within 1.1 s.
        Assert.Equal(0, gm.Anxiety);
        Host.Wait(1.1f);
        Assert.Equal(20, gm.Anxiety);
        Assert.NotEqual(hint, gm.messageText.text);
        Host.Click(wrong.gameObject);
        Host.Wait(1.1f);
        // A second miss brings anxiety to 40 and the meter face to its Stage2 colour.
        Assert.Equal(gm.meter.Stage2, gm.meter.Face.color);
    }

    [Fact]
    public void The_fifth_miss_loses_and_no_more_picks_are_taken()
    {
        var gm = Game();
        var wrong = Wrong(gm);
        for (int i = 0; i < 5; i++)
        {
            Host.Click(wrong.gameObject);
            Host.Wait(1.1f);
        }
        // Five misses of 20 each reach 100, which starts the fall-back animation and turns
        // clicking off.
        Assert.Equal(100, gm.Anxiety);
        Assert.Equal("FallBack", gm.cameraAni.state);
        Assert.False(gm.canClick);

        Host.Wait(3);
        // Both clicks are ignored, so neither anxiety nor the win text changes.
        Host.Click(wrong.gameObject);
        Host.Click(gm.people.Single(p => p.isPerson).gameObject);
        Host.Wait(3);

        Assert.Equal(100, gm.Anxiety);
        Assert.NotEqual("You Win", gm.messageText.text);
        // After the loss, the fade and end text reach full opacity.
        Assert.Equal(1f, gm.fade.color.a, 2);
        Assert.Equal(1f, gm.endText.color.a, 2);
        Assert.Equal(gm.meter.Stage5, gm.meter.Face.color);
    }

    [Fact]
    public void Anxiety_rush_raises_anxiety_every_two_seconds_on_the_meter_and_loses_at_100()
    {
        var gm = Game(GlobalVars.Difficulty.AxietyRush);
        gm.Anxiety = 20;
        // One tick in 2.05 s takes 20 to 21, which is already Stage2 on the meter.
        Host.Wait(2.05f);
        Assert.Equal(21, gm.Anxiety);
        Assert.Equal(gm.meter.Stage2, gm.meter.Face.color);

        gm.Anxiety = 98;
        // Two ticks in 4.1 s take 98 to 100, which loses the round.
        Host.Wait(4.1f);
        Assert.Equal(100, gm.Anxiety);
        Assert.Equal("FallBack", gm.cameraAni.state);
        Assert.False(gm.canClick);
    }

    [Fact]
    public void Hovering_outlines_only_the_person_under_the_cursor()
    {
        var gm = Game();
        Person a = gm.people[0], b = gm.people[1];

        Host.Hover(a.gameObject);
        Host.Frame();
        // Hovering swaps slot 1 on both of the person's meshes to the outline shader and leaves
        // the others plain.
        Assert.Equal("Outlined/Silhouette Only", a.mat.materials[1].shader.name);
        Assert.Equal("Outlined/Silhouette Only", a.mat2.materials[1].shader.name);
        Assert.Equal("Standard", b.mat.materials[1].shader.name);
        Host.Hover(b.gameObject);
        Host.Frame();
        // Moving the cursor to b restores a's plain shader, so only one person is outlined at a
        // time.
        Assert.Equal("Standard", a.mat.materials[1].shader.name);
        Assert.Equal("Outlined/Silhouette Only", b.mat.materials[1].shader.name);
    }
}
