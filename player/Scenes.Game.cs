// game_scene, built as its scene file would be: GameManager and its managers, the episode list, the stage list, the HUD with
// the maze area (tags MazeParent, Player, Finish; ScreenArea/leftTop), the countdown, the tutorial guides, the result screen,
// the debug buttons of the daily mazes and PopupPanel (tagged PopupParent).
using System.Collections.Generic;
using UnityEngine;

static partial class Scenes
{
    static void GameScene(List<GameObject> roots)
    {
        UiRoot(roots, "Panel_Game", out var panel);
        var p = panel.transform;
        var gm = Ui.Add<GameManager>(p, "GameManager");
        gm.character = gm.gameObject.AddComponent<Character>();
        Ui.Add<MazeLoader>(p, "MazeLoader");
        var tutorial = Ui.Add<TutorialManager>(p, "TutorialManager");
        Bgm(p);
        gm.backgrounds = new[] { Ui.Add<UI2DSprite>(p, "Background") };
        gm.backgrounds[0].sprite2D = Resources.Load<Sprite>("png/BG_00");

        var ui = Ui.Add<GameUI>(p, "GameUI", false);
        gm.gameUI = ui;
        PlayArea(gm, ui);
        Hud(gm, ui, tutorial);

        gm.episodeUI = EpisodeList(p);
        gm.stageSelectUI = StageList(p);
        gm.resultUI = Result(p);
        var debug = Ui.Add<DailyGenerator>(p, "DailyGenerator");
        foreach (var level in new[] { "Easy", "Normal", "Hard", "Hell" })
            Ui.Button(debug, "Btn_" + level, debug, "Generate" + level + "Mode", level.ToUpperInvariant());
        var popups = Ui.Go(p, "PopupPanel");
        popups.tag = "PopupParent";
        popups.AddComponent<UIPanel>().depth = 10;
    }

    static void Bgm(Transform p)
    {
        var bgm = Ui.Add<BGMManager>(p, "BGM");
        bgm.tag = "BGM";
        bgm.source = bgm.gameObject.AddComponent<AudioSource>();
        bgm.clips = new AudioClip[5];
        string[] names = { "bgm_normal", "bgm_premium", "bgm_daily", "bgm_clear", "bgm_fail" };
        for (int i = 0; i < names.Length; i++) bgm.clips[i] = new AudioClip { name = names[i] };
    }

    // The maze area: screen bounds, the blocks' parent, doors, the detective, the bombs' parent and the cameras.
    static void PlayArea(GameManager gm, GameUI ui)
    {
        var area = Ui.Go(ui, "ScreenArea");
        gm.lefttop = Ui.Go(area.transform, "leftTop");
        gm.lefttop.transform.localPosition = new Vector3(-340, 400, 0);
        gm.rightbottom = Ui.Go(area.transform, "rightBottom");
        gm.rightbottom.transform.localPosition = new Vector3(340, -560, 0);
        Ui.Go(ui, "Maze").tag = "MazeParent";
        gm.mapAlphaObject = Ui.Sprite(ui, "MapAlpha", "map_alpha");
        gm.startDoor = Ui.Sprite(ui, "StartDoor", "door_0");
        var finish = Ui.Sprite(ui, "FinishDoor", "door_1");
        finish.tag = "Finish";
        finish.gameObject.AddComponent<TweenRotation>().enabled = false;
        var turn = finish.GetComponent<TweenRotation>();
        turn.to = new Vector3(0, 0, -360); turn.style = UITweener.Style.Loop;
        finish.gameObject.AddComponent<FinishEvent>();
        finish.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
        Ui.Sprite(finish, "Light", "door_light");
        gm.finishDoors = new[] { finish, Ui.Sprite(ui, "FinishDoor1", "door_2"), Ui.Sprite(ui, "FinishDoor2", "door_3") };

        var player = Ui.Add<PlayerControl>(ui, "Player");
        player.tag = "Player";
        player.tween = player.gameObject.AddComponent<TweenPosition>();
        player.tween.enabled = false;
        player.body = player.gameObject.AddComponent<BoxCollider>();
        player.character = Ui.Add<UI2DSprite>(player, "Character");
        ui.player = player;
        gm.bombParent = Ui.Go(ui, "BombParent");
        gm.bomb = Resources.Load<GameObject>("Prefabs/Bomb");

        gm.gameCamera = Ui.Add<CharacterCamera>(ui, "GameCamera");
        gm.gameCamera.gameObject.AddComponent<Camera>();
        gm.gameCamera.target = player.transform;
        gm.bigCam = Ui.Add<BigMapObservingCamera>(ui, "BigCamera", false);
        gm.bigCam.gameObject.AddComponent<Camera>();
        gm.hintCamera = Ui.Go(ui, "HintCamera", false);
        gm.hintCamera.AddComponent<Camera>();
    }

