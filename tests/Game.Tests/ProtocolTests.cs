using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

// The protocol rules the online jobs rest on: the server stand-in through a raw TCP client, the client (NetSocket/Net_ST in
// the player) through a scripted listener on the game's port.
public class ProtocolTests
{
    static readonly JsonNode Settings = JsonNode.Parse(File.ReadAllText(Path.Combine(Root(), "src", "Assets", "Resources", "Settings", "BuildSettings.json")));
    static readonly int Port = (int)Settings["ServerPort"], ServerChunk = (int)Settings["ServerChunk"];

    static string Root()
    {
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(d.FullName, "Game.sln"))) d = d.Parent;
        return d.FullName;
    }

    // The tag both sides put on a frame's body (NetSocket.Chunk8), key = chunk key ^ ServerChunk.
    static int Chunk8(string text, int key)
    {
        var b = Encoding.UTF8.GetBytes(text);
        if (b.Length == 0) return 0;
        int hash = key, shift = hash;
        for (int i = b.Length - 1; i >= 0; i--) hash ^= b[i] << (shift += b[i]) % 9;
        return ((hash << 1) & 0xFFFF) ^ ((hash >> 1) & 0xFFFF);
    }

    static void Write(Socket s, string frames) { s.Send(Encoding.UTF8.GetBytes(frames + "\0")); }

    // One frame; "" when the peer closed, null when nothing came in time.
    static string Read(Socket s, double seconds)
    {
        var bytes = new List<byte>();
        var one = new byte[1];
        for (var until = DateTime.Now.AddSeconds(seconds); ;)
        {
            int left = (int)(until - DateTime.Now).TotalMilliseconds;
            if (left <= 0 || !s.Poll(left * 1000, SelectMode.SelectRead)) return null;
            if (s.Receive(one) == 0) return "";
            if (one[0] == 0) return Encoding.UTF8.GetString(bytes.ToArray());
            bytes.Add(one[0]);
        }
    }

    static Socket Accept(TcpListener l, double seconds)
    {
        var t = l.AcceptSocketAsync();
        Assert.True(t.Wait(TimeSpan.FromSeconds(seconds)), "the client did not connect");
        return t.Result;
    }

    [Fact]
    public void Server_tags_its_replies_answers_each_request_once_in_order_and_refuses_a_bad_tag()
    {
        using var server = Proc.Server();
        using var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        s.Connect(IPAddress.Loopback, Port);
        var chunk = Read(s, 5);
        Assert.StartsWith("CHUNK|", chunk);
        int key = int.Parse(chunk.Substring(6)) ^ ServerChunk;

        // In one write: a request, the same with a wrong tag, a heartbeat, a request that needs a login.
        Write(s, "ge_pu|" + Chunk8("ver_and", key) + "|ver_and\0ge_pu|" + (Chunk8("ver_and", key) ^ 1) + "|ver_and\0me\0se|" + Chunk8("nick|x", key) + "|nick|x");
        Assert.Equal("ge_pu|" + Chunk8("ver_and|1", key) + "|ver_and|1", Read(s, 5));
        Assert.Equal("MSG|3", Read(s, 5));
        Assert.Equal("MSG|900", Read(s, 5));
        Assert.Null(Read(s, 1));
    }

    [Fact]
    public void Client_tags_with_a_one_digit_key_waits_for_each_reply_and_drops_a_reply_with_a_bad_tag()
    {
        using var player = Proc.Player(Proc.NewHome(), "en_US.UTF-8");
        var l = new TcpListener(IPAddress.Loopback, Port);
        l.Start();
        try
        {
            using var c = Accept(l, 30);
            Write(c, "CHUNK|5");
            int key = 5 ^ ServerChunk;
            Assert.Equal("ge_pu|" + Chunk8("ver_and", key) + "|ver_and", Read(c, 15));
            Assert.Null(Read(c, 1));   // skeleton_json waits for this reply
            Write(c, "ge_pu|" + (Chunk8("ver_and|1", key) ^ 1) + "|ver_and|1");
            player.WaitOutput("[Toast] Server not found", 5);   // the version check got an error, not the version
        }
        finally { l.Stop(); }
    }

    [Fact]
    public void Client_reads_a_reply_cut_in_two_after_a_heartbeat_once_when_whole()
    {
        using var player = Proc.Player(Proc.NewHome(), "en_US.UTF-8");
        var l = new TcpListener(IPAddress.Loopback, Port);
        l.Start();
        try
        {
            using var c = Accept(l, 30);
            Write(c, "CHUNK|5");
            Assert.EndsWith("|ver_and", Read(c, 15));
            string frame = "ge_pu|" + Chunk8("ver_and|1", 5 ^ ServerChunk) + "|ver_and|1";
            c.Send(Encoding.UTF8.GetBytes("!\0" + frame.Substring(0, 12)));
            System.Threading.Thread.Sleep(500);
            Write(c, frame.Substring(12));
            Assert.EndsWith("|skeleton_json", Read(c, 5));
            Assert.Null(Read(c, 1));   // which waits for its reply:
            Assert.DoesNotContain("Server not found", player.Output);   // the version was read
        }
        finally { l.Stop(); }
    }

    [Fact]
    public void Parser_reads_a_quoted_token_at_the_end_then_empty_ones()
    {
        var p = new MSG_paser("ok|`a|b`");
        Assert.Equal(new[] { "ok", "a|b", "", "" }, new[] { p.NextToken(), p.NextToken(), p.NextToken(), p.NextToken() });
    }

    [Fact]
    public void Client_keeps_its_connection_after_MSG_and_reconnects_after_ERR()
    {
        foreach (var reply in new[] { "MSG|17", "ERR|17" })
        {
            using var player = Proc.Player(Proc.NewHome(), "en_US.UTF-8");
            var l = new TcpListener(IPAddress.Loopback, Port);
            l.Start();
            try
            {
                using var c = Accept(l, 30);
                Write(c, "CHUNK|1234");
                Assert.EndsWith("|ver_and", Read(c, 15));
                Write(c, reply);
                player.WaitOutput("[Toast] Server not found", 5);
                if (reply.StartsWith("MSG"))
                {
                    Assert.EndsWith("|skeleton_json", Read(c, 5));   // the next request on the same connection
                    Assert.Null(Read(c, 2));   // still open,
                    Assert.False(l.Pending());  // no second connection
                }
                else
                {
                    Assert.Equal("", Read(c, 5));   // closed by the client
                    Accept(l, 10).Dispose();
                }
            }
            finally { l.Stop(); }
        }
    }
}
