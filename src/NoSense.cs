/*
 * Locks Cleaner Sense through the CleaningSenseController singleton while a mission is running,
 * and registers Restore under CLEANUP_KEY so that Stop completing the key can unlock it. Restore
 * looks the controller up again rather than keeping a reference.
 */
using ConnectorLib.JSON;

namespace CrowdControl.Delegates.Effects.Implementations;

// Takes away the player's supernatural cleaner vision for the effect's duration.
[Effect("no_sense", 60)]
public class NoSense : Effect
{
    private const string CLEANUP_KEY = "no_sense";
    private bool m_applied;

    public NoSense(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        if (!CSC.InMission)
            return EffectResponse.Retry(request.id, "The player isn't at a crime scene right now.");

        var sense = Sense();
        if (sense == null)
            return EffectResponse.Retry(request.id, "Cleaner Sense isn't available here.");

        sense.LockSense(true);
        m_applied = true;
        EffectCleanup.Register(CLEANUP_KEY, Restore);

        Mod.ShowGameUiMessage("Cleaner Sense jammed!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }

    public override EffectResponse Stop(EffectRequest request)
    {
        EffectCleanup.Complete(CLEANUP_KEY);
        return EffectResponse.Finished(request.id);
    }

    private void Restore()
    {
        // m_applied stops Restore from unlocking Sense when Start never locked it, and makes a
        // repeat call do nothing.
        if (!m_applied) return;
        m_applied = false;
        try { Sense()?.LockSense(false); }
        catch { }
    }

    /// <summary>
    /// Any exception from reading the singleton becomes null, which Start reports as a Retry and
    /// Restore skips through the null check.
    /// </summary>
    private static CleaningSenseController Sense()
    {
        try { return MonoBehaviourSingleton<CleaningSenseController>.Instance; }
        catch { return null; }
    }
}
