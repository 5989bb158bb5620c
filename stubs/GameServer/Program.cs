// Part of the stand-in of the game server: TCP listeners on loopback, one thread per client, pushes, console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

// One connected client.
class Conn
{
    public const int Gap = 150; // ms between a push and any other frame (the client parses a trailing half frame)
    public Socket S;
    public ushort Key;
    public Account Acc;
    public string Room, PvpInfo; // pvp seat
    public Conn Opp;             // matched opponent
    public volatile bool Busy;
    public readonly Queue<string> Pushes = new Queue<string>();
    readonly object wl = new object();
    DateTime last = DateTime.MinValue;
    bool lastPush;

    public int TagKey => Key ^ Program.ServerChunk;
    public double SinceLast => (DateTime.Now - last).TotalMilliseconds;

    public void Write(string frame, bool push)
    {
        lock (wl)
        {
            if (push || lastPush)
            {
                int wait = Gap - (int)SinceLast;
                if (wait > 0) Thread.Sleep(wait);
            }
            Program.Log("< " + frame);
            try { S.Send(Encoding.UTF8.GetBytes(frame + "\0")); } catch { }
            last = DateTime.Now; lastPush = push;
        }
    }

    public void Push(string frame) { lock (Pushes) Pushes.Enqueue(frame); }
}

static class Program
{
    public static int ServerChunk;
    public static readonly List<Conn> Conns = new List<Conn>();
    static readonly object logLock = new object();
    static readonly Random rnd = new Random();

    public static void Log(string line) { lock (logLock) Console.WriteLine(Proto.OneLine(line)); }

    // args: an optional data file to seed from instead of data.json beside the program.
    static int Main(string[] args)
    {
        string dir = AppContext.BaseDirectory;
        var bs = JObject.Parse(File.ReadAllText(Path.Combine(dir, "BuildSettings.json")));
        int port = (int)bs["ServerPort"];
        ServerChunk = (int)bs["ServerChunk"];
        State.Load(args.Length > 0 ? args[0] : Path.Combine(dir, "data.json"));
        if (State.D["web"] != null) WebHost.Start((string)State.D["web"], Path.Combine(dir, "www"));

        int ok = 0;
        foreach (var ip in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
        {
            try
            {
                var l = new TcpListener(ip, port);
                l.Start();
                new Thread(() => Accept(l)) { IsBackground = true }.Start();
                ok++;
            }
            catch (Exception e) { Console.Error.WriteLine("listen " + ip + ": " + e.Message); if (ip.Equals(IPAddress.Loopback)) return 1; }
        }
        new Thread(PushLoop) { IsBackground = true }.Start();
        Console.WriteLine("listening on " + port);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit") return 0;
            if (line.StartsWith("alert "))
                lock (Conns) foreach (var c in Conns) c.Push("ALERT|" + Proto.Q(line.Substring(6)));
        }
        Thread.Sleep(Timeout.Infinite); // stdin closed: keep serving
        return 0;
    }

    static void Accept(TcpListener l)
    {
        while (true)
        {
            var s = l.AcceptSocket();
            new Thread(() => Serve(s)) { IsBackground = true }.Start();
        }
    }

    static void Serve(Socket s)
    {
        var c = new Conn { S = s };
        lock (rnd) c.Key = (ushort)rnd.Next(10, 65536);
        lock (Conns) Conns.Add(c);
        c.Write("CHUNK|" + c.Key, false);
        var buf = new byte[4096];
        var acc = new List<byte>();
        try
        {
            while (true)
            {
                int n = s.Receive(buf);
                if (n <= 0) break;
                for (int i = 0; i < n; i++)
                {
                    if (buf[i] != 0) { acc.Add(buf[i]); continue; }
                    string frame = Encoding.UTF8.GetString(acc.ToArray());
                    acc.Clear();
                    if (frame.Length == 0) continue;
                    Log("> " + frame);
                    if (frame == "me") continue;          // heartbeat: no reply
                    if (frame == "exit") goto done;
                    c.Busy = true;
                    string reply = Handlers.Handle(c, frame);
                    c.Write(reply, false);
                    c.Busy = false;
                }
            }
        }
        catch (Exception) { }
    done:
        lock (Conns) Conns.Remove(c);
        Handlers.Gone(c);
        try { s.Shutdown(SocketShutdown.Both); } catch { }
        s.Close();
    }

    // Sends queued pushes when no reply is due and the last frame is not too recent.
    static void PushLoop()
    {
        while (true)
        {
            Thread.Sleep(20);
            Conn[] all;
            lock (Conns) all = Conns.ToArray();
            foreach (var c in all)
            {
                string p = null;
                lock (c.Pushes) if (!c.Busy && c.Pushes.Count > 0 && c.SinceLast >= Conn.Gap) p = c.Pushes.Dequeue();
                if (p != null) c.Write(p, true);
            }
        }
    }
}
