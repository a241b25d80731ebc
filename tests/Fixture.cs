using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ConnectorLib.JSON;
using CrowdControl;
using UnityEngine;
using Xunit;

// The scene and the effects' state are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host and the app: builds the host's crime scene, listens on a free loopback port, loads
/// the plugin pointed at it, and runs frames until the plugin answers.
/// </summary>
public sealed class Fixture : IDisposable
{
    private readonly TcpListener m_listener = new(IPAddress.Loopback, 0);
    private readonly TcpClient m_app;
    private readonly CrowdControlMod m_mod;
    private int m_id;

    public Fixture()
    {
        foreach (var obj in UnityEngine.Object.FindObjectsOfType<UnityEngine.Object>())
            UnityEngine.Object.Destroy(obj);
        Scene.Build();
        m_listener.Start();
        NetworkClient.Address = $"127.0.0.1:{((IPEndPoint)m_listener.LocalEndpoint).Port}";
        m_mod = new CrowdControlMod();
        m_mod.SendMessage("Awake");
        m_app = m_listener.AcceptTcpClient();
    }

    /// <summary>
    /// Sends the effect code and runs frames that take no time until its first answer.
    /// </summary>
    public EffectResponse Send(string code)
    {
        var request = new EffectRequest { id = ++m_id, code = code };
        NetworkClient.WriteMessage(m_app.GetStream(), request);
        var response = Next(0f);
        Assert.Equal(request.id, response.id);
        return response;
    }

    /// <summary>
    /// Runs frames of the given length until the next answer.
    /// </summary>
    public EffectResponse Next(float deltaTime)
    {
        var clock = Stopwatch.StartNew();
        while (m_app.Available == 0)
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "The plugin didn't answer.");
            Frame(deltaTime);
            Thread.Sleep(1);
        }
        return NetworkClient.ReadMessage<EffectResponse>(m_app.GetStream());
    }

    public void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        m_mod.SendMessage("Update");
    }

    public void Dispose()
    {
        m_app.Dispose();
        m_listener.Stop();
    }
}
