using ConnectorLib.JSON;
using UnityEngine;

namespace CrowdControl.Delegates.Effects.Implementations
{
    // Tiny, non-lethal movement/navigation twists. Each reads the player live and
    // restores exactly what it changed, so nothing stacks on repeat triggers or
    // outlives the effect. All touch the active player rather than hardcoded objects.

    /// <summary>
    /// Low gravity and big jumps for a while, via the player's controller and its
    /// CharacterMovement (the game's own movement component exposes gravity).
    /// </summary>
    [Effect("moon_gravity", 30)]
    public class MoonGravity : Effect
    {
        /// <summary>
        /// The same key ties Register in Start to Complete in Stop, so the two must match for the
        /// restore to run.
        /// </summary>
        private const string CLEANUP_KEY = "moon_gravity";
        private const float GRAVITY_FACTOR = 0.25f;
        private const float JUMP_FACTOR = 2.5f;

        private FirstPersonController m_player;
        private bool m_applied;

        public MoonGravity(CrowdControlMod mod, NetworkClient client)
            : base(mod, client) { }

        public override EffectResponse Start(EffectRequest request)
        {
            EffectResponse error = PlayerGuard.NeedPlayer(request, out FirstPersonController player);
            if (error != null) return error;

            ECM.Components.CharacterMovement movement = player.movement;
            if (movement == null)
                return EffectResponse.Retry(request.id, "The player isn't in the world right now.");

            m_player = player;
            Mod.Logger.LogInfo($"[moon_gravity] before: gravity={movement.gravity:0.00} jump={player.baseJumpHeight:0.00} useGravity={movement.useGravity}");

            // Scaling keeps whatever gravity the level had, and Restore divides by the same
            // factors. Gravity 20 becomes 5 and goes back to 20, and a jump height of 1.2 becomes
            // 3 and goes back to 1.2.
            movement.gravity *= GRAVITY_FACTOR;
            player.baseJumpHeight *= JUMP_FACTOR;
            m_applied = true;
            EffectCleanup.Register(CLEANUP_KEY, Restore);

            Mod.ShowGameUiMessage("Moon gravity!");
            return new EffectResponse(request.id, EffectStatus.Success);
        }

        public override EffectResponse Stop(EffectRequest request)
        {
            EffectCleanup.Complete(CLEANUP_KEY);
            return EffectResponse.Finished(request.id);
        }

        private void Restore()
        {
            // This makes Restore do nothing if Start never applied the change or if it is called a
            // second time.
            if (!m_applied || m_player == null) return;
            // The flag is cleared before the writes, so a throw partway through can't let a later
            // call divide a second time.
            m_applied = false;
            try
            {
                ECM.Components.CharacterMovement movement = m_player.movement;
                if (movement != null)
                    movement.gravity /= GRAVITY_FACTOR;
                m_player.baseJumpHeight /= JUMP_FACTOR;
            }
            catch
            {
                // If the characters were destroyed mid-reset the restore is moot.
            }
        }
    }

    /// <summary>
    /// Near-frictionless movement: the player slides about as if on ice. Zeroes the
    /// controller's friction/braking values for the duration and restores them.
    /// </summary>
    [Effect("ice_floor", 30)]
    public class IceFloor : Effect
    {
        private const string CLEANUP_KEY = "ice_floor";

        private FirstPersonController m_player;
        private float m_groundFriction;
        private float m_brakingFriction;
        private float m_airFriction;
        private bool m_useBraking;
        private bool m_applied;

        public IceFloor(CrowdControlMod mod, NetworkClient client)
            : base(mod, client) { }

        public override EffectResponse Start(EffectRequest request)
        {
            EffectResponse error = PlayerGuard.NeedPlayer(request, out FirstPersonController player);
            if (error != null) return error;

            // The originals are captured before anything is zeroed, because Restore writes these
            // stored values back as they are.
            m_player = player;
            m_groundFriction = player.groundFriction;
            m_brakingFriction = player.brakingFriction;
            m_airFriction = player.airFriction;
            m_useBraking = player.useBrakingFriction;
            Mod.Logger.LogInfo($"[ice_floor] before: ground={m_groundFriction:0.00} braking={m_brakingFriction:0.00} air={m_airFriction:0.00} useBraking={m_useBraking} pos={CSC.PlayerPosition}");

            player.groundFriction = 0f;
            player.brakingFriction = 0f;
            player.airFriction = 0f;
            // With braking off and every friction at zero, the player keeps sliding after input
            // stops.
            player.useBrakingFriction = false;
            m_applied = true;
            EffectCleanup.Register(CLEANUP_KEY, Restore);

            Mod.ShowGameUiMessage("Ice rink!");
            return new EffectResponse(request.id, EffectStatus.Success);
        }

        public override EffectResponse Stop(EffectRequest request)
        {
            EffectCleanup.Complete(CLEANUP_KEY);
            return EffectResponse.Finished(request.id);
        }

