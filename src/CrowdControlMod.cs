using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace CrowdControl;

[BepInPlugin("crowdcontrol.mod", "Crowd Control", "1.0.0")]
public class CrowdControlMod : BaseUnityPlugin
{
    private const float MESSAGE_SECONDS = 4f;

    private string m_message;
    private float m_messageLeft;

    /// <summary>
    /// The frame's Time.deltaTime, for the effects' timers.
    /// </summary>
    public static float DeltaTime { get; private set; }

    public new ManualLogSource Logger => base.Logger;

    /// <summary>
    /// Puts the text on the game's screen for a few seconds.
    /// </summary>
    public void ShowGameUiMessage(string message)
    {
        m_message = message;
        m_messageLeft = MESSAGE_SECONDS;
    }

    private void Update()
    {
        DeltaTime = Time.deltaTime;
        m_messageLeft -= DeltaTime;
    }

    private void OnGUI()
    {
        if (m_messageLeft > 0f)
            GUI.Label(new Rect(20, 20, 600, 40), m_message);
    }
}
