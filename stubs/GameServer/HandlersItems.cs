// Part of the stand-in of the game server: inventory, shop packages, gacha, mail and coupons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

static partial class Handlers
{
    static readonly Random rnd = new Random();
    static readonly string[] Cur = { "gem", "gold", "heart" };

    // First non-zero of buy_gem/buy_gold/buy_heart, as the shop shows it.
    static (string cur, int n) Price(JToken p)
    {
        foreach (var k in Cur) if ((int?)p["buy_" + k] > 0) return (k, (int)p["buy_" + k]);
        return ("gem", 0);
    }

    // ---- inven||db|ver, now, money, buy|id:n, sell|id:n ----
    static string Inven(Account acc, List<string> a)
    {
        switch (A(a, 0))
        {
            case "db":
                {
                    string ver = (string)State.D["price_db"]["ver"];
                    string json = A(a, 1) == ver ? "" : State.D["price_db"]["rows"].ToString(Formatting.None);
                    return "db|" + Proto.Q(json) + "|" + ver;
                }
            case "now": return "now|" + State.Money(acc, true);
            case "money": return "money|" + State.Money(acc, false);
            case "buy": return Buy(acc, A(a, 1));
            case "sell": return Sell(acc, A(a, 1));
        }
        throw new Err(Msg.TypeNotFound);
    }

    static List<(int id, int n)> Pairs(string s) => s.Split(',', StringSplitOptions.RemoveEmptyEntries)
        .Select(x => x.Split(':')).Select(p => (int.TryParse(p[0], out int id) ? id : -1, p.Length > 1 && int.TryParse(p[1], out int n) ? n : 0)).ToList();

    // buy|ok|money+inv, or buy|<reason>: fail (not for sale), gem/gold/heart (too little), space (inventory full)
    static string Buy(Account acc, string list)
    {
        var cost = new Dictionary<string, int>();
        var goods = new List<(string, int)>();
        foreach (var (id, n) in Pairs(list))
        {
            if (n <= 0 || !State.Prices.TryGetValue(id, out var p) || !(bool)p["is_buy"]) return "buy|fail";
            var (cur, price) = Price(p);
            cost[cur] = cost.GetValueOrDefault(cur) + price * n;
            goods.Add((State.MoneyKey(id.ToString()) ?? id.ToString(), n));
        }
        if (goods.Count == 0) return "buy|fail";
        foreach (var c in cost) if (State.GetMoney(acc, c.Key) < c.Value) return "buy|" + c.Key;
        if (!State.Fits(acc, goods)) return "buy|space";
        foreach (var c in cost) State.SetMoney(acc, c.Key, State.GetMoney(acc, c.Key) - c.Value);
        State.Grant(acc, goods);
        return "buy|ok|" + State.Money(acc, true);
    }

    // sell|ok|money+inv, or sell|fail
    static string Sell(Account acc, string list)
    {
        var pairs = Pairs(list);
        if (pairs.Count == 0) return "sell|fail";
        foreach (var (id, n) in pairs)
            if (n <= 0 || !State.Prices.TryGetValue(id, out var p) || !(bool)p["is_sell"] || acc.Items.GetValueOrDefault(id) < n) return "sell|fail";
        foreach (var (id, n) in pairs)
        {
            var p = State.Prices[id];
            foreach (var k in Cur) State.SetMoney(acc, k, State.GetMoney(acc, k) + (int)p["sell_" + k] * n);
            State.Grant(acc, new[] { (id.ToString(), -n) });
        }
        return "sell|ok|" + State.Money(acc, true);
    }

    // ---- pakage||db, pakage||buy|pid ----
    static string Pakage(Account acc, List<string> a)
    {
        var all = (JArray)State.D["packages"];
        if (A(a, 0) == "db") return "db|" + Proto.Q(all.ToString(Formatting.None));
        if (A(a, 0) != "buy") throw new Err(Msg.TypeNotFound);
        var pk = all.FirstOrDefault(p => (string)p["pid"] == A(a, 1));
        if (pk == null) return "buy|fail";
        if (DateTime.TryParseExact((string)pk["date_limite"], "yyyy-MM-dd[HH]", CultureInfo.InvariantCulture, DateTimeStyles.None, out var end) && end < DateTime.Now)
            return "buy|fail";
        var (cur, price) = Price(pk);
        var goods = State.Goods((string)pk["data"]);
        if (State.GetMoney(acc, cur) < price || !State.Fits(acc, goods)) return "buy|fail";
        State.SetMoney(acc, cur, State.GetMoney(acc, cur) - price);
        State.Grant(acc, goods);
        return "buy|ok|" + State.Money(acc, true);
    }

    // ---- gacha_msg||type -> N|{items|weight}xN ; gacha||type -> result text ----
    static JToken GachaTable(string type) => State.D["gacha"][type] ?? throw new Err(Msg.ReqInvalidVal);

    static string GachaMsg(string type)
    {
        var rows = (JArray)GachaTable(type)["rows"];
        return rows.Count + string.Concat(rows.Select(r => "|" + r["items"] + "|" + r["weight"]));
    }