        private void Restore()
        {
            if (!m_applied || m_player == null) return;
            m_applied = false;
            try
            {
                m_player.groundFriction = m_groundFriction;
                m_player.brakingFriction = m_brakingFriction;
                m_player.airFriction = m_airFriction;
                m_player.useBrakingFriction = m_useBraking;
                Mod.Logger.LogInfo($"[ice_floor] restored pos={CSC.PlayerPosition}");
            }
            catch
            {
                // If the player was destroyed mid-reset the restore is moot.
            }
        }
    }

    /// <summary>
    /// One-shot yeet: the player keeps their facing but gets launched up and out
    /// sideways. Uses the player's CharacterMovement via the game's own helpers
    /// (<c>DisableGrounding</c>, <c>velocity</c>).
    /// </summary>
    [Effect("launch_player", 2)]
    public class LaunchPlayer : Effect
    {
        private const float UP_IMPULSE = 9f;
        private const float SIDE_IMPULSE = 3f;

        private ECM.Components.CharacterMovement m_movement;
        private float m_settle;
        private Vector3 m_launch;

        public LaunchPlayer(CrowdControlMod mod, NetworkClient client)
            : base(mod, client) { }

        public override EffectResponse? Tick(EffectRequest request)
        {
            // Ticks do nothing before a launch has started or once the settle window has run out.
            if (m_movement == null || m_settle <= 0f) return null;
            m_settle -= CrowdControlMod.DeltaTime;

            // Re-assert the launch a few ticks in: the character controller keeps
            // processing movement right after the impulse and would otherwise snap
            // the player back onto the ground the same frame.
            try
            {
                // The launch is only re-asserted once vertical speed has dropped below half the
                // launch speed, which is under 4.5 with an upward impulse of 9. A climb that is
                // already under way is left alone.
                if (m_movement.velocity.y < m_launch.y * 0.5f)
                {
                    m_movement.DisableGrounding();
                    m_movement.velocity = m_launch;
                }
            }
            catch
            {
                // Player may be mid-teardown (e.g. a frame reset landed first).
            }

            // This is true only on the tick the window runs out, because later ticks return early
            // above, so the settle line is logged once per launch.
            if (m_settle <= 0f)
                Mod.Logger.LogInfo($"[launch_player] settled pos={CSC.PlayerPosition} vel={m_movement.velocity}");
            return null;
        }

        public override EffectResponse Start(EffectRequest request)
        {
            EffectResponse error = PlayerGuard.NeedPlayer(request, out FirstPersonController player);
            if (error != null) return error;

            ECM.Components.CharacterMovement movement = player.movement;
            if (movement == null)
                return EffectResponse.Retry(request.id, "The player isn't in the world right now.");

            Mod.Logger.LogInfo($"[launch_player] pos={CSC.PlayerPosition} grounded={movement.isGrounded} vel={movement.velocity}");
            // When the random point is non-zero, the horizontal push is exactly 3 long whichever
            // way it points. A zero point stays zero when normalised, and the launch then goes
            // straight up.
            Vector2 side = Random.insideUnitCircle.normalized * SIDE_IMPULSE;

            // Leave the ground and set a strong upward + outward velocity. This uses
            // the game's own movement API (velocity + DisableGrounding), so the
            // character controller actually applies it instead of ignoring a raw
            // rigidbody.velocity write. The horizontal gust makes the upward path arc
            // instead of going straight up, so it reads as a flung launch rather than
            // a plumb-bob.
            movement.DisableGrounding();
            // The circle's y becomes world z, so the random push stays horizontal and the upward
            // part is always 9.
            m_launch = new Vector3(side.x, UP_IMPULSE, side.y);
            movement.velocity = m_launch;
            m_movement = movement;
            // This is the window, counted down by DeltaTime in Tick, during which the launch may
            // be re-asserted.
            m_settle = 0.3f;

            Mod.ShowGameUiMessage("Yeet!");
            return new EffectResponse(request.id, EffectStatus.Success);
        }
    }

    /// <summary>
    /// Reuses the game's own "go back to the start" flow: the out-of-bounds
    /// controller puts the player back at the level's spawn point.
    /// </summary>
    [Effect("respawn_player")]
    public class RespawnPlayer : Effect
    {
        public RespawnPlayer(CrowdControlMod mod, NetworkClient client)
            : base(mod, client) { }

        public override EffectResponse Start(EffectRequest request)
        {
            // Only the presence of a player is checked. The respawn itself goes through the
            // controller.
            EffectResponse error = PlayerGuard.NeedPlayer(request, out _);
            if (error != null) return error;

            OutOfBoundController oobc;
            // A throw here is treated the same as a missing controller, so either way the request
            // is retried rather than failed.
            try { oobc = MonoBehaviourSingleton<OutOfBoundController>.Instance; }
            catch { oobc = null; }
            if (oobc == null)
                return EffectResponse.Retry(request.id, "There's nowhere to send the player back to here.");

            oobc.ManualyRespawnPlayer();
            Mod.ShowGameUiMessage("Back to the start!");
            return new EffectResponse(request.id, EffectStatus.Success);
        }
    }
}
