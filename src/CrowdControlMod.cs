using System;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using ConnectorLib.JSON;
using CrowdControl.Delegates.Effects;
using UnityEngine;

namespace CrowdControl;

[BepInPlugin("crowdcontrol.mod", "Crowd Control", "1.0.0")]
public class CrowdControlMod : BaseUnityPlugin
{
    private const float MESSAGE_SECONDS = 4f;

    private readonly Dictionary<string, (Effect Effect, float Duration)> m_effects = new();
    // The timed effects that run now, by code: the request that started each and its seconds left.
    private readonly Dictionary<string, (EffectRequest Request, float Left)> m_running = new();
    private NetworkClient m_client;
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

    private void Awake()
    {
        m_client = new NetworkClient(this);
        foreach (var type in GetType().Assembly.GetTypes())
            if (type.GetCustomAttribute<EffectAttribute>() is { } effect)
                m_effects[effect.Code] = ((Effect)Activator.CreateInstance(type, this, m_client), effect.Duration);
        Logger.LogInfo($"Loaded {m_effects.Count} effects.");
        m_client.Start();
    }

    // Ticks the timed effects and answers the app's requests, on the game's main thread.
    private void Update()
    {
        DeltaTime = Time.deltaTime;
        m_messageLeft -= DeltaTime;
        foreach (var code in new List<string>(m_running.Keys))
        {
            var (request, left) = m_running[code];
            var effect = m_effects[code].Effect;
            left -= DeltaTime;
            // A run ends when its time is up or as soon as a Tick answers.
            if (effect.Tick(request) == null && left > 0f)
            {
                m_running[code] = (request, left);
                continue;
            }
            m_running.Remove(code);
            m_client.Send(effect.Stop(request));
        }
        while (m_client.TryGetRequest(out var request))
            m_client.Send(Answer(request));
    }

    private EffectResponse Answer(EffectRequest request)
    {
        if (!m_effects.TryGetValue(request.code, out var entry))
            return EffectResponse.Failure(request.id, "Unknown effect");
        // An effect's fields hold one run, so a second start would lose what the first must restore.
        if (m_running.ContainsKey(request.code))
            return EffectResponse.Retry(request.id, "That effect is already running.");
        EffectResponse response;
        try
        {
            response = entry.Effect.Start(request);
        }
        catch (Exception e)
        {
            Logger.LogError($"[{request.code}] {e}");
            return EffectResponse.Failure(request.id, e.Message);
        }
        if (response.status == EffectStatus.Success && entry.Duration > 0f)
            m_running[request.code] = (request, entry.Duration);
        return response;
    }

    private void OnGUI()
    {
        if (m_messageLeft > 0f)
            GUI.Label(new Rect(20, 20, 600, 40), m_message);
    }
}