    // Stage label and mode icon, the time/moves bar with its star marks, the items, pause, warning, countdown, guides.
    static void Hud(GameManager gm, GameUI ui, TutorialManager tutorial)
    {
        gm.stageNumber = Ui.Label(ui, "Label_Stage");
        gm.stageTypeIcon = Ui.Sprite(ui, "Sprite_Mode", "icon_timer");
        var score = Ui.Add<ScoreSystem>(ui, "Score");
        score.progress = Ui.Add<UIProgressBar>(score, "Bar");
        score.label = Ui.Label(score, "Label");
        gm.starArranger = score.gameObject.AddComponent<StarArranger>();
        gm.starArranger.left = Ui.Add<UIWidget>(score.progress, "Left");
        gm.starArranger.left.transform.localPosition = new Vector3(-250, 0, 0);
        gm.starArranger.right = Ui.Add<UIWidget>(score.progress, "Right");
        gm.starArranger.right.transform.localPosition = new Vector3(250, 0, 0);
        gm.starArranger.stars = new[] { Ui.Sprite(score.progress, "Star_3", "icon_star_01"), Ui.Sprite(score.progress, "Star_2", "icon_star_01") };

        var items = Ui.Go(ui, "Items");
        Ui.Button(items.transform, "Hint", ui, "OnHint", "힌트");
        Ui.Button(items.transform, "Bomb", ui, "OnBomb", "폭탄");
        Ui.Button(items.transform, "Tail", ui, "OnTail", "발자국");
        Ui.Button(ui, "Btn_Pause", ui, "OnPause", "II");
        gm.warning = Ui.Sprite(ui, "Warning", "warning").gameObject;
        gm.warning.AddComponent<AudioSource>().clip = new AudioClip { name = "warning" };
        gm.warning.GetComponent<AudioSource>().loop = true;
        gm.warning.SetActive(false);

        gm.countdown = Ui.Add<MazeStartCountdown>(ui, "Countdown", false);
        gm.countdown.lblCount = Ui.Label(gm.countdown, "Label");
        gm.countdown.tween = gm.countdown.lblCount.gameObject.AddComponent<TweenScale>();
        gm.countdown.tween.from = new Vector3(2, 2, 1); gm.countdown.tween.duration = 0.6f; gm.countdown.tween.enabled = false;
        EventDelegate.Add(gm.countdown.tween.onFinished, new EventDelegate(gm.countdown, "TweenDone"));

        tutorial.fingerGuider = Guider(ui, "FingerGuide", "finger", 0f, 1f);
        tutorial.fingerGuider.pos = tutorial.fingerGuider.gameObject.AddComponent<TweenPosition>();
        tutorial.fingerGuider.pos.style = UITweener.Style.Loop;
        tutorial.fingerGuider.scale = tutorial.fingerGuider.gameObject.AddComponent<TweenScale>();
        tutorial.fingerGuider.scale.from = new Vector3(1.2f, 1.2f, 1); tutorial.fingerGuider.scale.style = UITweener.Style.PingPong;
        tutorial.fingerGuider.center = Ui.Sprite(tutorial.fingerGuider, "Center", "finger_click").transform;
        tutorial.wrongGuider = Guider(ui, "WrongGuide", "wrong", 1f, 0f);
    }

    static GuiderController Guider(GameUI ui, string name, string sprite, float from, float to)
    {
        var g = Ui.Add<GuiderController>(ui, name, false);
        g.gameObject.AddComponent<UISprite>().spriteName = sprite;
        g.alpha = g.gameObject.AddComponent<TweenAlpha>();
        g.alpha.from = from; g.alpha.to = to; g.alpha.enabled = false;
        return g;
    }

