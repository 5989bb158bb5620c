/*
 * Holds the current maze, builds its grid of MazeBlockBehavior objects on screen, and sets the
 * move budget from a shortest route. A LoadMaze overload must run first, because CreateMaze and
 * CreateBigMaze only log and return until the loaded flag is set. Each Create method instantiates
 * one block per cell, positions it, and places the start door, player and finish doors. It then
 * links every block to its neighbours in a second pass and calls CountMove. CountMove runs
 * MakeBranch, a breadth-first search that writes each block's distance from the start into
 * answerLine, then TrackMoveCount walks back from the end along those distances through
 * mappedObject, the grid indexed [x][y] with y growing downward.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class MazeLoader : Singleton<MazeLoader>
{
    /// <summary>
    /// The loaded maze; every LoadMaze overload replaces it outright.
    /// </summary>
    private Maze maze = null;

    public Maze CurrentMaze
    {
        get
        {
            return this.maze;
        }
    }

    /// <summary>
    /// Set true only once a load call has finished; if a Maze.LoadMaze call throws, it stays false
    /// and both Create methods refuse to build.
    /// </summary>
    bool isMazeLoaded = false;

    /// <summary>
    /// Grid of on-screen blocks indexed [x][y], rebuilt by each Create method and read by
    /// MakeBranch and TrackMoveCount; null until a Create method has run.
    /// </summary>
    public MazeBlockBehavior[][] mappedObject = null;

    /// <summary>
    /// Side length in UI units of one square block, chosen by the most recent Create call.
    /// </summary>
    public int blockSize = 0;

    public bool IsMazeLoadDone()
    {
        return isMazeLoaded;
    }

    /// <summary>
    /// Takes an already built Maze as it is, with no resource load.
    /// </summary>
    public void LoadMaze(Maze maze)
    {
        isMazeLoaded = false;
        this.maze = maze;
        isMazeLoaded = true;
    }

    public void LoadMaze()
    {
        isMazeLoaded = false;
        // Always loads the resource at Maze/1.
        this.maze = new Maze();
        this.maze.LoadMaze("Maze/1");
        isMazeLoaded = true;
    }

    public void LoadMaze(int stageNumber)
    {
        isMazeLoaded = false;
        this.maze = new Maze();
        // The number is appended without padding, so stage 7 loads Maze/7.
        this.maze.LoadMaze("Maze/" + stageNumber.ToString());
        isMazeLoaded = true;
    }

    public void LoadMaze(string episode, string stage)
    {
        isMazeLoaded = false;
        this.maze = new Maze();
        // Turns episode and stage into one running index, zero-padded to three digits: with STAGES
        // of 10, episode "2" and stage "5" give (2-1)*10+5 = 15, loaded as Maze/015. int.Parse
        // throws on non-numeric text, and the flag then stays false.
        this.maze.LoadMaze("Maze/" + ((int.Parse(episode) - 1) * DataManager.STAGES + int.Parse(stage)).ToString("D3"));
        isMazeLoaded = true;
    }

    public void LoadMaze(string stage)
    {
        isMazeLoaded = false;
        this.maze = new Maze();
        // The stage text is used as the resource name unchanged.
        this.maze.LoadMaze("Maze/" + stage);
        isMazeLoaded = true;
    }

    public void LoadMaze(TextAsset asset)
    {
        isMazeLoaded = false;
        this.maze = new Maze();
        // Parses the maze from an asset already in memory instead of from a resource path.
        this.maze.LoadMaze(asset);
        isMazeLoaded = true;
    }

    /// <summary>
    /// Destroys every object tagged Map; the maze, mappedObject and the loaded flag are left as
    /// they are.
    /// </summary>
    public void DestroyMaze()
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Map");
        foreach(GameObject g in objects)
        {
            GameObject.Destroy(g);
        }
    }


    /// <summary>
    /// Counts the junction blocks on a route from the end back to the start, using answerLine
    /// values left by MakeBranch, so MakeBranch must run first. The first call passes no block and
    /// depth 0; a null block is not the start block, so the walk begins at the end block. From then
    /// on depth equals the current block's answerLine. Each step counts the block if it has three
    /// or more open sides, then moves through an open side to a neighbour whose answerLine is one
    /// lower. The walk reaches the start with depth 0 and returns the count there.
    /// </summary>
    int TrackMoveCount(MazeBlockBehavior block = null, int count = 0, int depth = 0)
    {
        if (depth == 0)
        {
            // Reached when the walk arrives at the start, whose answerLine is 0; the start block
            // itself is never counted.
            if (block == mappedObject [maze.StartingX] [maze.StartingY])
            {
                return count;
            }
            else
            {
                // On the first call the walk starts from the end block, and depth becomes its
                // distance from the start.
                block = mappedObject [maze.EndX] [maze.EndY];
                depth = block.answerLine;

                // These four checks continue from an open neighbour that shares the end block's
                // distance; when none does, control falls through and counting begins at the end
                // block itself.
                MazeBlockBehavior cur = block.TopBlock;
                bool needWall = block.wallTop;
                if (needWall != true && cur.answerLine == depth)
                {
                    return TrackMoveCount(cur, count, depth - 1);
                }

                cur = block.BottomBlock;
                needWall = block.wallBottom;
                if (needWall != true && cur.answerLine == depth)
                {
                    return TrackMoveCount(cur, count, depth - 1);
                }

                cur = block.LeftBlock;
                needWall = block.wallLeft;
                if (needWall != true && cur.answerLine == depth)
                {
                    return TrackMoveCount(cur, count, depth - 1);
                }

                cur = block.RightBlock;
                needWall = block.wallRight;
                if (needWall != true && cur.answerLine == depth)
                {
                    return TrackMoveCount(cur, count, depth - 1);
                }
            }
        }

        // A block with three or more open sides is a junction; corridors and dead ends leave count
        // unchanged.
        int junctionCount = 0;
        //현재 방의 입장에서 카운트
        if (block.wallBottom != true)   
        {
            junctionCount++;
        }
        if (block.wallTop != true)
        {
            junctionCount++;
        }
        if (block.wallLeft != true)
        {
            junctionCount++;
        }
        if (block.wallRight != true)
        {
            junctionCount++;
        }
        if (junctionCount >= 3)
        {
            count++;
        }

        // Only the first open neighbour exactly one step closer to the start is followed, checked
        // top, bottom, left, right, so ties go to the earlier side.
        MazeBlockBehavior nBlock = block.TopBlock;
        bool blockNeedWall = block.wallTop;
        if (blockNeedWall != true && nBlock.answerLine == depth - 1)
        {
            return TrackMoveCount(nBlock, count, depth - 1);
        }

        nBlock = block.BottomBlock;
        blockNeedWall = block.wallBottom;
        if (blockNeedWall != true && nBlock.answerLine == depth - 1)
        {
            return TrackMoveCount(nBlock, count, depth - 1);
        }

        nBlock = block.LeftBlock;
        blockNeedWall = block.wallLeft;
        if (blockNeedWall != true && nBlock.answerLine == depth - 1)
        {
            return TrackMoveCount(nBlock, count, depth - 1);
        }

        nBlock = block.RightBlock;
        blockNeedWall = block.wallRight;
        if (blockNeedWall != true && nBlock.answerLine == depth - 1)
        {
            return TrackMoveCount(nBlock, count, depth - 1);
        }

        // Reached only when no open neighbour has a distance one lower than depth.
        return -1;
    }

    /// <summary>
    /// Recomputes distances, then counts junctions on a shortest route and adds one. Example: for a
    /// route start, A, B, end where only A has three open sides, TrackMoveCount gives 1 and this
    /// returns 2. The neighbour links must already be set, which both Create methods do before
    /// calling this.
    /// </summary>
    public int CountMove()
    {
        MakeBranch();
        int moveCount = TrackMoveCount();
        moveCount += 1;     //마지막 도착지점까지 한칸 이동 추가            
        return moveCount;
    }


    /// <summary>
    /// End block for the current search, set by the first MakeBranch call and checked by every
    /// recursive one.
    /// </summary>
    MazeBlockBehavior ansBlock = null;
    /// <summary>
    /// Breadth-first search from the start block: each block reached gets its step distance in
    /// answerLine, and unreached blocks keep -1. Called with no list, it clears the grid and seeds
    /// the start at 0; each recursive call expands one frontier and passes the next frontier at
    /// depth+1. The recursion ends only when a frontier contains the end block, so blocks farther
    /// away than the end keep -1.
    /// </summary>
    public void MakeBranch(List<MazeBlockBehavior> branchingList = null, int depth = 0)
    {
        if (branchingList == null)
        {
            Maze maze = this.CurrentMaze;
            //첫시작
            MazeBlockBehavior[][] mappedObject = MazeLoader.Instance.mappedObject;
            for (int x = 0; x < mappedObject.Length; x++)
            {
                for (int y = 0; y < mappedObject[x].Length; y++)
                {
                    // Clears distances from any earlier search so that every block counts as
                    // unvisited.
                    mappedObject [x] [y].answerLine = -1;
                }
            }

            ansBlock = mappedObject [maze.EndX] [maze.EndY];
            branchingList = new List<MazeBlockBehavior> ();
            branchingList.Add(mappedObject [maze.StartingX] [maze.StartingY]);
            mappedObject [maze.StartingX] [maze.StartingY].answerLine = depth;
            MakeBranch(branchingList, depth + 1);
            return;
        }
        // Stops once the end block is in the frontier, so its answerLine is already final.
        if (branchingList.Contains(ansBlock))
        {
            return;
        }

        List<MazeBlockBehavior> nextBranchingList = new List<MazeBlockBehavior> ();
        foreach (MazeBlockBehavior bBlock in branchingList)
        {
            // A block is claimed by the first frontier block that reaches it; the -1 check keeps
            // it from being queued twice. Here depth is the distance of the new frontier.
            if (bBlock.wallTop != true && bBlock.TopBlock.answerLine == -1)
            {
                bBlock.TopBlock.answerLine = depth;
                nextBranchingList.Add(bBlock.TopBlock);
            }
            if (bBlock.wallBottom != true && bBlock.BottomBlock.answerLine == -1)
            {
                bBlock.BottomBlock.answerLine = depth;
                nextBranchingList.Add(bBlock.BottomBlock);
            }
            if (bBlock.wallLeft != true && bBlock.LeftBlock.answerLine == -1)
            {
                bBlock.LeftBlock.answerLine = depth;
                nextBranchingList.Add(bBlock.LeftBlock);
            }
            if (bBlock.wallRight != true && bBlock.RightBlock.answerLine == -1)
            {
                bBlock.RightBlock.answerLine = depth;
                nextBranchingList.Add(bBlock.RightBlock);
            }
        }
        // Each layer adds one level of recursion, so a long route gives a deep call stack.
        MakeBranch(nextBranchingList, depth + 1);
    }

    /// <summary>
    /// Builds the whole maze scaled to fit the game screen and centred in it, then sets the move
    /// budget.
    /// </summary>
    public void CreateMaze()
    {
        if (!isMazeLoaded)
        {
            Debug.Log("Maze Not Loaded");
            return;
        }



        int screenWidth, screenHeight;
        Singleton<GameManager>.Instance.GetGameScreen(out screenWidth, out screenHeight);

        // Picks the largest square block that fits both ways: a 720 by 1000 screen and a 10 by 20
        // maze start at 72, but 72*20 = 1440 is too tall, so it steps down to 50.
        int width  = screenWidth / maze.Width;
        int height = width;
        while (width * maze.Height > screenHeight)
        {
            width--;
            height = width;
        }
        blockSize = width;

        var parent = GameObject.Find("ScreenArea");
        var leftTop = parent.transform.Find("leftTop");

        GameObject mazeParent = GameObject.FindGameObjectWithTag("MazeParent");

        MazeBlock[][] map = maze.Map;
        GameObject objectPrefab = Resources.Load<GameObject>("Prefabs/MazeBlock");
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Columns are allocated first so blocks can be stored by [x][y] as they are created.
        mappedObject = new MazeBlockBehavior[maze.Width][];

        for (int i = 0; i < maze.Width; ++i)
        {
            mappedObject [i] = new MazeBlockBehavior[maze.Height];
        }

        // Wall lines are a fifth of the block size, for example 10 for a block of 50.
        int lineThickness = (int)(blockSize * 0.2f);
        for (int i = 0; i < maze.Width; ++i)
        {
            for (int j = 0; j < maze.Height; ++j)
            {
                //타일생성
                GameObject block = Instantiate(objectPrefab, mazeParent.transform, false);
                MazeBlockBehavior blockBehavior = block.GetComponent<MazeBlockBehavior>();
                blockBehavior.SetBlockSize(width, height, lineThickness);
                //라벨
                if (i == 0)
                {
                    // Outer edges of the grid get a pivot toward the outside and 4 extra units of
                    // thickness.
                    blockBehavior.left.pivot = UIWidget.Pivot.Right;
                    blockBehavior.AddLeftLineThickness(4);
                }
                if (j == 0)
                {
                    blockBehavior.top.pivot = UIWidget.Pivot.Bottom;
                    blockBehavior.AddTopLineThickness(4);
                }
                if (i == maze.Width - 1)
                {
                    blockBehavior.right.pivot = UIWidget.Pivot.Left;
                    blockBehavior.AddRighttLineThickness(4);
                }
                if (j == maze.Height - 1)
                {
                    blockBehavior.bottom.pivot = UIWidget.Pivot.Top;
                    blockBehavior.AddBottomLineThickness(4);
                }
                //벽설치
                WALL[] wall = new WALL[4];
                // Copies the cell's four wall flags from the loaded map into the order SetWalls
                // takes.
                wall [(int)DIRECTION.UP] = (map [i] [j].wallTop) ? WALL.ON : WALL.OFF;
                wall [(int)DIRECTION.DOWN] = (map [i] [j].wallBottom) ? WALL.ON : WALL.OFF;
                wall [(int)DIRECTION.LEFT] = (map [i] [j].wallLeft) ? WALL.ON : WALL.OFF;
                wall [(int)DIRECTION.RIGHT] = (map [i] [j].wallRight) ? WALL.ON : WALL.OFF;

                // Blocks in the last column or the last row pass false as the optimize argument of
                // SetWalls.
                bool optimize = true;
                if (j == maze.Height - 1 || i == maze.Width - 1)
                {
                    optimize = false;
                }
                blockBehavior.SetWalls(wall [(int)DIRECTION.UP],
                    wall [(int)DIRECTION.DOWN],
                    wall [(int)DIRECTION.LEFT],
                    wall [(int)DIRECTION.RIGHT], optimize);



                // Centres column i: with leftTop.x of -360, a 720-wide screen, blocks of 50 and 10
                // columns, the margin is 110 and xPos is -275, so column 0 sits at -225, the
                // centre of its cell.
                int xPos = (int)leftTop.localPosition.x;
                int xPosScreen = (screenWidth - (maze.Width * width)) / 2;
                xPos -= (width / 2 - xPosScreen);
                int deltaX = width * (i + 1) + xPos;

                // Rows run downward from leftTop, shifted by half the leftover height so the grid
                // is centred vertically; row j sits one block lower than row j-1.
                int yPosScreen = (screenHeight - (maze.Height * height)) / 2;
                int yPos = (int)leftTop.localPosition.y - height / 2 - yPosScreen;

                int deltaY = height * -j + yPos;
                //위치설정
                block.transform.localPosition = new Vector3(deltaX, deltaY, 0);

                //시작 위치와 끝 위치라면 설정
                if (i == maze.StartingX && j == maze.StartingY)
                {
                    // The start cell also positions the start door and resets the player onto this
                    // block with the chosen character's sprite, tween speed and size.
                    Singleton<GameManager>.Instance.startDoor.transform.localPosition = new Vector3(deltaX, deltaY, 0);
                    PlayerControl pc = player.GetComponent<PlayerControl>();
                    pc.SetPosition(blockBehavior);

                    pc.tween.duration = Singleton<GameManager>.Instance.character.speed;

                    // Character sprites are named by a two-digit number, so character 3 loads
                    // png/cha_03.
                    Sprite imgChar = Resources.Load<Sprite>("png/cha_" + Singleton<GameManager>.Instance.character.charNumber.ToString("D2"));
                    pc.character.sprite2D = imgChar;
                    pc.ResetToInitial();
                    pc.ResetTailList();
                    pc.SetSize(height);
                    pc.onMove = false;
                }
                else if (i == maze.EndX && j == maze.EndY)
                {
                    // All finish doors are stacked on the end cell.
                    UISprite[] doors = Singleton<GameManager>.Instance.finishDoors;
                    for (int d = 0; d < doors.Length; d++)
                    {
                        doors [d].transform.localPosition = block.transform.localPosition;
                    }
                }
                // Stores the block together with its map cell so that code holding a block can
                // reach the cell data.
                mappedObject [i] [j] = blockBehavior;
                mappedObject [i] [j].block = map [i] [j];
            }
        }
        // Neighbours are linked in a second pass because every block must exist first; border
        // cells get null on their outer sides, and y-1 is the top because rows grow downward.
        for (int x = 0; x < maze.Width; x++)
        {
            for (int y = 0; y < maze.Height; y++)
            {
                MazeBlockBehavior topBB    = null;
                MazeBlockBehavior bottomBB = null;
                MazeBlockBehavior leftBB   = null;
                MazeBlockBehavior rightBB  = null;

                if (x - 1 >= 0)
                {
                    leftBB = mappedObject [x - 1] [y];
                }

                if (x + 1 < maze.Width)
                {
                    rightBB = mappedObject [x + 1] [y];
                }

                if (y - 1 >= 0)
                {
                    topBB = mappedObject [x] [y - 1];
                }

                if (y + 1 < maze.Height)
                {
                    bottomBB = mappedObject [x] [y + 1];
                }
                mappedObject [x] [y].SetNextBlockBehavior(topBB, bottomBB, leftBB, rightBB);
            }
        }



        // Must come after linking, since CountMove follows neighbour links. The budget is that
        // count plus 15 plus the character's bonus, for example 6 + 15 + 2 = 23.
        Singleton<GameManager>.Instance.moveTotal = this.CountMove() 
            + 15 + Singleton<GameManager>.Instance.character.additionalMovement;
        Singleton<GameManager>.Instance.moveUsed = 0;

        UISprite[] doors1 = Singleton<GameManager>.Instance.finishDoors;
        for (int d = 0; d < doors1.Length; d++)
        {
            // Doors are sized to 80% of a block with truncation, for example 40 for a block of 50.
            doors1 [d].height = (int)(height * 0.8);
        }
        Singleton<GameManager>.Instance.startDoor.height = (int)(height * 0.8);
    }

    /// <summary>
    /// Builds a maze that may exceed the screen: blocks are sized so that showRangeWidth columns
    /// span the screen width, with no check against the height. Unlike CreateMaze, columns start at
    /// leftTop with no horizontal centring. Rows keep the vertical offset, which turns negative
    /// when the maze is taller than the screen and shifts the rows upward.
    /// </summary>
    public void CreateBigMaze(int showRangeWidth, int showRangeHeight)
    {
        if (isMazeLoaded != true)
        {
            Debug.Log("Maze Not Loaded");
            return;
        }

        int screenWidth, screenHeight;
        Singleton<GameManager>.Instance.GetGameScreen(out screenWidth, out screenHeight);

        // A 720-wide screen and a range of 9 give blocks of 80; integer division drops any
        // remainder.
        int width =
            screenWidth / showRangeWidth;

        int height = width;
        blockSize = width;

        var parent = GameObject.Find("ScreenArea");
        var leftTop = parent.transform.Find("leftTop");

        GameObject mazeParent = GameObject.FindGameObjectWithTag("MazeParent");

        MazeBlock[][] map = maze.Map;
        GameObject objectPrefab = Resources.Load<GameObject>("Prefabs/MazeBlock");
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        mappedObject = new MazeBlockBehavior[maze.Width][];

        for (int i = 0; i < maze.Width; ++i)
        {
            mappedObject [i] = new MazeBlockBehavior[maze.Height];
        }

        int lineThickness = (int)(blockSize * 0.2f);
        for (int i = 0; i < maze.Width; ++i)
        {
            for (int j = 0; j < maze.Height; ++j)
            {
                //타일생성
                GameObject block = Instantiate(objectPrefab, mazeParent.transform, false);
                MazeBlockBehavior blockBehavior = block.GetComponent<MazeBlockBehavior>();
                blockBehavior.SetBlockSize(width, height, lineThickness);
                //라벨
                if (i == 0)
                {
                    blockBehavior.left.pivot = UIWidget.Pivot.Right;
                    blockBehavior.AddLeftLineThickness(4);
                }
                if (j == 0)
                {
                    blockBehavior.top.pivot = UIWidget.Pivot.Bottom; ;
                    blockBehavior.AddTopLineThickness(4);
                }
                if (i == maze.Width - 1)
                {
                    blockBehavior.right.pivot = UIWidget.Pivot.Left;
                    blockBehavior.AddRighttLineThickness(4);
                }
                if (j == maze.Height - 1)
                {
                    blockBehavior.bottom.pivot = UIWidget.Pivot.Top;
                    blockBehavior.AddBottomLineThickness(4);
                }
                //벽설치
                WALL[] wall = new WALL[4];
                wall [(int)DIRECTION.UP] = (map [i] [j].wallTop) ? WALL.ON : WALL.OFF;
                wall [(int)DIRECTION.DOWN] = (map [i] [j].wallBottom) ? WALL.ON : WALL.OFF;
                wall [(int)DIRECTION.LEFT] = (map [i] [j].wallLeft) ? WALL.ON : WALL.OFF;
                wall [(int)DIRECTION.RIGHT] = (map [i] [j].wallRight) ? WALL.ON : WALL.OFF;

                bool optimize = true;
                if (j == maze.Height - 1 || i == maze.Width - 1)
                {
                    optimize = false;
                }

                blockBehavior.SetWalls(wall [(int)DIRECTION.UP],
                    wall [(int)DIRECTION.DOWN],
                    wall [(int)DIRECTION.LEFT],
                    wall [(int)DIRECTION.RIGHT], optimize);



                // Column 0 is centred half a block right of leftTop: a leftTop.x of -360 and
                // blocks of 80 put it at -320.
                int xPos = (int)leftTop.localPosition.x;
                xPos -= (width / 2);
                int deltaX = width * (i + 1) + xPos;

                // Same vertical centring as CreateMaze; with more rows than fit, this margin is
                // negative.
                int yPosScreen = (screenHeight - (maze.Height * height)) / 2;
                int yPos = (int)leftTop.localPosition.y - height / 2 - yPosScreen;

                int deltaY = height * -j + yPos;
                //위치설정
                block.transform.localPosition = new Vector3(deltaX, deltaY, 0);


                //시작 위치와 끝 위치라면 설정
                if (i == maze.StartingX && j == maze.StartingY)
                {
                    // Sets up the player as CreateMaze does, in a different order; the size still
                    // follows the block height.
                    Singleton<GameManager>.Instance.startDoor.transform.localPosition = new Vector3(deltaX, deltaY, 0);
                    PlayerControl pc = player.GetComponent<PlayerControl>();
                    pc.SetPosition(blockBehavior);
                    pc.ResetToInitial();
                    pc.ResetTailList();
                    Sprite imgChar = Resources.Load<Sprite>("png/cha_" + Singleton<GameManager>.Instance.character.charNumber.ToString("D2"));
                    pc.character.sprite2D = imgChar;
                    pc.tween.duration = Singleton<GameManager>.Instance.character.speed;
                    pc.SetSize(height);
                    pc.onMove = false;
                }
                else if (i == maze.EndX && j == maze.EndY)
                {
                    UISprite[] doors = Singleton<GameManager>.Instance.finishDoors;
                    for (int d = 0; d < doors.Length; d++)
                    {
                        doors [d].transform.localPosition = new Vector3(deltaX, deltaY, 0);
                    }
                }
                mappedObject [i] [j] = blockBehavior;
                mappedObject [i] [j].block = map [i] [j];
            }
        }
        // Same neighbour linking as CreateMaze, needed before CountMove.
        for (int x = 0; x < maze.Width; x++)
        {
            for (int y = 0; y < maze.Height; y++)
            {
                MazeBlockBehavior topBB = null;
                MazeBlockBehavior bottomBB = null;
                MazeBlockBehavior leftBB = null;
                MazeBlockBehavior rightBB = null;

                if (x - 1 >= 0)
                {
                    leftBB = mappedObject [x - 1] [y];
                }

                if (x + 1 < maze.Width)
                {
                    rightBB = mappedObject [x + 1] [y];
                }

                if (y - 1 >= 0)
                {
                    topBB = mappedObject [x] [y - 1];
                }

                if (y + 1 < maze.Height)
                {
                    bottomBB = mappedObject [x] [y + 1];
                }
                mappedObject [x] [y].SetNextBlockBehavior(topBB, bottomBB, leftBB, rightBB);
            }
        }

        // Doors take 80% of the block height, as in CreateMaze.
        UISprite[] doorsa = Singleton<GameManager>.Instance.finishDoors;
        for (int d = 0; d < doorsa.Length; d++)
        {
            UISprite doorBB = doorsa [d].GetComponent<UISprite>();
            doorBB.height = (int)(height * 0.8);
        }
        Singleton<GameManager>.Instance.startDoor.height = (int)(height * 0.8);




        // Move budget uses the same formula as CreateMaze, and the used count restarts at zero.
        Singleton<GameManager>.Instance.moveTotal = this.CountMove() 
            + 15 + Singleton<GameManager>.Instance.character.additionalMovement;
        Singleton<GameManager>.Instance.moveUsed = 0;
    }
}
