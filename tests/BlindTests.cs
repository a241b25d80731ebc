/*
 * Checks that the blind effect closes the blink effect's eyes when it starts and opens them again
 * once its timed run answers Finished.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using Xunit;

public class BlindTests
{
    [Fact]
    public void ShutsTheEyesUntilFinished()
    {
        using var fx = new Fixture();
        var blink = CSC.FindOne<BlinkEffect>();
        Assert.Equal(EffectStatus.Success, fx.Send("blind").status);
        Assert.True(blink.EyesClosed);
        Assert.Equal(EffectStatus.Finished, fx.Next(1f).status);
        Assert.False(blink.EyesClosed);
    }
}
