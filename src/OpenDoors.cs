/*
 * Opens the closed doors of a mission in two passes, one over ShortcutDoors and one over Door, and
 * counts each door it opens; if the count stays at zero, the answer is a Retry.
 */
using ConnectorLib.JSON;

namespace CrowdControl.Delegates.Effects.Implementations;

// Opens every closed door: unlocked shortcut doors through their OpenDoors call,
// regular doors through Open().
[Effect("open_doors")]
public class OpenDoors : Effect
{
    public OpenDoors(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        var blocked = MissionGuard.NeedMission(request);
        if (blocked != null) return blocked;

        int opened = 0;
        foreach (var door in CSC.FindAll<ShortcutDoors>())
        {
            // Each door has its own try, so a door that throws is skipped without being counted
            // and the loop goes on.
            try
            {
                // Locked shortcut doors are left shut.
                if (!door.IsClosed || door.IsLocked) continue;
                door.OpenDoors();
                opened++;
            }
            catch { }
        }
        foreach (var door in CSC.FindAll<Door>())
        {
            try
            {
                if (!door.isClosed) continue;
                door.Open();
                opened++;
            }
            catch { }
        }

        Mod.Logger.LogInfo($"[open_doors] opened={opened}");
        if (opened == 0)
            return EffectResponse.Retry(request.id, "Every door is already open.");

        Mod.ShowGameUiMessage("Open sesame!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}
