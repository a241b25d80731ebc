using System;
using System.Collections.Generic;

namespace CrowdControl.Delegates.Effects;

// The restores of running effects, each under its effect's key until the effect completes it.
public static class EffectCleanup
{
    private static readonly Dictionary<string, Action> s_restores = new();

    public static void Register(string key, Action restore) => s_restores[key] = restore;

    /// <summary>
    /// Runs the restore registered under the key and forgets it; nothing happens for an unknown key.
    /// </summary>
    public static void Complete(string key)
    {
        if (s_restores.Remove(key, out var restore))
            restore();
    }
}
