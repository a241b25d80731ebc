/*
 * Checks that silence mutes the master volume, keeps it muted against later changes, and restores
 * the saved 0.8 when it finishes.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using Xunit;

public class SilenceTests
{
    [Fact]
    public void HoldsTheMuteThenPutsTheSavedVolumeBack()
    {
        using var fx = new Fixture();
        var master = SoundSlidersEnum.MasterVolume;
        var sound = CSC.FindOne<GeneralSoundManager>();
        Assert.Equal(EffectStatus.Success, fx.Send("silence").status);
        Assert.Equal(0f, sound.Playing[master]);
        // Raising the volume to 0.5 mid-run is undone by the next frame.
        sound.SetRTPCVolume(master, 0.5f);
        fx.Frame(1f);
        Assert.Equal(0f, sound.Playing[master]);

        Assert.Equal(EffectStatus.Finished, fx.Next(10f).status);
        // The restored value is the saved 0.8, not the 0.5 written during the run.
        Assert.Equal(0.8f, sound.Playing[master]);
    }
}
