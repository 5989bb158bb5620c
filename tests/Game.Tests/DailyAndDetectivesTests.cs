using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The maze game's daily quests (lobby popup, random maze of a difficulty, cooldown), the detectives (buy, equip, perks in play),
// the star balance and shop of the episode screen, music, and the first-time loading scene.
public class DailyAndDetectivesTests
{
    // Save parts: the daily quests' clear times, given as hours ago (null: never cleared).
    static string Daily(params double?[] hoursAgo)
    {
        var times = hoursAgo.Select(h => "\"" + (h == null ? DateTime.MinValue : DateTime.Now.AddHours(-h.Value)).ToString("s") + "\"");
        return ",\"dailyData\":{\"clearTime\":[" + string.Join(",", times) + "],\"timeString\":[null,null,null,null],\"starGet\":[0,0,0,0]}";
    }

    // The screen's maze: lines of cells "|P " and of walls "+--+" (see GameTests).
    static string[] Rows(string screen) { return GameTests.Maze(screen).Split('\n').Select(l => l.TrimStart()).ToArray(); }

    static (int x, int y) Find(string[] rows, char c)
    {
        for (int y = 0; 2 * y + 1 < rows.Length; y++)
        {
            int i = rows[2 * y + 1].IndexOf(c);
            if (i > 0) return ((i - 1) / 3, y);
        }
        return (-1, -1);
    }

    // Runs the detective to the exit: each swipe is the first step of the way from P to E, then waits for P to stop.
    static string Solve(Proc p)
    {
        var screen = p.Show();
        for (int i = 0; i < 20 && screen.Contains("Countdown"); i++) { p.Send("wait 0.5"); screen = p.Show(); }
        for (int i = 0; i < 100; i++)
        {
            if (screen.Contains("Label_Title \"CLEAR\"")) return screen;
            var rows = Rows(screen);
            var (px, py) = Find(rows, 'P');
            var (ex, ey) = Find(rows, 'E');
            if (ex >= 0)
            {
                var dist = new System.Collections.Generic.Dictionary<(int, int), int> { [(ex, ey)] = 0 };
                var queue = new System.Collections.Generic.Queue<(int x, int y)>();
                queue.Enqueue((ex, ey));
                while (queue.Count > 0)
                {
                    var c = queue.Dequeue();
                    foreach (var (n, _) in Open(rows, c.x, c.y))
                        if (dist.TryAdd(n, dist[c] + 1)) queue.Enqueue(n);
                }
                p.Send("swipe " + Open(rows, px, py).First(o => dist[o.cell] == dist[(px, py)] - 1).dir);
            }
            string before;
            do { before = GameTests.Maze(screen); p.Send("wait 0.4"); screen = p.Show(); } while (GameTests.Maze(screen) != before);
        }
        throw new Xunit.Sdk.XunitException("the exit not reached:\n" + screen);
    }

    static System.Collections.Generic.IEnumerable<((int, int) cell, string dir)> Open(string[] rows, int x, int y)
    {
        if (rows[2 * y][3 * x + 1] == ' ') yield return ((x, y - 1), "up");
        if (rows[2 * y + 2][3 * x + 1] == ' ') yield return ((x, y + 1), "down");
        if (rows[2 * y + 1][3 * x] == ' ') yield return ((x - 1, y), "left");
        if (rows[2 * y + 1][3 * x + 3] == ' ') yield return ((x + 1, y), "right");
    }

