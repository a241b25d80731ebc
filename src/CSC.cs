using System.Collections.Generic;
using ConnectorLib.JSON;
using UnityEngine;

namespace CrowdControl.Delegates.Effects;

// The game's current scene, as the effects look it up.
public static class CSC
{
    public static T FindOne<T>() where T : Object => Object.FindObjectOfType<T>();

    public static List<T> FindAll<T>() where T : Object => new(Object.FindObjectsOfType<T>());

    public static FirstPersonController Player => FindOne<FirstPersonController>();

    public static Vector3? PlayerPosition => Player?.transform.position;

    /// <summary>
    /// The player is there and the scene is a crime scene: it has the blood controller.
    /// </summary>
    public static bool InMission =>
        Player != null && MonoBehaviourSingleton<BloodSpreaderController>.Instance != null;
}

public static class MissionGuard
{
    /// <summary>
    /// Null at a crime scene, else the Retry that the effect answers.
    /// </summary>
    public static EffectResponse NeedMission(EffectRequest request) =>
        CSC.InMission ? null : EffectResponse.Retry(request.id, "The player isn't at a crime scene right now.");
}

public static class PlayerGuard
{
    /// <summary>
    /// Null and the player when there is one, else the Retry that the effect answers.
    /// </summary>
    public static EffectResponse NeedPlayer(EffectRequest request, out FirstPersonController player)
    {
        player = CSC.Player;
        return player != null ? null : EffectResponse.Retry(request.id, "The player isn't in the world right now.");
    }
}

public static class Blood
{
    /// <summary>
    /// A new list of the scene's stains that still show.
    /// </summary>
    public static List<BloodTaint> Remaining() => CSC.FindAll<BloodTaint>().FindAll(t => t.Intensity > 0f);
}
