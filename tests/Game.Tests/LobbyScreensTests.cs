using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

// The lobby's other screens as the program runs them (server stand-in + player): options, language, flag, big banner, more
// games, attendance, five-star, social, the lobby widgets, PVP and the other lobby buttons; then the rules they rest on.
public class LobbyScreensTests
{
    // The lobby, past the boot steps (English: no terms popup).
    static Proc Lobby(string home)
    {
        var player = Proc.Player(home, "en_US.UTF-8");
        player.WaitOutput("[Toast] READY_TOUCH", 40);
        player.Send("wait 0.5");
        return player;
    }

    // A copy of the server's data file with the given switches of skeleton_json on (and new accounts' values changed).
    static string Data(string home, string[] views, string loginReward = null)
    {
        return Proc.ServerData(home, data =>
        {
            foreach (var v in views) data["public"]["skeleton_json"][v] = true;
            if (loginReward != null) data["new_account"]["values"]["login_reward"] = loginReward;
        });
    }

    // A value the game saved with Net_ST.SAVETEXT (key and value scrambled as Invers_233, value "hash,text" in base64).
    static string Saved(string home, string key)
    {
        var file = Directory.GetFiles(home, "prefs", SearchOption.AllDirectories).Single();
        var v = (string)JsonNode.Parse(File.ReadAllText(file))[Invers(key)]?["v"];
        if (v == null) return null;
        var text = Invers(Encoding.UTF8.GetString(Convert.FromBase64String(v)));
        return text.Substring(text.IndexOf(',') + 1);
    }

    static string Invers(string s) => new string(s.Select(c => (char)(((c & 7) << 3) + ((c & 0x38) >> 3) + (c & 0xFFC0))).ToArray());

    // The popups part of a screen.
    static string Popups(string screen) => screen.Substring(screen.IndexOf("PopupParent"));

    // Polls the screen until its popups part holds the text.
    static string WaitPopups(Proc player, string text)
    {
        for (var until = DateTime.Now.AddSeconds(15); ; System.Threading.Thread.Sleep(300))
        {
            var popups = Popups(player.Show());
            if (popups.Contains(text) || DateTime.Now > until) { Assert.Contains(text, popups); return popups; }
        }
    }

    // Taps once the popup on screen has finished opening.
    static void Tap(Proc player, string path)
    {
        player.Send("wait 0.5");
        player.Send("tap " + path);
    }

    [Fact]
    public void Options_show_the_version_switch_sound_and_notifications_for_good_mail_support_and_step_the_tutorial()
    {
        var home = Proc.NewHome();
        using (var server = Proc.Server())
        using (var player = Lobby(home))
        {
            player.Send("tap Btn_Option");
            Assert.Contains("sprite=noti_on", player.WaitScreen(10, "Label_Version \"Ver.1(sv.1)\"", "sprite=bgm_on", "sprite=fx_on"));
            Tap(player, "Btn_BGM");
            player.Send("tap Btn_NOTI");
            player.Send("tap Btn_Support");
            var screen = player.WaitScreen(10, "sprite=bgm_off", "sprite=noti_off", "sprite=fx_on");
            Assert.DoesNotContain("sprite=bgm_on", screen);
            Assert.Contains("OpenURL: mailto:support@localhost?subject=", player.WaitOutput("User%20ID%20%3a%20guest1001"));

            player.Send("tap Btn_Tutorial");
            player.WaitScreen(10, "Label_Page \"1/2\"", "Btn_Next");
            Tap(player, "Btn_TutorialOK");
            Assert.DoesNotContain("Btn_Next", player.WaitScreen(10, "Label_Page \"2/2\"", "Btn_Prev"));
            player.Send("tap Btn_Prev");
            player.WaitScreen(10, "Label_Page \"1/2\"");
            player.Send("tap Btn_TutorialOK");
            player.Send("tap Btn_TutorialOK");
            player.Send("wait 1");
            screen = player.Show();
            Assert.DoesNotContain("PopupTutorial", screen);
            Assert.Contains("PopupOption", screen);
        }
        using (var server = Proc.Server())
        using (var player = Lobby(home))
        {
            player.Send("tap Btn_Option");
            Assert.Contains("sprite=noti_off", player.WaitScreen(10, "sprite=bgm_off", "sprite=fx_on"));
        }
    }

