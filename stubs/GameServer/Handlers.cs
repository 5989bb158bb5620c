// Part of the stand-in of the game server: request dispatch, accounts, private and public values.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// MSG|n numbers (the client shows MSG_TYPE 1000+n).
static class Msg
{
    public const int BadChunk = 3, RegistSocialId = 70, ExistId = 72, ExistNick = 73, NotFoundId = 40, WrongPass = 44,
        SmallGem = 83, SmallGold = 84, SmallHeart = 85, SmallHeart2 = 86, NotNum = 102, LongNick = 112, LoginFirst = 900,
        TypeNotFound = 13, Fail = 17, ReqInvalidVal = 18, AlreadyUseVal = 32;
}

class Err : Exception { public readonly int N; public Err(int n) { N = n; } }

static partial class Handlers
{
    static string A(List<string> a, int i) => i < a.Count ? a[i] : "";

    static int Int(string s) => int.TryParse(s, out int v) ? v : throw new Err(Msg.NotNum);

    // Stored text must never hold a push marker: the client takes any frame containing one for a push.
    static string Safe(string v) => v.Contains("ALERT|") || v.Contains("PVP_M|") ? throw new Err(Msg.ReqInvalidVal) : v;

    static Account Me(Conn c) => c.Acc != null && !c.Acc.Deleted ? c.Acc : throw new Err(Msg.LoginFirst);

    // One request frame -> one reply frame.
    public static string Handle(Conn c, string frame)
    {
        int b1 = frame.IndexOf('|'), b2 = b1 < 0 ? -1 : frame.IndexOf('|', b1 + 1);
        string cmd, rest;
        if (b1 > 0 && b2 > 0)
        {
            cmd = frame.Substring(0, b1);
            rest = frame.Substring(b2 + 1);
            if (!ushort.TryParse(frame.Substring(b1 + 1, b2 - b1 - 1), out ushort tag) || tag != Proto.Chunk8(rest, c.TagKey))
                return "MSG|" + Msg.BadChunk;
        }
        else { cmd = b1 < 0 ? frame : frame.Substring(0, b1); rest = b1 < 0 ? "" : frame.Substring(b1 + 1); }
        var a = Proto.Fields(rest);
        try
        {
            string body;
            lock (State.L) body = Do(c, cmd, a);
            return cmd + "|" + Proto.Chunk8(body, c.TagKey) + "|" + body;
        }
        catch (Err e) { return "MSG|" + e.N; }
        catch (Exception e) { Console.Error.WriteLine(e); return "MSG|" + Msg.Fail; }
    }

    static string Do(Conn c, string cmd, List<string> a)
    {
        switch (cmd)
        {
            case "ge_pu": return PublicValue(a);
            case "jo": return Join(a);
            case "login": return Login(c, a);
            case "login_s": return DoLogin(c, State.FindSocial(A(a, 0), A(a, 1)) ?? throw new Err(Msg.NotFoundId), A(a, 3));
            case "li": return Link(Me(c), a);
            case "logout": Gone(c); c.Acc = null; return "ok";
            case "KILL_ME": return Kill(c, Me(c), A(a, 0));
            case "ge": return string.Join("|", a.Select(k => Proto.Q(Get(Me(c), k))));
            case "se": return Set(Me(c), a);
            case "ad": return Add(Me(c), A(a, 0), Int(A(a, 1)));
            case "log_add": return Count(A(a, 0), Int(A(a, 1)));
            case "pay_ad": return Count(A(a, 0) + "|" + A(a, 1), Int(A(a, 2)));
            case "pay": return Pay(Me(c), a);
            case "pay_find": return PayFind(Me(c), a);
            case "inven": return Inven(Me(c), a);
            case "pakage": return Pakage(Me(c), a);
            case "m_l": return MailList(Me(c), Int(A(a, 0)), Int(A(a, 1)));
            case "m_g": return MailGet(Me(c), A(a, 0));
            case "m_r": return MailReceive(Me(c), a);
            case "m_d": { var me = Me(c); me.Mails.RemoveAll(m => a.Contains(m.Id.ToString())); return "ok"; }
            case "m_s_admin": return MailAdmin(Me(c), a);
            case "coupon": return Coupon(Me(c), A(a, 0));
            case "rank_msg": return RankMsg(A(a, 0));
            case "rank_my": return RankMy(Me(c), A(a, 0), Int(A(a, 1)), Int(A(a, 2)));
            case "gacha_msg": return GachaMsg(A(a, 0));
            case "gacha": return Gacha(Me(c), A(a, 0));
            case "offerwall": return Offerwall(a);
            case "pvp": return Pvp(c, a);
            default: throw new Err(Msg.TypeNotFound);
        }
    }

