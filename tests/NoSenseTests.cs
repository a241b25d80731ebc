/*
 * Checks that the no-sense effect locks the scene's cleaning-sense controller until a
 * twenty-second frame finishes the effect and unlocks it.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using Xunit;

public class NoSenseTests
{
    [Fact]
    public void LocksTheSenseUntilFinished()
    {
        using var fx = new Fixture();
        var sense = CSC.FindOne<CleaningSenseController>();
        Assert.Equal(EffectStatus.Success, fx.Send("no_sense").status);
        Assert.True(sense.Locked);
        Assert.Equal(EffectStatus.Finished, fx.Next(20f).status);
        Assert.False(sense.Locked);
    }
}
