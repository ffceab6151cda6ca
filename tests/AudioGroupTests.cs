using AudioManagement;
using UnityEngine;
using Xunit;

public class AudioGroupTests : EngineTest
{
    [Fact]
    public void PlaySound_plays_a_clone_at_group_times_bus_times_master_volume_that_removes_itself_and_calls_back()
    {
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

        AudioManager.PlaySound("Pop", m.transform, true, () => called = true);

        var clone = Assert.Single(m.playingSounds["SFX"]);
        var source = clone.GetComponent<AudioSource>();
        Assert.NotSame(template.sources[0], clone.sources[0]);
        Assert.True(source.isPlaying);
        Assert.Equal("pop", source.clip.name);
        Assert.Equal(0.2f, source.volume, 4);
        Host.Wait(0.2f);
        Assert.True(called);
        Assert.True(clone == null);
        Assert.Empty(m.playingSounds["SFX"]);
        Assert.Empty(errors);
    }
}
