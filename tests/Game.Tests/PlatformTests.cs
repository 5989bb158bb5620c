using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// Social sign-in, achievements, leaderboards, device services and the SDK test scene (MainTestScene), as the program runs them;
// then the offline queue, the error log and the content files the jobs rest on, through the game's own classes.
public class PlatformTests
{
    // The lobby, past the boot steps (English: no terms popup).
    static Proc Lobby(string home)
    {
        var player = Proc.Player(home, "en_US.UTF-8");
        player.WaitOutput("[Toast] READY_TOUCH", 40);
        player.Send("wait 0.5");
        return player;
    }

    static Proc TestScene(string home)
    {
        var player = Lobby(home);
        player.Send("tap Btn_Test");
        player.WaitScreen(15, "screen: MainTestScene", "Btn_SaveLocal");
        return player;
    }

    // Waits until the player has run every command sent so far (its answer to one more `scene`).
    static void Settle(Proc player, double seconds = 10)
    {
        int answered = Regex.Matches(player.Output, "(?m)^scene ").Count;
        player.Send("scene");
        for (var until = DateTime.Now.AddSeconds(seconds); Regex.Matches(player.Output, "(?m)^scene ").Count == answered; Thread.Sleep(100))
            if (DateTime.Now > until) throw new Xunit.Sdk.XunitException("the player did not answer");
    }

