// Stand-in for the Crowd Control app: listens where the mod connects, waits for the game, sends each
// line typed on stdin as an effect request (ids count up) and prints each response as one line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ConnectorLib.JSON;
using Newtonsoft.Json;

const int PORT = 51337;
var listener = new TcpListener(IPAddress.Loopback, PORT);
listener.Start();
Console.WriteLine($"Waiting for the game on {IPAddress.Loopback}:{PORT}...");
using var game = listener.AcceptTcpClient();
var stream = game.GetStream();
Console.WriteLine("The game is connected: type an effect code a line.");

var codes = new ConcurrentDictionary<int, string>();
new Thread(() =>
{
    var bytes = new MemoryStream();
    int b;
    while ((b = stream.ReadByte()) >= 0)
    {
        if (b > 0)
        {
            bytes.WriteByte((byte)b);
            continue;
        }
        var response = JsonConvert.DeserializeObject<EffectResponse>(Encoding.UTF8.GetString(bytes.ToArray()));
        bytes.SetLength(0);
        Console.WriteLine($"{response.id} {codes.GetValueOrDefault(response.id)} {response.status} {response.message}");
    }
    Console.WriteLine("The game closed the connection.");
    Environment.Exit(0);
}) { IsBackground = true }.Start();

int id = 0;
while (Console.ReadLine() is { } line)
{
    var request = new EffectRequest { id = ++id, code = line.Trim() };
    codes[request.id] = request.code;
    var message = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request) + "\0");
    stream.Write(message, 0, message.Length);
}
