using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ConnectorLib.JSON;
using Newtonsoft.Json;

namespace CrowdControl;

// The link to the Crowd Control app: the mod connects to the app, which sends each effect request as
// JSON ended by a NUL byte and takes each response back the same way.
public class NetworkClient
{
    private const int RETRY_MS = 3000;

    /// <summary>
    /// Where the app listens, as host:port; read when the client is made.
    /// </summary>
    public static string Address = "127.0.0.1:51337";

    private readonly CrowdControlMod m_mod;
    private readonly string m_host;
    private readonly int m_port;
    private readonly ConcurrentQueue<EffectRequest> m_requests = new();
    private volatile Stream m_stream;

    public NetworkClient(CrowdControlMod mod)
    {
        m_mod = mod;
        var parts = Address.Split(':');
        m_host = parts[0];
        m_port = int.Parse(parts[1]);
    }

    /// <summary>
    /// Connects on a thread of its own, which reads the requests and tries again every few seconds
    /// while the app isn't there.
    /// </summary>
    public void Start() => new Thread(Run) { IsBackground = true, Name = "Crowd Control" }.Start();

    public bool TryGetRequest(out EffectRequest request) => m_requests.TryDequeue(out request);

    /// <summary>
    /// Sends the response to the app; while the app isn't connected it is dropped.
    /// </summary>
    public void Send(EffectResponse response)
    {
        try
        {
            if (m_stream is { } stream) WriteMessage(stream, response);
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException) { }
    }

    private void Run()
    {
        while (true)
        {
            try
            {
                using var tcp = new TcpClient(m_host, m_port);
                m_stream = tcp.GetStream();
                m_mod.Logger.LogInfo($"Connected to the Crowd Control app at {m_host}:{m_port}.");
                while (ReadMessage<EffectRequest>(m_stream) is { } request)
                    m_requests.Enqueue(request);
                m_mod.Logger.LogInfo("The Crowd Control app closed the connection.");
            }
            catch (SocketException) { }
            catch (Exception e) { m_mod.Logger.LogError($"Crowd Control link: {e.Message}"); }
            m_stream = null;
            Thread.Sleep(RETRY_MS);
        }
    }

    /// <summary>
    /// Reads one NUL-ended JSON message; null when the stream ends.
    /// </summary>
    public static T ReadMessage<T>(Stream stream) where T : class
    {
        var bytes = new MemoryStream();
        int b;
        while ((b = stream.ReadByte()) > 0) bytes.WriteByte((byte)b);
        return b < 0 ? null : JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes.ToArray()));
    }

    public static void WriteMessage(Stream stream, object message)
    {
        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message) + "\0");
        stream.Write(bytes, 0, bytes.Length);
    }
}
