using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// The game online, as the program runs (server stand-in + player): boot and account, the lobby's online sequence, nickname,
// report mail, leaving the account, the server alert, offline/online, exit, and the server's errors as the code shows them.
public class OnlineTests
{
    static readonly string[] ServerButtons = { "Btn_Ranking", "Btn_Shop", "Btn_Mail", "Btn_Inven", "Btn_Coupon", "Btn_Gacha" };

    // The lobby, past the boot steps (English: no terms popup).
    static Proc Lobby(string home)
    {
        var player = Proc.Player(home, "en_US.UTF-8");
        player.WaitOutput("[Toast] READY_TOUCH", 40);
        player.Send("wait 0.5");
        return player;
    }

    static void InOrder(string text, params string[] parts)
    {
        int at = 0;
        foreach (var p in parts)
        {
            int i = text.IndexOf(p, at, StringComparison.Ordinal);
            Assert.True(i >= 0, "\"" + p + "\" missing (in order) in:\n" + text);
            at = i + p.Length;
        }
    }

    // Waits until what the process printed after `from` holds the text; returns that part.
    static string After(Proc p, int from, string text, double seconds)
    {
        for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; System.Threading.Thread.Sleep(100))
            if (p.Output.Substring(from).Contains(text)) return p.Output.Substring(from);
        throw new Xunit.Sdk.XunitException("timed out waiting for \"" + text + "\" in:\n" + p.Output.Substring(from));
    }

    [Fact]
    public void Boot_online_joins_on_the_first_start_logs_in_on_the_next_and_shows_the_servers_gems()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using (var player = Lobby(home))
            player.WaitScreen(10, "Label_Gem \"30\"");
        InOrder(server.Output, "|ver_and\n", "|skeleton_json\n", "|my_name\n", "< ge_pu|", "|my_name|guest1001", "> jo|", "> login|", "< login|");

        int from = server.Output.Length;
        using (var player = Lobby(home))
            player.WaitScreen(10, "Label_Gem \"30\"");
        var next = server.Output.Substring(from);
        Assert.DoesNotContain("my_name", next);
        Assert.DoesNotContain("> jo|", next);
        Assert.Matches(@"< login(_s)?\|\d+\|guest1001\|", next);
    }

    [Fact]
    public void A_server_version_above_the_apk_version_asks_for_the_update()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Proc.ServerData(home, d => d["public"]["ver_and"] = 2));
        using var player = Proc.Player(home, "en_US.UTF-8");
        var screen = player.WaitScreen(40, "클라이언트 업데이트");
        Assert.Contains("신규 클라이언트가 업로드 되었습니다", screen);
        Assert.Contains("screen: CiScene", screen);
        Assert.DoesNotContain("my_name", server.Output);
        player.Send("tap Btn_OK");
        player.WaitOutput("OpenURL: https://play.google.com/store/apps/details?id=com.pelnono.mazerunner\n", 10);
    }

    [Fact]
    public void Lobby_runs_its_online_sequence_reads_the_servers_values_and_uploads_what_was_saved_offline()
    {
        var home = Proc.NewHome();
        using (var offline = Lobby(home))   // no server: no gems, so the lobby saves gold 100 for later
        {
            offline.WaitScreen(10, "Label_Gem \"0\"");
            Assert.Single(Regex.Matches(offline.Output, @"\[Toast\] READY_TOUCH\n"));   // the lobby is readied once
        }
        using var server = Proc.Server();
        using var player = Lobby(home);
        InOrder(player.Output, "[Toast] CHECK_NOTICE", "[Toast] CHECK_LOGIN_SOCIAL", "[Toast] CHECK_LOGIN", "[Toast] CHECK_SOCIAL",
            "[Toast] CHECK_OTHRTGAME", "[Toast] CHECK_ATTENDANCE", "[Toast] READY_TOUCH");
        var screen = player.WaitScreen(10, "Label_Gem \"30\"");
        InOrder(server.Output, "> login|", "> se|", "|gold|100\n", "> ge|", "|nick|gem|gold\n", "< ge|", "||30|100\n");
        Assert.DoesNotContain("big_google", server.Output);   // skeleton_json's switches are off: no big banner,
        Assert.DoesNotContain("추천 게임", screen);            // no more-games popup
    }

    [Fact]
    public void Nickname_typed_on_the_ranking_path_is_saved_on_the_server()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("tap Btn_Ranking");     // no nick yet: it asks for one
        player.WaitScreen(10, "닉네임 설정");
        player.Send("wait 0.5");
        player.Send("type Input_Text 미로왕2");
        player.Send("tap Btn_OK");
        Assert.Contains("[미로왕2]", player.WaitScreen(10, "닉네임 변경 완료"));
        InOrder(server.Output, "> se|", "|nick|미로왕2\n", "< se|", "> ge|", "|nick\n", "|미로왕2\n");
    }

    [Fact]
    public void Report_mail_goes_to_the_server()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("tap Btn_SandMail");
        player.WaitScreen(10, "신고및 건의");
        player.Send("wait 0.5");
        player.Send("type Input_Text 길이 | 너무 어려워요");
        player.Send("tap Btn_OK");
        Assert.Contains("빠른시일내 답변 드리겠습니다", player.WaitScreen(10, "문의메일 발송성공"));
        Assert.Matches(@"> m_s_admin\|\d+\|신고\|건의합니다\|`길이 \| 너무 어려워요`\n< m_s_admin\|\d+\|ok", server.Output);
    }

    [Fact]
    public void Leaving_the_account_goes_back_to_the_boot_scene_which_joins_anew()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("tap Btn_LeaveAccount");
        player.WaitScreen(10, "계정 탈퇴를 진행하시겠습니까");
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        player.WaitScreen(10, "Input_Reason");
        player.Send("wait 0.5");
        player.Send("type Input_Reason 재미없어요");
        player.Send("tap Btn_Leave");
        player.WaitScreen(10, "탈퇴 완료");
        Assert.Matches(@"> KILL_ME\|\d+\|재미없어요\n< KILL_ME\|\d+\|ok", server.Output);
        int from = server.Output.Length;
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        // The boot scene checks the version again; the old id is gone (MSG|40), so a new account is made.
        var after = After(server, from, "< login|", 60);
        InOrder(after, "|ver_and\n", "< MSG|40", "|my_name\n", "> jo|", "|guest1002|", "< login|");
        var joins = Regex.Matches(server.Output, @"> jo\|\d+\|guest\d+\|(\d+)\|");
        Assert.Equal(2, joins.Count);
        Assert.Equal(joins[0].Groups[1].Value, joins[1].Groups[1].Value);   // the new account has the phone's password again
        player.WaitScreen(30, "Label_Gem \"30\"");
    }

    [Fact]
    public void Server_alert_shows_on_the_top_message()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        server.Send("alert 서버 점검 | 10분 후");
        var screen = player.WaitScreen(10, "서버 점검 | 10분 후");
        Assert.Matches(@"Sprite_TopMessage[^\n]*\n\s*Label ""서버 점검 \| 10분 후""", screen);
    }

    [Fact]
    public void Server_buttons_dim_while_the_server_is_away_and_the_gems_refresh_when_it_is_back()
    {
        var home = Proc.NewHome();
        var server = Proc.Server();
        using var player = Lobby(home);
        var screen = player.WaitScreen(10, "Label_Gem \"30\"");
        foreach (var b in ServerButtons) Assert.Contains(b + " sprite=" + b + " [button]\n", screen);
        Assert.DoesNotContain("Icon_Offline", screen);
        var login = Regex.Match(server.Output, @"> login\|\d+\|(\w+)\|(\d+)\|");

        server.Dispose();
        screen = player.WaitScreen(20, "Icon_Offline");
        foreach (var b in ServerButtons) Assert.Contains(b + " sprite=" + b + " [button disabled]", screen);
        Assert.True(Regex.Matches(screen, @"Icon_Offline\(Clone\) sprite=icon_offline").Count >= ServerButtons.Length);

        // The server comes back knowing the player, who now has 45 gems there (the client retries after its 1 min pause).
        using var again = Proc.Server(null, Proc.ServerData(home, d =>
        {
            d["new_account"]["gem"] = 45;
            d["accounts"] = new JsonArray(new JsonObject { ["uid"] = login.Groups[1].Value, ["pass"] = login.Groups[2].Value });
        }));
        screen = player.WaitScreen(100, "Label_Gem \"45\"");
        foreach (var b in ServerButtons) Assert.Contains(b + " sprite=" + b + " [button]\n", screen);
        Assert.DoesNotContain("Icon_Offline", screen);
        InOrder(again.Output, "> login|", "|q\n", "> inven|", "|money\n", "< inven|", "|money|45|");
    }

    [Fact]
    public void Exit_sends_exit_to_the_server_and_quits()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("key Escape");
        player.WaitScreen(10, "게임을 종료 하시겠습니까?");
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        Assert.True(player.Exited(10));
        server.WaitOutput("> exit\n", 5);
    }

    [Fact]
    public void Empty_nick_and_empty_reason_are_sent_and_the_servers_MSG_is_shown()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("tap Btn_Ranking");
        player.WaitScreen(10, "닉네임 설정");
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        Assert.Contains("오류", player.WaitScreen(10, "잘못된 값을 요청하였음"));
        Assert.Matches(@"> se\|\d+\|nick\|\n< MSG\|18\n", server.Output);
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        player.Send("wait 1");

        player.Send("tap Btn_LeaveAccount");
        player.WaitScreen(10, "계정 탈퇴를 진행하시겠습니까");
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        player.WaitScreen(10, "Input_Reason");
        player.Send("wait 0.5");
        player.Send("tap Btn_Leave");
        var screen = player.WaitScreen(10, "PopupLeaveAccount", "잘못된 값을 요청하였음");
        Assert.Matches(@"> KILL_ME\|0\|\n< MSG\|18\n", server.Output);
        Assert.DoesNotContain("탈퇴 완료", screen);
    }
}
