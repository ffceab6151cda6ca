/*
 * Builds scenes through Play callbacks and checks the manager's static API. It covers a parameter
 * effect fading a group's volume, duplicate parameter names being logged while the manager still
 * starts, and a singleton manager keeping a scene's group across repeated scene loads. Each test
 * reads the shared errors list to see whether anything was logged.
 */
using System.Collections.Generic;
using AudioManagement;
using UnityEngine;
using Xunit;

public class ManagerTests : EngineTest
{
    /// <summary>
    /// Returns a parameter asset holding one enum with the given states. PopulateDictionaries runs
    /// after the Add so the runtime lookups include the new enum.
    /// </summary>
    static AudioParameters EnumParams(string name, params string[] states)
    {
        var p = ScriptableObject.CreateInstance<AudioParameters>();
        p.aEnums.Add(new AudioEnum { name = name, states = new List<string>(states) });
        p.PopulateDictionaries();
        return p;
    }

    [Fact]
    public void A_parameter_effect_on_a_group_of_a_named_bus_starts_and_fades_the_group_to_the_curve_value()
    {
        Play(() =>
        {
            var m = Manager("SFX");
            m.aParams = EnumParams("Mood", "Calm", "Tense");
            var g = Group(m, "Wind", "SFX", Clip("wind", 1));
            // The curve maps the enum's state index to volume: index 0 (Calm) gives 1 and index 1
            // (Tense) gives 0.2.
            g.volumeParam = Effect(g, m.aParams, AudioParameterType.aEnum, "Mood", "Volume", (0, 1f), (1, 0.2f));
            g.volumeParam.TransitionTime = 0.5f;
            g.volumeParamSet = true;
        });
        Assert.Empty(errors);
        Assert.Equal(1f, AudioManager.GetAudioGroupVolume("Wind"));

        AudioManager.SetEnumParameter("Mood", "Tense");
        Host.Wait(0.2f);
        float midway = AudioManager.GetAudioGroupVolume("Wind");
        Host.Wait(0.4f);

        // With a 0.5 s transition from 1 to 0.2, the volume 0.2 s in lies strictly between the two
        // ends. After 0.6 s in all it has settled at 0.2.
        Assert.InRange(midway, 0.21f, 0.99f);
        Assert.Equal(0.2f, AudioManager.GetAudioGroupVolume("Wind"), 4);
        Assert.Equal("Tense", AudioManager.GetEnumParameter("Mood"));
    }

    [Fact]
    public void Parameters_that_share_a_name_are_logged_and_the_manager_still_starts()
    {
        Play(() =>
        {
            var m = Manager("SFX");
            // Two AddFloat calls give two floats with the same default name, which is what the
            // single "Multiple AudioFloats" error reports. The "Audio Bool" added next still
            // works.
            m.aParams.AddFloat();
            m.aParams.AddFloat();
            m.aParams.AddBool();
            Group(m, "Hum", "SFX", Clip("hum", 1));
        });

        AudioManager.PlaySound("Hum", null);
        AudioManager.SetBoolParameter("Audio Bool", true);

        Assert.True(AudioManager.isAudioGroupPlaying("Hum"));
        Assert.True(AudioManager.Instance.aParams.rtaBools["Audio Bool"].value);
        Assert.Contains("Multiple AudioFloats", Assert.Single(errors));
    }

    [Fact]
    public void A_scene_bound_group_comes_back_with_its_scene_on_every_visit()
    {
        AudioManager first = null;
        Host.RegisterScene("Menu", () =>
        {
            var m = Manager("SFX");
            m.MakeSingleton = true;
            // The ?? keeps the manager from the first Menu load, so later loads cannot overwrite
            // it. The first assert checks that this instance is still AudioManager.Instance after
            // the Game, Menu, Game visits.
            first = first ?? m;
        });
        Host.RegisterScene("Game", () => Group(Manager("SFX"), "Female", "SFX", Clip("voice", 0.5f)));
        Host.Play("Menu");

        foreach (var scene in new[] { "Game", "Menu", "Game" })
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            Host.Frame();
        }
        AudioManager.PlaySoundOnManager("Female");

        Assert.Same(first, AudioManager.Instance);
        // Exactly one playing sound on SFX shows that the Female group brought back by each Game
        // visit was registered once, not once per visit.
        Assert.Single(first.playingSounds["SFX"]);
        Assert.True(first.soundGroups["Female"] != null);
        Assert.Empty(errors);
    }
}
