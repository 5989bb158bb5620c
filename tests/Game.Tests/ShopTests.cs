using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// The shop, the gacha and the in-app store, as the program runs (server stand-in + player). The billing stand-ins answer
// unpaid; a test pays for one purchase by writing it into the stand-ins' test hook file (stubs/Plugins/Billing.cs).
public class ShopTests
{
    static Proc Lobby(string home, string lang = "en_US.UTF-8", string dir = null, bool ads = false)
    {
        var player = Proc.Player(home, lang, "", dir);
        if (ads) player.Send("answer 임시로 추가");   // the AdMob test-device question: let AdMob serve
        if (lang.StartsWith("ko"))
        {
            player.WaitScreen(30, "이용약관 동의");
            player.Send("wait 0.5");
            player.Send("tap Toggle_Terms");
            player.Send("tap Toggle_Privacy");
            player.Send("wait 0.3");
            player.Send("tap Btn_OK");
        }
        player.WaitOutput("[Toast] READY_TOUCH", 40);
        player.Send("wait 0.5");
        return player;
    }

    static Proc Shop(string home, string lang = "en_US.UTF-8", string dir = null)
    {
        var player = Lobby(home, lang, dir);
        player.Send("tap Btn_Shop");
        player.WaitScreen(10, "PopupShopLite(Clone)", "Item_힌트");
        player.Send("wait 0.5");
        return player;
    }

    // The test's own payment: one purchase of this product is paid.
    static void Pay(string home, string line)
    {
        var dir = Path.Combine(home, ".config", "unity3d", "Pelnono", "Maze Runner", "PluginStandIns");
        Directory.CreateDirectory(dir);
        File.AppendAllText(Path.Combine(dir, "billing_paid"), line + "\n");
    }

