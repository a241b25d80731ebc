/*
 * Crowd Control effects that tamper with a crime scene's water containers, trash, bodies, loose
 * props and the first-person player's movement. Each Start first runs a guard, then walks the
 * scene objects returned by CSC.FindAll and counts each one it actually changes. An exception on
 * one object is swallowed so the rest still run. A zero count becomes Retry, or Unavailable for
 * litterbug, instead of Success, so an effect that changed nothing is not reported as done.
 * FreezePlayer also overrides Tick and Stop: Start saves and clears the movement flags, Tick keeps
 * clearing them, and Stop completes a cleanup that puts the saved flags back.
 */
using ConnectorLib.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrowdControl.Delegates.Effects.Implementations;

// ----------------------------------------------------------------------------
// Crime scene chaos. Everything here needs an active mission.
// ----------------------------------------------------------------------------

// ---- buckets ---------------------------------------------------------------

[Effect("dirty_water")]
public class DirtyWater : Effect
{
    public DirtyWater(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        // A non-null response from the guard is returned as it is; the effect body runs only when
        // the guard returns null.
        EffectResponse block = MissionGuard.NeedMission(request);
        if (block != null) return block;

        int count = 0;
        foreach (var lc in CSC.FindAll<LiquidContainer>())
        {
            try
            {
                // A container holding 0.01 or less counts as empty, and dirty ones are skipped, so
                // count only grows for containers that had water and were clean.
                if (lc.WaterLevel <= 0.01f || lc.IsDirty) continue;
                lc.SetTaintLevel(1f);
                count++;
            }
            catch { }
        }

        if (count == 0)
            return EffectResponse.Retry(request.id, "There's no clean bucket water to foul.");

        Mod.ShowGameUiMessage("The water turns red...");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}

[Effect("spill_water")]
public class SpillWater : Effect
{
    public SpillWater(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        EffectResponse block = MissionGuard.NeedMission(request);
        if (block != null) return block;

        int count = 0;
        foreach (var lc in CSC.FindAll<LiquidContainer>())
        {
            try
            {
                if (lc.WaterLevel <= 0.01f) continue;
                // This asks to remove the whole current level, and only a call that reports
                // success is counted, so containers that refuse the removal can still end in
                // Retry.
                if (lc.TryRemoveWater(lc.WaterLevel)) count++;
            }
            catch { }
        }

        foreach (var ws in CSC.FindAll<PowerWasherStation>())
        {
            try
            {
                if (ws.HasWater)
                {
                    // The station's maximum is requested rather than its current level, so
                    // whatever is left gets drained.
                    ws.ConsumeWater(ws.MaxWaterLevel);
                    count++;
                }
            }
            catch { }
        }

        if (count == 0)
            return EffectResponse.Retry(request.id, "There's no water to spill.");

        Mod.ShowGameUiMessage("Bucket spilled!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}

[Effect("fresh_water")]
public class FreshWater : Effect
{
    public FreshWater(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        EffectResponse block = MissionGuard.NeedMission(request);
        if (block != null) return block;

        int count = 0;
        foreach (var lc in CSC.FindAll<LiquidContainer>())
        {
            try
            {
                // This has to be checked before cleaning and refilling, because afterwards every
                // container would look fresh. A bucket at 4.995 of 5 is within 0.01 of full, so if
                // it is clean it gets topped up but is not counted.
                bool wasNotFresh = lc.IsDirty || lc.WaterLevel < lc.MaxWaterLevel - 0.01f;
                // Cleaning and topping up run on every container, even ones that are already
                // fresh; only the check above decides the count.
                lc.CleanWater();
                lc.TryAddWater(lc.MaxWaterLevel);
                if (wasNotFresh) count++;
            }
            catch { }
        }

        foreach (var ws in CSC.FindAll<PowerWasherStation>())
        {
            try
            {
                // IsFull is tested first, so a full station is neither refilled nor counted.
                if (!ws.IsFull && ws.TryAddWater(ws.MaxWaterLevel)) count++;
            }
            catch { }
        }

        if (count == 0)
            return EffectResponse.Retry(request.id, "Every bucket is already full and clean.");

        Mod.ShowGameUiMessage("Fresh water!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}

// ---- trash -----------------------------------------------------------------

[Effect("collect_trash")]
public class CollectTrash : Effect
{
    private const float FRACTION = 0.25f;

    public CollectTrash(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        EffectResponse block = MissionGuard.NeedMission(request);
        if (block != null) return block;

        // Only items that are not collected yet and report they can be collected go into the list;
        // null entries or a missing manager just leave it shorter.
        var loose = new List<CollectableItem>();
        try
        {
            var gm = MonoBehaviourSingleton<GarbageManager>.Instance;
            var all = gm?.Collectables;
            if (all != null)
                foreach (var c in all)
                    if (c != null && !c.IsCollected && c.CanBeCollected())
                        loose.Add(c);
        }
        catch { }

        Mod.Logger.LogInfo($"[collect_trash] loose={loose.Count}");
        if (loose.Count == 0)
            return EffectResponse.Retry(request.id, "There's no loose trash to collect.");

        // This is a quarter of the loose items, rounded down, with a minimum of one: 3 items gives
        // 0 and so 1, 10 gives 2, and 40 gives 10.
        int take = Math.Max(1, (int)(loose.Count * FRACTION));
        int done = 0;
        for (int i = 0; i < take && loose.Count > 0; i++)
        {
            // The pick is random without repeats. The picked item is removed whether or not
            // Collect threw, so a failing item is not retried and done can end lower than take.
            int pick = UnityEngine.Random.Range(0, loose.Count);
            try { loose[pick].Collect(); done++; }
            catch { }
            loose.RemoveAt(pick);
        }

        Mod.ShowGameUiMessage($"Trash fairy: {done} pieces gone!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}

[Effect("litterbug")]
public class Litterbug : Effect
{
    public Litterbug(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        EffectResponse block = MissionGuard.NeedMission(request);
        if (block != null) return block;

        int count = 0;

        foreach (var ts in CSC.FindAll<TrashSpawner>())
        {
            try
            {
                // A spawner is counted once the trigger returns without throwing; how much trash
                // appears is up to the spawner.
                ts.SpawnTrashOnExternalTrigger();
                count++;
            }
            catch { }
        }

        // Shake the vending machines. Never buy: money is staying out of this.
        foreach (var vm in CSC.FindAll<VendingMachine>())
        {
            try
            {
                // A machine is counted only if all three punches return without throwing, and it
                // counts once no matter how many punches there are.
                for (int i = 0; i < 3; i++) vm.GetPunched();
                count++;
            }
            catch { }
        }

        // Unlike the other effects here, a zero count gives Unavailable rather than Retry.
        if (count == 0)
            return EffectResponse.Unavailable(request.id, "This crime scene has nothing that makes trash.");

        Mod.ShowGameUiMessage("Litterbug!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}

// ---- gore ------------------------------------------------------------------

[Effect("corpse_rave")]
public class CorpseRave : Effect
{
    public CorpseRave(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        EffectResponse block = MissionGuard.NeedMission(request);
        if (block != null) return block;

        int count = 0;
        foreach (var brc in CSC.FindAll<BodyRagdollController>())
        {
            try
            {
                // Only frozen bodies are unfrozen and counted; bodies that can already move are
                // left alone.
                if (!brc.IsFrozen) continue;
                brc.GigaUnfreeze();
                count++;
            }
            catch { }
        }

        // FindAll runs a second time here only to log the total next to the number unfrozen.
        Mod.Logger.LogInfo($"[corpse_rave] bodies={CSC.FindAll<BodyRagdollController>().Count} unfrozen={count}");
        if (count == 0)
            return EffectResponse.Retry(request.id, "Every body here is already loose.");

        Mod.ShowGameUiMessage("The bodies stir...");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}

[Effect("poltergeist")]
public class Poltergeist : Effect
{
    private const float RADIUS = 12f;
    private const float FORCE = 9f;

    public Poltergeist(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        EffectResponse block = MissionGuard.NeedMission(request);
        if (block != null) return block;

        // The player's position is read once, so every push uses the same centre.
        var origin = CSC.Player.transform.position;
        int count = 0;

        foreach (var gic in CSC.FindAll<GrabableItemController>())
        {
            try
            {
                // Held items, missing bodies and kinematic bodies are skipped, since Unity forces
                // do not move kinematic rigidbodies.
                if (gic.IsHeld) continue;
                var rb = gic.Rb;
                if (rb == null || rb.isKinematic) continue;

                var d = rb.position - origin;
                // Comparing squared distance to 12 squared (144) avoids a square root: a prop 10
                // units away (100) is pushed, one 13 away (169) is not. With VelocityChange the
                // shove ignores mass, and the 1.5 upwards modifier lifts items as they fly.
                if (d.sqrMagnitude > RADIUS * RADIUS) continue;

                // Explode out from the player so the shove always goes somewhere sensible.
                rb.AddExplosionForce(FORCE, origin, RADIUS, 1.5f, ForceMode.VelocityChange);
                count++;
            }
            catch { }
        }

        Mod.Logger.LogInfo($"[poltergeist] grabables={CSC.FindAll<GrabableItemController>().Count} flung={count} origin={origin}");
        if (count == 0)
            return EffectResponse.Retry(request.id, "There's nothing loose near the player.");

        Mod.ShowGameUiMessage("Poltergeist!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }
}

// ---- player ----------------------------------------------------------------

[Effect("freeze_player", 8f)]
public class FreezePlayer : Effect
{
    /// <summary>
    /// Register in Start and Complete in Stop must use this same key to pair up.
    /// </summary>
    private const string CLEANUP_KEY = "freeze_player";

    /// <summary>
    /// Start saves the controller and its original flags on the instance so that Tick and Restore
    /// can use them later.
    /// </summary>
    private FirstPersonController m_player;
    private bool m_couldMove;
    private bool m_couldJump;

    public FreezePlayer(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

    public override EffectResponse Start(EffectRequest request)
    {
        // The guard either hands back a blocking response, or null along with the controller in
        // fpsc; the pattern match returns the block only when it is non-null.
        if (PlayerGuard.NeedPlayer(request, out var fpsc) is { } block)
            return block;

        m_player = fpsc;
        // The flags are read before they are cleared, so Restore puts back what the player had
        // instead of forcing them to true.
        m_couldMove = fpsc.CanMove;
        m_couldJump = fpsc.CanJump;
        Mod.Logger.LogInfo($"[freeze_player] before: canMove={m_couldMove} canJump={m_couldJump} pos={CSC.PlayerPosition}");
        fpsc.CanMove = false;
        fpsc.CanJump = false;
        EffectCleanup.Register(CLEANUP_KEY, Restore);   // never leave a player unable to move

        Mod.ShowGameUiMessage("Frozen in place!");
        return new EffectResponse(request.id, EffectStatus.Success);
    }

    public override EffectResponse Tick(EffectRequest request)
    {
        try
        {
            // Other code may re-enable CanMove, so hold it every tick instead of once at the start.
            if (m_player != null) { m_player.CanMove = false; m_player.CanJump = false; }
        }
        catch { }
        // null = still holding. Returning Success here would auto-stop the freeze early.
        return null;
    }

    public override EffectResponse Stop(EffectRequest request)
    {
        // Stop only completes the cleanup; the flags themselves are put back by Restore, which
        // Start registered under the same key.
        EffectCleanup.Complete(CLEANUP_KEY);
        return EffectResponse.Finished(request.id);
    }

    private void Restore()
    {
        try
        {
            // Nothing was saved if Start never reached the assignment, so in that case there is
            // nothing to restore.
            if (m_player == null) return;
            m_player.CanMove = m_couldMove;
            m_player.CanJump = m_couldJump;
        }
        catch { }
    }
}
