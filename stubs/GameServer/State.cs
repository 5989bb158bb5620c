// Part of the stand-in of the game server: in-memory state, seeded from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

class Mail
{
    public int Id;
    public string Date, SenderId, SenderNick, Kind, Title, Text, Attach, Url, Img;
    public bool IsNew = true, Received;
}

class Account
{
    public string Uid, PassHash, Nick = "", Lang = "", Store = "", Joined = "", RewardDay = "", Heart2Day = "";
    public bool Deleted;
    public readonly Dictionary<string, string> Social = new Dictionary<string, string>(); // type -> id
    public int Gem, Gold, Heart, HeartMax, Heart2, Heart2Max, InvenMax;
    public readonly SortedDictionary<int, int> Items = new SortedDictionary<int, int>();
    public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
    public readonly List<Mail> Mails = new List<Mail>();
    public readonly HashSet<string> UsedCoupons = new HashSet<string>(), UsedKinds = new HashSet<string>();
    public readonly Dictionary<string, string> Receipts = new Dictionary<string, string>(); // orderId -> product key
}

static class State
{
    public static readonly object L = new object();
    public static JObject D;                                   // the seed
    public static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
    public static readonly Dictionary<int, JObject> Items = new Dictionary<int, JObject>();
    public static readonly Dictionary<int, JObject> Prices = new Dictionary<int, JObject>();
    public static readonly Dictionary<string, int> Counters = new Dictionary<string, int>(); // log_add, pay_ad
    public static readonly List<string> AdminMails = new List<string>();
    public static int NextMailId = 1, NextName = 1;

    public static void Load(string path)
    {
        D = JObject.Parse(File.ReadAllText(path));
        foreach (JObject i in D["items"]) Items[(int)i["id"]] = i;
        foreach (JObject p in D["price_db"]["rows"]) Prices[(int)p["uid"]] = p;
        NextName = (int)D["my_name"]["first"];
        foreach (var a in D["accounts"] ?? new JArray()) NewAccount((string)a["uid"]).PassHash = (string)a["pass"]; // accounts known at start (uid, pass hash)
        foreach (var a in D["accounts"] ?? new JArray()) foreach (var l in (JObject)a["social"] ?? new JObject()) Accounts[(string)a["uid"]].Social[l.Key] = (string)l.Value; // linked social ids
    }

    public static string Now() => DateTime.Now.ToString("yyyy-MM-dd-HH-mm");
    public static string Today() => DateTime.Now.ToString("yyyy-MM-dd");

    public static string NewName()
    {
        string id;
        do id = (string)D["my_name"]["prefix"] + NextName++; while (Accounts.ContainsKey(id));
        return id;
    }

    public static Account NewAccount(string uid)
    {
        var n = D["new_account"];
        var a = new Account
        {
            Uid = uid, Nick = (string)n["nick"], Gem = (int)n["gem"], Gold = (int)n["gold"],
            Heart = (int)n["heart"], HeartMax = (int)n["heart_max"], Heart2 = (int)n["heart2"], Heart2Max = (int)n["heart2_max"],
            InvenMax = (int)n["inven_max"], Heart2Day = Today(), Joined = Now(),
        };
        foreach (var p in (JObject)n["items"]) a.Items[int.Parse(p.Key)] = (int)p.Value;
        foreach (var p in (JObject)n["values"]) a.Values[p.Key] = (string)p.Value;
        foreach (JObject m in n["mails"]) AddMail(a, m);
        Accounts[uid] = a;
        return a;
    }

    public static Mail AddMail(Account a, JToken m)
    {
        var mail = new Mail
        {
            Id = NextMailId++, Date = Now(), SenderId = (string)m["sender_id"] ?? "", SenderNick = (string)m["sender_nick"] ?? "",
            Kind = (string)m["kind"] ?? "i", Title = (string)m["title"] ?? "", Text = (string)m["text"] ?? "",
            Attach = (string)m["attach"] ?? "", Url = (string)m["url"] ?? "", Img = (string)m["img"] ?? "",
        };
        a.Mails.Add(mail);
        return mail;
    }

