using System;
using ConnectorLib.JSON;

namespace CrowdControl.Delegates.Effects;

// One effect the app can trigger. The mod makes one instance of each [Effect] class and keeps it, so
// an effect's fields hold one run at a time.
public abstract class Effect
{
    protected Effect(CrowdControlMod mod, NetworkClient client) => Mod = mod;

    protected CrowdControlMod Mod { get; }

    public abstract EffectResponse Start(EffectRequest request);

    /// <summary>
    /// Called each frame while a timed effect runs. A response ends the run early.
    /// </summary>
    public virtual EffectResponse Tick(EffectRequest request) => null;

    public virtual EffectResponse Stop(EffectRequest request) => EffectResponse.Finished(request.id);
}

/// <summary>
/// The code the app sends for the effect, and how many seconds it runs (0: an instant effect).
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class EffectAttribute : Attribute
{
    public EffectAttribute(string code, float duration = 0f)
    {
        Code = code;
        Duration = duration;
    }

    public string Code { get; }
    public float Duration { get; }
}
