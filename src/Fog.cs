/*
 * Thickens the scene fog during a mission. Start copies the four current RenderSettings fog values
 * into fields, writes a dense brownish exponential-squared fog, and registers Restore under
 * CLEANUP_KEY, which Stop completes. Tick keeps the fog on at the chosen density, and Restore
 * writes the copied values back.
 */
using ConnectorLib.JSON;
using UnityEngine;

namespace CrowdControl.Delegates.Effects.Implementations;

// Pea soup. The original fog settings are copied on start and put back on restore.
[Effect("fog", 30)]
public class Fog : Effect
{
    private const string CLEANUP_KEY = "fog";
    private bool m_wasOn;
    private FogMode m_mode;
    private float m_density;
    private Color m_color;
    /// <summary>
    /// Set only once the originals are copied, so Restore does nothing before Start has run and
    /// does nothing on a second call.
    /// </summary>
    private bool m_applied;

    public Fog(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        var blocked = MissionGuard.NeedMission(request);
        if (blocked != null) return blocked;

        // Copied before any of the writes below; otherwise Restore would put the forced values
        // back.
        m_wasOn = RenderSettings.fog;
        m_mode = RenderSettings.fogMode;
        m_density = RenderSettings.fogDensity;
        m_color = RenderSettings.fogColor;

        RenderSettings.fogMode = FogMode.ExponentialSquared;
        RenderSettings.fogColor = new Color(0.35f, 0.33f, 0.30f);
        RenderSettings.fogDensity = 0.22f;
        RenderSettings.fog = true;

        m_applied = true;
        EffectCleanup.Register(CLEANUP_KEY, Restore);

        Mod.ShowGameUiMessage("Pea soup...");
        return new EffectResponse(request.id, EffectStatus.Success);
    }

    public override EffectResponse Tick(EffectRequest request)
    {
        // Reasserted every tick so the fog stays thick and on for the whole window.
        try
        {
            // Only the on flag and the density are set again here; mode and color are written once
            // in Start.
            RenderSettings.fog = true;
            RenderSettings.fogDensity = 0.22f;
        }
        catch { }
        return null;
    }

    public override EffectResponse Stop(EffectRequest request)
    {
        EffectCleanup.Complete(CLEANUP_KEY);
        return EffectResponse.Finished(request.id);
    }

    private void Restore()
    {
        if (!m_applied) return;
        m_applied = false;
        try
        {
            RenderSettings.fogMode = m_mode;
            RenderSettings.fogDensity = m_density;
            RenderSettings.fogColor = m_color;
            RenderSettings.fog = m_wasOn;
        }
        catch { }
    }
}