    // A file of the stand-in phone (see stubs/Plugins/AndroidJava.cs).
    static void PhoneFile(string home, string name, string text)
    {
        var dir = Path.Combine(home, ".config", "unity3d", "Pelnono", "Maze Runner", "PluginStandIns");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, name), text);
    }

    [Fact]
    public void Facebook_link_registers_the_id_and_an_id_of_another_account_offers_to_load_that_account()
    {
        string fbId;
        using (var server = Proc.Server())
        using (var player = Lobby(Proc.NewHome()))
        {
            player.Send("tap Btn_Option");
            player.Send("wait 0.6");
            player.Send("tap Btn_Facebook");
            player.WaitScreen(15, "연결 성공", "소셜 계정이 등록되었습니다.");
            fbId = Regex.Match(server.WaitOutput("|facebook|"), @"> li\|\d+\|facebook\|(\d+)").Groups[1].Value;
            Assert.NotEmpty(fbId);
        }

        // The same Facebook user on a phone whose game account is another one.
        var data = Path.Combine(Proc.NewHome(), "data.json");
        var seed = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Root(), "stubs", "GameServer", "data.json")));
        seed["accounts"] = Newtonsoft.Json.Linq.JArray.Parse("[{\"uid\":\"fbowner\",\"pass\":\"x\",\"social\":{\"facebook\":\"" + fbId + "\"}}]");
        File.WriteAllText(data, seed.ToString());
        using (var server = Proc.Server(null, data))
        using (var player = Lobby(Proc.NewHome()))
        {
            player.Send("tap Btn_Option");
            player.Send("wait 0.6");
            player.Send("tap Btn_Facebook");
            player.WaitScreen(15, "사용중인 소셜아이디", "연결된 계정을 불러올까요?");
            player.Send("wait 0.5");
            player.Send("tap Btn_OK");
            Assert.Matches(@"> login_s\|\d+\|facebook\|" + fbId + @"\|.*\n< login_s\|\d+\|fbowner\|", server.WaitOutput("< login_s", 40));
            player.WaitOutput("[Toast] READY_TOUCH", 40);
        }
    }

    [Fact]
    public void Google_signs_in_at_the_lobby_then_logs_in_with_it_and_shows_achievements_and_leaderboard()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using (var player = Lobby(home))
            Assert.Matches(@"> li\|\d+\|google\|g\d+", server.Output);
        using (var player = Lobby(home))
        {
            Assert.Matches(@"> login_s\|\d+\|google\|g\d+\|.*\n< login_s\|\d+\|guest1001\|", server.Output);
            player.Send("tap Btn_Achievement");
            player.WaitOutput("[GameServices] achievements: none", 10);
            player.Send("tap Btn_Option");
            player.Send("wait 0.6");
            player.Send("tap Btn_ShowLeaderboard");
            player.WaitOutput("[GameServices] leaderboard leaderboard_player_score (ALL_TIME): no scores", 10);
        }
    }

    [Fact]
    public void Achievements_and_scores_are_reported_from_the_test_scene()
    {
        using var server = Proc.Server();
        using var player = TestScene(Proc.NewHome());
        player.Send("type Input_Achievement 1");
        player.Send("tap Btn_AchievementSet");
        player.WaitOutput("[Toast] key: achievementtest_show_step10000, set: 9000");
        player.Send("type Input_Achievement 3");
        player.Send("tap Btn_AchievementComplete");
        player.Send("tap Btn_TestLeaderBoardScore");
        player.Send("wait 0.5");
        player.Send("tap Btn_ShowAchievement");
        player.WaitOutput("[GameServices] achievements: achievementtest_show_step10000 90%, achievementtest_show 100%", 10);
        player.Send("tap Btn_ShowLeaderBoard");
        player.WaitOutput("[GameServices] leaderboard LeaderboardId (ALL_TIME): ", 10);
        Assert.Matches(@"leaderboard LeaderboardId \(ALL_TIME\): .+ 50000", player.Output);
    }

    [Fact]
    public void Facebook_me_and_the_google_user_fill_the_social_info_panel()
    {
        using var server = Proc.Server();
        using var player = TestScene(Proc.NewHome());
        player.Send("tap Btn_ShowFacebookInfo");
        player.WaitOutput("[Dialog] 페이스북 정보보기: 페이스북 로그인 필요");
        player.Send("tap Btn_FacebookLogin");
        player.WaitOutput("[Dialog] 페이스북 로그인: 성공");
        player.Send("tap Btn_ShowFacebookInfo");
        var fb = player.WaitScreen(10, "SocialInfoPanel", "Texture_Profile texture=");
        Assert.Matches("Label_Id \"\\d+\"", fb);
        Assert.DoesNotContain("Label_Name \"\"", fb);
        Assert.DoesNotContain("texture=none", fb);
        player.Send("tap Btn_HideSocialInfo");
        player.Send("tap Btn_ShowGoogleInfo");
        var google = player.WaitScreen(10, "SocialInfoPanel", "Label_Id \"g");
        Assert.DoesNotContain("texture=none", google);
    }

    [Fact]
    public void Facebook_invite_shows_the_invited_count()
    {
        using var server = Proc.Server();
        using var player = TestScene(Proc.NewHome());
        player.Send("tap Btn_FacebookInvite");
        player.WaitOutput("[Dialog] 페이스북 친구초대: 페이스북 로그인 필요");
        player.Send("tap Btn_FacebookLogin");
        player.WaitOutput("[Dialog] 페이스북 로그인: 성공");
        player.Send("tap Btn_FacebookInvite");
        player.WaitOutput("[Dialog] 페이스북 초대수: 1명");
    }

    [Fact]
    public void Device_shares_text_and_launches_an_installed_app_only()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using (var player = TestScene(home))
        {
            player.Send("tap Btn_Share");
            player.WaitOutput("[Share] 공유하기\n공유하기 테스트\nhttp://127.0.0.1/share");
            player.Send("tap Btn_CheckAppInstalled");
            player.Send("tap Btn_AppLaunch");
            Settle(player);
            Assert.Equal(2, Regex.Matches(player.Output, "아빠와 징검다리: 설치되지 않음").Count);
            Assert.DoesNotContain("[Launch]", player.Output);
        }
        PhoneFile(home, "packages.list", "com.android.chrome\ncom.pelnono.pps_g\n");
        using (var player = TestScene(home))
        {
            player.Send("tap Btn_CheckAppInstalled");
            player.WaitOutput("[Dialog] 아빠와 징검다리: 설치됨");
            player.Send("tap Btn_AppLaunch");
            player.WaitOutput("[Launch] com.pelnono.pps_g");
        }
    }

    [Fact]
    public void Local_notification_is_posted_when_due_unless_cancelled()
    {
        using var server = Proc.Server();
        using var player = TestScene(Proc.NewHome());
        player.Send("tap Btn_RequestPushPermissions");
        player.Send("tap Btn_LocalNotification");
        player.WaitOutput("[Dialog] 로컬 푸시: 7초뒤 푸시 예약됨");
        player.WaitOutput("[Notification] 푸시 Title: 푸시 Message", 12);
        player.Send("tap Btn_LocalNotification");
        player.Send("tap Btn_CancelAllLocalNotification");
        player.WaitOutput("[Dialog] 로컬 푸시: 전부 취소됨");
        player.Send("wait 9");
        Settle(player, 15);
        Assert.Single(Regex.Matches(player.Output, @"\[Notification\] 푸시 Title"));
    }

    [Fact]
    public void Install_referrer_is_sent_at_account_creation_and_shown_to_the_caller()
    {
        var home = Proc.NewHome();
        PhoneFile(home, "install_referrer", "utm_source=localtest&utm_medium=cpc");
        using var server = Proc.Server();
        using var player = TestScene(home);
        Assert.Matches(@"> jo\|\d+\|guest1001\|.*\|google\|utm_source=localtest&utm_medium=cpc\n", server.Output);
        player.Send("tap Btn_ShowInstallReferrer");
        player.WaitOutput("[Dialog] 리퍼러: utm_source=localtest&utm_medium=cpc");
    }

    [Fact]
    public void Local_content_file_is_downloaded_saved_encrypted_and_loaded_back()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using var player = TestScene(home);
        player.Send("tap Btn_LoadLocal");
        player.WaitOutput("[Dialog] 로드: 파일 로드 실패");
        player.Send("tap Btn_SaveLocal");
        player.WaitOutput("[Dialog] 저장: 성공");
        var saved = File.ReadAllBytes(Path.Combine(home, ".config", "unity3d", "Pelnono", "Maze Runner", "Contents", "Data", "VersionTable.csv"));
        Assert.DoesNotContain("file,version", System.Text.Encoding.Latin1.GetString(saved));
        player.Send("tap Btn_LoadLocal");
        player.WaitOutput("[Dialog] 로드: FirstLine: file,version\nLength: ");
    }

    [Fact]
    public void Test_scene_buttons_show_their_dialogs_and_load_main_goes_back()
    {
        using var server = Proc.Server();
        using var player = TestScene(Proc.NewHome());
        foreach (var (button, dialog) in new[]
        {
            ("Btn_GameCenterLogin", "[Dialog] 게임센터 로그인: 실패"), ("Btn_AchievementAdd", "[Dialog] 업적테스트: Not Implemented"),
            ("Btn_AchievementUnlock", "[Dialog] 업적테스트: Not Implemented"), ("Btn_AchievementReveal", "[Dialog] 업적테스트: Not Implemented"),
            ("Btn_CancelRecentLocalNotification", "[Dialog] 로컬 푸시: 사용안함"), ("Btn_PurchaseInit", "[Dialog] 결제 초기화: 초기화 전의 상태: "),
        })
        {
            player.Send("tap " + button);
            player.WaitOutput(dialog, 10);
        }
        player.Send("type Input_Achievement x");
        player.Send("tap Btn_AchievementComplete");
        player.WaitOutput("[Dialog] 업적테스트: x 값을 읽을 수 없음");
        // Signed in at the lobby: the toggle signs out, then in again.
        player.Send("tap Btn_GoogleLogin");
        player.Send("tap Btn_GoogleLogin");
        player.WaitOutput("[Dialog] 구글 로그인: 성공", 10);
        player.WaitScreen(5, "Label \"구글 로그아웃\"");
        player.Send("tap Btn_LoadMainScene");
        player.WaitScreen(30, "screen: MainScene", "Btn_Test");
    }

    [Fact]
    public void G_Init_starts_AppsFlyer_for_a_publisher_that_uses_it()
    {
        UseHome(Proc.NewHome());
        G.BuildSettings.PublisherType = PublisherType.Beltenex;
        try
        {
            G.Init();
            Assert.True(GameObject.Find("G").GetComponent<AppsFlyerManager>().IsInitialized);
        }
        finally { G.BuildSettings.PublisherType = PublisherType.Default; }
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void Achievements_and_scores_made_signed_out_are_queued_replayed_once_at_sign_in_and_never_reported_twice()
    {
        UseHome(Proc.NewHome());
        GameServices.AchievementSteps["rule_steps10"] = 10;
        var game = G.Platform.Game;
        if (G.Platform.IsAuth(ServiceType.Google)) { G.Platform.LogoutAuth(ServiceType.Google); Frames(() => !G.Platform.IsAuth(ServiceType.Google)); }

        game.SetAchievementComplete("rule_done");
        game.SetAchievementComplete("rule_done");
        game.SetAchievementValue("rule_steps10", 5);
        game.ReportLeaderboardScore("rule_board", 300);
        game.ReportLeaderboardScore("rule_board", 100);
        Assert.Equal("rule_done,Complete,0^rule_done,Complete,0^rule_steps10,Set,5", Net_ST.I.LOADTEXT("AchievementSaveListKey", ""));
        Assert.Equal("rule_board,300", Net_ST.I.LOADTEXT("LeaderboardSaveMapKey", ""));
        Assert.False(NPBinding.GameServices.CreateAchievementWithGlobalID("rule_done").Completed);

        var auth = new AuthResult();
        G.Platform.StartCoroutine(G.Platform.ProcessAuth(ServiceType.Google, auth));
        Frames(() => auth.IsSuccess && NPBinding.GameServices.CreateAchievementWithGlobalID("rule_steps10").PercentageCompleted > 0);
        Frames(0.3);
        Assert.Equal("", Net_ST.I.LOADTEXT("AchievementSaveListKey", ""));
        Assert.Equal("", Net_ST.I.LOADTEXT("LeaderboardSaveMapKey", ""));
        Assert.True(NPBinding.GameServices.CreateAchievementWithGlobalID("rule_done").Completed);
        Assert.Equal(50d, NPBinding.GameServices.CreateAchievementWithGlobalID("rule_steps10").PercentageCompleted);
        var board = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(board);
        try { game.ShowLeaderboardUi("rule_board"); Frames(() => board.ToString().Contains("rule_board"), 5); }
        finally { Console.SetOut(stdout); }
        Assert.EndsWith(" 300", board.ToString().Trim());

        // Signed in now: completing it again is no new report.
        game.SetAchievementComplete("rule_done");
        Frames(0.3);
        Assert.Single(Net_ST.I.LOADTEXT("ClearedAchievements", "").Split(',').Where(k => k == "rule_done"));
        Assert.Equal("", Net_ST.I.LOADTEXT("AchievementSaveListKey", ""));

        // A report that fails (signed out before it ran) is not taken as cleared: the next one reports it.
        G.Platform.LogoutAuth(ServiceType.Google);
        game.SetAchievementComplete("rule_late");
        Frames(() => !G.Platform.IsAuth(ServiceType.Google));
        auth = new AuthResult();
        G.Platform.StartCoroutine(G.Platform.ProcessAuth(ServiceType.Google, auth));
        Frames(() => auth.IsSuccess);
        game.SetAchievementComplete("rule_late");
        Frames(() => NPBinding.GameServices.CreateAchievementWithGlobalID("rule_late").Completed, 3);
    }

    [Fact]
    public void Error_logs_are_kept_one_after_another_and_the_last_is_read_back()
    {
        UseHome(Proc.NewHome());
        G.App.SaveErrorLog("first");
        G.App.SaveErrorLog("second");
        Assert.Equal((2, "second"), (G.App.GetErrorLogCount(), G.App.GetLastErrorLog()));
        Assert.Equal("first", Net_ST.I.LOADTEXT("AppErrorLog_0", ""));
    }

    [Fact]
    public void Content_files_load_only_as_saved_here_and_downloads_come_from_a_url_served_on_127_0_0_1()
    {
        UseHome(Proc.NewHome());
        var files = G.ResourceManager;
        Assert.True(files.SaveTextInFile("Data/rule.csv", "a,b\n1,2"));
        var path = Path.Combine(Application.persistentDataPath, "Contents", "Data", "rule.csv");
        Assert.Equal("a,b\n1,2", files.LoadTextInFile("Data/rule.csv"));
        var bytes = File.ReadAllBytes(path);
        File.WriteAllBytes(path, bytes.Take(bytes.Length - 1).ToArray());
        Assert.Null(files.LoadTextInFile("Data/rule.csv"));
        File.WriteAllText(path, "a,b\n1,2");
        Assert.Null(files.LoadTextInFile("Data/rule.csv"));
        Assert.Null(files.LoadTextInFile("Data/none.csv"));

        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
        using var web = Serve(("/ps/VersionTable.csv", System.Text.Encoding.UTF8.GetBytes("file,version\n")), ("/p.png", png), out var url);
        var text = new DownloadRequest(url + "ps/VersionTable.csv");
        var missing = new DownloadRequest(url + "ps/none.csv");
        var texture = new Texture2DRequest(url + "p.png");
        EngineLoop.Frame(); // the clock of a running game, not of the last test's frame
        files.StartCoroutine(files.ProcessDownloadFile(text));
        files.StartCoroutine(files.ProcessDownloadFile(missing));
        files.StartCoroutine(files.ProcessLoadTextureFromUrl(texture));
        Frames(() => text.IsLoaded && missing.IsLoaded && texture.IsLoaded);
        Assert.Equal("file,version\n", text.Text);
        Assert.Equal("", missing.Text);
        Assert.Equal((1, 1), (texture.Texture2D.width, texture.Texture2D.height));
    }

    // ---- in-process helpers: the engine stand-in's frames, a home for PlayerPrefs and files, a small web server ----

    internal static void UseHome(string home) { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config")); }

    internal static void Frames(Func<bool> done, double seconds = 10)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            if (DateTime.Now > until) throw new Xunit.Sdk.XunitException("frames ran out");
            EngineLoop.Frame();
            Thread.Sleep(5);
        }
    }

    static void Frames(double seconds)
    {
        for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; Thread.Sleep(5)) EngineLoop.Frame();
    }

    static HttpListener Serve((string path, byte[] body) a, (string path, byte[] body) b, out string url)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        url = "http://127.0.0.1:" + port + "/";
        var web = new HttpListener();
        web.Prefixes.Add(url);
        web.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    var ctx = web.GetContext();
                    var file = new[] { a, b }.FirstOrDefault(f => f.path == ctx.Request.Url.AbsolutePath);
                    if (file.body != null) ctx.Response.OutputStream.Write(file.body, 0, file.body.Length);
                    else ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return web;
    }

    static string Root()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
        throw new InvalidOperationException("Game.sln not found");
    }
}
