/*
 * Checks runtime parameters through the static AudioManager API. It covers a float that moves
 * toward its target at a fixed rate, float and bool effects driving group volumes, and the plain
 * answers given for missing names or a null parameter asset. Scene builds the shared manager m
 * with two floats, one bool and two groups bound to them.
 */
using AudioManagement;
using UnityEngine;
using Xunit;

public class ParameterTests : EngineTest
{
    AudioManager m;

    void Scene()
    {
        Play(() =>
        {
            m = Manager("SFX");
            // Wind moves toward its target at 2 units per second and is capped at maxValue 10.
            m.aParams.aFloats.Add(new AudioFloat { name = "Wind", maxValue = 10, ChangeValueOverTime = true, valueChangePerSecond = 2 });
            m.aParams.aFloats.Add(new AudioFloat { name = "Level", maxValue = 10 });
            m.aParams.aBools.Add(new AudioBool { name = "Night" });
            // PopulateDictionaries runs after the Adds so the rtaFloats and rtaBools lookups see
            // these parameters.
            m.aParams.PopulateDictionaries();
            var g = Group(m, "Hum", "SFX", Clip("hum", 1));
            g.volumeParam = Effect(g, m.aParams, AudioParameterType.aFloat, "Level", "Volume", (0, 0f), (10, 1f));
            g.volumeParamSet = true;
            var buzz = Group(m, "Buzz", "SFX", Clip("buzz", 1));
            buzz.volumeParam = Effect(buzz, m.aParams, AudioParameterType.aBool, "Night", "Volume", (0, 1f), (1, 0.2f));
            buzz.volumeParam.TransitionTime = 1;
            buzz.volumeParamSet = true;
        });
    }

    [Fact]
    public void A_float_changing_over_time_moves_at_its_rate_to_the_value_set_and_ramps_again_after_its_object_was_disabled_or_in_the_next_scenes_manager()
    {
        Scene();
        AudioManager.SetFloatParameter("Wind", 4);
        Host.Wait(1);
        Assert.Equal(3f, AudioManager.GetFloatParameter("Wind"), 3);
        Host.Wait(0.6f);
        Assert.Equal(4f, AudioManager.GetFloatParameter("Wind"));
        AudioManager.SetFloatParameter("Wind", 20);
        // A target of 20 is clamped to maxValue 10.
        Assert.Equal(10f, m.aParams.aFloats[0].ToValue);
        AudioManager.SetFloatParameterImmediate("Wind", 1);
        Host.Wait(0.1f);
        // The Immediate set still ramps for this rate-limited float: from 4, moving down 2 per
        // second, it reads 3.8 after 0.1 s and reaches 1 within the next 1.5 s.
        Assert.Equal(3.8f, AudioManager.GetFloatParameter("Wind"), 3);
        Host.Wait(1.5f);
        Assert.Equal(1f, AudioManager.GetFloatParameter("Wind"));

        var wind = m.aParams.rtaFloats["Wind"];
        Host.Wait(5);
        AudioManager.SetFloatParameter("Wind", 3);
        Host.Wait(0.5f);
        // The object is toggled in the middle of a ramp, and the next ramp to 4 must still finish.
        wind.gameObject.SetActive(false);
        wind.gameObject.SetActive(true);
        AudioManager.SetFloatParameter("Wind", 4);
        Host.Wait(1.6f);
        Assert.Equal(4f, wind.value);

        var p = m.aParams;
        // A manager in a new scene reuses the same asset p, and Wind still ramps to 8.
        Play(() => new GameObject("AudioManager").AddComponent<AudioManager>().aParams = p);
        AudioManager.SetFloatParameter("Wind", 8);
        Host.Wait(2.1f);
        Assert.Equal(8f, AudioManager.GetFloatParameter("Wind"));
    }

    [Fact]
    public void A_float_effect_sets_the_groups_volume_from_its_curve_and_bools_and_missing_names_answer_plainly()
    {
        Scene();
        Assert.Equal(0.1f, AudioManager.GetAudioGroupVolume("Hum"), 4);
        AudioManager.SetFloatParameter("Level", 5);
        // Level 5 on the curve 0→0, 10→1 gives volume 0.5 with no wait.
        Assert.Equal(0.5f, AudioManager.GetAudioGroupVolume("Hum"), 4);
        AudioManager.SetFloatParameterImmediate("Level", 10);
        Assert.Equal(1f, AudioManager.GetAudioGroupVolume("Hum"), 4);

        AudioManager.SetBoolParameterImmediate("Night", true);
        Assert.True(AudioManager.GetBoolParameter("Night"));
        Host.Frame();
        // After the Immediate set and one frame, Buzz is already at the curve's 0.2 for true, even
        // though the effect's TransitionTime is 1.
        Assert.Equal(0.2f, AudioManager.GetAudioGroupVolume("Buzz"), 4);
        AudioManager.SetBoolParameter("Night", false);
        Assert.False(m.aParams.rtaBools["Night"].value);

        // Unknown names answer an empty string for enums and 0 for floats.
        Assert.Equal(string.Empty, AudioManager.GetEnumParameter("Nope"));
        Assert.Equal(0f, AudioManager.GetFloatParameter("Nope"));
        // With aParams null, the set does nothing and the get returns false.
        m.aParams = null;
        AudioManager.SetBoolParameter("Night", true);
        Assert.False(AudioManager.GetBoolParameter("Night"));
    }
}
