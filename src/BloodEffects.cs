/*
 * Three crowd-triggered blood effects, each first checking that a mission is running and otherwise
 * returning that check's response. BloodSplash spawns one splatter through the player's blood
 * spawner. BloodBath's Start only resets its state, and Tick then spawns a timed sequence of
 * splatter types. CleanSomeBlood zeroes the intensity of a random fifth of the remaining taints.
 * The splash and clean effects log taint counts from the same Blood.Remaining() query.
 */
using System;
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using UnityEngine;

namespace CrowdControl.Delegates.Effects.Implementations
{
    [Effect("blood_splash")]
    public class BloodSplash : Effect
    {
        public BloodSplash(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

        public override EffectResponse Start(EffectRequest request)
        {
            var guard = MissionGuard.NeedMission(request);
            if (guard != null) return guard;

            PlayerBloodSpawner? spawner = null;
            // If the instance lookup throws, that is handled the same as having no spawner, so the
            // request is retried rather than failing.
            try { spawner = MonoBehaviourSingleton<PlayerBloodSpawner>.Instance; } catch { }
            if (spawner == null)
                return EffectResponse.Retry(request.id, "There's nothing to bleed on here.");

            // Taken before spawning only so the log can compare taint counts before and after.
            int before = Blood.Remaining().Count;
            spawner.SpawnBlood(BloodSplatterType.Pickup);
            Mod.Logger.LogInfo($"[blood_splash] taints before={before} after={Blood.Remaining().Count} " +
                               $"created={MonoBehaviourSingleton<BloodSpreaderController>.Instance?.CreatedBloodCount}");
            Mod.ShowGameUiMessage("Blood splash!");
            return new EffectResponse(request.id, EffectStatus.Success);
        }
    }

    [Effect("blood_bath", 3f)]
    public class BloodBath : Effect
    {
        /// <summary>
        /// Played in order, one entry per tick step, so Pickup opens and closes the sequence.
        /// </summary>
        private static readonly BloodSplatterType[] TYPES =
        {
            BloodSplatterType.Pickup, BloodSplatterType.Shotgun, BloodSplatterType.Stab,
            BloodSplatterType.Unarmed, BloodSplatterType.Gun, BloodSplatterType.Dismember,
            BloodSplatterType.VehicleImpact, BloodSplatterType.RoadKill, BloodSplatterType.Pickup
        };

        private int m_index;
        /// <summary>
        /// Seconds left until the next spawn; it starts at zero so the first Tick spawns at once.
        /// </summary>
        private float m_next;

        public BloodBath(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

        public override EffectResponse Start(EffectRequest request)
        {
            var guard = MissionGuard.NeedMission(request);
            if (guard != null) return guard;

            PlayerBloodSpawner? spawner = null;
            try { spawner = MonoBehaviourSingleton<PlayerBloodSpawner>.Instance; } catch { }
            if (spawner == null)
                return EffectResponse.Retry(request.id, "There's nothing to bleed on here.");

            m_index = 0;
            m_next = 0f;
            Mod.ShowGameUiMessage("BLOOD BATH!");
            return new EffectResponse(request.id, EffectStatus.Success);
        }

        public override EffectResponse? Tick(EffectRequest request)
        {
            m_next -= CrowdControlMod.DeltaTime;
            // With nine entries 0.25s apart, the last splatter lands about two seconds after the
            // first; later ticks do nothing.
            if (m_next > 0f || m_index >= TYPES.Length) return null;

            m_next = 0.25f;
            try
            {
                // A failed spawn still advances the index, so one bad type cannot stall the
                // sequence.
                MonoBehaviourSingleton<PlayerBloodSpawner>.Instance?.SpawnBlood(TYPES[m_index]);
            }
            catch { }
            m_index++;
            return null;
        }
    }

    [Effect("clean_some_blood")]
    public class CleanSomeBlood : Effect
    {
        private const float FRACTION = 0.2f;

        public CleanSomeBlood(CrowdControlMod mod, NetworkClient client) : base(mod, client) { }

        public override EffectResponse Start(EffectRequest request)
        {
            var guard = MissionGuard.NeedMission(request);
            if (guard != null) return guard;

            var remaining = Blood.Remaining();
            Mod.Logger.LogInfo($"[clean_some_blood] remaining taints={remaining.Count}");

            if (remaining.Count == 0)
                return EffectResponse.Retry(request.id, "There's no blood left to clean.");

            // The count is truncated but never below one: 12 taints give 2, and 3 taints give 0.6,
            // which becomes 1.
            int n = Math.Max(1, (int)(remaining.Count * FRACTION));
            int cleaned = 0;

            for (int i = 0; i < n && remaining.Count > 0; i++)
            {
                int idx = UnityEngine.Random.Range(0, remaining.Count);
                var taint = remaining[idx];
                try { taint.SetIntensity(0f); cleaned++; } catch { }
                // The taint is removed even if zeroing threw, so no taint is picked twice; only
                // successes count toward cleaned.
                remaining.RemoveAt(idx);
            }

            Mod.ShowGameUiMessage($"Helping hand: {cleaned} stains gone!");
            return new EffectResponse(request.id, EffectStatus.Success);
        }
    }
}