    static string Gacha(Account acc, string type)
    {
        var t = GachaTable(type);
        var cost = State.Goods((string)t["cost"]);
        foreach (var (k, n) in cost)
            if (State.GetMoney(acc, k) < n) throw new Err(k == "gem" ? Msg.SmallGem : k == "gold" ? Msg.SmallGold : Msg.SmallHeart);
        var rows = (JArray)t["rows"];
        int roll = rnd.Next(rows.Sum(r => (int)r["weight"]));
        var row = rows.First(r => (roll -= (int)r["weight"]) < 0);
        var goods = State.Goods((string)row["items"]);
        if (!State.Fits(acc, goods)) throw new Err(Msg.Fail);
        foreach (var (k, n) in cost) State.SetMoney(acc, k, State.GetMoney(acc, k) - n);
        State.Grant(acc, goods);
        return Proto.Q(string.Join(", ", goods.Select(g => State.ItemName(g.key switch { "gold" => 0, "gem" => 1, "heart" => 2, _ => int.Parse(g.key) }) + " x" + g.n)));
    }

    // ---- mail ----
    static string AttachText(Mail m)
    {
        var parts = new List<string>();
        if (!m.Received && m.Attach.Length > 0) parts.Add(m.Attach);
        if (m.Url.Length > 0) parts.Add("url:" + m.Url);
        if (m.Img.Length > 0) parts.Add("img:" + m.Img);
        return string.Join(",", parts);
    }

    // m_l||start|len -> total|{id|date|isNew|senderId|senderNick|kind:title|attach}
    static string MailList(Account acc, int start, int len)
    {
        var rows = acc.Mails.OrderByDescending(m => m.Id).Skip(Math.Max(0, start)).Take(Math.Max(0, len));
        return acc.Mails.Count + string.Concat(rows.Select(m => "|" + m.Id + "|" + m.Date + "|" + (m.IsNew ? "true" : "false") + "|" + Proto.Q(m.SenderId)
            + "|" + Proto.Q(m.SenderNick) + "|" + Proto.Q(m.Kind + ":" + m.Title) + "|" + Proto.Q(AttachText(m))));
    }

    static Mail FindMail(Account acc, string id) => acc.Mails.FirstOrDefault(m => m.Id.ToString() == id);

    // m_g||id -> date|senderId|senderNick|kind:title|text|attach
    static string MailGet(Account acc, string id)
    {
        var m = FindMail(acc, id) ?? throw new Err(Msg.ReqInvalidVal);
        m.IsNew = false;
        return m.Date + "|" + Proto.Q(m.SenderId) + "|" + Proto.Q(m.SenderNick) + "|" + Proto.Q(m.Kind + ":" + m.Title) + "|" + Proto.Q(m.Text) + "|" + Proto.Q(AttachText(m));
    }

    // m_r||id[|id...] -> ok, or fail when some attachment did not fit
    static string MailReceive(Account acc, List<string> ids)
    {
        bool fail = false;
        foreach (var id in ids)
        {
            var m = FindMail(acc, id);
            if (m == null || m.Received) continue;
            var goods = State.Goods(m.Attach);
            if (!State.Fits(acc, goods)) { fail = true; continue; }
            State.Grant(acc, goods);
            m.Received = true; m.IsNew = false;
        }
        return fail ? "fail" : "ok";
    }

    // m_s_admin||type|title|text -> ok (fail when no admin mail is configured)
    static string MailAdmin(Account acc, List<string> a)
    {
        if (string.IsNullOrEmpty((string)State.D["admin_mail"])) return "fail";
        State.AdminMails.Add(acc.Uid + "|" + A(a, 0) + "|" + A(a, 1) + "|" + A(a, 2));
        return "ok";
    }

    // coupon||code -> success | fake | dateover | used | already_pre|<name> | already_etc ; the reward arrives as a mail
    static string Coupon(Account acc, string code)
    {
        code = code.Trim();
        var cp = State.D["coupons"].FirstOrDefault(x => string.Equals((string)x["code"], code, StringComparison.OrdinalIgnoreCase));
        if (cp == null || code.Length == 0) return "fake";
        code = (string)cp["code"];
        if (string.CompareOrdinal((string)cp["expire"], State.Today()) < 0) return "dateover";
        if (acc.UsedCoupons.Contains(code)) return "used";
        string kind = (string)cp["kind"] ?? "", pre = (string)cp["pre"] ?? "";
        if (kind.Length > 0 && acc.UsedKinds.Contains(kind)) // already_pre names the pre-registration coupon used before
            return pre.Length > 0 ? "already_pre|" + Proto.Q((string)State.D["coupons"].First(x => (string)x["kind"] == kind && acc.UsedCoupons.Contains((string)x["code"]))["pre"]) : "already_etc";
        acc.UsedCoupons.Add(code);
        if (kind.Length > 0) acc.UsedKinds.Add(kind);
        State.AddMail(acc, cp["mail"]);
        return "success";
    }
}
