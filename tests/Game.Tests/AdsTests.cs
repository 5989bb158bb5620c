using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

// Ads as the program runs them (server stand-in + player): the AdMob banner, rewarded videos (lobby free gift, shop, the other
// publishers' networks), MainTestScene's interstitials, native ads, the Tapjoy offerwall and the ad log on the server; then the
// rules they rest on. Full-screen ads show as "AdScreen": they close by themselves once run, or earlier by "Ad_Close".
public class AdsTests
{
    // The lobby (English: no terms popup). A Test build asks about the AdMob test device first: "add for now" lets AdMob serve.
    static Proc Lobby(string home, string dir = null, bool testDevice = true)
    {
        var player = Proc.Player(home, "en_US.UTF-8", "", dir);
        if (testDevice) player.Send("answer 임시로 추가");
        player.WaitOutput("[Toast] READY_TOUCH", 40);
        player.Send("wait 0.5");
        return player;
    }

    // Taps once the popup on screen has finished opening.
    static void Tap(Proc player, string path)
    {
        player.Send("wait 0.5");
        player.Send("tap " + path);
    }

    // A copy of the server's data file with skeleton_json values changed.
    static string Data(string home, params (string key, JsonNode value)[] values)
    {
        return Proc.ServerData(home, data => { foreach (var (key, value) in values) data["public"]["skeleton_json"][key] = value; });
    }

    // A copy of the player built for another publisher, with AdsSettings values changed.
    static string Build(string publisher, params (string key, string value)[] ads)
    {
        var dir = Proc.PlayerCopy();
        var settings = Path.Combine(dir, "Assets", "Resources", "Settings");
        var build = JsonNode.Parse(File.ReadAllText(Path.Combine(settings, "BuildSettings.json")));
        build["PublisherType"] = publisher;
        File.WriteAllText(Path.Combine(settings, "BuildSettings.json"), build.ToJsonString());
        var adsSettings = JsonNode.Parse(File.ReadAllText(Path.Combine(settings, "AdsSettings.json")));
        foreach (var (key, value) in ads) adsSettings[key] = value;
        File.WriteAllText(Path.Combine(settings, "AdsSettings.json"), adsSettings.ToJsonString());
        return dir;
    }

    [Fact]
    public void Banner_shows_in_the_lobby_hides_under_the_terms_and_the_exit_popup_shows_its_rectangle_until_closed()
    {
        using var server = Proc.Server();
        using var player = Proc.Player(Proc.NewHome());
        player.Send("answer 임시로 추가");
        Assert.DoesNotContain("[Banner]", player.WaitScreen(30, "이용약관 동의"));
        player.Send("wait 0.5");
        player.Send("tap Toggle_Terms");
        player.Send("tap Toggle_Privacy");
        Tap(player, "Btn_OK");
        player.WaitOutput("[Toast] READY_TOUCH", 30);
        player.WaitScreen(10, "[Banner] Bottom 360x50");
        player.Send("key Escape");
        var exit = player.WaitScreen(10, "게임 종료", "[Banner] Top 300x250");
        Assert.DoesNotContain("[Banner] Bottom", exit);
        Tap(player, "Btn_Cancel");
        player.Send("wait 1");
        Assert.DoesNotContain("[Banner] Top 300x250", player.Show());
    }

