using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// The lobby's mail, inventory, coupon and ranking popups against the server stand-in (a new account: two mails, one with
// attachments; items 100 x3 and 101 x1; 30 gems, 600 gold), as the program runs.
public class LobbyItemsTests
{
    // The lobby, ready for taps: past the boot steps (English: no terms popup) and the loading popup gone.
    static Proc Lobby(string home)
    {
        var player = Proc.Player(home, "en_US.UTF-8");
        player.WaitOutput("[Toast] READY_TOUCH", 60);
        for (var until = DateTime.Now.AddSeconds(30); player.Show().Contains("PopupLoading") && DateTime.Now < until; ) Thread.Sleep(300);
        return player;
    }

    // A tap once the open fade of the popup on screen has ended.
    static void Tap(Proc p, string path)
    {
        p.Send("wait 0.5");
        p.Send("tap " + path);
    }

    // Lines that follow each other on the screen (an object and its children), whatever their indent.
    static void Lines(string screen, params string[] lines)
    {
        Assert.Matches(string.Join("\\n\\s*", lines.Select(Regex.Escape)), screen);
    }

    [Fact]
    public void Mail_lists_opens_receives_receives_all_and_deletes_the_read_ones()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Mail");
        var screen = player.WaitScreen(10, "새 메일 확인", "확인하지 않은 메일이 2통 있습니다.");
        Assert.Contains("Label_타이틀 \"공지 | 점검 안내\"", screen);
        Assert.Contains("Label_발송자 \"운영자\"", screen);
        Assert.Contains("Label_타이틀 \"환영 선물\"", screen);
        Assert.Matches("Label_수신일자 \"\\d{4}/\\d{2}/\\d{2}\"", screen);
        Assert.Equal(3, screen.Split("Sprite_새메일").Length);

        Tap(player, "Btn_OK");
        Tap(player, "Item_1/Button_확인");
        screen = player.WaitScreen(10, "Label_Text \"미로 러너에 오신 것을 환영합니다!\"", "Label_Sender \"운영자\"");
        Assert.Contains("Label_아이템명 \"골드\"\n", screen);
        Assert.Contains("Label_갯수 \"x10\"", screen);
        Assert.Contains("Sprite_아이콘 sprite=item_hint", screen);

        Tap(player, "Btn_Receive");
        screen = player.WaitScreen(10, "아이템을 수령하였습니다.", "Label_Gem \"40\"");
        Assert.DoesNotContain("Sprite_GroupItem", screen);
        Assert.Matches("< inven\\|\\d+\\|money\\|40\\|1100\\|", server.Output);

