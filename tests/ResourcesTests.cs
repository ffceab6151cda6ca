/*
 * Checks the manager behaviour that depends on Resources. It covers falling back to the
 * AudioParams asset when no parameters are set, starting with none when Resources.Root points at
 * an empty folder, the prefab-based set-up calls and asset lookup by type.
 */
using System.IO;
using System.Linq;
using AudioManagement;
using UnityEngine;
using Xunit;

public class ResourcesTests : EngineTest
{
    [Fact]
    public void A_manager_with_no_parameters_starts_with_AudioParams_and_its_enum_takes_a_state_or_without_parameters_when_there_is_none()
    {
        Play(() => new GameObject("AudioManager").AddComponent<AudioManager>());

        AudioManager.SetEnumParameter("ExampleEnum", "Slow");

        Assert.Same(Resources.Load("AudioParams"), AudioManager.Instance.aParams);
        Assert.Equal("Slow", AudioManager.GetEnumParameter("ExampleEnum"));
        // Slow sits at index 1 of ExampleEnum's states.
        Assert.Equal(1, AudioManager.GetEnumParameterCurrentIndex("ExampleEnum"));

        // The first manager is cleared from the host and from Instance before the second scene is
        // built.
        Host.Reset();
        AudioManager.Instance = null;
        string root = Resources.Root;
        var empty = Directory.CreateTempSubdirectory();
        // Root points at an empty temporary folder while the scene is built. The finally restores
        // Root and deletes the folder even if Play throws.
        Resources.Root = empty.FullName;
        try
        {
            Play(() =>
            {
                var m = new GameObject("AudioManager").AddComponent<AudioManager>();
                m.AddBus("SFX");
                Group(m, "Pop", "SFX", Clip("pop", 1));
            });
        }
        finally
        {
            Resources.Root = root;
            empty.Delete();
        }
        AudioManager.PlaySound("Pop", null);

        // With no AudioParams to load, aParams stays null, yet sounds still play and enum lookups
        // answer empty with nothing logged.
        Assert.Null(AudioManager.Instance.aParams);
        Assert.True(AudioManager.isAudioGroupPlaying("Pop"));
        Assert.Equal(string.Empty, AudioManager.GetEnumParameter("ExampleEnum"));
        Assert.Empty(errors);
    }

    [Fact]
    public void The_set_up_calls_add_objects_made_from_their_prefabs_under_the_manager()
    {
        var m = new GameObject("AudioManager").AddComponent<AudioManager>();

        m.AddAudioGroup();
        m.CreateActor();
        m.CreatePlaylist();
        m.CreateEvent();

        Assert.Equal("AudioGroup", Assert.Single(m.audioGroups).name);
        Assert.Equal("Actor", Assert.Single(m.actors).name);
        Assert.Equal(2, Assert.Single(m.playlists).GetComponents<AudioSource>().Length);
        Assert.Equal("Event", Assert.Single(m.events).name);
        // Every AudioObject made by the set-up calls is a direct child of the manager.
        Assert.All(m.GetComponentsInChildren<AudioObject>(), o => Assert.Same(m.transform, o.transform.parent));
        m.RemoveEvent(m.events[0]);
        Assert.Empty(m.events);
    }

    [Fact]
    public void FindAssetsByType_lists_the_projects_assets_of_a_type()
    {
        Assert.Equal("AudioParams", Assert.Single(AssetUtilities.FindAssetsByType<AudioParameters>()).name);
        var clips = AssetUtilities.FindAssetsByType<AudioClip>().Select(c => c.name).ToList();
        Assert.Contains("Female", clips);
        Assert.Contains("AlexPop", clips);
        // Only assets of the requested type are listed, and the project holds no Texture.
        Assert.Empty(AssetUtilities.FindAssetsByType<Texture>());
    }
}