    [Fact]
    public void Free_gift_video_grants_50_gems_through_the_server_which_counts_each_view()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Gacha");
        player.WaitScreen(10, "Label_Ad \"AdMob Test Ad (rewarded video)\"");
        player.WaitScreen(10, "리워드 동영상 광고\\n보상: ★50", "Label_Gem \"80\"");
        server.WaitOutput("|gem|50", 10);
        Assert.Contains("|heart2|-1", server.Output);
        Assert.Contains("|movie_s|동영상 광고 - 무료상자|1", server.Output);
        Assert.Contains("|movie_e|동영상 광고 - 무료상자|1", server.Output);
        Tap(player, "Btn_OK");
        Tap(player, "Btn_Gacha");
        player.WaitScreen(10, "Label_Gem \"130\"");
        Assert.Matches(@"< pay_ad\|\d+\|2\n", server.Output);
    }

    [Fact]
    public void Shop_video_grants_15_gems()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Shop");
        Tap(player, "Btn_Video");
        player.WaitScreen(10, "Label_Ad \"AdMob Test Ad (rewarded video)\"");
        player.WaitScreen(10, "리워드 동영상 광고\\n보상: ★15", "Label_Gem \"45\"");
        Assert.Contains("|gem|15", server.Output);
        Assert.Contains("|movie_e|동영상 광고 - 상점|1", server.Output);
    }

    [Fact]
    public void Linevungle_plays_the_free_gift_on_Vungle_without_a_banner_and_Beltenex_on_AdColony()
    {
        using var server = Proc.Server();
        using (var player = Lobby(Proc.NewHome(), Build("Linevungle"), false))
        {
            Tap(player, "Btn_Gacha");
            Assert.DoesNotContain("[Banner]", player.WaitScreen(10, "Label_Ad \"Vungle video ad\""));
            player.WaitScreen(10, "보상: ★50", "Label_Gem \"80\"");
            server.WaitOutput("|movie_e|동영상 광고 - 무료상자|1", 10);
        }
        using (var player = Lobby(Proc.NewHome(), Build("Beltenex"), false))
        {
            Tap(player, "Btn_Gacha");
            player.WaitScreen(10, "Label_Ad \"AdColony video ad\"");
            player.WaitScreen(10, "보상: ★50", "Label_Gem \"80\"");
        }
    }

    [Fact]
    public void A_video_closed_before_its_end_or_not_served_shows_the_failure_text_and_grants_nothing()
    {
        using var server = Proc.Server();
        // Not a registered test device: AdMob serves no ad.
        using (var player = Lobby(Proc.NewHome(), null, false))
        {
            Tap(player, "Btn_Gacha");
            var screen = player.WaitScreen(10, "리워드 동영상 광고\\n시청 실패");
            Assert.Contains("Label_Gem \"30\"", screen);
            Assert.DoesNotContain("AdScreen", screen);
            Assert.DoesNotContain("|movie_s|", server.Output);
        }
        // Closed before its end: shown, not rewarded.
        using (var player = Lobby(Proc.NewHome()))
        {
            Tap(player, "Btn_Gacha");
            player.WaitScreen(10, "Ad_Close");
            player.Send("tap Ad_Close");
            Assert.Contains("Label_Gem \"30\"", player.WaitScreen(10, "리워드 동영상 광고\\n시청 실패"));
            server.WaitOutput("|movie_s|", 5);
        }
        // Beltenex: an ad the network can't serve is shown as used up.
        using (var player = Lobby(Proc.NewHome(), Build("Beltenex", ("AndroidAdColonyRewardId", "")), false))
        {
            Tap(player, "Btn_Gacha");
            player.WaitScreen(10, "광고가 모두 소진되었습니다.");
        }
        Assert.DoesNotContain("|movie_e|", server.Output);
        Assert.DoesNotContain("|gem|50", server.Output);
        Assert.DoesNotContain("|heart2|", server.Output);
    }

    [Fact]
    public void Banner_stays_hidden_while_a_popup_that_hid_it_is_open_and_comes_back_after_each()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Data(home, ("view_bigbanner", true), ("view_moregame", true)));
        using var player = Proc.Player(home, "en_US.UTF-8");
        player.Send("answer 임시로 추가");
        Assert.DoesNotContain("[Banner]", player.WaitScreen(40, "Label_Title \"여름 이벤트\""));
        Tap(player, "Btn_Close");
        Assert.DoesNotContain("[Banner]", player.WaitScreen(10, "Label_Title \"신규 미로\""));
        Tap(player, "Btn_Close");
        Assert.DoesNotContain("[Banner]", player.WaitScreen(10, "Label_Title \"추천 게임\""));
        Tap(player, "Btn_Close");
        player.WaitOutput("[Toast] READY_TOUCH", 20);
        player.WaitScreen(10, "[Banner] Bottom 360x50");
        // MainTestScene hides it as well.
        player.Send("tap Btn_Test");
        Assert.DoesNotContain("[Banner]", player.WaitScreen(10, "screen: MainTestScene"));
        player.Send("tap Btn_LoadMainScene");
        player.WaitScreen(20, "screen: MainScene", "[Banner] Bottom 360x50");
    }

    [Fact]
    public void Test_scene_interstitial_shows_and_closes_a_click_is_logged_and_Ogury_shows_its_result()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        player.Send("tap Btn_Test");
        player.WaitScreen(10, "Btn_InterstitialAd");
        player.Send("tap Btn_InterstitialAd");
        player.WaitScreen(10, "Label_Ad \"AdMob Test Ad (interstitial)\"");
        player.Send("tap Ad_Click");
        player.WaitOutput("[Dialog] 광고 클릭됨: Type: AdmobInterstitial, Place: 전면광고 테스트", 10);
        server.WaitOutput("|full|전면광고 테스트|1", 10);
        player.Send("wait 1.5");
        Assert.DoesNotContain("AdScreen", player.Show());
        player.Send("tap Btn_OguryInterstitialAd");
        player.WaitScreen(10, "Label_Ad \"Ogury interstitial ad\"");
        player.WaitOutput("[Dialog] Ogury 전면광고 테스트: 성공", 10);
        Assert.DoesNotContain("AdScreen", player.Show());
    }

    [Fact]
    public void Native_ads_fill_the_exit_popup_and_test_scene_views_refresh_on_their_interval_and_hide_the_banner()
    {
        var home = Proc.NewHome();
        using var server = Proc.Server(null, Data(home, ("facebook_ad", "3:3")));
        using var player = Lobby(home);
        player.WaitScreen(10, "[Banner] Bottom 360x50");
        player.Send("key Escape");
        player.WaitScreen(10, "Label_Title \"Local test ad 1\"", "Label_Subtitle \"Audience Network stand-in\"",
            "Label_SocialContext \"Sponsored\"", "Texture_Cover texture=\n", "Label \"Learn More\"");
        player.WaitScreen(10, "Label_Title \"Local test ad 2\"");
        player.Send("tap NativeAd/View/Btn_Action");
        server.WaitOutput("|band|종료팝업|1", 10);
        Tap(player, "Btn_Cancel");
        player.Send("wait 1");
        Assert.DoesNotContain("[Banner]", player.Show());
        player.Send("tap Btn_Test");
        player.WaitScreen(10, "Btn_ShowFacebookBanner");
        player.Send("tap Btn_ShowFacebookBanner");
        player.Send("tap Btn_ShowFacebookCover");
        var test = player.WaitScreen(10, "FbNativeAdBanner", "Label_Message \"Sponsored\"", "FbNativeAdCover", "Label_Subtitle");
        Assert.Equal(2, test.Split("Label_Title \"Local test ad").Length - 1);
        player.Send("tap Btn_HideFacebook");
        player.Send("wait 0.5");
        var hidden = player.Show();
        Assert.DoesNotContain("FbNativeAdBanner", hidden);
        Assert.DoesNotContain("FbNativeAdCover", hidden);
    }

    [Fact]
    public void Tapjoy_offerwall_earnings_become_gems_in_the_shop_and_a_dialog_in_the_test_scene()
    {
        using var server = Proc.Server();
        using var player = Lobby(Proc.NewHome());
        Tap(player, "Btn_Shop");
        Tap(player, "Btn_Tapjoy");
        player.WaitScreen(10, "Label_Ad \"Tapjoy offerwall: complete the offer for 10 Jewel\"");
        player.Send("tap Ad_Click");
        player.Send("tap Ad_Close");
        player.WaitScreen(10, "탭조이 차감", "10Jewel", "Label_Gem \"40\"");
        Assert.Contains("|gem|10", server.Output);
        Assert.Contains("|offerwall|offerwall|10", server.Output);
        Tap(player, "PopupOk(Clone)/Sprite_Body/Btn_OK");
        Tap(player, "PopupShopLite(Clone)/Sprite_Body/Btn_Close");
        player.Send("wait 1");
        player.Send("tap Btn_Test");
        player.WaitScreen(10, "Btn_Tapjoy");
        player.Send("tap Btn_Tapjoy");
        player.WaitScreen(10, "Tapjoy offerwall");
        player.Send("tap Ad_Click");
        player.Send("tap Ad_Close");
        player.WaitOutput("[Dialog] 탭조이 차감: 10Jewel", 10);
        // Nothing earned since: the check spends nothing.
        player.Send("tap Btn_TapjoyCheck");
        player.Send("wait 1");
        Assert.Equal(2, player.Output.Split("[Dialog] 탭조이 차감").Length);
    }

    // ---- the rules they rest on, through the game's own classes ----

    [Fact]
    public void Banner_loads_again_after_a_failed_load_and_a_move_keeps_the_count_of_popups_over_it()
    {
        PlatformTests.UseHome(Proc.NewHome());
        var banner = new CustomBannerAd();
        banner.Init();
        try
        {
            // Not a test device: the load fails; once it is, the same show loads it.
            AdmobHelper.IgnoreCheckAdmobTestDevice = false;
            banner.UpdateViewState();
            PlatformTests.Frames(() => banner.State == CustomBannerAd.AdState.FailedToLoad);
            AdmobHelper.IgnoreCheckAdmobTestDevice = true;
            banner.UpdateViewState();
            PlatformTests.Frames(() => banner.State == CustomBannerAd.AdState.Showing, 3);
            // Moved while a popup hides it: the popup's close shows it again, at the new place.
            banner.SetViewStateRef(false);
            banner.ChangeAdPosition(BannerAdPositionType.Top);
            banner.SetViewStateRef(true);
            PlatformTests.Frames(() => banner.State == CustomBannerAd.AdState.Showing, 3);
            Assert.Contains(GoogleMobileAds.Api.BannerView.Live, b => b.Position == GoogleMobileAds.Api.AdPosition.Top && b.IsShown);
        }
        finally { banner.ForceHide(); AdmobHelper.IgnoreCheckAdmobTestDevice = false; }
    }
}