    // The 10 normal and 10 premium episodes on two pages; each button calls OnButtonClick(itself).
    static EpisodeSelectUI EpisodeList(Transform p)
    {
        var list = Ui.Add<EpisodeSelectUI>(p, "EpisodeSelectUI");
        var gem = Ui.Label(list, "Label_Gem");
        gem.gameObject.AddComponent<StarCountLabel>().starLabel = gem;
        list.btnToNormal = Ui.Button(list, "Btn_Normal", list, "OnNormalButton", "NORMAL");
        list.btnToNormal.SetActive(false);
        list.btnToPremium = Ui.Button(list, "Btn_Premium", list, "OnPremiumButton", "PREMIUM");
        var pages = Ui.Go(list, "Pages");
        list.centerOnChild = pages.AddComponent<UICenterOnChild>();
        list.dragger = pages.AddComponent<UIDragScrollView>();
        list.normalGrid = Episodes(list, pages, "Normal", "Episode_");
        list.premiumGrid = Episodes(list, pages, "Premium", "Premium_");
        list.dragger.scrollView = list.normalGrid.GetComponent<UIScrollView>();
        Ui.Button(list, "Btn_Character", list, "OnCharacterButton", "탐정");
        Ui.Button(list, "Btn_Shop", list, "OpenShop", "상점");
        Ui.Button(list, "Btn_Back", list, "BackToMain", "뒤로");
        return list;
    }

    static GameObject Episodes(EpisodeSelectUI list, GameObject pages, string name, string prefix)
    {
        var page = Ui.Go(pages.transform, name);
        page.AddComponent<UIPanel>();
        page.AddComponent<UIScrollView>();
        var grid = Ui.Go(page.transform, "Grid");
        grid.AddComponent<UIGrid>();
        for (int i = 1; i <= 10; i++)
        {
            var go = Ui.Button(grid.transform, prefix + i.ToString("D2"), list, "OnButtonClick");
            go.GetComponent<UIButton>().onClick[0].parameters[0].obj = go;
            var e = go.AddComponent<EpisodeSelector>();
            e.bg = go.GetComponent<UISprite>();
            e.episodeNumber = Ui.Label(go.transform, "Label_Number");
            e.epTitle = Ui.Label(go.transform, "Label_Title");
            e.Locked = Ui.Go(go.transform, "Locked");
            Ui.Sprite(e.Locked.transform, "Sprite_Lock", "icon_lock_b");
            e.starIcon = Ui.Sprite(e.Locked.transform, "Sprite_Star", "icon_star_01");
            e.price = Ui.Label(e.Locked.transform, "Label_Price");
            e.lockText = Ui.Label(e.Locked.transform, "Label_Lock", "LOCK");
            e.Unlocked = Ui.Go(go.transform, "Unlocked");
            e.episodeInfo = Ui.Label(e.Unlocked.transform, "Label_Info");
        }
        return page;
    }

    // 80 stage buttons (bg, number, three stars, mode icons in a grid, lock).
    static StageSelectUI StageList(Transform p)
    {
        var list = Ui.Add<StageSelectUI>(p, "StageSelectUI", false);
        list.episodeLabel = Ui.Label(list, "Label_Episode");
        Ui.Button(list, "Btn_Back", list, "OnBack", "뒤로");
        var grid = Ui.Go(list, "Grid");
        grid.AddComponent<UIGrid>().maxPerLine = 5;
        for (int i = 1; i <= 80; i++)
        {
            var go = Ui.Button(grid.transform, "Stage_" + i.ToString("D2"), null, null);
            var s = go.AddComponent<StageSelect>();
            Ui.OnClick(go, s, "OnStageSelect");
            s.bg = go.GetComponent<UISprite>();
            s.bg.spriteName = "stage_bg";
            s.stageNumber = Ui.Label(go.transform, "Label");
            s.stars = new UISprite[3];
            for (int k = 0; k < 3; k++) s.stars[k] = Ui.Add<UISprite>(go.transform, "Star_" + (k + 1), false);
            var icons = Ui.Go(go.transform, "icons");
            icons.AddComponent<UIGrid>();
            s.icons = new[] { Ui.Sprite(icons.transform, "Icon_Move", "icon_shoes"), Ui.Sprite(icons.transform, "Icon_Big", "icon_bigmap"), Ui.Sprite(icons.transform, "Icon_Multi", "icon_multimap") };
            foreach (var icon in s.icons) icon.gameObject.SetActive(false);
            s.lockSprite = Ui.Add<UISprite>(go.transform, "Lock", false);
        }
        return list;
    }

    static ResultUI Result(Transform p)
    {
        var r = Ui.Add<ResultUI>(p, "ResultUI", false);
        r.title = Ui.Label(r, "Label_Title");
        r.stars = new UISprite[3];
        for (int k = 0; k < 3; k++) r.stars[k] = Ui.Add<UISprite>(r, "Star_" + (k + 1));
        r.reward = Ui.Label(r, "Label_Reward");
        r.btnNext = Ui.Button(r, "Btn_Next", r, "OnNext", "다음");
        Ui.Button(r, "Btn_Retry", r, "OnRetry", "다시");
        Ui.Button(r, "Btn_List", r, "OnList", "목록");
        return r;
    }
}
