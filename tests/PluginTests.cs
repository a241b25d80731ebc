/*
 * Checks how the plugin answers in its general cases: unknown codes, starts that throw, repeats of
 * a running code, and effects that need a crime scene or a player.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using UnityEngine;
using Xunit;

public class PluginTests
{
    [Fact]
    public void UnknownCodeFails()
    {
        using var fx = new Fixture();
        var response = fx.Send("nonsense");
        Assert.Equal(EffectStatus.Failure, response.status);
        Assert.Equal("Unknown effect", response.message);
    }

    [Fact]
    public void StartThatThrowsFails()
    {
        using var fx = new Fixture();
        var sound = CSC.FindOne<GeneralSoundManager>();
        // With no saved volumes, starting silence throws. The second Failure shows that a failed
        // start doesn't leave the code marked as running, since a running code would get Retry
        // instead.
        sound.Saved.Clear();
        Assert.Equal(EffectStatus.Failure, fx.Send("silence").status);
        Assert.Equal(EffectStatus.Failure, fx.Send("silence").status);
        // The volume keeps its starting value because the failed starts never muted it.
        Assert.Equal(0.8f, sound.Playing[SoundSlidersEnum.MasterVolume]);
    }

    [Fact]
    public void RunningCodeRetriesUntilItsRunFinishes()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("fog").status);
        // A second request for a running code retries and doesn't start a second run.
        Assert.Equal(EffectStatus.Retry, fx.Send("fog").status);
        Assert.Equal(EffectStatus.Finished, fx.Next(10f).status);
        Assert.Equal(EffectStatus.Success, fx.Send("fog").status);
    }

    [Fact]
    public void MissionEffectsRetryOutsideACrimeScene()
    {
        using var fx = new Fixture();
        // Without the blood spreader, the scene no longer counts as a crime scene.
        Object.Destroy(CSC.FindOne<BloodSpreaderController>());
        foreach (var code in new[] { "dirty_water", "no_sense" })
        {
            var response = fx.Send(code);
            Assert.Equal(EffectStatus.Retry, response.status);
            Assert.Equal("The player isn't at a crime scene right now.", response.message);
        }
        // The retried dirty_water request left the water clean.
        Assert.False(CSC.FindOne<LiquidContainer>().IsDirty);
    }

    [Fact]
    public void PlayerEffectsRetryWithoutAPlayer()
    {
        using var fx = new Fixture();
        Object.Destroy(CSC.Player);
        var response = fx.Send("freeze_player");
        Assert.Equal(EffectStatus.Retry, response.status);
        Assert.Equal("The player isn't in the world right now.", response.message);
        // Another player effect gets the same Retry when the player is gone.
        Assert.Equal(EffectStatus.Retry, fx.Send("blood_splash").status);
    }
}
