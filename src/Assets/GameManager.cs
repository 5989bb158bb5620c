/*
 * Runs one round of a tile maze game. A round can start from an episode and stage number, a stage
 * name, a raw maze asset or a randomly generated daily maze, and each start builds the maze
 * through the MazeLoader singleton and sets a time budget from the maze size. Update then counts
 * time or moves each frame until GameClear or GameOver. The stage identity lives in currentStage
 * as a zero-padded number across all episodes, with an optional "_n" suffix for later parts of a
 * multi-part maze, and Stage, NextStage, Restart and GameClear each parse it back. The first
 * GameOver of a round only pauses the game and offers an extra popup, because it clears the extra
 * flag that the starts set again.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameManager : Singleton<GameManager> {

    /// <summary>
    /// Holds a name such as "013" or "013_2". It stays null until a start sets it, and Stage,
    /// GameClear, NextStage and Restart would throw on null because they split it.
    /// </summary>
    string currentStage = null;
    public CharacterCamera gameCamera = null;
    public UISprite startDoor = null;
	public UISprite[] finishDoors = null;
	/// <summary>
	/// Stays -1 until GameStart(int, int) sets it. GameClear and NextStage use it to pick the
	/// episode.
	/// </summary>
	int currentEp = -1;

    MazeLoader loader = null;

    /// <summary>
    /// Holds the name of the next maze part that GetContiguousStageData found. GameStart(TextAsset)
    /// reads it and then clears it.
    /// </summary>
    string tempNextStageData = null;

    public bool gameStarted = false;
    /// <summary>
    /// Counts seconds; every start resets it except GameStart(TextAsset), so time carries over
    /// across the parts of a multi-part maze.
    /// </summary>
    public float timeElapsed = 0.0f;
    public float timeTotal = 120.0f;

    /// <summary>
    /// In move mode, Update compares these two values for the warning and for the end of the round,
    /// and GameClear uses them for stars.
    /// </summary>
    public int moveUsed = 0;
    public int moveTotal = 100;

    public StageSelectUI stageSelectUI = null;
    public CharacterSelectUI characterUI = null;
    public ResultUI resultUI = null;
    public EpisodeSelectUI episodeUI = null;

    public GameObject hintCamera = null;

    public Character character = null;
    public bool isKeyPadMode = false;
    public GameObject warning = null;

    public UISprite mapAlphaObject = null;

    /// <summary>
    /// Holds the number of maze files in the current stage chain from GetMultiMapDepth. It is 1 for
    /// a single maze, and the initial time budget is multiplied by it.
    /// </summary>
    int mazeDepth = 0;

    /// <summary>
    /// SetGameMode is the only method here that sets isbig and isMove, and the starts read them.
    /// </summary>
    bool isbig = false;
    bool isMove = false;
    public bool isPaused = false;

    public bool shopPause = false;
    /// <summary>
    /// While true, the next GameOver offers extra time or moves instead of failing. Each start
    /// except GameStart(string) sets it back to true.
    /// </summary>
    bool extra = true;

    /// <summary>
    /// The starts set this to hintLast, so the hint camera stays off until hintElapsed is set below
    /// 5 seconds. It then shows for the rest of those 5 seconds.
    /// </summary>
    public float hintElapsed = 0.0f;
    const float hintLast = 5.0f;

    public UILabel stageNumber = null;
    public UISprite stageTypeIcon = null;

    public StarArranger starArranger = null;
    public BigMapObservingCamera bigCam = null;
    public MazeStartCountdown countdown = null;

    public GameObject bombParent = null;
    public GameObject bomb = null;
    public DailyQuestManager dailyManager = null;

    /// <summary>
    /// The player is found by the "Player" tag the first time it is needed and then kept.
    /// </summary>
    PlayerControl player = null;

    public int Episode{
		get{ return currentEp; }
	}
    /// <summary>
    /// Gives the stage number across all episodes, not the stage within the episode: "013_2" splits
    /// into two parts and gives 13, and "013" gives 13.
    /// </summary>
    public int Stage{
        get{
            int stage = 0;
            string[] stages = currentStage.Split('_');
            if( stages.Length == 2 ){
                stage = int.Parse(stages[0]);
            }else{
                stage = int.Parse(currentStage);
            }
            return stage;
        }
    }
    public bool IsMoveMode{
        get{
            return isMove;
        }
    }

    public GameUI gameUI = null;
    public GameObject lefttop = null;
    public GameObject rightbottom = null;

    public UI2DSprite[] backgrounds;

    /// <summary>
    /// On first run this stores 0 under "background" and puts png/BG_00 on every background sprite;
    /// otherwise it defers to the stored episode.
    /// </summary>
    public void LoadBackground(bool force = false){
        if( PlayerPrefs.HasKey("background") ){
            LoadBackground(PlayerPrefs.GetInt("background"), force);
        }else{
            PlayerPrefs.SetInt("background", 0);
            Sprite background = Resources.Load<Sprite>("png/BG_00");
            for( int i = 0; i < backgrounds.Length; i++ ){
                backgrounds[i].sprite2D = background;
            }
        }
    }
    /// <summary>
    /// With force it sets the sprite without touching the preference. Otherwise it stores ep and
    /// returns early when ep is unchanged, so the sprites are reloaded only when the episode
    /// changes. The sprite loaded in every branch is png/BG_00.
    /// </summary>
    void LoadBackground(int ep, bool force = false){
        Sprite background = null;
        if( force ){
            background = Resources.Load<Sprite>("png/BG_00");
            for( int i = 0; i < backgrounds.Length; i++ ){
                backgrounds[i].sprite2D = background;
            }
            return;
        }
        int prev = PlayerPrefs.GetInt("background");
        PlayerPrefs.SetInt("background", ep);
        if( prev == ep ){
            return;
        }else{
            background = Resources.Load<Sprite>("png/BG_00");
            for( int i = 0; i < backgrounds.Length; i++ ){
                backgrounds[i].sprite2D = background;
            }
        }
    }

    // The scene's start: the daily flag of the kept DailyQuestManager and the equipped detective.
    void Start(){
        dailyManager = Singleton<DailyQuestManager>.Instance;
        character = new Character(PlayerPrefs.GetInt("CharacterNumber"));
    }

    void Update(){
        // When no round is running or the game is paused, the warning is hidden and no time is
        // counted.
        if(gameStarted == false || isPaused || shopPause){
            if( warning != null ){
                warning.SetActive(false);
            }
            return;
        }

        if(hintCamera != null){
            if(hintElapsed < hintLast){
                hintElapsed += Time.deltaTime;
                hintCamera.SetActive(true);
            }else{
                hintCamera.SetActive(false);
            }
        }

        if(gameStarted && isPaused == false && shopPause == false) {
            // Time runs only in time mode and outside the tutorial, so move rounds and the
            // tutorial never time out.
            if(isMove == false && Singleton<TutorialManager>.Instance.isTutorial == false) {
                timeElapsed += Time.deltaTime;
            }
        } else {
            return;
        }

        // In time mode the warning shows with 10 seconds or less left, for example a timeTotal of
        // 120 and 110.5 seconds elapsed leave 9.5. In move mode it shows with 5 moves or fewer
        // left.
        if(IsMoveMode == false){
            if((timeTotal - timeElapsed) <= 10.0f){
                warning.SetActive(true);
            }else{
                warning.SetActive(false);
            }
        }else{
            warning.SetActive((moveTotal - moveUsed) <= 5);
        }

        // The OPTION_BGM flag decides whether the warning's AudioSource is enabled.
        warning.GetComponent<AudioSource>().enabled = STD.I.OPTION_BGM;

        // Once time runs out, GameOver either pauses the game for the extra popup or sets
        // gameStarted to false, so the early return above stops repeat calls on later frames.
        if(timeTotal < timeElapsed){
            GameOver();
        }
        // With all moves used, the round ends only when the player's movingDirection reads
        // DIRECTION.CHOICE. While it holds any other value, play continues.
        if (isMove == true && moveTotal == moveUsed){
            if (player == null) {
                player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
            }
            if (player.movingDirection == DIRECTION.CHOICE)
            {
                GameOver();
            }
        }
    }

    public void ShowGameUI(bool show){
        gameUI.gameObject.SetActive(show);
    }

    /// <summary>
    /// The UI object is looked up by name only on first use and then kept in the field.
    /// </summary>
    public void ShowEpisodeSelectUI(bool show){
        if(episodeUI == null){
            episodeUI = GameObject.Find("EpisodeSelectUI").GetComponent<EpisodeSelectUI>();
        }
        if(show){
            episodeUI.TurnOn();
        }else{
            episodeUI.TurnOff();
        }
    }

    public void ShowStageSelectUI(bool show){
        if(stageSelectUI == null){
            stageSelectUI = GameObject.Find("StageSelectUI").GetComponent<StageSelectUI>();
        }
        if(show){
            stageSelectUI.TurnOn();
        }else{
            stageSelectUI.TurnOff();
        }
    }

    /// <summary>
    /// Each call spawns a new popup under PopupPanel with its local transform kept.
    /// </summary>
    public void ShowShopU() {
        var obj = Instantiate(Resources.Load<GameObject>("Prefabs/PopupShopLite"), GameObject.Find("PopupPanel").transform, false);
        obj.layer = 5;
    }
   

    public void ShowCharacterUI() {
        Instantiate(Resources.Load<GameObject>("Prefabs/PopupCharacter"), GameObject.Find("PopupPanel").transform, false);
    }

    public void ShowPauseUI() {
        Instantiate(Resources.Load<GameObject>("Prefabs/PopupPause"), GameObject.Find("PopupPanel").transform, false);
    }

    public void StageSelectUIInitialize(int ep){
        if(stageSelectUI == null){
            stageSelectUI = GameObject.Find("StageSelectUI").GetComponent<StageSelectUI>();
        }
        stageSelectUI.init(ep);
    }

    /// <summary>
    /// Unlike the Show methods, this does no lookup, so stageSelectUI must already be set.
    /// </summary>
    public void RefreshStageSelect() {
        StageSelect[] ss = stageSelectUI.GetComponentsInChildren<StageSelect>();
        foreach (StageSelect s in ss) {
            s.Refresh();
        }
    }

    /// <summary>
    /// Scores a cleared round from 1 to 3 stars and shows the result. Daily rounds get a daily
    /// reward and return early, while episode rounds record progress and may unlock an achievement.
    /// </summary>
    public void GameClear(){
        if(resultUI == null){
            resultUI = GameObject.Find("ResultUI").GetComponent<ResultUI>();
        }
        gameStarted = false;
        int star = 1;
        
        // A value of 1, set by CheckFirstPlay, becomes 2, which marks the first tutorial play as
        // cleared.
        int first = PlayerPrefs.GetInt("FirstPlayTutorial");
        if (first == 1)
        {
            PlayerPrefs.SetInt("FirstPlayTutorial", 2);
        }
        
        // The character's bonus time is taken out of both the budget and the elapsed time. For
        // example, with timeTotal 130 and additionalTime 10, _timeTotal is 120, and 2 stars need
        // timeElapsed - 10 < 84 and 3 stars need < 48; at 50 seconds elapsed, 40 < 48 gives 3
        // stars.
        float _timeTotal = timeTotal - character.additionalTime;
        if (dailyManager.isDaily)
        {
            if (timeElapsed - character.additionalTime < _timeTotal - _timeTotal * 0.3f)
            {
                star = 2;
            }
            if (timeElapsed - character.additionalTime < _timeTotal - _timeTotal * 0.6f)
            {
                star = 3;
            }
            DailyQuestData data = Singleton<DataManager>.Instance.dailyData;
            int idx = 0;
            // Maps difficulty to slot 0 to 3 of the daily data's clearTime and timeString arrays;
            // any other value keeps slot 0.
            switch(dailyManager.difficulty)
            {
                case DIFFICULTY.EASY: idx = 0; break;
                case DIFFICULTY.NORMAL: idx = 1; break;
                case DIFFICULTY.HARD: idx = 2; break;
                case DIFFICULTY.HELL: idx = 3; break;
            }
            data.clearTime[idx] = DateTime.Now;
            data.timeString[idx] = data.clearTime[idx].ToString();
            int totalRewardGold;
            int reward = dailyManager.GetReward(star, out totalRewardGold);
            resultUI.ShowClear(star, reward, totalRewardGold);
            Singleton<DataManager>.Instance.SaveAllData();
            // Daily clears skip the episode progress, the achievements, the CLEAR music and
            // episodeUI.init.
            return;
        }
        if (IsMoveMode)
        {
            // With moveTotal 100, 94 moves or fewer give 2 stars and 88 or fewer give 3.
            if(moveUsed <= moveTotal - 6)
            {
                star = 2;
            }

            if (moveUsed <= moveTotal - 12)
            {
                star = 3;
            }

        }
        else
        {
            if (timeElapsed - character.additionalTime < _timeTotal - _timeTotal * 0.3f)
            {
                star = 2;
            }
            if (timeElapsed - character.additionalTime < _timeTotal - _timeTotal * 0.6f)
            {
                star = 3;
            }
        }

        int stage = 0;
        string[] stages = currentStage.Split('_');
        if( stages.Length == 2 ){
            stage = int.Parse(stages[0]);
        }else{
            stage = int.Parse(currentStage);
        }
        // Turns the stage number across all episodes back into 1 to STAGES: (STAGES + 3 - 1) %
        // STAGES + 1 is 3, and STAGES itself stays STAGES rather than 0.
        stage = ((stage -1)%DataManager.STAGES) +1;

        int rewardGold;
        int reward2 = Singleton<DataManager>.Instance.GameClear(currentEp, stage, star, out rewardGold);
       


        // Achievements come only from the last stage of episodes 1, 5 and 10. Each one's
        // PlayerPrefs flag makes sure it is reported once.
        if(stage == DataManager.STAGES){
            switch (currentEp){
                case 1:
                    Debug.Log("achievement_novice - done");
                    int novice = PlayerPrefs.GetInt("novice", 0);
                    if (novice == 0)
                    {
                        PlayerPrefs.SetInt("novice", 1);
                        G.Platform.Game.SetAchievementComplete("achievement_novice");
                    }
                    break;
                case 5:
                    Debug.Log("achievement_intermediate - done");
                    int inter = PlayerPrefs.GetInt("inter", 0);
                    if (inter == 0)
                    {
                        PlayerPrefs.SetInt("inter", 1);
                        G.Platform.Game.SetAchievementComplete("achievement_intermediate");
                    }
                    break;
                case 10:
                    Debug.Log("achievement_master - done");
                    int master = PlayerPrefs.GetInt("master", 0);
                    if (master == 0)
                    {
                        G.Platform.Game.SetAchievementComplete("achievement_master");
                        PlayerPrefs.SetInt("master", 1);
                    }
                    break;
            }
        }
        resultUI.ShowClear(star, reward2, rewardGold);
        Singleton<BGMManager>.Instance.PlayAudio(BGMManager.BGM_TYPE.CLEAR);
        // episodeUI is not looked up here, so it must already be set, as it must in GameOver.
        episodeUI.init();
    }
    public void GameOver(){
        
        // The first failure pauses the round and shows the popup for its mode. Update stops
        // because isPaused is set.
        if (extra == true)
        {
            isPaused = true;
            extra = false;
            if (isMove == true)
            {
                Instantiate(Resources.Load<GameObject>("Prefabs/PopupExtraMove"), GameObject.Find("PopupPanel").transform, false);
            }
            else
            {
                Instantiate(Resources.Load<GameObject>("Prefabs/PopupExtraTime"), GameObject.Find("PopupPanel").transform, false);
            }
        }
            
        else
        {
            
            gameStarted = false;
            if (resultUI == null)
            {
                resultUI = GameObject.Find("ResultUI").GetComponent<ResultUI>();
            }
            Singleton<BGMManager>.Instance.PlayAudio(BGMManager.BGM_TYPE.FAIL);
            resultUI.ShowFail();
        }
        episodeUI.init();
    }

    /// <summary>
    /// Counts the maze files in a stage chain by probing Resources for "Maze/&lt;base&gt;_1", "_2"
    /// and so on. For "007" with 007_1 and 007_2 present but no 007_3, it recurses 1 to 2 to 3 and
    /// returns 3. From "007_2" it starts at 1 and counts only later parts.
    /// </summary>
    public int GetMultiMapDepth(string stage, int depth = 1)
    {
        TextAsset asset = null;
        string nextStage;
        if (stage.Contains("_")){
            string[] split = stage.Split('_');
            split[1] = (int.Parse(split[1])+1).ToString();
            string path = "Maze/" + split[0] +"_"+ split[1];
            asset = Resources.Load(path) as TextAsset;
            nextStage = split[0] + "_" + split[1];
            if (asset != null)
            {
                return GetMultiMapDepth(nextStage, depth + 1);
            }
        } else {
            string path = "Maze/" + stage + "_1";
            asset = Resources.Load(path) as TextAsset;
            nextStage = stage + "_1";
            if (asset != null)
            {
                return GetMultiMapDepth(nextStage, depth + 1);
            }
        }
        return depth;
    }

    /// <summary>
    /// Loads the next part after currentStage, or returns null when there is none. It records the
    /// part's name in tempNextStageData either way, for GameStart(TextAsset) to pick up.
    /// </summary>
    public TextAsset GetContiguousStageData(){
        TextAsset asset = null;
        if (currentStage.Contains("_"))
        {
            string[] split = currentStage.Split('_');
            split[1] = (int.Parse(split[1]) + 1).ToString();
            string path = "Maze/" + split[0] +"_"+ split[1];
            asset = Resources.Load(path) as TextAsset;
            tempNextStageData = split[0] +"_"+ split[1];
        } else {
            string path = "Maze/" + currentStage + "_1";
            asset = Resources.Load(path) as TextAsset;
            tempNextStageData = currentStage + "_1";
        }
        
        return asset;
    }

    public void NextStage(){
        // Daily rounds and the last stage of an episode have no next stage.
        if (dailyManager.isDaily)
            return;
        string[] stages = currentStage.Split('_');
        int stage = 0;
        if( stages.Length == 2 ){
            stage = int.Parse(stages[0]);
        }else{
            stage = int.Parse(currentStage);
        }
        stage = ((stage - 1) % DataManager.STAGES) + 1;
        if (stage >= DataManager.STAGES)
            return;
        
        bool ignore = false, big = false, multi = false;
        // The index (ep - 1) * STAGES + stage uses the current 1-based stage, which equals the
        // 0-based index of the next stage; for example, episode 1 stage 4 reads entry 4, which is
        // stage 5.
        StageData data = Singleton<DataManager>.Instance.stageDataList.stageDataList[(currentEp - 1) * DataManager.STAGES + stage];
        int[] types = new int[]{ data.Type, data.Type2, data.Type3 };
        for( int i=0; i<types.Length; i++ ){
            // A code of 2, 3 or 4 in any of the three type fields sets multi, big or ignore.
            if( types[i] == 2 ) multi = true;
            if( types[i] == 3 ) big = true;
            if( types[i] == 4 ) ignore = true;
        }

        // ignore is passed as the first argument, which SetGameMode stores as move mode.
        SetGameMode(ignore, big, multi);

        resultUI.gameObject.SetActive(false);
        GameStart(currentEp, stage+1);
    }

    public void Restart(){
        // gameStarted is cleared before the daily check, so a daily round only stops here and does
        // not restart.
        gameStarted = false;
        if (dailyManager.isDaily)
            return;
        string[] stages = currentStage.Split('_');
        int stage = 0;
        if( stages.Length == 2 ){
            stage = int.Parse(stages[0]);
        }else{
            stage = int.Parse(currentStage);
        }

        stage = ((stage - 1) % DataManager.STAGES) + 1;

        resultUI.gameObject.SetActive(false);
        GameStart(currentEp, stage);
    }

    public void GetGameScreen(out int width, out int height){
        Transform lt = lefttop.transform;
        Transform rb = rightbottom.transform;

        // The size comes from the local-position gap between the two corner markers, cast to int.
        width = (int)(rb.localPosition.x - lt.localPosition.x);
        height = (int)(lt.localPosition.y - rb.localPosition.y);
    }

    /// <summary>
    /// Starts a stage by name. It leaves currentEp, the background, the tutorial, the music and the
    /// start countdown as they are.
    /// </summary>
    public void GameStart(string stage){

        bigCam.gameObject.SetActive( false );
        gameCamera.gameObject.SetActive( true );
        bool big = isbig;

        timeElapsed = 0.0f;

        hintElapsed = hintLast;
        if( loader == null ){
            loader = Singleton<MazeLoader>.Instance;
        }
        loader.DestroyMaze();

        loader.LoadMaze(stage);
        if(!big){
            loader.CreateMaze();
        }else{
            // A big maze is built as a square whose side is the loaded maze's height.
            int s = Singleton<MazeLoader>.Instance.CurrentMaze.Height;
            loader.CreateBigMaze(s, s);
        }

        mazeDepth = GetMultiMapDepth(stage);
        Maze data = Singleton<MazeLoader>.Instance.CurrentMaze;
        // The budget grows with the maze area and the chain length. A 20 by 30 maze with depth 1
        // and no bonus gets (600 / 10 + 38) * 2 = 196 seconds.
        timeTotal = ((data.Width * data.Height) / 10 + 38) * 2 * mazeDepth + character.additionalTime;

        currentStage = stage;

        // The goal object is found by the "Finish" tag. A single maze shows door_1 with the extra
        // finish doors and no spin, while a chain shows door_4 spinning.
        UISprite goalDoor = GameObject.FindGameObjectWithTag("Finish").GetComponent<UISprite>();
        if (mazeDepth <= 1)
        {
            goalDoor.spriteName = "door_1";
            finishDoors[1].gameObject.SetActive(true);
            finishDoors[2].gameObject.SetActive(true);
            startDoor.gameObject.SetActive(false);
            goalDoor.GetComponent<TweenRotation>().enabled = false;
            goalDoor.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        else
        {
            finishDoors[1].gameObject.SetActive(false);
            finishDoors[2].gameObject.SetActive(false);
            startDoor.gameObject.SetActive(false);
            goalDoor.spriteName = "door_4";
            goalDoor.GetComponent<TweenRotation>().enabled = true;
        }


        starArranger.ArrangeStar();
        MazeSetAlphaObject();
        gameStarted = true;
    }

    /// <summary>
    /// The multi argument is not used here. Leaving big mode puts the camera back at the origin.
    /// </summary>
    public void SetGameMode(bool move, bool big, bool multi){
        isbig = big;
        isMove = move;
        stageTypeIcon.spriteName = isMove ? "icon_shoes" : "icon_timer";

        if( isbig ){
            gameCamera.isBigMap = true;
        }else{
            gameCamera.isBigMap = false;
            gameCamera.transform.localPosition = new Vector3(0, 0, 0);
        }
    }
    /// <summary>
    /// Starts the daily maze when the daily flag is set and reports whether it did, so the caller
    /// can skip the normal menu flow.
    /// </summary>
    public bool CheckDailyMaze(){
        if (dailyManager.isDaily)
        {
            GameStartDaily(dailyManager.difficulty);
            ShowEpisodeSelectUI(false);
            Singleton<BGMManager>.Instance.PlayAudio(BGMManager.BGM_TYPE.DAILY);
            return true;
        }
        return false;
    }

    /// <summary>
    /// On the very first play it marks the tutorial as begun and starts episode 1 stage 1, which
    /// turns the tutorial on. stageSelectUI must already be set.
    /// </summary>
    public bool CheckFirstPlay()
    {
        int first = PlayerPrefs.GetInt("FirstPlayTutorial", 0);
        if (first == 0)
        {
            PlayerPrefs.SetInt("FirstPlayTutorial", 1);
            stageSelectUI.init(1);
            ShowEpisodeSelectUI(false);
            stageSelectUI.gameObject.SetActive(false);

            GameStart(1, 1);
            Singleton<BGMManager>.Instance.PlayAudio(BGMManager.BGM_TYPE.NORMAL);
            return true;
        }
        return false;
    }

	public void GameStartDaily(DIFFICULTY difficulty){
        int min = 0;
        int max = 0;
        // The three tables run in parallel, 39 rows each, in blocks of 5, 9, 11 and 14 rows for
        // EASY, NORMAL, HARD and HELL. For example, NORMAL row 7 gives height 21, path length 85
        // and 7 branches on an 18-wide grid.
        int[] pathLen = new int[] { 30, 35, 40, 45, 50,
                                      75, 80, 85, 90, 95, 100, 105, 110, 115,
                                      100, 105, 110, 115, 120, 125, 130, 135, 140, 145, 150,
                                      125, 130, 135, 140, 145, 150, 155, 160, 165, 170, 175, 180, 185, 190 };


        int[] branches = new int[]  {   4, 4, 5, 5, 6,
                                        6, 7, 7, 8, 8, 9, 9, 10, 10,
                                        11, 11, 12, 12, 13, 13, 14, 14, 15, 15, 15,
                                        16, 16, 16, 17, 17, 17, 18, 18, 18, 20, 20, 20, 21, 22
                                    };

        int[] mapY = new int[] {    11, 12, 13, 14, 15,
                                        19, 20, 21, 22, 23, 24, 25, 26, 27,
                                        24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34,
                                        29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42
                                    };
        int mapX = 0;
        switch(difficulty)
        {
            case DIFFICULTY.EASY: min = 0; max = 5; mapX = 10; break;
            case DIFFICULTY.NORMAL: min = 5; max = 14; mapX = 18; break;
            case DIFFICULTY.HARD: min = 14; max = 25; mapX = 23; break;
            case DIFFICULTY.HELL: min = 25; max = mapY.Length; mapX = 28; break;
        }
        stageNumber.text = difficulty.ToString();
        // The flag and difficulty are stored on the DailyQuestManager, so GameClear, NextStage and
        // Restart can tell a daily round apart.
        dailyManager.isDaily = true;
        dailyManager.difficulty = difficulty;
        // Daily mazes always play in time mode at normal size.
        SetGameMode(false, false, false);
        GameStartDaily(mapX, mapY, pathLen, branches, min, max);
	}

    public void GameStartDaily(int mapX, int[] mapY, int[] pathLen, int[] branches, 
        int randMin, int randMax){
		bool big = false;
		timeElapsed = 0.0f;
		hintElapsed = hintLast;
		if( loader == null ){
            loader = Singleton<MazeLoader>.Instance;
		}
		loader.DestroyMaze();
        gameUI.gameObject.SetActive(true);

        int gridSizeX = mapX;
		int gridSizeY;
		int startX, startY;
		int goalX, goalY;
		int solutionLength;
		int branchCount;
		int mapSeed;
		int startEndPair;
        startDoor.gameObject.SetActive(false);

        // randMin and randMax bound the table row, so the width, height, path length and branch
        // count all come from one difficulty block.
        int d1 = RandomStatic.Next(randMin, randMax);
        gridSizeY = mapY[d1];

        

		// Redraws start and goal until they land on different cells.
		while(true){
            startX = RandomStatic.Next(0, gridSizeX);
            startY = RandomStatic.Next(0, gridSizeY);

            goalX = RandomStatic.Next(0, gridSizeX);
            goalY = RandomStatic.Next(0, gridSizeY);
            int count = 0;
			if(startX == goalX && startY == goalY){
                count++;
                if(count > 1000){
                    return;
                }
			}else{
				break;
			}
		}

        solutionLength = pathLen[d1];
        branchCount = branches[d1];
		
		// The map seed and the start-end pair are drawn afresh each call, so each daily start
		// builds a new maze.
		mapSeed = RandomStatic.Next(0, 100000);
		startEndPair = RandomStatic.Next(0, 100000);

		Maze maze = new Maze(gridSizeX, gridSizeY, startX, startY, goalX, goalY, 
			solutionLength, branchCount, mapSeed, startEndPair, true);
		maze.GenerateMaze();

        loader.LoadMaze(maze);
		// There is no depth factor here. An EASY 10 by 12 maze gets (120 / 10 + 38) * 2 = 100
		// seconds plus the character bonus.
		timeTotal = ((maze.Width * maze.Height) / 10 + 38) * 2 + character.additionalTime;

		if(!big){
			loader.CreateMaze();
		}else{
			int s = Singleton<MazeLoader>.Instance.CurrentMaze.Height;
			loader.CreateBigMaze(s, s);
		}

        starArranger.ArrangeStar();
        MazeSetAlphaObject();
        if (isbig)
        {
            bigCam.Init();
        }
        else
        {
            countdown.Init();
        }
		extra = true;
	}

    /// <summary>
    /// Stretches mapAlphaObject over the built maze by anchoring its left and top to the left
    /// sprite of block [0][0], and its right and bottom to the right sprite of the last block, with
    /// zero offsets. mappedObject must be non-empty.
    /// </summary>
    private void MazeSetAlphaObject()
    {
        MazeBlockBehavior[][] mazeObjects = Singleton<MazeLoader>.Instance.mappedObject;

        MazeBlockBehavior start = mazeObjects[0][0];
        MazeBlockBehavior goal = mazeObjects[mazeObjects.Length - 1][mazeObjects[0].Length - 1];

        UISprite lusprite = start.left;
        UISprite rdsprite = goal.right;

        mapAlphaObject.leftAnchor.target = lusprite.transform;
        mapAlphaObject.leftAnchor.absolute = 0;
        mapAlphaObject.topAnchor.target = lusprite.transform;
        mapAlphaObject.topAnchor.absolute = 0;
        mapAlphaObject.bottomAnchor.target = rdsprite.transform;
        mapAlphaObject.bottomAnchor.absolute = 0;
        mapAlphaObject.rightAnchor.target = rdsprite.transform;
        mapAlphaObject.rightAnchor.absolute = 0;
        mapAlphaObject.ResetAnchors();
        mapAlphaObject.UpdateAnchors();
    }

    public void PlaceBomb(MazeBlockBehavior block, float delay)
    {
        if (block == null)
        {
            return;
        }
        // The bomb is a copy of the bomb prefab, parented under bombParent with its local
        // transform kept.
        GameObject placed = Instantiate(bomb, bombParent.transform, false);
        Bomb placedBomb = placed.GetComponent<Bomb>();

        int blockSize = Singleton<MazeLoader>.Instance.blockSize;
        // The bomb is 1.5 block sizes wide, truncated, so a block size of 40 gives 60.
        blockSize = (int)(blockSize * 1.5);
        placedBomb.SetSize(blockSize);

        // Calls the Bomb's method named "PlaceBomb" with the block as its single argument. Delays
        // under a millisecond run at once, and longer ones wait in a coroutine.
        EventDelegate ev = new EventDelegate(placedBomb, "PlaceBomb");
        ev.parameters[0] = new EventDelegate.Parameter(block);
        if (delay < 0.001f)
        {
            ev.Execute();
        }
        else
        {
            StartCoroutine(BombDelayer(ev, delay));
        }
    }

    IEnumerator BombDelayer(EventDelegate del, float delay)
    {
        yield return new WaitForSeconds(delay);
        del.Execute();
    }
	
	/// <summary>
	/// Starts a numbered stage. The stage file is named from the 3-digit stage, for example 4 gives
	/// "004", while the depth check and currentStage use the number across all episodes.
	/// </summary>
	public void GameStart(int episode, int stage){
        bigCam.gameObject.SetActive(false);

        gameCamera.gameObject.SetActive(true);

        LoadBackground(episode-1, false);
        bool big = isbig;
		timeElapsed = 0.0f;
		hintElapsed = hintLast;
		if( loader == null ){
			loader = Singleton<MazeLoader>.Instance;
		}
		loader.DestroyMaze();

        gameUI.gameObject.SetActive(true);

        string _stage = stage.ToString("D3");
        string _ep = episode.ToString();
        stageNumber.text = stage.ToString();
		loader.LoadMaze(_ep, _stage);
		if(!big){
			loader.CreateMaze();
		}else{
			int s = Singleton<MazeLoader>.Instance.CurrentMaze.Height;
			loader.CreateBigMaze(s, s);
		}
        
		// For episode 2 stage 4, this is (STAGES + 4) formatted to at least 3 digits, the same
		// string stored in currentStage below.
		mazeDepth = GetMultiMapDepth(((episode-1)*DataManager.STAGES + stage).ToString("D3"));
		Maze data = Singleton<MazeLoader>.Instance.CurrentMaze;
        timeTotal = ((data.Width * data.Height) / 10 + 38) * 2 * mazeDepth + character.additionalTime;

		currentEp = episode;
        currentStage = ((episode-1)*DataManager.STAGES + stage).ToString("D3");

		UISprite goalDoor = GameObject.FindGameObjectWithTag("Finish").GetComponent<UISprite>();
		if (mazeDepth > 1)
		{
			goalDoor.spriteName = "door_4";
			finishDoors[1].gameObject.SetActive(false);
			finishDoors[2].gameObject.SetActive(false);
            startDoor.gameObject.SetActive(false);
            goalDoor.GetComponent<TweenRotation>().enabled = true;
			// In a chain the goal door's children are hidden, and for a single maze they are shown
			// again.
			for (int i = 0; i < goalDoor.transform.childCount; i++)
            {
                Transform trans = goalDoor.transform.GetChild(i);
                trans.gameObject.SetActive(false);
            }
		}
		else
		{
			goalDoor.spriteName = "door_1";
			finishDoors[1].gameObject.SetActive(true);
			finishDoors[2].gameObject.SetActive(true);
			startDoor.gameObject.SetActive(false);
			goalDoor.GetComponent<TweenRotation>().enabled = false;
			goalDoor.transform.localRotation = Quaternion.Euler(0, 0, 0);
			for (int i = 0; i < goalDoor.transform.childCount; i++)
            {
                Transform trans = goalDoor.transform.GetChild(i);
                trans.gameObject.SetActive(true);
            }
		}

        starArranger.ArrangeStar();
        MazeSetAlphaObject();
        if (isbig)
        {
            bigCam.Init();
        }
        else
        {
            countdown.Init();
        }

		extra = true;

        // Episode 1 stage 1 runs as the tutorial, and every other stage ends any tutorial in
        // progress.
        if( episode == 1 && stage == 1 ){
            Singleton<TutorialManager>.Instance.StartTutorial();
            stageNumber.text = "Tutorial";
        }
        else
            Singleton<TutorialManager>.Instance.FinishTutorial();

        // Episodes above 10 play the PREMIUM track.
        if (episode > 10)
        {
            Singleton<BGMManager>.Instance.PlayAudio(BGMManager.BGM_TYPE.PREMIUM);
        }
        else
        {
            Singleton<BGMManager>.Instance.PlayAudio(BGMManager.BGM_TYPE.NORMAL);
        }
	}

    /// <summary>
    /// Loads the next part of a multi-part maze. timeElapsed and timeTotal are kept, so the budget
    /// set at the first part covers the whole chain.
    /// </summary>
    public void GameStart(TextAsset asset, string stage = null)
    {
        bigCam.gameObject.SetActive(false);

        gameCamera.gameObject.SetActive(true);
        bool big = isbig;
        if (loader == null)
        {
            loader = Singleton<MazeLoader>.Instance;
        }

        loader.DestroyMaze();

        loader.LoadMaze(asset);
        if (!big)
        {
            loader.CreateMaze();
        }
        else
        {
            int s = Singleton<MazeLoader>.Instance.CurrentMaze.Height;
            loader.CreateBigMaze(s, s);
        }

        if (stage != null)
            tempNextStageData = stage;

        // The name comes from the stage argument, or else from GetContiguousStageData. It must
        // contain "_", because the part number below is parsed from after it.
        currentStage = tempNextStageData;
        tempNextStageData = null;

        
        UISprite goalDoor = GameObject.FindGameObjectWithTag("Finish").GetComponent<UISprite>();
        if (mazeDepth > 0)
        {
            startDoor.gameObject.SetActive(true);
        }
        // The last part's number is mazeDepth - 1. With depth 3, "_2" is the last part and gets
        // the plain door_1 goal, while "_1" gets the spinning door_4.
        if (mazeDepth - 1 == int.Parse(currentStage.Split('_')[1]))
		{
			goalDoor.spriteName = "door_1";
			finishDoors[1].gameObject.SetActive(true);
			finishDoors[2].gameObject.SetActive(true);
            goalDoor.GetComponent<TweenRotation>().enabled = false;
            goalDoor.transform.localRotation = Quaternion.Euler(0, 0, 0);
            for (int i = 0; i < goalDoor.transform.childCount; i++)
            {
                Transform trans = goalDoor.transform.GetChild(i);
                trans.gameObject.SetActive(true);
            }
		}
		else
		{
			goalDoor.spriteName = "door_4";
			finishDoors[1].gameObject.SetActive(false);
			finishDoors[2].gameObject.SetActive(false);
            goalDoor.GetComponent<TweenRotation>().enabled = true;
			for (int i = 0; i < goalDoor.transform.childCount; i++)
            {
                Transform trans = goalDoor.transform.GetChild(i);
                trans.gameObject.SetActive(false);
            }
		}
		
		extra = true;
        gameStarted = true;
    }

    /// <summary>
    /// The parameter hides the field, so this.isPaused refers to the game flag. Any pause callback
    /// during an unpaused round pauses the game, and the pause popup is added only when PopupParent
    /// has no children, so it never stacks on another popup.
    /// </summary>
    void OnApplicationPause(bool isPaused){
        if (gameStarted && !this.isPaused)
        {
            this.isPaused = true;
            if (GameObject.FindWithTag("PopupParent").transform.childCount == 0)
            {
                ShowPauseUI();
            }
        }
        
    }

    /// <summary>
    /// Starts the track on the "BGM"-tagged object only when it exists and is not already playing.
    /// </summary>
    public void PlayBGM() {
        GameObject bgmobj = GameObject.FindGameObjectWithTag("BGM");
        if (bgmobj == null)
            return;
        AudioSource bgm = bgmobj.GetComponent<AudioSource>();
        if (bgm == null)
            return;
        if (!bgm.isPlaying)
            bgm.Play();
    }
}
