/*
 * Checks the blood effects by counting stains whose intensity is above zero: a splash adds one, a
 * bath adds nine over its run, and a clean removes a fifth of them, at least one, until none is
 * left.
 */
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using Xunit;

public class BloodEffectsTests
{
    [Fact]
    public void BloodSplashAddsAStain()
    {
        using var fx = new Fixture();
        int before = Blood.Remaining().Count;
        Assert.Equal(EffectStatus.Success, fx.Send("blood_splash").status);
        Assert.Equal(before + 1, Blood.Remaining().Count);
    }

    [Fact]
    public void BloodBathSpraysNineTimesDuringItsRun()
    {
        using var fx = new Fixture();
        int before = Blood.Remaining().Count;
        Assert.Equal(EffectStatus.Success, fx.Send("blood_bath").status);
        fx.Frame(0.25f);
        // A quarter second into the run the bath has sprayed some of its nine stains but not all
        // of them.
        Assert.InRange(Blood.Remaining().Count, before + 1, before + 8);
        Assert.Equal(EffectStatus.Finished, fx.Next(0.25f).status);
        Assert.Equal(before + 9, Blood.Remaining().Count);
    }

    [Fact]
    public void CleanSomeBloodCleansAFifthThenAtLeastOneThenRetries()
    {
        using var fx = new Fixture();
        Assert.Equal(10, Blood.Remaining().Count);
        Assert.Equal(EffectStatus.Success, fx.Send("clean_some_blood").status);
        // The scene starts with ten stains, so a fifth is two, which leaves eight.
        Assert.Equal(8, Blood.Remaining().Count);

        // Zeroing six of the eight leaves two, and a fifth of two is under one, yet the next clean
        // still removes one.
        foreach (var stain in Blood.Remaining().GetRange(0, 6)) stain.SetIntensity(0f);
        Assert.Equal(EffectStatus.Success, fx.Send("clean_some_blood").status);
        Assert.Single(Blood.Remaining());
        Assert.Equal(EffectStatus.Success, fx.Send("clean_some_blood").status);

        var response = fx.Send("clean_some_blood");
        Assert.Equal(EffectStatus.Retry, response.status);
        Assert.Equal("There's no blood left to clean.", response.message);
    }
}
