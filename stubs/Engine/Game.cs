// Stand-in for the game's own types: only the members that the mod calls, each a plain object whose
// calls change and read real state (water levels, doors, stains, the player's movement values).
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance => FindObjectOfType<T>();
}

// ---- the player ------------------------------------------------------------

public class FirstPersonController : MonoBehaviour
{
    public bool CanMove { get; set; } = true;
    public bool CanJump { get; set; } = true;
    public ECM.Components.CharacterMovement movement = new();
    public float baseJumpHeight = 1.2f;
    public float groundFriction = 8f;
    public float brakingFriction = 8f;
    public float airFriction = 0.5f;
    public bool useBrakingFriction = true;
}

namespace ECM.Components
{
    public class CharacterMovement : MonoBehaviour
    {
        public float gravity = 20f;
        public bool useGravity = true;
        public bool isGrounded = true;
        public Vector3 velocity;

        public void DisableGrounding() => isGrounded = false;
    }
}

public class BlinkEffect : MonoBehaviour
{
    public bool Shown { get; private set; }
    public bool EyesClosed { get; private set; }

    public void Show() => Shown = true;

    public void CloseEye(float duration) => EyesClosed = true;

    public void OpenEye(float duration) => EyesClosed = false;
}

public class CleaningSenseController : MonoBehaviourSingleton<CleaningSenseController>
{
    public bool Locked { get; private set; }

    public void LockSense(bool locked) => Locked = locked;
}

public enum SoundSlidersEnum { MasterVolume }

public class GeneralSoundManager : MonoBehaviourSingleton<GeneralSoundManager>
{
    // The player's saved settings, and the volumes playing now.
    public readonly Dictionary<SoundSlidersEnum, float> Saved = new(), Playing = new();

    public float GetSavedValue(SoundSlidersEnum slider) => Saved[slider];

    public void SetRTPCVolume(SoundSlidersEnum slider, float volume) => Playing[slider] = volume;
}

public class OutOfBoundController : MonoBehaviourSingleton<OutOfBoundController>
{
    public Vector3 spawnPoint;

    public void ManualyRespawnPlayer() => FindObjectOfType<FirstPersonController>().transform.position = spawnPoint;
}

// ---- blood -----------------------------------------------------------------

public enum BloodSplatterType { Pickup, Shotgun, Stab, Unarmed, Gun, Dismember, VehicleImpact, RoadKill }

public class BloodTaint : MonoBehaviour
{
    public float Intensity { get; private set; } = 1f;

    public void SetIntensity(float intensity) => Intensity = intensity;
}

// The crime scene's blood: its presence is what makes a scene a crime scene.
public class BloodSpreaderController : MonoBehaviourSingleton<BloodSpreaderController>
{
    public int CreatedBloodCount => FindObjectsOfType<BloodTaint>().Length;
}

public class PlayerBloodSpawner : MonoBehaviourSingleton<PlayerBloodSpawner>
{
    public void SpawnBlood(BloodSplatterType type) => new BloodTaint();
}

// ---- doors -----------------------------------------------------------------

public class Door : MonoBehaviour
{
    public bool isClosed = true;

    public void Open() => isClosed = false;
}

public class ShortcutDoors : MonoBehaviour
{
    public bool IsClosed { get; private set; } = true;
    public bool IsLocked { get; set; }

    public void OpenDoors() => IsClosed = false;
}

// ---- water -----------------------------------------------------------------

public class WaterTank : MonoBehaviour
{
    public float WaterLevel { get; set; }
    public float MaxWaterLevel { get; set; } = 10f;

    // Fails only when there is no room; what doesn't fit is left out.
    public bool TryAddWater(float amount)
    {
        if (WaterLevel >= MaxWaterLevel) return false;
        WaterLevel = Math.Min(MaxWaterLevel, WaterLevel + amount);
        return true;
    }
}

public class LiquidContainer : WaterTank
{
    public float TaintLevel { get; private set; }
    public bool IsDirty => TaintLevel > 0f;

    public void SetTaintLevel(float level) => TaintLevel = level;

    public void CleanWater() => TaintLevel = 0f;

    public bool TryRemoveWater(float amount)
    {
        if (amount > WaterLevel) return false;
        WaterLevel -= amount;
        return true;
    }
}

public class PowerWasherStation : WaterTank
{
    public bool HasWater => WaterLevel > 0f;
    public bool IsFull => WaterLevel >= MaxWaterLevel;

    public void ConsumeWater(float amount) => WaterLevel = Math.Max(0f, WaterLevel - amount);
}

// ---- trash, vending machines, bodies, loose items ----------------------------

public class CollectableItem : MonoBehaviour
{
    public bool IsCollected { get; private set; }

    public bool CanBeCollected() => !IsCollected;

    public void Collect() => IsCollected = true;
}

public class GarbageManager : MonoBehaviourSingleton<GarbageManager>
{
    public List<CollectableItem> Collectables => new(FindObjectsOfType<CollectableItem>());
}

public class TrashSpawner : MonoBehaviour
{
    public void SpawnTrashOnExternalTrigger() => new CollectableItem();
}

public class VendingMachine : MonoBehaviour
{
    public int Punches { get; private set; }

    public void GetPunched() => Punches++;
}

public class BodyRagdollController : MonoBehaviour
{
    public bool IsFrozen { get; private set; } = true;

    public void GigaUnfreeze() => IsFrozen = false;
}

public class GrabableItemController : MonoBehaviour
{
    public bool IsHeld { get; set; }
    public Rigidbody Rb { get; } = new();
}