    // ---- public values ----
    static string PublicValue(List<string> a)
    {
        var pub = (JObject)State.D["public"];
        string name = A(a, 0);
        switch (name)
        {
            case "my_name": return "my_name|" + State.NewName();
            case "login_goods":
                {
                    var days = (JArray)pub["login_goods"];
                    return "login_goods|" + days.Count + string.Concat(days.Select((d, i) => "|Lo" + (i + 1) + "|" + d["item"] + ":" + d["count"]));
                }
            case "event_urls":
                {
                    var list = pub["event_urls"]?[A(a, 1)] as JArray ?? throw new Err(Msg.ReqInvalidVal);
                    return "event_urls|" + list.Count + string.Concat(list.Select(r => "|" + Proto.Q((string)r["title"]) + "|" + Proto.Q((string)r["img"]) + "|" + Proto.Q((string)r["link"])));
                }
        }
        var v = pub[name];
        if (v == null || name.Length == 0) throw new Err(Msg.ReqInvalidVal);
        return name + "|" + Proto.Q(v is JValue ? v.ToString() : v.ToString(Formatting.None));
    }

    // ---- accounts ----
    // jo||id|passHash|socialType|socialId|q|a|ms|store|referrer
    static string Join(List<string> a)
    {
        string id = A(a, 0), stype = A(a, 2), sid = A(a, 3);
        if (id.Length == 0) throw new Err(Msg.ReqInvalidVal);
        if (State.Accounts.ContainsKey(id)) throw new Err(Msg.ExistId);
        if (stype.Length > 0 && State.FindSocial(stype, sid) != null) throw new Err(Msg.RegistSocialId);
        var acc = State.NewAccount(id);
        acc.PassHash = A(a, 1); acc.Store = A(a, 7);
        if (stype.Length > 0) acc.Social[stype] = sid;
        return acc.Uid;
    }

    // login||uid|passHash|lang|apkType|ver (or ...|apkType|q for the automatic re-login)
    static string Login(Conn c, List<string> a)
    {
        if (!State.Accounts.TryGetValue(A(a, 0), out var acc) || acc.Deleted) throw new Err(Msg.NotFoundId);
        if (acc.PassHash != A(a, 1)) throw new Err(Msg.WrongPass);
        return DoLogin(c, acc, A(a, 2));
    }

    // Body: uid|lang|store|socialTypes|nick|joined|gem|gold|heart6|loginRewardDays|pvpScore|newMails
    static string DoLogin(Conn c, Account acc, string lang)
    {
        if (c.Acc != acc) Gone(c);
        c.Acc = acc;
        if (lang.Length > 0) acc.Lang = lang;
        Attendance(acc);
        return string.Join("|", acc.Uid, Proto.Q(acc.Lang), Proto.Q(acc.Store), Proto.Q(string.Join(",", acc.Social.Keys)), Proto.Q(acc.Nick),
            acc.Joined, acc.Gem, acc.Gold, State.Heart6(acc), Get(acc, "login_reward"), PvpScore(acc), acc.Mails.Count(m => m.IsNew));
    }

    // First login of a day grants the next login_goods day (login_reward = days taken).
    static void Attendance(Account acc)
    {
        if (acc.RewardDay == State.Today()) return;
        var days = (JArray)State.D["public"]["login_goods"];
        if (days.Count == 0) return;
        int taken = int.TryParse(Get(acc, "login_reward"), out int t) ? t : 0;
        if (taken >= days.Count) taken = 0;
        var goods = new List<(string, int)> { (State.MoneyKey((string)days[taken]["item"]) ?? (string)days[taken]["item"], (int)days[taken]["count"]) };
        if (!State.Fits(acc, goods)) return;
        State.Grant(acc, goods);
        acc.RewardDay = State.Today();
        acc.Values["login_reward"] = (taken + 1).ToString();
    }