        Tap(player, "Btn_OK");
        Tap(player, "Btn_Close");
        Tap(player, "Btn_ReceiveAll");
        player.WaitScreen(10, "메일의 데이터를 모두 받았습니다.");
        Tap(player, "Btn_OK");
        Tap(player, "Btn_RemoveRead");
        player.WaitScreen(10, "읽은 메일을 삭제 하시겠습니까?");
        Tap(player, "Btn_OK");
        screen = player.WaitScreen(10, "메일이 삭제 되었습니다.");
        Assert.DoesNotContain("Item_0 sprite=mail_row", screen);
        Assert.Matches("> m_d\\|\\d+\\|2\\|1\n", server.Output);
    }

    [Fact]
    public void Mail_receive_all_that_does_not_fit_keeps_the_mails_new_and_deletes_none_of_them()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(home, Proc.ServerData(home, d => d["new_account"]["inven_max"] = 1));
        using var player = Lobby(home);
        Tap(player, "Btn_Mail");
        player.WaitScreen(10, "확인하지 않은 메일이 2통 있습니다.");
        Tap(player, "Btn_OK");
        Tap(player, "Btn_ReceiveAll");
        Assert.Equal(3, player.WaitScreen(10, "인벤내 공간이 부족합니다.").Split("Sprite_새메일").Length);
        Tap(player, "Btn_OK");
        Tap(player, "Btn_RemoveRead");
        player.WaitScreen(10, "읽은 메일을 삭제 하시겠습니까?");
        Tap(player, "Btn_OK");
        player.Send("wait 1");
        Assert.Contains("Item_1 sprite=mail_row", player.Show());
        Assert.DoesNotMatch(@"> m_d\|\d+\|\d", server.Output);
    }

    [Fact]
    public void Mail_detail_without_attachments_deletes_at_once_with_unreceived_ones_asks_first()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Mail");
        player.WaitScreen(10, "확인하지 않은 메일이 2통 있습니다.");
        Tap(player, "Btn_OK");
        Tap(player, "Item_0/Button_확인");
        var screen = player.WaitScreen(10, "Label_Title \"공지 | 점검 안내\"", "Sprite_GroupLink", "Texture_Banner");
        Assert.Contains("Label_Text \"매주 월요일 04시에 점검합니다.\\n감사합니다.\"", screen);
        Assert.DoesNotContain("Sprite_GroupItem", screen);
        Tap(player, "Btn_Link");
        player.WaitOutput("OpenURL: http://127.0.0.1/notice", 10);
        Tap(player, "Btn_Delete");
        screen = player.WaitScreen(10, "메일이 삭제 되었습니다.");
        Assert.DoesNotContain("메일 삭제 경고", player.Output);
        Assert.DoesNotContain("Item_0 sprite=mail_row", screen);

        Tap(player, "Btn_OK");
        Tap(player, "Item_1/Button_확인");
        screen = player.WaitScreen(10, "Sprite_GroupItem", "Label_아이템명 \"힌트\"");
        Assert.DoesNotContain("Sprite_GroupLink", screen);
        Tap(player, "Btn_Delete");
        player.WaitScreen(10, "수령하지 않은 아이템이 있습니다.");
        Tap(player, "Btn_OK");
        screen = player.WaitScreen(10, "메일이 삭제 되었습니다.");
        Assert.DoesNotContain("Item_1 sprite=mail_row", screen);
        Assert.Matches("> m_d\\|\\d+\\|2\n", server.Output);
        Assert.Matches("> m_d\\|\\d+\\|1\n", server.Output);
        Assert.DoesNotContain("> m_r|", server.Output);
    }

    [Fact]
    public void Inventory_shows_the_items_their_detail_and_sells_with_the_slider()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Inven");
        var screen = player.WaitScreen(10, "label_공간_수치 \"2/10\"", "Item_힌트", "Item_폭탄");
        Lines(screen, "Item_힌트 sprite=Row_Item [button]", "Label_갯수 \"3\"", "Sprite_아이콘 sprite=item_hint");

        Tap(player, "Item_힌트");
        screen = player.WaitScreen(10, "Label_Name \"힌트\"", "Label_Desc \"출구 방향을 5초간 보여줍니다\"");
        Assert.Contains("Label_Count \"3\"", screen);
        Assert.Contains("Sprite_Icon sprite=item_hint", screen);
        Tap(player, "Btn_Sell");
        Tap(player, "Btn_Right");
        player.WaitScreen(10, "Label_SellCount \"2\"", "Label_금액 \"100\"");
        Tap(player, "Btn_Sell");
        server.WaitOutput("|sell|ok|30|700|", 10);
        player.Send("wait 0.5");
        screen = player.Show();
        Lines(screen, "Item_힌트 sprite=Row_Item [button]", "Label_갯수 \"1\"");
        Assert.DoesNotContain("PopupInvenDetail", screen);
    }

    [Fact]
    public void Selling_more_than_the_account_still_has_is_refused()
    {
        // The same account on two devices: the second sells the hints the first still shows.
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using var first = Lobby(home);
        Tap(first, "Btn_Inven");
        first.WaitScreen(10, "label_공간_수치 \"2/10\"");
        using (var second = Lobby(home))
        {
            Tap(second, "Btn_Inven");
            second.WaitScreen(10, "label_공간_수치 \"2/10\"");
            Tap(second, "Item_힌트");
            Tap(second, "Btn_Sell");
            Tap(second, "Btn_Right");
            Tap(second, "Btn_Right");
            Tap(second, "Btn_Sell");
            second.WaitScreen(10, "label_공간_수치 \"1/10\"");
        }
        Tap(first, "Item_힌트");
        Tap(first, "Btn_Sell");
        Tap(first, "Btn_Right");
        Tap(first, "Btn_Right");
        first.WaitScreen(10, "Label_SellCount \"3\"");
        Tap(first, "Btn_Sell");
        first.WaitScreen(10, "아이템 판매 실패", "판매할 아이템의 수량이 부족합니다.");
        Assert.Matches("< inven\\|\\d+\\|sell\\|fail\n", server.Output);
    }

    [Fact]
    public void Coupon_reward_arrives_as_a_mail()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Coupon");
        player.Send("type Input_Coupon WELCOME");
        Tap(player, "Btn_Use");
        player.WaitScreen(10, "쿠폰등록 성공", "쿠폰이 정상 등록 되었습니다.\\n메일함을 확인하세요");
        Tap(player, "Btn_OK");
        Tap(player, "Btn_Close");
        Tap(player, "Btn_Mail");
        player.WaitScreen(10, "확인하지 않은 메일이 3통 있습니다.", "Label_타이틀 \"쿠폰 보상\"");
        Tap(player, "Btn_OK");
        Tap(player, "Item_0/Button_확인");
        player.WaitScreen(10, "Label_Text \"WELCOME 쿠폰 보상입니다.\"", "Label_갯수 \"x20\"");
    }

    [Fact]
    public void Coupon_verdicts_fake_empty_expired_used_and_a_second_of_a_kind()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Coupon");
        foreach (var (code, text) in new[]
        {
            ("BOGUS", "쿠폰 번호가 올바르지 않습니다."), ("", "쿠폰 번호가 올바르지 않습니다."), ("OLD2015", "쿠폰의 유효기간이 만료되었습니다."),
            ("WELCOME", "쿠폰이 정상 등록"), ("WELCOME", "이미 사용된 쿠폰입니다"),
            ("EVENT-A", "쿠폰이 정상 등록"), ("EVENT-B", "같은 종류의 쿠폰을 이미 사용하셨습니다."),
            ("PRE-GOOGLE", "쿠폰이 정상 등록"), ("PRE-ONESTORE", "다른 [구글] 사전예약쿠폰을 이미 사용하셨습니다."),
        })
        {
            player.Send("type Input_Coupon " + code);
            Tap(player, "Btn_Use");
            player.WaitScreen(10, text);
            Tap(player, "Btn_OK");
            player.Send("wait 0.5");
            Assert.DoesNotContain("쿠폰등록", player.Show());
        }
        Assert.Contains("> coupon|0|\n< coupon|", server.Output);
    }

    [Fact]
    public void Ranking_asks_a_nick_then_shows_rules_countdown_rows_and_my_row()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Ranking");
        player.WaitScreen(10, "닉네임 설정");
        player.Send("type Input_Text Tester");
        Tap(player, "Btn_OK");
        player.WaitScreen(10, "닉네임 변경 완료");
        Tap(player, "Btn_OK");
        Tap(player, "Btn_Ranking");
        var screen = player.WaitScreen(10, "Label_Title \"주간 랭킹\"", "Label_FullUser \"5\"", "Label_순위 \"my\"");
        Assert.Matches("Label_FinishDay \"(\\d+d )?(\\d+h )?\\d+m \"", screen);
        Lines(screen, "Label_순위 \"5\"", "Label_닉네임 \"Tester\"", "Label_점수 \"0\"");
        // rank 1: first rule (gem 100); rank 3: "3위 이내" (gem 50); rank 4 of 5: 80% so "0위 이외" (gold 100)
        Lines(screen, "Label_닉네임 \"미로왕\"", "Label_점수 \"9000\"", "Sprite_보상박스 sprite=reward_box", "Label_갯수 \"x100\"", "Sprite_아이콘 sprite=item_gem");
        Lines(screen, "Label_닉네임 \"길찾기\"", "Label_점수 \"1200\"", "Sprite_보상박스 sprite=reward_box", "Label_갯수 \"x50\"");
        Lines(screen, "Label_닉네임 \"Newbie\"", "Label_점수 \"100\"", "Sprite_보상박스 sprite=reward_box", "Label_갯수 \"x100\"", "Sprite_아이콘 sprite=item_gold");

        Tap(player, "Btn_RewardList");
        screen = player.WaitScreen(10, "Label_Title \"랭킹 보상\"", "Label_순위 \"1 Rank Higher\"", "Label_순위 \"0 Rank Lower\"");
        Lines(screen, "Label_순위 \"In the 50% Rank\"", "Label_아이템명 \"폭탄\"");
        player.Send("wait 0.5");
        Assert.DoesNotContain("PopupRanking(Clone)", player.Show());
    }

    [Fact]
    public void Multi_ranking_opened_by_the_host_shows_both_tabs_and_the_offline_view()
    {
        using (var server = Proc.Server())
        using (var player = Lobby(Proc.NewHome()))
        {
            player.Send("open Prefabs/Ui_Popup/PopupMultiRanking");
            Tap(player, "Tab_Weekly");
            var screen = player.WaitScreen(10, "Label_점수 \"3000\"", "Label_FullUser \"3\"");
            Assert.Contains("Label_닉네임 \"????\"", screen); // my row: no nick yet
            Lines(screen, "Label_점수 \"800\"", "Sprite_보상박스 sprite=reward_box", "Label_갯수 \"50\"");
            Tap(player, "Tab_Best");
            screen = player.WaitScreen(10, "Label_점수 \"20000\"", "Label_점수 \"15000\"");
            Assert.DoesNotContain("Sprite_보상박스", screen);
            Assert.Contains("Label_FinishDay \"\"", screen);
        }
        // No game server: the tab shows the offline view.
        using (var player = Lobby(Proc.NewHome()))
        {
            player.Send("open Prefabs/Ui_Popup/PopupMultiRanking");
            Tap(player, "Tab_Weekly");
            var screen = player.WaitScreen(10, "OFFLINE", "Label_순위 \"N/A\"", "Label_FullUser \"?\"");
            Assert.DoesNotContain("OnlineRoot", screen);
        }
    }
}