    public static Account FindSocial(string type, string id) =>
        Accounts.Values.FirstOrDefault(a => !a.Deleted && a.Social.TryGetValue(type, out var s) && s == id);

    public static string ItemName(int id) => Items.TryGetValue(id, out var i) ? (string)i["name"] : id.ToString();

    // ---- money and inventory (gem/gold/heart/heart2 are one store with the private values) ----

    // heart2 is the daily ad allowance: refilled once a day.
    public static void Refill(Account a)
    {
        if (a.Heart2Day != Today()) { a.Heart2Day = Today(); if (a.Heart2 < a.Heart2Max) a.Heart2 = a.Heart2Max; }
    }

    public static string Heart6(Account a)
    {
        Refill(a);
        int sec2 = a.Heart2 < a.Heart2Max ? (int)(DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds : 0;
        return a.Heart + ":0:" + a.HeartMax + ":" + a.Heart2 + ":" + sec2 + ":" + a.Heart2Max;
    }

    public static string InvJson(Account a)
    {
        var list = new JArray(a.Items.Select(p => new JObject { ["id"] = p.Key, ["count"] = p.Value }));
        return new JObject { ["max"] = a.InvenMax, ["item_list"] = list }.ToString(Newtonsoft.Json.Formatting.None);
    }

    // gem|gold|heart6|invJson
    public static string Money(Account a, bool inv) => a.Gem + "|" + a.Gold + "|" + Heart6(a) + (inv ? "|" + InvJson(a) : "");

    // "gold"/"gem"/"heart"/"heart2" or item ids 0,1,2 -> money key; otherwise null.
    public static string MoneyKey(string key) => key switch
    {
        "gold" or "0" => "gold", "gem" or "1" => "gem", "heart" or "2" => "heart", "heart2" => "heart2", _ => null
    };

    public static int GetMoney(Account a, string k) { Refill(a); return k switch { "gold" => a.Gold, "gem" => a.Gem, "heart" => a.Heart, _ => a.Heart2 }; }

    public static void SetMoney(Account a, string k, int v)
    {
        Refill(a);
        switch (k) { case "gold": a.Gold = v; break; case "gem": a.Gem = v; break; case "heart": a.Heart = v; break; default: a.Heart2 = v; break; }
    }

    // Parses "key:n,key:n" (keys gold/gem/heart or item ids); url/img and unknown keys are skipped.
    public static List<(string key, int n)> Goods(string list)
    {
        var r = new List<(string, int)>();
        foreach (var kv in (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            var p = kv.Trim().Split(':');
            if (p.Length < 2 || !int.TryParse(p[1], out int n)) continue;
            string k = p[0].Trim();
            if (MoneyKey(k) != null) r.Add((MoneyKey(k), n));
            else if (int.TryParse(k, out int id)) r.Add((id.ToString(), n));
        }
        return r;
    }

    // True when the items fit the inventory slots (one slot per item id).
    public static bool Fits(Account a, IEnumerable<(string key, int n)> goods)
    {
        var ids = new HashSet<int>(a.Items.Keys);
        foreach (var g in goods) if (MoneyKey(g.key) == null && g.n > 0) ids.Add(int.Parse(g.key));
        return ids.Count <= a.InvenMax;
    }

    public static void Grant(Account a, IEnumerable<(string key, int n)> goods)
    {
        foreach (var g in goods)
        {
            var mk = MoneyKey(g.key);
            if (mk != null) { SetMoney(a, mk, GetMoney(a, mk) + g.n); continue; }
            int id = int.Parse(g.key);
            a.Items.TryGetValue(id, out int have);
            if (have + g.n > 0) a.Items[id] = have + g.n; else a.Items.Remove(id);
        }
    }
}
