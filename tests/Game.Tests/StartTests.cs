using Xunit;

// The game starts as a phone starts it (no game server): logo, terms consent, lobby, exit.
public class StartTests
{
    static void AcceptTerms(Proc player)
    {
        player.WaitScreen(30, "이용약관 동의");
        player.Send("wait 0.5");
        player.Send("tap Toggle_Terms");
        player.Send("tap Toggle_Privacy");
        player.Send("wait 0.3");
        player.Send("tap Btn_OK");
    }

    [Fact]
    public void Start_goes_from_the_logo_through_the_terms_to_the_lobby_offline()
    {
        var home = Proc.NewHome();
        using (var player = Proc.Player(home))
        {
            Assert.Contains("Label_Ver \"1\"", player.WaitScreen(30, "Ani_Logo", "Label_Ver \"1\""));
            AcceptTerms(player);
            player.WaitOutput("[Toast] READY_TOUCH", 30);
            Assert.Contains("screen: MainScene", player.WaitScreen(10, "Label_Gem \"0\"", "Btn_Play"));
        }
        // Accepted once, it is not asked again.
        using (var player = Proc.Player(home))
        {
            player.WaitOutput("[Toast] READY_TOUCH", 40);
            Assert.DoesNotContain("이용약관 동의", player.Output);
        }
    }

    [Fact]
    public void Refusing_the_terms_explains_and_asks_again()
    {
        using var player = Proc.Player(Proc.NewHome());
        player.WaitScreen(30, "이용약관 동의");
        player.Send("wait 0.5");
        player.Send("key Escape");
        player.WaitScreen(10, "약관 동의가 필요합니다");
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        var screen = player.WaitScreen(10, "이용약관 동의");
        Assert.Contains("screen: CiScene", screen);
        Assert.DoesNotContain("약관 동의가 필요합니다", screen);
    }

    [Fact]
    public void Back_key_in_the_lobby_asks_to_exit_cancel_stays_ok_quits()
    {
        using var player = Proc.Player(Proc.NewHome(), "en_US.UTF-8");
        player.WaitOutput("[Toast] READY_TOUCH", 40);
        player.Send("wait 1");
        player.Send("key Escape");
        player.WaitScreen(10, "게임 종료");
        player.Send("wait 0.5");
        player.Send("tap Btn_Cancel");
        player.Send("wait 1");
        Assert.DoesNotContain("게임 종료", player.Show());
        player.Send("key Escape");
        player.WaitScreen(10, "게임 종료");
        player.Send("wait 0.5");
        player.Send("tap Btn_OK");
        Assert.True(player.Exited(10));
    }
}
