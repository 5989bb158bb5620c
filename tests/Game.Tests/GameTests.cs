using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The maze game (game_scene) as a player plays it: lobby -> play, episodes, stages, swipes, items, results, extra chance, pause.
// The screen draws the maze: P the detective, E the exit door, hint arrows, footsteps (.).
public class GameTests
{
    // A player who did the tutorial, with episode 1's stage stars as given (-1 locked, 0 open, 1-3 cleared): the game's saved data.
    internal static string Home(params int[] stars) { return Home(0, "", stars); }

    // ... with the first `cleared` episodes all cleared before the one of the stars, and more parts of the save (",\"dailyData\":...").
    internal static string Home(int cleared, string more, params int[] stars)
    {
        var home = Proc.NewHome();
        var dir = Path.Combine(home, ".config", "unity3d", "Pelnono", "Maze Runner");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "prefs"), "{\"FirstPlayTutorial\":{\"t\":\"i\",\"v\":\"2\"}}");
        var eps = Enumerable.Range(0, 20).Select(e => "{\"opened\":" + (e <= cleared ? "true" : "false") + ",\"star\":["
            + string.Join(",", Enumerable.Range(0, 80).Select(s => e < cleared ? 3 : e == cleared && s < stars.Length ? stars[s] : -1)) + "]}");
        File.WriteAllText(Path.Combine(dir, "SaveData.json"), "{\"episodeData\":{\"data\":[" + string.Join(",", eps) + "]}" + more + "}");
        return home;
    }

    // The lobby, ready to touch.
    internal static Proc Lobby(string home)
    {
        var p = Proc.Player(home, "en_US.UTF-8");
        p.WaitOutput("[Toast] READY_TOUCH", 40);
        p.Send("wait 1");
        return p;
    }

    // Lobby -> play -> game_scene.
    internal static Proc Play(string home, params string[] texts)
    {
        var p = Lobby(home);
        p.Send("tap Btn_Play");
        p.WaitScreen(20, texts.Prepend("screen: game_scene").ToArray());
        return p;
    }

    internal static Proc PlayStage(string home, string stage)
    {
        var p = Play(home, "EpisodeSelectUI");
        StartStage(p, stage);
        return p;
    }

    // From the episode list: a stage of episode 1, past its countdown.
    internal static void StartStage(Proc p, string stage)
    {
        p.Send("tap Episode_01");
        p.Send("wait 0.5");
        p.Send("tap " + stage);
        p.WaitScreen(20, "Countdown");
        p.Send("wait 3");
    }

    internal static void Swipes(Proc p, double wait, params string[] dirs)
    {
        foreach (var d in dirs)
        {
            p.Send("swipe " + d);
            p.Send("wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    internal static string Maze(string screen) { return string.Join("\n", screen.Split('\n').Where(l => Regex.IsMatch(l, @"^\s+[+|]"))); }

    [Fact]
    public void First_play_runs_the_tutorial_step_by_step_with_the_clock_stopped()
    {
        var home = Proc.NewHome();
        using var p = Play(home, "Label_Stage \"Tutorial\"", "FingerGuide");
        p.Send("swipe up");
        var wrong = p.WaitScreen(20, "WrongGuide");
        Assert.Contains("P", Maze(wrong).Split('\n')[1]);                          // a wrong swipe does not move
        p.Send("wait 1.2");
        Swipes(p, 1.2, "down", "down", "right", "down", "left");
        var before = Maze(p.WaitScreen(20, "FingerGuide"));
        p.Send("tap Items/Bomb");
        p.Send("wait 1");
        var bombed = Maze(p.Show());
        Assert.True(bombed.Count(c => c == '|') < before.Count(c => c == '|'));   // walls around the detective opened
        p.Send("tap Items/Hint");
        var hint = p.WaitScreen(20, "HintCamera");
        Assert.Contains("|v  <  P", Maze(hint));
        Assert.Contains("Bar [bar 1.00]", hint);                                 // the clock waits for the tutorial
        Swipes(p, 1.2, "left", "down", "down", "down");
        var clear = p.WaitScreen(20, "Label_Title \"CLEAR\"", "Label_Reward \"+3\"", "Btn_Next");
        Assert.Matches("Star_1 sprite=icon_star_01\\s+Star_2 sprite=icon_star_01\\s+Star_3 sprite=icon_star_01\\s+Label_Reward", clear);
        var prefs = File.ReadAllText(Path.Combine(home, ".config", "unity3d", "Pelnono", "Maze Runner", "prefs"));
        Assert.Contains("\"FirstPlayTutorial\":{\"t\":\"i\",\"v\":\"2\"}", prefs);
        p.Send("tap Btn_List");
        p.Send("wait 0.5");
        p.Send("tap Stage_02");
        Assert.Equal(15, Maze(p.WaitScreen(20, "Countdown")).Split('\n').Length);   // stage 2's 5x7 maze alone, not on the tutorial's 5x9
    }

    [Fact]
    public void A_stage_is_played_by_swipes_to_its_door_and_its_clear_is_kept()
    {
        var home = Home(3, 0);
        using (var p = PlayStage(home, "Stage_02"))
        {
            var start = p.WaitScreen(20, "Label_Stage \"2\"", "Sprite_Mode sprite=icon_timer");
            Assert.Contains("|P |", Maze(start));
            Swipes(p, 1.2, "down");
            Swipes(p, 1.8, "right");
            p.Send("tap Items/Tail");
            Assert.Contains(". ", Maze(p.Show()));                                 // the footsteps of the way walked
            Swipes(p, 1.2, "down", "left", "down");
            var clear = p.WaitScreen(20, "Label_Title \"CLEAR\"", "Label_Reward \"+3\"");
            Assert.Contains("BGM [playing bgm_clear]", clear);
            p.Send("tap Btn_List");
            var list = p.WaitScreen(20, "StageSelectUI");
            Assert.Contains("Stage_03 sprite=stage_bg [button]", list);             // the next stage opened
            Assert.Contains("Stage_04 sprite=stage_bg [button disabled]", list);
        }
        using (var p = Play(home, "EpisodeSelectUI"))
        {
            var episodes = p.WaitScreen(20, "Label_Info \"2/80\"");
            Assert.Contains("Label_Gem \"3\"", episodes);
        }
    }

    [Fact]
    public void Running_out_of_moves_offers_five_more_once_and_declining_fails()
    {
        using var p = PlayStage(Home(3, 3, 0), "Stage_03");
        Assert.Contains("Label \"21 / 21\"", p.WaitScreen(20, "Sprite_Mode sprite=icon_shoes"));
        Swipes(p, 0.5, "left");                                                   // into a wall: no move used
        Swipes(p, 0.8, "down");                                                   // a run of two cells: one move
        Assert.Contains("Label \"20 / 21\"", p.Show());
        for (int i = 0; i < 10; i++) Swipes(p, 0.6, "up", "right");
        p.WaitScreen(20, "PopupExtraMove", "Label \"0 / 21\"");
        p.Send("wait 0.5");
        p.Send("tap Btn_OK");
        p.WaitScreen(20, "Label \"5 / 26\"");
        for (int i = 0; i < 3; i++) Swipes(p, 0.6, "up", "right");
        var fail = p.WaitScreen(20, "Label_Title \"FAIL\"");
        Assert.DoesNotContain("PopupExtraMove", fail);
        Assert.DoesNotContain("Btn_Next", fail);
        p.Send("tap Btn_Retry");
        p.Send("wait 3.5");
        Swipes(p, 0.8, "down");
        for (int i = 0; i < 10; i++) Swipes(p, 0.6, "up", "right");
        p.WaitScreen(20, "PopupExtraMove");
        p.Send("wait 0.5");
        p.Send("tap Btn_Cancel");
        Assert.Contains("BGM [playing bgm_fail]", p.WaitScreen(20, "Label_Title \"FAIL\""));
    }

    [Fact]
    public void Stars_follow_the_moves_used_or_the_time_taken_and_the_best_is_kept()
    {
        using var p = PlayStage(Home(3, 3, 0), "Stage_03");
        // 10 moves of 21: two stars (three need at most 21-12, two at most 21-6).
        Swipes(p, 0.8, "down", "up", "right", "up", "right", "down", "down", "down", "down", "left");
        var two = p.WaitScreen(20, "Label_Title \"CLEAR\"");
        Assert.Contains("Label_Reward \"+2\"", two);
        Assert.Matches("Star_3 sprite=icon_star_02\\s+Label_Reward", two);
        p.Send("tap Btn_Retry");
        p.Send("wait 3.5");
        Swipes(p, 0.8, "down", "down", "down", "down", "down", "left");
        Assert.Contains("Label_Reward \"+1\"", p.WaitScreen(20, "Label_Title \"CLEAR\""));   // only the star gained
        // Time: stage 2 has 82 s; past 40% of it a clear is worth two stars, the list keeps the best.
        p.Send("tap Btn_List");
        p.Send("wait 0.5");
        p.Send("tap Stage_02");
        p.Send("wait 18");
        p.Show();
        p.Send("wait 18");
        p.Show();
        Swipes(p, 1.2, "down");
        Swipes(p, 1.8, "right");
        Swipes(p, 1.2, "down", "left", "down");
        var slow = p.WaitScreen(40, "Label_Title \"CLEAR\"");
        Assert.Contains("Label_Reward \"+0\"", slow);
        Assert.Matches("Star_3 sprite=icon_star_02\\s+Label_Reward", slow);
        p.Send("tap Btn_List");
        Assert.Matches("Stage_02 sprite=stage_bg \\[button\\]\\s+Label \"2\"\\s+Star_1 sprite=icon_star_01\\s+Star_2 sprite=icon_star_01\\s+Star_3 sprite=icon_star_01",
            p.WaitScreen(20, "StageSelectUI"));
    }

    [Fact]
    public void A_locked_episode_asks_for_stars_and_stays_locked_without_them()
    {
        using var p = Play(Home(3, 0), "EpisodeSelectUI", "Label_Gem \"0\"");
        p.Send("tap Episode_02");
        p.WaitScreen(20, "별50개를 사용하시겠습니까?");
        p.Send("wait 0.5");
        p.Send("tap Btn_OK");
        p.Send("wait 0.5");
        p.Send("tap Premium_01");
        p.WaitScreen(20, "별250개를 사용하시겠습니까?");
        p.Send("wait 0.5");
        p.Send("tap Btn_OK");
        p.Send("wait 0.5");
        var screen = p.Show();
        Assert.Matches("Episode_02 sprite=Episode_02 \\[button\\]\\s+Label_Number \"Episode 02\"\\s+Label_Title \"[^\"]*\"\\s+Locked", screen);
        Assert.Contains("Label_Gem \"0\"", screen);
        Assert.DoesNotContain("PopupOk", screen);
        p.Send("tap Episode_02");
        Assert.DoesNotContain("StageSelectUI", p.WaitScreen(20, "PopupOk"));
    }

    [Fact]
    public void The_pause_button_and_leaving_the_app_stop_the_clock_until_resumed()
    {
        using var p = PlayStage(Home(3, 0), "Stage_02");
        p.Send("wait 1");
        p.Send("tap Btn_Pause");
        var paused = p.WaitScreen(20, "PopupPause");
        var bar = Regex.Match(paused, @"Bar \[bar [0-9.]+\]").Value;
        p.Send("wait 2.5");
        Assert.Contains(bar, p.Show());
        p.Send("tap Btn_Resume");
        p.Send("wait 2.5");
        var resumed = p.Show();
        Assert.DoesNotContain(bar, resumed);
        Assert.DoesNotContain("PopupPause", resumed);
        p.Send("pause");
        p.Send("resume");
        var away = p.WaitScreen(20, "PopupPause");
        bar = Regex.Match(away, @"Bar \[bar [0-9.]+\]").Value;
        p.Send("wait 2.5");
        Assert.Contains(bar, p.Show());
    }

    [Fact]
    public void A_multi_map_stage_chains_its_sub_maps_on_one_clock()
    {
        var stars = Enumerable.Repeat(3, 11).Append(0).ToArray();
        using var p = PlayStage(Home(stars), "Stage_12");
        var first = p.WaitScreen(20, "Label_Stage \"12\"", "FinishDoor sprite=door_4");   // a portal, not the exit
        Swipes(p, 1.2, "down", "left", "down", "right");
        Swipes(p, 1.6, "right");
        Swipes(p, 1.2, "left", "down");
        var second = p.WaitScreen(20, "StartDoor", "FinishDoor sprite=door_1");
        Assert.NotEqual(Maze(first), Maze(second));
        Assert.DoesNotContain("Countdown", second);
        Assert.DoesNotContain("Bar [bar 1.00]", second);
        Swipes(p, 1.2, "left", "left");
        Swipes(p, 1.8, "left");
        Swipes(p, 1.2, "up", "down", "down", "left");
        Swipes(p, 1.6, "left");
        Assert.Contains("Label_Stage \"12\"", p.WaitScreen(20, "Label_Title \"CLEAR\""));
    }
}