    [Fact]
    public void A_daily_quest_from_the_lobby_plays_a_random_maze_credits_its_stars_and_waits_a_day()
    {
        var home = GameTests.Home(3);
        using (var p = GameTests.Lobby(home))
        {
            Assert.Contains("Sprite_New sprite=icon_new", p.Show());
            p.Send("tap Btn_Daily");
            var popup = p.WaitScreen(20, "PopupDailyQuest");
            p.Send("tap Btn_Daily");   // again, with the popup open: nothing more opens
            Assert.Matches("Btn_EASY sprite=Btn_EASY \\[button\\]\\s+Label \"EASY\"\\s+star sprite=icon_star_01\\s+text \"\\+5\"", popup);
            Assert.Matches("Btn_NORMAL sprite=Btn_NORMAL \\[button\\]\\s+Locked", popup);
            p.Send("wait 0.5");
            p.Send("tap Btn_EASY");
            var game = p.WaitScreen(30, "screen: game_scene", "Label_Stage \"EASY\"", "BGM [playing bgm_daily]");
            Assert.DoesNotContain("EpisodeSelectUI", game);
            Assert.Equal(3 * 10 + 1, Rows(game)[0].Length);                   // EASY mazes are 10 cells wide
            var clear = Solve(p);
            Assert.DoesNotContain("Btn_Next", clear);
            Assert.Matches("Label_Reward \"\\+[345]\"", clear);                       // 1-3 stars + 2
            var reward = Regex.Match(clear, "Label_Reward \"\\+(\\d)\"").Groups[1].Value;
            p.Send("tap Btn_List");
            var lobby = p.WaitScreen(30, "screen: MainScene", "Label_Gem \"" + reward + "\"");
            Assert.DoesNotContain("Sprite_New sprite=icon_new", lobby);
            Assert.DoesNotContain("NullReferenceException", p.Errors);
        }
        using (var p = GameTests.Lobby(home))
        {
            p.Send("tap Btn_Daily");
            Assert.Matches("Btn_EASY sprite=Btn_EASY \\[button\\]\\s+Label \"23:59:\\d\\d\"", p.WaitScreen(20, "PopupDailyQuest"));
        }
    }

    [Fact]
    public void Daily_quests_unlock_with_episodes_3_8_10_and_open_again_24_hours_after_a_clear()
    {
        // Episodes 1-3 cleared; EASY cleared an hour ago, NORMAL 25 hours ago.
        using var p = GameTests.Lobby(GameTests.Home(3, Daily(1, 25, null, null)));
        Assert.Contains("Sprite_New sprite=icon_new", p.Show());
        p.Send("tap Btn_Daily");
        var popup = p.WaitScreen(20, "PopupDailyQuest");
        Assert.Matches("Btn_EASY sprite=Btn_EASY \\[button\\]\\s+Label \"22:59:\\d\\d\"\\s+Btn_NORMAL", popup);
        Assert.Matches("Btn_NORMAL sprite=Btn_NORMAL \\[button\\]\\s+Unlocked\\s+Label \"NORMAL\"\\s+star sprite=icon_star_01\\s+text \"\\+11\"", popup);
        Assert.Matches("Btn_HARD sprite=Btn_HARD \\[button\\]\\s+Locked", popup);
        Assert.Matches("Btn_HELL sprite=Btn_HELL \\[button\\]\\s+Locked", popup);
        p.Send("wait 0.5");
        p.Send("tap Btn_EASY");
        p.Send("tap Btn_HARD");
        p.Send("wait 2");
        Assert.Contains("screen: MainScene", p.Show());
        p.Send("tap Btn_NORMAL");
        p.WaitScreen(30, "screen: game_scene", "Label_Stage \"NORMAL\"");
    }

    [Fact]
    public void The_debug_buttons_start_a_daily_maze_played_as_a_daily_quest()
    {
        using var p = GameTests.Play(GameTests.Home(3), "EpisodeSelectUI", "DailyGenerator");
        p.Send("tap DailyGenerator/Btn_Easy");
        Assert.DoesNotContain("DailyGenerator", p.WaitScreen(20, "Label_Stage \"EASY\"", "Countdown"));
        var clear = Solve(p);
        Assert.DoesNotContain("Btn_Next", clear);
        p.Send("tap Btn_List");
        p.WaitScreen(30, "screen: MainScene");
    }

    [Fact]
    public void A_detective_bought_and_equipped_in_the_lobby_plays_with_its_perk_after_a_restart()
    {
        var home = GameTests.Home(3, 0);
        using var server = Proc.Server(null, Proc.ServerData(home, d => d["new_account"]["gem"] = 1000));
        using (var p = GameTests.Lobby(home))
        {
            p.Send("tap Btn_Character");
            Assert.Contains("Label_Name \"루팡\"", p.WaitScreen(20, "PopupCharacter", "Btn_Joining"));
            p.Send("wait 0.5");
            p.Send("tap Character_03");
            Assert.Matches("Btn_Buy sprite=Btn_Buy \\[button\\]\\s+Label \"80\"", p.WaitScreen(20, "Label_Name \"퀸\"", "Label_Effect \"시간 +4\""));
            p.Send("tap Btn_Buy");
            Assert.DoesNotContain("Btn_Buy", p.WaitScreen(20, "Btn_Equip", "Label_Gem \"920\""));
            p.Send("tap Btn_Equip");
            p.WaitScreen(20, "Btn_Joining");
            server.WaitOutput("|gem|920", 10);
        }
        using (var p = GameTests.PlayStage(home, "Stage_02"))
        {
            var screen = p.WaitScreen(20, "Character sprite2D=cha_03");
            Assert.Matches("Score\\s+Bar \\[bar [0-9.]+\\]\\s+Left\\s+Right\\s+Star_3[^\\n]*\\s+Star_2[^\\n]*\\s+Label \"[0-4]\\.\\d\"", screen);   // the 4 s extra run down
            Assert.Contains("Background sprite2D=BG_00", screen);
        }
    }

