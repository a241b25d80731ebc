/*
 * Mutes master volume through the GeneralSoundManager singleton. Start sets the master RTPC volume
 * to 0 and registers Restore under CLEANUP_KEY, which Stop completes, and Tick sets it to 0 again
 * on each tick. Restore keeps no value from Start; it reads the saved master setting again and
 * applies that.
 */
using ConnectorLib.JSON;

namespace CrowdControl.Delegates.Effects.Implementations;

// Mutes the game's master volume; the player's saved setting is put back
// when the effect ends.
[Effect("silence", 30)]
public class Silence : Effect
{
    private const string CLEANUP_KEY = "silence";
    private bool m_applied;

    public Silence(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        var blocked = PlayerGuard.NeedPlayer(request, out _);
        if (blocked != null) return blocked;

        var sound = Sound();
        if (sound == null)
            return EffectResponse.Retry(request.id, "The sound system isn't up yet.");

        // The saved value is only logged here; nothing stores it for Restore.
        Mod.Logger.LogInfo($"[silence] saved master={sound.GetSavedValue(SoundSlidersEnum.MasterVolume):0.00}");
        sound.SetRTPCVolume(SoundSlidersEnum.MasterVolume, 0);
        m_applied = true;
        EffectCleanup.Register(CLEANUP_KEY, Restore);

        Mod.ShowGameUiMessage("...silence...");
        return new EffectResponse(request.id, EffectStatus.Success);
    }

    public override EffectResponse Tick(EffectRequest request)
    {
        // Reasserted every tick so the mute holds for the whole window.
        try { Sound()?.SetRTPCVolume(SoundSlidersEnum.MasterVolume, 0); }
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
        // m_applied keeps Restore from acting before Start has muted and makes a second call do
        // nothing.
        if (!m_applied) return;
        m_applied = false;
        try
        {
            var sound = Sound();
            if (sound == null) return;
            float saved = sound.GetSavedValue(SoundSlidersEnum.MasterVolume);
            sound.SetRTPCVolume(SoundSlidersEnum.MasterVolume, saved);
        }
        catch { }
    }

    /// <summary>
    /// An exception while reading the singleton is turned into null, which Start reports as a Retry
    /// and which Tick and Restore skip.
    /// </summary>
    private static GeneralSoundManager Sound()
    {
        try { return MonoBehaviourSingleton<GeneralSoundManager>.Instance; }
        catch { return null; }
    }
}