    // li||type|id[|del]
    static string Link(Account acc, List<string> a)
    {
        string type = A(a, 0), id = A(a, 1);
        if (type.Length == 0 || id.Length == 0) throw new Err(Msg.ReqInvalidVal);
        if (A(a, 2) == "del")
        {
            if (acc.Social.TryGetValue(type, out var s) && s == id) acc.Social.Remove(type);
            return "ok";
        }
        var owner = State.FindSocial(type, id);
        if (owner != null && owner != acc) throw new Err(Msg.AlreadyUseVal);
        acc.Social[type] = id;
        return "ok";
    }

    // KILL_ME||reason
    static string Kill(Conn c, Account acc, string reason)
    {
        if (reason.Trim().Length == 0) throw new Err(Msg.ReqInvalidVal);
        acc.Deleted = true;
        acc.Social.Clear();
        Gone(c);
        lock (Program.Conns) foreach (var o in Program.Conns) if (o.Acc == acc) o.Acc = null;
        return "ok";
    }

    // ---- private values ----
    static string Get(Account acc, string k)
    {
        if (k == "nick") return acc.Nick;
        var mk = State.MoneyKey(k);
        if (mk != null && k.Length > 1) return State.GetMoney(acc, mk).ToString();
        return acc.Values.TryGetValue(k, out var v) ? v : "";
    }

    // se||k|v[|k|v...]
    static string Set(Account acc, List<string> a)
    {
        for (int i = 0; i < a.Count; i += 2)
        {
            string k = a[i], v = Safe(A(a, i + 1));
            if (k.Length == 0) continue;
            var mk = State.MoneyKey(k);
            if (k == "nick")
            {
                v = v.Trim();
                if (v.Length == 0) throw new Err(Msg.ReqInvalidVal);
                if (v.Length > 12) throw new Err(Msg.LongNick);
                if (State.Accounts.Values.Any(o => o != acc && !o.Deleted && o.Nick == v)) throw new Err(Msg.ExistNick);
                acc.Nick = v;
            }
            else if (mk != null && k.Length > 1) State.SetMoney(acc, mk, Int(v.Split(':')[0]));
            else acc.Values[k] = v;
        }
        return "ok";
    }

    // ad||key|n : adds n; money may not go below 0.
    static string Add(Account acc, string k, int n)
    {
        var mk = State.MoneyKey(k);
        if (mk != null && k.Length > 1)
        {
            int v = State.GetMoney(acc, mk) + n;
            if (v < 0) throw new Err(mk switch { "gem" => Msg.SmallGem, "gold" => Msg.SmallGold, "heart" => Msg.SmallHeart, _ => Msg.SmallHeart2 });
            State.SetMoney(acc, mk, v);
            return v.ToString();
        }
        if (k.Length == 0) throw new Err(Msg.ReqInvalidVal);
        acc.Values.TryGetValue(k, out var old);
        int nv = (string.IsNullOrEmpty(old) ? 0 : Int(old)) + n;
        acc.Values[k] = nv.ToString();
        return acc.Values[k];
    }

    // log_add / pay_ad counters
    static string Count(string key, int n)
    {
        State.Counters.TryGetValue(key, out int v);
        State.Counters[key] = v + n;
        return (v + n).ToString();
    }

    // pay||productKey|price|signature|json|orderId|payType -> ok for a product the shop sells ("products": key -> the goods it
    // gives, credited once per order); anything else is refused.
    static string Pay(Account acc, List<string> a)
    {
        string key = A(a, 0), order = A(a, 4);
        if (key.Length == 0 || order.Length == 0) throw new Err(Msg.ReqInvalidVal);
        string goods = (string)State.D["products"]?[key] ?? throw new Err(Msg.ReqInvalidVal);
        if (!acc.Receipts.ContainsKey(order)) State.Grant(acc, State.Goods(goods));
        acc.Receipts[order] = key;
        return "ok";
    }

    // pay_find||key[|key...] -> key:orderId|... for the receipts found (empty if none)
    static string PayFind(Account acc, List<string> a) =>
        string.Join("|", acc.Receipts.Where(r => a.Contains(r.Value)).Select(r => Proto.Q(r.Value + ":" + r.Key)));
}
