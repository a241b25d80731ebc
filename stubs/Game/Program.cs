// Stand-in for the game: builds one crime scene of stand-in objects, creates the plugin as the mod
// loader would, sends it Awake, then runs frames (Update, OnGUI) with the real elapsed time until stopped.
using System.Diagnostics;
using System.Threading;
using CrowdControl;
using UnityEngine;

Scene.Build();
var mod = new CrowdControlMod();
mod.SendMessage("Awake");
var clock = Stopwatch.StartNew();
while (true)
{
    Thread.Sleep(16);
    Time.deltaTime = (float)clock.Elapsed.TotalSeconds;
    clock.Restart();
    mod.SendMessage("Update");
    mod.SendMessage("OnGUI");
}

public static class Scene
{
    public static readonly Vector3 SpawnPoint = new(0f, 1f, -20f);

    /// <summary>
    /// One crime scene: the player, the blood, and two or more of each thing the effects act on.
    /// </summary>
    public static void Build()
    {
        RenderSettings.fog = false;
        RenderSettings.fogMode = FogMode.Linear;
        RenderSettings.fogDensity = 0.01f;
        RenderSettings.fogColor = new Color(0.5f, 0.5f, 0.6f);

        new FirstPersonController().transform.position = new Vector3(2f, 0f, 3f);
        new BlinkEffect();
        new CleaningSenseController();
        var sound = new GeneralSoundManager();
        sound.Saved[SoundSlidersEnum.MasterVolume] = sound.Playing[SoundSlidersEnum.MasterVolume] = 0.8f;
        new OutOfBoundController { spawnPoint = SpawnPoint };
        new BloodSpreaderController();
        new PlayerBloodSpawner();
        new GarbageManager();

        for (int i = 0; i < 10; i++) new BloodTaint();
        for (int i = 0; i < 8; i++) new CollectableItem();
        for (int i = 0; i < 2; i++)
        {
            new Door();
            new ShortcutDoors();
            new LiquidContainer { WaterLevel = 6f };
            new PowerWasherStation { WaterLevel = 4f };
            new TrashSpawner();
            new VendingMachine();
            new BodyRagdollController();
            new GrabableItemController().Rb.position = new Vector3(2f + 3f * i, 1f, 0f);
        }
        new ShortcutDoors { IsLocked = true };
        // Loose items that a poltergeist leaves alone: one in hand, one kinematic, one far away.
        new GrabableItemController { IsHeld = true };
        new GrabableItemController().Rb.isKinematic = true;
        new GrabableItemController().Rb.position = new Vector3(30f, 0f, 3f);
    }
}