    [Fact]
    public void Without_enough_stars_a_detective_is_not_bought_and_offline_the_episode_screen_has_no_shop()
    {
        using var p = GameTests.Play(GameTests.Home(3, 0), "EpisodeSelectUI", "Label_Gem \"0\"");
        p.Send("tap Btn_Shop");
        p.Send("tap Btn_Character");
        p.WaitScreen(20, "PopupCharacter");
        p.Send("wait 0.5");
        p.Send("tap Character_01");
        p.Send("tap Btn_Buy");
        p.Send("wait 0.5");
        var screen = p.Show();
        Assert.Matches("Btn_Buy sprite=Btn_Buy \\[button\\]\\s+Label \"40\"", screen);
        Assert.DoesNotContain("Btn_Equip", screen);
        Assert.DoesNotContain("PopupShopLite", screen);
        Assert.Contains("Label_Gem \"0\"", screen);
    }

    [Fact]
    public void Online_the_episode_screen_shows_the_stars_opens_the_shop_and_a_fast_detective_runs_twice_as_fast()
    {
        var home = GameTests.Home(3, 0);
        using var server = Proc.Server(null, Proc.ServerData(home, d => d["new_account"]["gem"] = 1000));
        using var p = GameTests.Play(home, "EpisodeSelectUI", "Label_Gem \"1000\"");
        p.Send("tap Btn_Shop");
        p.WaitScreen(20, "PopupShopLite(Clone)");
        p.Send("wait 0.5");
        p.Send("tap PopupShopLite(Clone)/Sprite_Shadow");
        p.Send("wait 1");
        p.Send("tap Btn_Character");
        p.WaitScreen(20, "PopupCharacter");
        p.Send("wait 0.5");
        p.Send("tap Character_20");
        p.Send("tap Btn_Buy");
        p.Send("tap Btn_Equip");
        p.WaitScreen(20, "Label_Effect \"속도 +100%\"", "Btn_Joining", "Label_Gem \"70\"");      // 930 stars
        p.Send("tap PopupCharacter(Clone)/Sprite_Body/Btn_Close");
        p.Send("wait 0.5");
        GameTests.StartStage(p, "Stage_02");
        GameTests.Swipes(p, 1.2, "down");
        // The run right: (1,1) (1,0) (2,0) (3,0) (3,1)...; at 0.2 s a cell it is at x 1-2 after 0.6 s, at 0.1 s a cell past x 3.
        p.Send("swipe right");
        p.Send("wait 0.6");
        var (x, _) = Find(Rows(p.Show()), 'P');
        Assert.True(x >= 3, "the detective is at x " + x);
    }

    [Fact]
    public void The_music_stays_silent_with_the_bgm_option_off()
    {
        using var p = GameTests.Lobby(GameTests.Home(3, 0));
        p.Send("tap Btn_Option");
        p.WaitScreen(20, "sprite=bgm_on");
        p.Send("wait 0.5");
        p.Send("tap Btn_BGM");
        p.WaitScreen(20, "sprite=bgm_off");
        p.Send("key Escape");
        p.Send("wait 1");
        p.Send("tap Btn_Play");
        p.WaitScreen(30, "screen: game_scene", "EpisodeSelectUI");
        GameTests.StartStage(p, "Stage_02");
        Assert.Contains("      BGM\n", p.Show());
    }

    [Fact]
    public void First_time_loading_reads_the_saved_data_then_opens_the_game_scene()
    {
        using var p = Proc.Player(GameTests.Home(3, 0), "en_US.UTF-8", "FirstTimeLoading");
        p.WaitScreen(30, "screen: game_scene", "Label_Info \"1/80\"");
    }
}