    // The player run with other settings: a copy whose BuildSettings names another publisher.
    static string Build(string publisher)
    {
        var dir = Proc.PlayerCopy();
        var file = Path.Combine(dir, "Assets", "Resources", "Settings", "BuildSettings.json");
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"PublisherType\": \"Default\"", "\"PublisherType\": \"" + publisher + "\""));
        return dir;
    }

    // A copy of the server's data file, changed.
    static string Data(string home, Action<JsonNode> change)
    {
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "Game.sln"))) root = root.Parent;
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(root.FullName, "stubs", "GameServer", "data.json")));
        change(data);
        var path = Path.Combine(home, "data.json");
        File.WriteAllText(path, data.ToJsonString());
        return path;
    }

    // Taps the OK of the popup on top after its open fade.
    static void Ok(Proc player)
    {
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        player.Send("wait 0.5");
    }

    [Fact]
    public void Star_pack_unpaid_fails_paid_is_verified_by_the_server_and_adds_the_stars()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using var player = Shop(home, "ko_KR.UTF-8");
        player.WaitScreen(5, "Label_Gem \"30\"");
        player.Send("tap Item_3");   // arm_item_1100: ★100
        Assert.Contains("Label_Title \"알림\"", player.WaitScreen(10, "Label_Text \"실패\""));
        Assert.Contains("[Billing] arm_item_1100: UNPAID", player.Output);
        Assert.DoesNotContain("> pay|", server.Output);
        Ok(player);

        Pay(home, "arm_item_1100");
        player.Send("tap Item_3");
        player.WaitScreen(10, "Label_Text \"별 100\"", "Label_Gem \"130\"");
        Assert.Matches(@"> pay\|\d+\|arm_item_1100\|1100\|[^|]+\|[^|]+\|GPA\.\w+\|google\n< pay\|\d+\|ok", server.Output);
        Ok(player);

        // The server credited them: the shop opened again reads 130 from it.
        player.Send("tap PopupShopLite(Clone)/Sprite_Body/Btn_Close");
        player.Send("wait 1");
        player.Send("tap Btn_Shop");
        server.WaitOutput("|now|130|", 10);
        player.WaitScreen(10, "PopupShopLite(Clone)", "Label_Gem \"130\"");
    }

    [Fact]
    public void Packages_show_their_rows_and_detail_one_is_bought_one_beyond_the_gems_is_refused()
    {
        using var server = Proc.Server();
        using var player = Shop(Proc.NewHome());
        player.Send("tap Tab 2");
        var screen = player.WaitScreen(10, "Item_pkg_starter", "Item_pkg_gold");
        foreach (var text in new[] { "\"초보자 패키지\"", "\"12월 31일 까지\\n한정 판매 !!\"", "\"50%\"", "Label_금액 \"20\"", "\"골드 패키지\"", "\"30%\"", "Label_금액 \"50\"" })
            Assert.Contains(text, screen);

        player.Send("tap Item_pkg_starter/Button_상세");
        screen = player.WaitScreen(10, "PopupShopDetail(Clone)", "Label_Desc \"힌트 5개와 폭탄 3개\"");
        Assert.Contains("Label_아이템이름 \"힌트\"", screen);
        Assert.Contains("Label_아이템이름 \"폭탄\"", screen);
        Assert.Contains("Label_Price \"20\"", screen.Split("PopupShopDetail(Clone)")[1]);   // the row's price
        player.Send("wait 0.5");
        player.Send("tap PopupShopDetail(Clone)/Sprite_Body/Btn_Buy");
        player.WaitScreen(10, "패키지 상품 구매");
        Ok(player);
        player.WaitScreen(10, "Label_Text \"패키지 상품을 구매하였습니다.\"", "Label_Gem \"10\"");
        Assert.Contains("< pakage|", server.Output.Substring(server.Output.IndexOf("|buy|pkg_starter", StringComparison.Ordinal)));
        Ok(player);

        // 50 gems, 10 left: the server refuses.
        player.Send("tap Item_pkg_gold/Button_상세");
        player.WaitScreen(10, "Label_Name \"골드 패키지\"");
        player.Send("wait 0.5");
        player.Send("tap PopupShopDetail(Clone)/Sprite_Body/Btn_Buy");
        player.WaitScreen(10, "패키지 상품 구매");
        Ok(player);
        player.WaitScreen(10, "Label_Title \"아이템 판매 실패\"", "Label_Gem \"10\"");
        Assert.Matches(@"\|buy\|pkg_gold\n< pakage\|\d+\|buy\|fail", server.Output);
    }

    [Fact]
    public void Shop_items_bought_with_gems_or_gold_fly_to_the_gems_and_too_little_gold_gives_the_reason()
    {
        using var server = Proc.Server();
        using var player = Shop(Proc.NewHome());
        player.Send("tap Item_힌트/Button_구입");
        player.WaitScreen(10, "상품 구매", "힌트 상품을");
        Ok(player);
        player.WaitScreen(5, "FlyItem(Clone)", "Label_Gem \"25\"");
        Assert.Matches(@"\|buy\|100:1\n< inven\|\d+\|buy\|ok\|25\|", server.Output);
        for (int i = 0; i < 3; i++)   // 300 gold each, 600 to spend
        {
            player.Send("wait 1");
            player.Send("tap Item_폭탄/Button_구입");
            Ok(player);
        }
        player.WaitScreen(10, "Label_Title \"아이템 구입 실패\"", "gold로 아이템 구입을");
        Assert.Equal(2, Regex.Matches(server.Output, @"< inven\|\d+\|buy\|ok\|25\|(300|0)\|").Count);
    }

    [Fact]
    public void Full_shop_lists_items_by_category_and_price_and_buys_or_gives_the_reason()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("open Prefabs/Ui_Popup/PopupShop");
        var screen = player.WaitScreen(10, "PopupShop(Clone)", "Item_발자국");
        var normal = screen.Substring(screen.IndexOf("Panel_Items0", StringComparison.Ordinal));
        normal = normal.Substring(0, normal.IndexOf("Panel_Items1", StringComparison.Ordinal));
        foreach (var (name, icon, price) in new[] { ("힌트", "item_gem", "5"), ("폭탄", "item_gold", "300"), ("발자국", "item_heart", "2") })
            Assert.Matches("Label_아이템이름 \"" + name + "\"\\n\\s+Sprite_금액백판 sprite=price_back\\n\\s+Sprite_아이콘 sprite=" + icon + "\\n\\s+Label_금액 \"" + price + "\"", normal);
        Assert.DoesNotContain("시계", screen);   // not for sale

        player.Send("wait 0.5");
        player.Send("tap Item_힌트/Button_구입");
        Ok(player);
        screen = player.WaitScreen(5, "FlyItem(Clone)", "Label_개수 \"4\"");
        Assert.DoesNotContain("인벤 정보 오류", screen);
        for (int i = 0; i < 3; i++)
        {
            player.Send("wait 1");
            player.Send("tap Item_폭탄/Button_구입");
            Ok(player);
        }
        player.WaitScreen(10, "Label_Title \"아이템 구입 실패\"", "gold로 아이템 구입을");
    }

    [Fact]
    public void Restore_restores_nothing_unpaid_and_the_paid_non_consumable_once_bought()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using (var player = Shop(home))
        {
            player.Send("tap Btn_Restore");
            var screen = player.WaitScreen(10, "Label_Title \"결제 복구\"", "Label_Text \"성공\"");
            Assert.DoesNotContain("InAppProductNonConsumableTest 결제 복구", screen);
            Ok(player);

            Pay(home, "remove_ads");
            player.Send("tap Btn_RemoveAd");
            Assert.Matches(@"> pay\|\d+\|InAppProductNonConsumableTest\|3300\|.*\|google\n< pay\|\d+\|ok", server.WaitOutput("< pay|", 10));
            player.Send("wait 1");
            player.Send("tap Btn_Restore");
            player.WaitScreen(10, "Label_Title \"InAppProductNonConsumableTest 결제 복구\"");
        }
        // The next start: the store account still owns it.
        using (var player = Shop(home))
        {
            player.Send("tap Btn_Restore");
            player.WaitScreen(10, "Label_Title \"InAppProductNonConsumableTest 결제 복구\"");
        }
    }

    [Fact]
    public void Free_gift_when_the_days_ad_rewards_are_used_up_shows_the_servers_refusal()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Data(home, d => d["new_account"]["heart2"] = 0));
        using var player = Lobby(home, ads: true);
        player.Send("tap Btn_Gacha");
        player.WaitScreen(10, "AdScreen");
        var screen = player.WaitScreen(10, "Label_Text \"오늘의 광고 보상을 모두 받았습니다.\"");
        Assert.Contains("Label_Gem \"30\"", screen);
        Assert.Matches(@"\|heart2\|-1\n< MSG\|86", server.Output);
        Assert.DoesNotContain("|gem|50", server.Output);
    }

    [Fact]
    public void Gacha_shows_the_chances_draws_on_the_server_for_100_points_and_then_refuses()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("open Prefabs/Ui_Popup/PopupGacha");
        player.WaitScreen(10, "Label_Title \"무료 상자\"");
        player.Send("wait 0.5");
        player.Send("tap Btn_Percent");
        var screen = player.WaitScreen(10, "Label_확률 \"60.0%\"");
        Assert.Contains("Label_아이템 \"폭탄 x1, 발자국 x1\"", screen);
        Assert.Contains("Label_확률 \"30.0%\"", screen);
        Assert.Contains("Label_아이템 \"골드 x500\"", screen);

        player.Send("tap Btn_Open");
        player.WaitScreen(10, "PopupGachaDetail(Clone)", "Ani_Box");
        var result = Regex.Match(server.WaitOutput("< gacha|", 10), @"< gacha\|\d+\|(.+)\n").Groups[1].Value;
        player.Send("wait 0.5");
        player.Send("tap Ani_Box");
        player.WaitScreen(10, "Label_Title \"무료 상자 뽑기 결과\"", "Label_Text \"" + result + "\"");
        player.Send("wait 0.5");
        player.Send("tap PopupGachaDetail(Clone)/Sprite_Result/Btn_OK");

        // The 100 points are spent: the next box is not opened.
        player.Send("wait 1");
        player.Send("open Prefabs/Ui_Popup/PopupGacha");
        player.Send("wait 1");
        player.Send("tap Btn_Open");
        player.Send("wait 1.5");
        Assert.DoesNotContain("PopupGachaDetail(Clone)", player.Show());
        Assert.Single(Regex.Matches(server.Output, @"> gacha\|"));
    }

    [Fact]
    public void OneStore_and_MolPay_builds_take_the_buy_unpaid_and_send_no_pay_log()
    {
        using var server = Proc.Server();
        using (var player = Shop(Proc.NewHome(), "en_US.UTF-8", Build("Garronoonstore")))
        {
            player.Send("tap Item_3");
            player.WaitScreen(10, "Label_Text \"실패\"");
            Assert.Contains("[OneStore] arm_item_1100: not paid", player.Output);
        }
        using (var player = Shop(Proc.NewHome(), "en_US.UTF-8", Build("Beltenexmolpay")))
        {
            player.Send("tap Item_3");
            player.WaitScreen(10, "Label_Text \"실패\"");
            Ok(player);
            player.Send("tap Btn_MolPin");
            player.WaitScreen(10, "Label_Title \"별 구매\"", "Label_Text \"실패\"");
            Assert.Equal(2, Regex.Matches(player.Output, @"\[MolPay\] \w+: not paid").Count);
            Assert.DoesNotContain("[Billing]", player.Output);
        }
        Assert.DoesNotContain("> pay|", server.Output);
    }

    [Fact]
    public void A_paid_OneStore_receipt_refused_by_the_server_fails_is_kept_and_is_verified_again_on_the_next_start()
    {
        var home = Proc.NewHome();
        var build = Build("Garronoonstore");
        Pay(home, "arm_item_1100 1100");
        string txid, pass;
        using (var server = Proc.Server(null, Data(home, d => d["products"].AsObject().Remove("arm_item_1100"))))
        using (var player = Shop(home, "en_US.UTF-8", build))
        {
            Pay(home, "remove_ads 3300");   // a non-consumable, paid once
            player.Send("tap Btn_RemoveAd");
            Assert.Matches(@"\|remove_ads\|3300\|.*\n< pay\|\d+\|ok", server.WaitOutput("< pay|", 10));
            player.Send("wait 1");
            player.Send("tap Item_3");
            player.WaitScreen(10, "Label_Text \"실패\"");
            txid = Regex.Match(server.Output, @"> pay\|\d+\|arm_item_1100\|1100\|.*\|(TX\w+)\|onestore\n< MSG\|").Groups[1].Value;
            Assert.NotEmpty(txid);
            Ok(player);
            player.Send("tap Item_3");   // the kept receipt is sent again, no new payment
            player.WaitScreen(10, "Label_Text \"실패\"", "Label_Gem \"30\"");
            Assert.Equal(2, Regex.Matches(server.Output, @"\|" + txid + @"\|onestore\n< MSG\|").Count);
            pass = Regex.Match(server.Output, @"> login\|\d+\|guest1001\|(\w+)\|").Groups[1].Value;
        }
        // The next start, on a server that sells it: the same receipt is verified before the stars are given.
        using (var server = Proc.Server(null, Data(home, d => d["accounts"] = new JsonArray(new JsonObject { ["uid"] = "guest1001", ["pass"] = pass }))))
        using (var player = Shop(home, "en_US.UTF-8", build))
        {
            player.Send("tap Item_3");
            player.WaitScreen(10, "Label_Text \"Star 100\"", "Label_Gem \"130\"");
            Assert.Matches(@"\|" + txid + @"\|onestore\n< pay\|\d+\|ok", server.Output);
            Pay(home, "remove_ads 3300");
            Ok(player);
            player.Send("tap Btn_RemoveAd");   // OneStore's purchase history has it: not charged again
            player.Send("wait 1.5");
            Assert.DoesNotContain("[OneStore] remove_ads", player.Output);
            Assert.DoesNotContain("|remove_ads|", server.Output);
        }
    }

    [Fact]
    public void A_paid_MolPay_top_up_is_verified_by_the_server_and_adds_the_stars()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server();
        using var player = Shop(home, "en_US.UTF-8", Build("Beltenexmolpay"));
        Pay(home, "Star 500");   // a $5 PIN card at 100 stars a dollar
        player.Send("tap Btn_MolPin");
        player.WaitScreen(10, "Label_Title \"별 구매\"", "Label_Text \"500\"", "Label_Gem \"530\"");
        Assert.Matches(@"> pay\|\d+\|MolPinPayItem\|5000\|.*\|mol\n< pay\|\d+\|ok", server.Output);
    }
}
