// Part of the stand-in of the game server: rankings, offerwall and the pvp rooms.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

static partial class Handlers
{
    // ---- rankings ----
    static JToken Ranking(string type) => State.D["rankings"][type] ?? throw new Err(Msg.ReqInvalidVal);

    // rank_msg||type -> N|{cond|A|rewards}xN|end (yyyy-MM-dd-HH, UTC; "week" = next Monday 00 UTC)
    static string RankMsg(string type)
    {
        var r = Ranking(type);
        var rules = (JArray)r["rules"];
        string end = (string)r["end"] ?? "";
        if (end == "week")
        {
            var d = DateTime.UtcNow.Date;
            int add = ((int)DayOfWeek.Monday - (int)d.DayOfWeek + 7) % 7;
            end = d.AddDays(add == 0 ? 7 : add).ToString("yyyy-MM-dd-HH");
        }
        return rules.Count + string.Concat(rules.Select(x => "|" + Proto.Q((string)x["cond"]) + "|" + x["a"] + "|" + x["reward"])) + "|" + end;
    }

    // rank_my||type|start|len -> myRank:myPoint|total|n|{nick|point}xn ; scores are the private value named by the type
    static string RankMy(Account me, string type, int start, int len)
    {
        var rows = Ranking(type)["rows"].Select(x => (nick: (string)x["nick"], point: (int)x["point"], acc: (Account)null)).ToList();
        foreach (var o in State.Accounts.Values)
            if (!o.Deleted && (o == me || o.Values.ContainsKey(type)))
                rows.Add((o.Nick, int.TryParse(o.Values.GetValueOrDefault(type), out int p) ? p : 0, o));
        rows = rows.OrderByDescending(x => x.point).ThenBy(x => x.acc == null ? 0 : 1).ToList();
        int myRank = rows.FindIndex(x => x.acc == me) + 1;
        var page = rows.Skip(Math.Max(0, start)).Take(Math.Max(0, len)).ToList();
        return myRank + ":" + rows[myRank - 1].point + "|" + rows.Count + "|" + page.Count + string.Concat(page.Select(x => "|" + Proto.Q(x.nick) + "|" + x.point));
    }

    // ---- offerwall||ver -> ver|v ; offerwall||list|store -> list|N|{name|id|store|icon|text}xN ----
    static string Offerwall(List<string> a)
    {
        var ow = State.D["offerwall"];
        if (A(a, 0) == "ver") return "ver|" + ow["ver"];
        if (A(a, 0) != "list") throw new Err(Msg.TypeNotFound);
        string store = A(a, 1);
        var rows = ow["list"].Where(r => store.Length == 0 || string.IsNullOrEmpty((string)r["store"]) || (string)r["store"] == store).ToList();
        return "list|" + rows.Count + string.Concat(rows.Select(r => "|" + string.Join("|", new[] { "name", "id", "store", "icon", "text" }.Select(k => Proto.Q((string)r[k])))));
    }

    // ---- pvp ----
    static int PvpScore(Account acc) =>
        int.TryParse(acc.Values.GetValueOrDefault("pvp_score"), out int s) ? s : (int)State.D["pvp"]["start_score"];

    static string Pvp(Conn c, List<string> a)
    {
        switch (A(a, 0))
        {
            case "rooms": return "rooms|" + string.Join(",", State.D["pvp"]["rooms"].Select(x => (string)x));
            case "in":
                {
                    var me = Me(c);
                    if (c.Room != null) return "in|already|" + PvpScore(me);
                    if (!State.D["pvp"]["rooms"].Any(x => (string)x == A(a, 1))) return "in|fail";
                    c.PvpInfo = Safe(A(a, 2)); c.Room = A(a, 1);
                    Conn o;
                    lock (Program.Conns) o = Program.Conns.FirstOrDefault(x => x != c && x.Room == c.Room && x.Opp == null && x.Acc != null && x.Acc != me);
                    if (o != null)
                    {
                        c.Opp = o; o.Opp = c;
                        o.Push(MatchPush(c)); c.Push(MatchPush(o));
                    }
                    return "in|ok|" + PvpScore(me);
                }
            case "out": Gone(c); return "out|ok";
            case "msg":
                if (c.Opp == null) return "msg|fail";
                a.ForEach(x => Safe(x));
                c.Opp.Push("PVP_M|" + string.Join("|", a.Select(Proto.Q)));
                return "msg|ok";
            case "end": return PvpEnd(c, A(a, 1).ToLowerInvariant());
        }
        throw new Err(Msg.TypeNotFound);
    }

    static string MatchPush(Conn x) =>
        "PVP_M|msg|match|" + x.Acc.Uid + "|" + PvpScore(x.Acc) + "|" + Proto.Q(x.Acc.Nick) + "|" + Proto.Q(x.PvpInfo);

    // pvp||end|win|lost|draw|cancel -> end|ok, then result pushes to both players
    static string PvpEnd(Conn c, string r)
    {
        var o = c.Opp;
        if (o == null) return "end|fail";
        int w = (int)State.D["pvp"]["win_points"], d = r == "win" ? w : r == "lost" || r == "lose" ? -w : 0;
        if (r == "win" || r == "lost" || r == "lose" || r == "draw")
        {
            int me = PvpScore(c.Acc) + d, op = PvpScore(o.Acc) - d;
            c.Acc.Values["pvp_score"] = me.ToString(); o.Acc.Values["pvp_score"] = op.ToString();
            string mine = d > 0 ? "win" : d < 0 ? "lost" : "draw", theirs = d > 0 ? "lost" : d < 0 ? "win" : "draw";
            c.Push("PVP_M|msg|result|" + mine + "|" + me + "," + op);
            o.Push("PVP_M|msg|result|" + theirs + "|" + op + "," + me);
        }
        else { c.Push("PVP_M|msg|result|cancel"); o.Push("PVP_M|msg|result|cancel"); }
        c.Opp = o.Opp = null; c.Room = o.Room = null;
        return "end|ok";
    }

    // Leaves the pvp room (logout, out, disconnect); a matched opponent gets a cancel.
    public static void Gone(Conn c)
    {
        lock (State.L)
        {
            if (c.Opp != null) { c.Opp.Push("PVP_M|msg|result|cancel"); c.Opp.Opp = null; c.Opp.Room = null; }
            c.Opp = null; c.Room = null;
        }
    }
}
