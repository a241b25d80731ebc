/*
 * Closes the player's eyes through the scene's BlinkEffect when a player is present, and registers
 * Restore with EffectCleanup under CLEANUP_KEY. Stop completes that same key, and Restore reopens
 * the eyes on the instance Start saved.
 */
using ConnectorLib.JSON;

namespace CrowdControl.Delegates.Effects.Implementations;

// Shuts the player's eyes with the game's own blink overlay until the effect ends.
[Effect("blind", 5)]
public class Blind : Effect
{
    private const string CLEANUP_KEY = "blind";
    private BlinkEffect m_blink;

    public Blind(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        var blocked = PlayerGuard.NeedPlayer(request, out _);
        if (blocked != null) return blocked;

        var blink = CSC.FindOne<BlinkEffect>();
        if (blink == null)
            return EffectResponse.Retry(request.id, "The player's eyes aren't available right now.");

        // Kept in a field because Restore runs later and has no request to find the overlay from.
        m_blink = blink;
        blink.Show();
        blink.CloseEye(0.15f);
        EffectCleanup.Register(CLEANUP_KEY, Restore);

        Mod.ShowGameUiMessage("Eyes shut!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }

    public override EffectResponse Stop(EffectRequest request)
    {
        EffectCleanup.Complete(CLEANUP_KEY);
        return EffectResponse.Finished(request.id);
    }

    private void Restore()
    {
        try
        {
            // Null when Start returned before it found the overlay.
            if (m_blink == null) return;
            m_blink.OpenEye(0.25f);
        }
        catch { }
    }
}