    [Fact]
    public void Language_lists_the_table_languages_and_a_choice_restarts_at_the_boot_scene_and_logs_in_with_it()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("tap Btn_Option");
        Tap(player, "Btn_Language");
        player.WaitScreen(10, "\"한국어\"", "\"English\"", "\"日本語\"", "\"简体中文\"", "\"繁體中文\"");
        Assert.Matches(@"login\|\d+\|guest\d+\|\d+\|en\|", server.Output);
        Tap(player, "Item_2");
        player.WaitScreen(10, "Label_Title \"日本語\"", "게임을 재시작 합니다.");
        Tap(player, "Btn_OK");
        server.WaitOutput("|ja|android_free|", 40);
        Assert.Equal(2, server.Output.Split("|ver_and\n").Length - 1); // the boot scene asked again
    }

    [Fact]
    public void Flag_choice_closes_the_popup_and_goes_with_the_pvp_entry()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("open Prefabs/Ui_Popup/PopupFlag");
        player.WaitScreen(10, "Item_kr sprite=kr", "Item_us sprite=us", "Item_vn sprite=vn");
        Tap(player, "Item_kr");
        player.Send("wait 1");
        Assert.DoesNotContain("PopupFlag", player.Show());
        player.Send("tap Btn_PVP");
        player.WaitScreen(10, "PVP_ROOM");
        Tap(player, "Btn_OK");
        player.Send("wait 0.5");
        player.Send("tap Btn_PVP");
        server.WaitOutput("|in|room1|kr", 10);
    }

    [Fact]
    public void Big_banners_show_one_by_one_a_click_logs_and_opens_the_link_and_the_last_close_goes_on_with_the_login()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Data(home, new[] { "view_bigbanner" }));
        using var player = Proc.Player(home, "en_US.UTF-8");
        var screen = player.WaitScreen(40, "Label_Title \"여름 이벤트\"", "Texture_Poster texture= [button]", "오늘 하루 보지 않기");
        Assert.DoesNotContain("CHECK_LOGIN", player.Output);
        Tap(player, "Texture_Poster");
        player.WaitOutput("OpenURL: http://127.0.0.1/event/1");
        server.WaitOutput("|크로스마케팅-전면배너|1", 10);
        player.Send("tap Btn_Close");
        player.WaitScreen(10, "Label_Title \"신규 미로\"");
        Tap(player, "Btn_Close");
        player.WaitOutput("[Toast] READY_TOUCH", 30);
        Assert.DoesNotContain("PopupBannerBig", player.Show());
    }

    [Fact]
    public void Big_banner_dont_show_today_hides_that_banner_on_the_next_start_and_with_none_left_the_login_goes_straight_on()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Data(home, new[] { "view_bigbanner" }));
        using (var player = Proc.Player(home, "en_US.UTF-8"))
        {
            player.WaitScreen(40, "Label_Title \"여름 이벤트\"");
            Tap(player, "Btn_OffView");
            player.WaitScreen(10, "Label_Title \"신규 미로\"");
            Tap(player, "Btn_Close");
            player.WaitOutput("[Toast] READY_TOUCH", 30);
        }
        using (var player = Proc.Player(home, "en_US.UTF-8"))
        {
            player.WaitScreen(40, "Label_Title \"신규 미로\"");
            Tap(player, "Btn_OffView");
            player.WaitOutput("[Toast] READY_TOUCH", 30);
        }
        Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), Saved(home, "BIG_BANNER_OFFTIME"));
        using (var player = Proc.Player(home, "en_US.UTF-8"))
            player.WaitOutput("[Toast] READY_TOUCH", 40);
        Assert.Equal(3, server.Output.Split("|event_urls|big_google\n").Length - 1);
    }

    [Fact]
    public void More_games_lists_the_offerwall_a_click_logs_and_opens_the_store_and_the_list_is_kept_for_offline()
    {
        var home = Proc.NewHome();
        using (var server = Proc.Server(null, Data(home, new[] { "view_moregame" })))
        using (var player = Proc.Player(home, "en_US.UTF-8"))
        {
            player.WaitScreen(40, "Label_Title \"추천 게임\"", "Panel_3Items", "Btn_Company");
            WaitPopups(player, "Item_2 sprite=Item_0 [button]");
            Tap(player, "Panel_3Items/Table/Item_0");
            player.WaitOutput("OpenURL: market://details?id=com.pelnono.mazerunner2&referrer=ow_Maze+Runner");
            player.Send("tap Panel_3Items/Table/Item_2");
            player.Send("tap Panel_Items/Table/Item_1");
            player.WaitOutput("OpenURL: http://127.0.0.1/company");
            Assert.Equal(2, server.Output.Split("|크로스마케팅-모어게임|1").Length - 1);
            Assert.DoesNotContain("comingsoon", player.Output);
            player.Send("tap Btn_Close");
            player.WaitOutput("[Toast] READY_TOUCH", 20);
        }
        // Offline: the exit popup shows the same rows from the saved list.
        using (var player = Proc.Player(home, "en_US.UTF-8"))
        {
            player.WaitOutput("[Toast] READY_TOUCH", 40);
            player.Send("wait 1");
            player.Send("key Escape");
            player.WaitScreen(10, "게임 종료");
            Assert.Contains("Item_0 sprite=Item_0 [button]", WaitPopups(player, "Item_2 sprite=Item_0 [button]"));
            Tap(player, "Panel_Items/Table/Item_1");
            player.WaitOutput("OpenURL: http://127.0.0.1/company");
        }
    }

    [Fact]
    public void Company_page_visit_gives_20_gems_once_after_5_seconds_away_then_waits_24_hours()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Data(home, new[] { "view_moregame" }));
        using (var player = Proc.Player(home, "en_US.UTF-8"))
        {
            player.WaitScreen(40, "Btn_Company", "Label_Time \"20\"");
            // Back too soon: no reward.
            Tap(player, "Btn_Company");
            player.WaitOutput("OpenURL: http://127.0.0.1/company?referrer=ow_Maze+Runner");
            player.Send("pause");
            player.Send("wait 1");
            player.Send("resume");
            player.Send("wait 0.5");
            Assert.DoesNotContain("보상 받기", player.Show());
            // Away 5 s and more: +20 gems.
            player.Send("tap Btn_Company");
            player.Send("pause");
            player.Send("wait 6");
            player.Send("resume");
            player.WaitScreen(10, "Label_Title \"보상 받기\"", "★  20", "Label_Time \"23:59:");
            Tap(player, "Btn_OK");
            server.WaitOutput("|gem|50", 10);
            // Again at once: nothing.
            player.Send("wait 1");
            player.Send("tap Btn_Company");
            player.Send("pause");
            player.Send("wait 6");
            player.Send("resume");
            player.Send("wait 1");
            Assert.DoesNotContain("보상 받기", player.Show());
        }
        // The next start still counts down.
        using (var player = Proc.Player(home, "en_US.UTF-8"))
        {
            player.WaitScreen(40, "Btn_Company", "Label_Time \"23:");
            player.Send("tap Btn_Company");
            player.Send("pause");
            player.Send("wait 6");
            player.Send("resume");
            player.Send("wait 1");
            Assert.DoesNotContain("보상 받기", player.Show());
        }
        Assert.Single(server.Output.Split('\n'), l => l.StartsWith("> se|") && l.Contains("|gem|"));
    }

    [Fact]
    public void Attendance_shows_the_days_goods_and_checks_the_days_taken_and_its_close_opens_the_lobby()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Data(home, new[] { "view_attendance" }, "2"));
        using var player = Proc.Player(home, "en_US.UTF-8");
        var screen = player.WaitScreen(40, "Label_Title \"출석 보상\"", "Ani_Check", "Label count \"x500\"");
        Assert.DoesNotContain("READY_TOUCH", player.Output);
        var days = screen.Split("sprite=day_cell"); // days[n]: cell n's contents
        Assert.Contains("Sprite item sprite=item_gold", days[1]);
        Assert.Contains("Label count \"x100\"", days[1]);
        Assert.Contains("Sprite item sprite=item_hint", days[2]);
        Assert.Contains("Sprite check", days[1]);
        Assert.Contains("Sprite check", days[2]);
        Assert.DoesNotContain("Sprite check", days[3]);
        Assert.Contains("Sprite item sprite=item_gem", days[7]);
        server.WaitOutput("|login_reward", 5);
        Tap(player, "Btn_Close");
        player.WaitOutput("[Toast] READY_TOUCH", 20);
        Assert.DoesNotContain("PopupAttendance", player.Show());
    }

    [Fact]
    public void Five_star_rating_opens_the_store_and_each_answer_is_saved_and_closes_it()
    {
        var home = Proc.NewHome();
        using var player = Lobby(home);
        foreach (var (button, saved) in new[] { ("Btn_After", "0"), ("Btn_Rating", "end"), ("Btn_Never", "end") })
        {
            player.Send("open Prefabs/Ui_Popup/PopupFiveStar");
            player.WaitScreen(10, "PopupFiveStar", "Btn_Rating");
            Tap(player, button);
            player.Send("wait 1");
            Assert.DoesNotContain("PopupFiveStar", player.Show());
            Assert.Equal(saved, Saved(home, "FIVE_STAR_VIEW"));
        }
        Assert.Single(player.Output.Split('\n'), l => l == "OpenURL: https://play.google.com/store/apps/details?id=com.pelnono.mazerunner");
    }

    [Fact]
    public void Social_popup_shows_achievements_and_closes()
    {
        using var player = Lobby(Proc.NewHome());
        player.Send("open Prefabs/Ui_Popup/PopupSocial");
        player.WaitScreen(10, "PopupSocial", "Btn_SocialLeaderboard");
        Tap(player, "Btn_SocialAchievement");
        player.WaitOutput("[GameServices] achievements");
        player.Send("tap Btn_Close");
        player.Send("wait 1");
        Assert.DoesNotContain("PopupSocial", player.Show());
    }

    [Fact]
    public void Pvp_enters_and_leaves_a_room_then_matches_a_second_player_passes_emotions_and_messages_and_shows_results()
    {
        using var server = Proc.Server();
        using var a = Lobby(Proc.NewHome());
        Tap(a, "Btn_PVP");
        a.WaitScreen(10, "Label_Title \"PVP_ROOM\"", "[room1,room2]");
        Tap(a, "Btn_OK");
        Tap(a, "Btn_PVP");
        a.WaitScreen(10, "room1 방에 입장", "Ani_PvpWait", "Label_Elo_Me \"1000\"");
        Tap(a, "Btn_OK");
        Tap(a, "Btn_PVP");
        a.WaitScreen(10, "room1 방에서 퇴장.");
        Tap(a, "Btn_OK");
        a.Send("wait 0.5");
        Assert.DoesNotContain("Ani_PvpWait", a.Show());

        // The second player (a phone of its own: a raw client of the server) enters room1 too: matched.
        Enter(a);
        using var b = new RawPlayer();
        Assert.Equal("in|ok|1000", b.Call("pvp", "in|room1|us"));
        Assert.StartsWith("PVP_M|msg|match|guest1001|1000|", b.Next("PVP_M|"));
        a.WaitScreen(10, "Panel_Battle", "Label_Elo_Enemy \"1000\"", "Label_MoreInfo_Enemy \"us\"");
        a.Send("tap x,1");
        Assert.Equal("PVP_M|msg|text|E|1", b.Next("PVP_M|"));
        Assert.Equal("msg|ok", b.Call("pvp", "msg|text|E|2"));
        a.WaitScreen(10, "Ani_Emotion");
        a.Send("tap Btn_PvpMessage");
        a.WaitScreen(10, "게임메세지 전송");
        a.Send("type Input_Text hello");
        Tap(a, "Btn_OK");
        Assert.Equal("PVP_M|msg|text|M|hello", b.Next("PVP_M|"));
        b.Call("pvp", "msg|text|M|hi");
        a.WaitScreen(10, "적이 보낸 메세지", "Label_Text \"hi\"");
        Tap(a, "Btn_OK");

        Tap(a, "Btn_PvpWin");
        Assert.Contains("Label_MoreInfo_Enemy \"\"", a.WaitScreen(10, "PVP 승리!! ^-^", "me:1000=>1016\\nEnemy:1000=>984"));
        Assert.Equal("PVP_M|msg|result|lost|984,1016", b.Next("PVP_M|"));

        // Matched again, the other cancels: no scores.
        Tap(a, "Btn_OK");
        Enter(a);
        Assert.Equal("in|ok|984", b.Call("pvp", "in|room1|us"));
        a.WaitScreen(10, "Panel_Battle", "Label_Elo_Me \"1016\"", "Label_Elo_Enemy \"984\"");
        b.Call("pvp", "end|cancel|");
        a.WaitScreen(10, "PVP 취소!!");
    }

    static void Enter(Proc p)
    {
        Tap(p, "Btn_PVP");
        p.WaitScreen(10, "room1 방에 입장");
        Tap(p, "Btn_OK");
    }

    [Fact]
    public void Lobby_widgets_show_small_banners_and_more_games_icons_whose_clicks_open_and_the_pvp_button_goes_dim_offline()
    {
        var server = Proc.Server();
        try
        {
            using var player = Lobby(Proc.NewHome());
            var screen = player.WaitScreen(10, "Widget_Banner", "Widget_MoreGame", "Btn_PVP");
            Assert.Contains("Item_1 sprite=Item_0 [button]", screen.Split("Widget_MoreGame")[0].Split("Widget_Banner")[1]);
            Assert.Contains("Item_2 sprite=Item_0 [button]", screen.Split("Widget_MoreGame")[1].Split("Panel_PVP")[0]);
            player.Send("tap Widget_Banner/Panel_Banner/Table/Item_1");
            player.WaitOutput("OpenURL: http://127.0.0.1/event/2");
            // The icons come shuffled; the "comingsoon" one does nothing.
            for (int i = 0; i < 3; i++) player.Send("tap Widget_MoreGame/Panel_MoreGame/Table/Item_" + i);
            player.WaitOutput("OpenURL: market://details?id=com.pelnono.mazerunner2&referrer=ow_Maze+Runner");
            player.WaitOutput("OpenURL: market://details?id=http://127.0.0.1/company");
            player.Send("wait 1");
            player.Show();
            Assert.Equal(2, server.Output.Split("|크로스마케팅-배너(ICON_ANI)|1").Length - 1);
            server.Dispose();
            server = null;
            Assert.Contains("Icon_Offline", player.WaitScreen(40, "Btn_PVP sprite=Btn_PVP [button disabled]"));
        }
        finally { server?.Dispose(); }
    }

    [Fact]
    public void Share_sends_the_text_with_the_link_media_opens_facebook_and_youtube_in_turn_and_play_loads_the_game()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("tap Btn_Message");
        player.WaitOutput("1,600개의 미로가 당신을 기다립니다.");
        Assert.Contains("[Share] Maze Runner", player.WaitOutput("http://127.0.0.1/share"));
        player.Send("tap Btn_Media");
        player.Send("tap Btn_Media");
        player.Send("tap Btn_Media");
        player.Send("scene");
        var opened = player.WaitOutput("scene MainScene").Split('\n').Where(l => l.StartsWith("OpenURL: http://127.0.0.1/")).ToList();
        Assert.Equal(3, opened.Count);
        Assert.Contains(opened[0], new[] { "OpenURL: http://127.0.0.1/facebook", "OpenURL: http://127.0.0.1/youtube" });
        Assert.NotEqual(opened[0], opened[1]);
        Assert.Equal(opened[0], opened[2]);
        player.Send("tap Btn_Play");
        player.WaitScreen(20, "screen: game_scene");
    }
}

