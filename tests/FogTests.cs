/*
 * Checks that the fog effect forces thick squared-exponential fog while it runs, then ends after a
 * ten-second frame with the fog settings shown below in place.
 */
using ConnectorLib.JSON;
using UnityEngine;
using Xunit;

public class FogTests
{
    [Fact]
    public void HoldsThickFogThenPutsTheSceneFogBack()
    {
        using var fx = new Fixture();
        Assert.Equal(EffectStatus.Success, fx.Send("fog").status);
        Assert.True(RenderSettings.fog);
        Assert.Equal(FogMode.ExponentialSquared, RenderSettings.fogMode);
        // Lowering the density mid-run and running one frame shows that the running effect writes
        // 0.22 back, rather than setting it only once.
        RenderSettings.fogDensity = 0.01f;
        fx.Frame(1f);
        Assert.Equal(0.22f, RenderSettings.fogDensity);

        Assert.Equal(EffectStatus.Finished, fx.Next(10f).status);
        Assert.False(RenderSettings.fog);
        Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
        Assert.Equal(0.01f, RenderSettings.fogDensity);
        Assert.Equal(new Color(0.5f, 0.5f, 0.6f), RenderSettings.fogColor);
    }
}