// A second player on a phone of its own: a raw client of the server stand-in speaking the game's protocol (frames ending in
// \0, requests tagged with chunk8 of the connection's key), with an account of its own.
sealed class RawPlayer : IDisposable
{
    readonly TcpClient tcp = new TcpClient();
    readonly List<string> frames = new List<string>();
    readonly List<byte> buffer = new List<byte>();
    readonly int key;

    public RawPlayer()
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Game.sln"))) root = root.Parent;
        var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(root.FullName, "src/Assets/Resources/Settings/BuildSettings.json")));
        tcp.Connect("127.0.0.1", (int)settings["ServerPort"]);
        tcp.ReceiveTimeout = 10000;
        key = int.Parse(Next("CHUNK|").Substring(6)) ^ (int)settings["ServerChunk"];
        string id = Call("ge_pu", "my_name").Split('|')[1];
        Call("jo", id + "|1234|||||0|pc|");
        Call("login", id + "|1234|en|pc_web|1");
    }

    // One request; returns the body of its reply.
    public string Call(string cmd, string rest)
    {
        tcp.GetStream().Write(Encoding.UTF8.GetBytes(cmd + "|" + Chunk8(rest) + "|" + rest + "\0"));
        var reply = Next(cmd + "|");
        return reply.Substring(reply.IndexOf('|', cmd.Length + 1) + 1);
    }

    // The next frame starting with prefix; frames passed over are kept for later.
    public string Next(string prefix)
    {
        for (var until = DateTime.Now.AddSeconds(10); DateTime.Now < until;)
        {
            var f = frames.FirstOrDefault(x => x.StartsWith(prefix));
            if (f != null) { frames.Remove(f); return f; }
            var b = new byte[4096];
            int n = tcp.GetStream().Read(b, 0, b.Length);
            for (int i = 0; i < n; i++)
                if (b[i] != 0) buffer.Add(b[i]);
                else { frames.Add(Encoding.UTF8.GetString(buffer.ToArray())); buffer.Clear(); }
        }
        throw new Xunit.Sdk.XunitException("no frame " + prefix + " in: " + string.Join(" / ", frames));
    }

    ushort Chunk8(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        if (bytes.Length == 0) return 0;
        int hash = key, shift = hash;
        for (int i = bytes.Length - 1; i >= 0; i--) hash ^= bytes[i] << (shift += bytes[i]) % 9;
        return (ushort)((hash << 1 & 65535) ^ hash >> 1 & 65535);
    }

    public void Dispose() { tcp.Dispose(); }
}
