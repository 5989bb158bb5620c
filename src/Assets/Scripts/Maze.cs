/*
 * Builds and stores a rectangular maze of MazeBlock cells, either read from a packed binary
 * resource or generated from two seeds. Generation starts with every wall closed and repeatedly
 * runs a random walk from the start cell until it reaches the end cell with enough opened walls.
 * It then grows side passages from open cells into blocked ones until no cell can be extended. The
 * answer walk and the branch growth both draw from RandomStatic after separate SetSeed calls, so
 * each seed governs its own phase. Cells are addressed as map[x][y], top meaning y - 1 and left
 * meaning x - 1, and every wall change is written on both cells that share the wall.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class Maze {
    /// <summary>
    /// Grid size in cells; the first index of map runs over width and the second over height.
    /// </summary>
    int width;
    int height;
    int startingX, startingY;
    int endX, endY;
    /// <summary>
    /// Minimum number of walls the answer walk must open; 0 accepts any walk that reaches the end.
    /// GenerateMaze lowers it in place when attempts keep failing.
    /// </summary>
    int pathLength;
    /// <summary>
    /// Count of side branches punched from the answer path; PunchExitBlock spends one of them when
    /// it opens a passage out of the end cell.
    /// </summary>
    int numberOfBranch;
    /// <summary>
    /// Seeds for the answer walk and the branch growth; 0 means GenerateMaze draws a fresh seed and
    /// stores it here.
    /// </summary>
    int answerSeed;
    int branchSeed;
    bool isGenerated;
    bool punchExit;
    
    /// <summary>
    /// Jagged grid indexed [x][y]; null until LoadMaze or GenerateMaze builds it.
    /// </summary>
    MazeBlock[][] map;
    /// <summary>
    /// The end cell, kept so the growth code can compare cells by reference and never extend out of
    /// it.
    /// </summary>
    MazeBlock endBlock;

    public Maze() {
    }

    /// <summary>
    /// Loads at construction; see LoadMaze(string) for what happens when the resource is not found.
    /// </summary>
    public Maze(string path) {
        LoadMaze (path);
    }

    /// <summary>
    /// Stores the settings only; the grid is built later by GenerateMaze.
    /// </summary>
    public Maze(int w, int h, int startingX, int startingY, int endX, int endY, int pathLength, int numberOfBranch,
        int answerSeed, int branchSeed, bool punchExit = false) {
        width = w;
        height = h;
        this.startingX = startingX;
        this.startingY = startingY;
        this.endX = endX;
        this.endY = endY;
        this.numberOfBranch = numberOfBranch;
        this.answerSeed = answerSeed;
        this.branchSeed = branchSeed;
        this.punchExit = punchExit;

        // A pathLength of 0 is kept as the no-minimum marker, and any other value below the
        // Manhattan distance is raised to it, since each step of the walk moves one cell. Example:
        // start (0,0) and end (3,4) give 7, so 5 becomes 7 while 9 stays 9.
        int startEndDistance = Math.Abs (startingX - endX) + Math.Abs (startingY - endY);
        if (pathLength == 0) {

        } else if (pathLength < startEndDistance) {
            pathLength = startEndDistance;
        }
        this.pathLength = pathLength;
        isGenerated = false;
    }

    public int Width {
        get { return width; }
    }
    public int Height {
        get { return height; }
    }
    public int StartingX {
        get { return startingX; }
    }
    public int StartingY {
        get { return startingY; }
    }
    public int EndX {
        get { return endX; }
    }
    public int EndY {
        get { return endY; }
    }
    /// <summary>
    /// Returns the live array, so changes made by callers show up in this maze.
    /// </summary>
    public MazeBlock[][] Map {
        get { return map; }
    }

    /// <summary>
    /// Reads bit n of the packed bitmap, counting from the most significant bit of each byte.
    /// Example: n = 10 reads byte 1, shifts it right by 7 - 2 = 5 and keeps the lowest bit, giving
    /// 0 or 1.
    /// </summary>
    int getBit(int n, byte[] bitmap) {
        int blockPos = n / 8;
        int bitPos = n % 8;
        byte mask = bitmap [blockPos];
        mask >>= (7 - bitPos);
        mask %= 2;
        return mask;
    }

    /// <summary>
    /// Expects seven 32-bit integers in BitConverter's machine byte order: width, height, start x,
    /// start y, end x, end y and path length, followed by the wall bitmap. Any exception is only
    /// logged, leaving whatever was built so far in place.
    /// </summary>
    public void LoadMaze(TextAsset asset) {
        try {
            Stream fs = new MemoryStream (asset.bytes);
            byte[] buffer = new byte[4];
            fs.Read (buffer, 0, 4);
            width = BitConverter.ToInt32 (buffer, 0);
            fs.Read (buffer, 0, 4);
            height = BitConverter.ToInt32 (buffer, 0);
            fs.Read (buffer, 0, 4);
            startingX = BitConverter.ToInt32 (buffer, 0);
            fs.Read (buffer, 0, 4);
            startingY = BitConverter.ToInt32 (buffer, 0);
            fs.Read (buffer, 0, 4);
            endX = BitConverter.ToInt32 (buffer, 0);
            fs.Read (buffer, 0, 4);
            endY = BitConverter.ToInt32 (buffer, 0);
            fs.Read (buffer, 0, 4);
            pathLength = BitConverter.ToInt32 (buffer, 0);
            // One bit per horizontal wall, width * (height + 1), plus one per vertical wall,
            // height * (width + 1), divided by 8 with one byte added. Example: a 3 by 2 maze needs
            // 9 + 8 = 17 bits, so 17 / 8 + 1 = 3 bytes.
            byte[] bitmap = new byte[((width) * (height + 1) + height * (width + 1)) / 8 + 1];
            fs.Read (bitmap, 0, bitmap.Length);

            // Reading Maze

            map = new MazeBlock[width][];

            for (int i = 0; i < width; ++i) {
                map [i] = new MazeBlock[height];
            }

            for (int i = 0; i < width; ++i) {
                for (int j = 0; j < height; ++j) {
                    map [i] [j] = new MazeBlock ();
                }
            }

            for (int i = 0; i < width; ++i) {
                for (int j = 0; j < height; ++j) {
                    // Neighbour links stay null at the grid edges; the movement code treats a null
                    // neighbour as no way through.
                    MazeBlock top = null, bottom = null, left = null, right = null;
                    if (i - 1 >= 0) {
                        left = map [i - 1] [j];
                    }
                    if (i + 1 < width) {
                        right = map [i + 1] [j];
                    }
                    if (j - 1 >= 0) {
                        top = map [i] [j - 1];
                    }
                    if (j + 1 < height) {
                        bottom = map [i] [j + 1];
                    }
                    // All walls start false here; the two bitmap passes below then assign every
                    // wall flag of every cell.
                    map [i] [j].SetMazeBlockInfo (top, bottom, left, right, false, false, false, false);
                }
            }
                
            // n is the running bit index shared by both passes, so the vertical-wall bits start
            // right after the width * (height + 1) horizontal ones.
            int n = 0;
            for (int i = 0; i < width; ++i) {
                for (int j = 0; j < height; ++j) {
                    // Horizontal walls are read column by column, top to bottom: each bit is this
                    // cell's top wall and the bottom wall of the cell above, and the last row
                    // reads one extra bit for the bottom edge.
                    bool wall = getBit (n, bitmap) == 1;
                    map [i] [j].wallTop = wall;
                    if (j - 1 >= 0) {
                        map [i] [j - 1].wallBottom = wall;
                    }
                    n++;
                    if (j == height - 1) {
                        wall = getBit (n, bitmap) == 1;
                        map [i] [j].wallBottom = wall;
                        n++;
                    }
                }
            }
            // Vertical walls follow, again with i outer and j inner: each bit is this cell's left
            // wall and its left neighbour's right wall. In the last column an extra right-edge bit
            // is read straight after each left-wall bit.
            for (int i = 0; i < width; ++i) {
                for (int j = 0; j < height; ++j) {
                    bool wall = getBit (n, bitmap) == 1;
                    map [i] [j].wallLeft = wall;
                    if (i - 1 >= 0) {
                        map [i - 1] [j].wallRight = wall;
                    }
                    n++;
                    if (i == width - 1) {
                        wall = getBit (n, bitmap) == 1;
                        map [i] [j].wallRight = wall;
                        n++;
                    }
                }
            }
        } catch (Exception e) {
            Debug.Log (e);
        }
        // Set even when the read above threw.
        isGenerated = true;
    }

    /// <summary>
    /// Loads through Resources.Load; when nothing is found or the asset is not a TextAsset, the
    /// maze is left untouched without any message.
    /// </summary>
    public void LoadMaze(string filePath) {
        TextAsset txt = Resources.Load (filePath) as TextAsset;
        if(txt != null)
            LoadMaze (txt);
    }

    /// <summary>
    /// Opens one extra passage out of the end cell, with up to 501 attempts, and counts it as one
    /// of the branches by lowering numberOfBranch.
    /// </summary>
    void PunchExitBlock() {
        for (int tryouts = 0; tryouts <= 500; tryouts++) {
            bool proceeded = PunchForwardOneBlock (map [endX] [endY]);
            if (proceeded) {
                numberOfBranch--;
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid with every wall closed, carves the answer path from answerSeed, then grows
    /// branches from branchSeed. Calling it again discards the previous map.
    /// </summary>
    public void GenerateMaze() {
        map = new MazeBlock[width][];

        for (int i = 0; i < width; ++i) {
            map [i] = new MazeBlock[height];
        }

        for (int i = 0; i < width; ++i) {
            for (int j = 0; j < height; ++j) {
                map [i] [j] = new MazeBlock ();
            }
        }

        for (int i = 0; i < width; ++i) {
            for (int j = 0; j < height; ++j) {
                MazeBlock top = null, bottom = null, left = null, right = null;
                if (i - 1 >= 0) {
                    left = map [i - 1] [j];
                }
                if (i + 1 < width) {
                    right = map [i + 1] [j];
                }
                if (j - 1 >= 0) {
                    top = map [i] [j - 1];
                }
                if (j + 1 < height) {
                    bottom = map [i] [j + 1];
                }
                map [i] [j].SetMazeBlockInfo (top, bottom, left, right, true, true, true, true);
            }
        }

        // Cached for the reference checks that stop branch growth from extending out of the end
        // cell.
        endBlock = map [endX] [endY];

        // Seeding before the walk makes the whole sequence of attempts repeat for the same
        // answerSeed, including how many of them fail.
        if (answerSeed == 0) {
            answerSeed = RandomStatic.RandomSeed ();
        }
        RandomStatic.SetSeed (answerSeed);
        int tries = 0;
        // Each failed attempt is undone by ResetMaze at the start of the next one. Every 100000
        // failures pathLength drops to nine tenths with integer division, e.g. 50, 45, 40, 36; at
        // 1 it falls to 0, which accepts any walk reaching the end.
        while (!AnswerRandomAlgorithm ()) {
            if (++tries % 100000 == 0) pathLength = pathLength * 9 / 10;    // a length the walk does not reach: ask less
        }

        // Reseeding here makes the branch layout depend only on branchSeed and the carved answer
        // path, not on how many answer attempts ran.
        if (branchSeed == 0) {
            branchSeed = RandomStatic.RandomSeed ();
        }
        RandomStatic.SetSeed (branchSeed);
        RandomPathLenghAlgorithm ();

        isGenerated = true;
    }



    /// <summary>
    /// Closes the wall towards the chosen neighbour, on both sides, when that neighbour is not
    /// blocked. The changes to x, y and length stay local, and it returns 0 in every case.
    /// </summary>
    int MazeBlockBackwardToAnswer(int x, int y, DIRECTION direction, int length) {
        switch (direction) {
        case DIRECTION.UP:
            if (map [x] [y].top == null)
                break;
            if (!map [x] [y].top.isBlockedSlot ()) {
                map [x] [y].top.wallBottom = true;
                map [x] [y].wallTop = true;
                length--;
                y--;
            }
            break;
        case DIRECTION.DOWN:
            if (map [x] [y].bottom == null)
                break;
            if (!map [x] [y].bottom.isBlockedSlot ()) {
                map [x] [y].bottom.wallTop = true;
                map [x] [y].wallBottom = true;
                length--;
                y++;
            }
            break;
        case DIRECTION.LEFT:
            if (map [x] [y].left == null)
                break;
            if (!map [x] [y].left.isBlockedSlot ()) {
                map [x] [y].left.wallRight = true;
                map [x] [y].wallLeft = true;
                length--;
                x--;
            }
            break;
        case DIRECTION.RIGHT:
            if (map [x] [y].right == null)
                break;
            if (!map [x] [y].right.isBlockedSlot ()) {
                map [x] [y].right.wallLeft = true;
                map [x] [y].wallRight = true;
                length--;
                x++;
            }
            break;
        }
        return 0;
    }

    /// <summary>
    /// Random walk that carves the answer path, one recursive call per step, returning the number
    /// of walls it opened or -1 when stuck. It only moves into neighbours for which isBlockedSlot
    /// is true; when the drawn neighbour is missing or open it stays put and draws again.
    /// </summary>
    int MazeBlockFowardToAnswer(int x, int y, DIRECTION direction, int length = 0) {
        // Reaching the end returns before the cell is marked, so the end cell never gets
        // isAnswerBlock here. When start equals end the result is 0.
        if (x == endX && y == endY) {
            return length;
        }

        // Every neighbour is null or already opened, so the walk is boxed in;
        // AnswerRandomAlgorithm treats -1 as a failed attempt.
        if (MazeBlock.IsNullOrOpenedBlock (map [x] [y].left) &&
            MazeBlock.IsNullOrOpenedBlock (map [x] [y].right) &&
            MazeBlock.IsNullOrOpenedBlock (map [x] [y].top) &&
            MazeBlock.IsNullOrOpenedBlock (map [x] [y].bottom)) {

            return -1;
        }

        // Marks each cell the walk stands on, the start included; PunchMainPath and the branch
        // phase read this flag.
        map [x] [y].isAnswerBlock = true;
        switch (direction) {
        case DIRECTION.UP:
            if (map [x] [y].top == null)
                break;
            if (map [x] [y].top.isBlockedSlot ()) {
                map [x] [y].top.wallBottom = false;
                map [x] [y].wallTop = false;
                length++;
                y--;
            }
            break;
        case DIRECTION.DOWN:
            if (map [x] [y].bottom == null)
                break;
            if (map [x] [y].bottom.isBlockedSlot ()) {
                map [x] [y].bottom.wallTop = false;
                map [x] [y].wallBottom = false;
                length++;
                y++;
            }
            break;
        case DIRECTION.LEFT:
            if (map [x] [y].left == null)
                break;
            if (map [x] [y].left.isBlockedSlot ()) {
                map [x] [y].left.wallRight = false;
                map [x] [y].wallLeft = false;
                length++;
                x--;
            }
            break;
        case DIRECTION.RIGHT:
            if (map [x] [y].right == null)
                break;
            if (map [x] [y].right.isBlockedSlot ()) {
                map [x] [y].right.wallLeft = false;
                map [x] [y].wallRight = false;
                length++;
                x++;
            }
            break;
        }

        // The next direction comes from the shared generator, so the path depends on answerSeed
        // and on every draw made before it.
        int randomDirection = RandomStatic.Next (0, 4);
        DIRECTION d = (DIRECTION)randomDirection;
        return MazeBlockFowardToAnswer (x, y, d, length);
    }

    /// <summary>
    /// Opens a wall from block to one blocked neighbour and returns that neighbour through next.
    /// Returns false from the end cell, when every neighbour is null or open, or when the drawn
    /// direction points off the grid, so at an edge it can fail where the overload without next
    /// would redraw.
    /// </summary>
    bool MazeForwardOneBlock(MazeBlock block, out MazeBlock next) {
        int randomDirection = RandomStatic.Next (0, 4);
        DIRECTION direction = (DIRECTION)randomDirection;
        next = null;
        if (endBlock == block) {
            return false;
        }

        if (MazeBlock.IsNullOrOpenedBlock (block.left) &&
            MazeBlock.IsNullOrOpenedBlock (block.right) &&
            MazeBlock.IsNullOrOpenedBlock (block.top) &&
            MazeBlock.IsNullOrOpenedBlock (block.bottom)) {

            return false;
        }

        switch (direction) {
        case DIRECTION.UP:
            if (block.top == null) {
                return false;
            }
            if (block.top.isBlockedSlot ()) {
                next = block.top;
                block.top.wallBottom = false;
                block.wallTop = false;
            } else {
                // next is set by the recursive call, replacing the null assigned above.
                return MazeForwardOneBlock (block, out next);
            }
            break;
        case DIRECTION.DOWN:
            if (block.bottom == null) {
                return false;
            }
            if (block.bottom.isBlockedSlot ()) {
                next = block.bottom;
                block.bottom.wallTop = false;
                block.wallBottom = false;
            } else {
                return MazeForwardOneBlock (block, out next);
            }
            break;
        case DIRECTION.LEFT:
            if (block.left == null) {
                return false;
            }
            if (block.left.isBlockedSlot ()) {
                next = block.left;
                block.left.wallRight = false;
                block.wallLeft = false;
            } else {
                return MazeForwardOneBlock (block, out next);
            }
            break;
        case DIRECTION.RIGHT:
            if (block.right == null) {
                return false;
            }
            if (block.right.isBlockedSlot ()) {
                next = block.right;
                block.right.wallLeft = false;
                block.wallRight = false;
            } else {
                return MazeForwardOneBlock (block, out next);
            }
            break;
        }

        return true;
    }

    /// <summary>
    /// Same opening step as the overload above but without reporting the new cell; a direction off
    /// the grid is redrawn too, so it fails only at the end cell or when every neighbour is null or
    /// open.
    /// </summary>
    bool MazeForwardOneBlock(MazeBlock block) {
        int randomDirection = RandomStatic.Next (0, 4);
        DIRECTION direction = (DIRECTION)randomDirection;

        if (endBlock == block) {
            return false;
        }

        if (MazeBlock.IsNullOrOpenedBlock (block.left) &&
            MazeBlock.IsNullOrOpenedBlock (block.right) &&
            MazeBlock.IsNullOrOpenedBlock (block.top) &&
            MazeBlock.IsNullOrOpenedBlock (block.bottom)) {

            return false;
        }

        switch (direction) {
        case DIRECTION.UP:
            if (block.top == null)
                return MazeForwardOneBlock (block);
            if (block.top.isBlockedSlot ()) {
                block.top.wallBottom = false;
                block.wallTop = false;
            } else {
                return MazeForwardOneBlock (block);
            }
            break;
        case DIRECTION.DOWN:
            if (block.bottom == null)
                return MazeForwardOneBlock (block);
            if (block.bottom.isBlockedSlot ()) {
                block.bottom.wallTop = false;
                block.wallBottom = false;
            } else {
                return MazeForwardOneBlock (block);
            }
            break;
        case DIRECTION.LEFT:
            if (block.left == null)
                return MazeForwardOneBlock (block);
            if (block.left.isBlockedSlot ()) {
                block.left.wallRight = false;
                block.wallLeft = false;
            } else {
                return MazeForwardOneBlock (block);
            }
            break;
        case DIRECTION.RIGHT:
            if (block.right == null)
                return MazeForwardOneBlock (block);
            if (block.right.isBlockedSlot ()) {
                block.right.wallLeft = false;
                block.wallRight = false;
            } else {
                return MazeForwardOneBlock (block);
            }
            break;
        }

        return true;
    }

    /// <summary>
    /// Closes every wall and clears the answer marks to undo a failed walk; neighbour links are
    /// kept.
    /// </summary>
    void ResetMaze() {
        for (int i = 0; i < width; ++i) {
            for (int j = 0; j < height; ++j) {
                map [i] [j].wallLeft = true;
                map [i] [j].wallRight = true;
                map [i] [j].wallTop = true;
                map [i] [j].wallBottom = true;
                map [i] [j].isAnswerBlock = false;
            }
        }
    }

    /// <summary>
    /// One attempt at the answer path from a random first direction. It succeeds when the walk
    /// reaches the end with at least pathLength opened walls, or with any length when pathLength is
    /// 0 or less. Example: pathLength 7 rejects a walk of 6 and accepts 7 or more.
    /// </summary>
    bool AnswerRandomAlgorithm() {
        ResetMaze ();
        int randomDirection = RandomStatic.Next (0, 4);
        DIRECTION direction = (DIRECTION)randomDirection;
        int stepLength = MazeBlockFowardToAnswer (startingX, startingY, direction, 0);
        if (stepLength == -1) {
            return false;
        }

        if (stepLength >= pathLength || pathLength <= 0) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Extends a corridor n cells, each step starting from the cell the previous step opened. A
    /// failure part way returns false but leaves the walls already opened in place.
    /// </summary>
    bool MazeForwardNBlocks(MazeBlock block, int n) {
        MazeBlock next = null;
        if (n == 0) {
            return true;
        }
        if (MazeForwardOneBlock (block, out next)) {
            return MazeForwardNBlocks (next, n - 1);
        } else {
            return false;
        }
    }

    /// <summary>
    /// Fills the grid after the answer path. Without branches it grows random open cells one wall
    /// at a time until none is extendable. With branches it first opens numberOfBranch stubs off
    /// the answer path, then grows corridors of a few cells from open non-answer cells, and finally
    /// fills whatever is left, this time from answer cells as well.
    /// </summary>
    void RandomPathLenghAlgorithm() {
        List<MazeBlock> proceedableBlocks = new List<MazeBlock> ();
        List<MazeBlock> branchedBlocks = new List<MazeBlock> ();

        // The zero check runs before PunchExitBlock, so punching the exit here takes
        // numberOfBranch below zero without changing which path is taken.
        if (numberOfBranch == 0) {
            if (punchExit) {
                PunchExitBlock ();
            }
            while (true) {
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        // The candidate list is rebuilt on every pass because each opened wall
                        // changes which cells are open and extendable.
                        if (!map [i] [j].isBlockedSlot () && map [i] [j] != endBlock && map [i] [j].IsExtendable ()) {
                            proceedableBlocks.Add (map [i] [j]);
                        }
                    }
                }
                if (proceedableBlocks.Count == 0) {
                    break;
                }
                MazeForwardOneBlock (proceedableBlocks [RandomStatic.Next (0, proceedableBlocks.Count)]);
                proceedableBlocks.Clear ();
            }
        } else {
            if (punchExit) {
                PunchExitBlock ();
            }
            // Stubs are opened before the corridor loop because that loop skips answer cells and
            // can only grow from cells already open off the path.
            PunchMainPath ();
            while (true) {
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        if (!map [i] [j].isBlockedSlot () && !map [i] [j].isAnswerBlock &&
                            map [i] [j] != endBlock && map [i] [j].IsExtendable ()) {

                            proceedableBlocks.Add (map [i] [j]);
                        }
                    }
                }
                // Cells whose corridor attempts all failed stay in branchedBlocks and are struck
                // from the candidates, so the loop stops picking them.
                for (int i = 0; i < branchedBlocks.Count; i++) {
                    proceedableBlocks.Remove (branchedBlocks [i]);
                }
                if (proceedableBlocks.Count == 0) {
                    break;
                }
                int rand = RandomStatic.Next (0, proceedableBlocks.Count);
                MazeBlock block = proceedableBlocks [rand];
                branchedBlocks.Add (block);
                // Up to 100 tries at a corridor of RandomStatic.Next(5, 7) cells; a cell leaves
                // branchedBlocks only once a try succeeds.
                for (int tryouts = 0; tryouts < 100; tryouts++) {
                    if (MazeForwardNBlocks (block, RandomStatic.Next (5, 7))) {
                        branchedBlocks.Remove (block);
                        break;
                    }
                }
                proceedableBlocks.Clear ();
            }
            // Final fill: any open cell except the end, answer cells included, grows one wall at a
            // time until no cell is extendable.
            while (true) {
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        if (!map [i] [j].isBlockedSlot () && map [i] [j] != endBlock && map [i] [j].IsExtendable ()) {
                            proceedableBlocks.Add (map [i] [j]);
                        }
                    }
                }
                if (proceedableBlocks.Count == 0) {
                    break;
                }
                MazeForwardOneBlock (proceedableBlocks [RandomStatic.Next (0, proceedableBlocks.Count)]);
                proceedableBlocks.Clear ();
            }
        }
    }

    /// <summary>
    /// Same three-phase fill as RandomPathLenghAlgorithm, except that the branch phase grows one
    /// wall at a time from any open non-answer cell and keeps no list of cells that failed.
    /// </summary>
    void RandomPrimAlgorithm() {
        List<MazeBlock> proceedableBlocks = new List<MazeBlock> ();
        if (numberOfBranch == 0) {
            if (punchExit) {
                PunchExitBlock ();
            }
            while (true) {
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        if (!map [i] [j].isBlockedSlot () && map [i] [j] != endBlock && map [i] [j].IsExtendable ()) {
                            proceedableBlocks.Add (map [i] [j]);
                        }
                    }
                }
                if (proceedableBlocks.Count == 0) {
                    break;
                }
                MazeForwardOneBlock (proceedableBlocks [RandomStatic.Next (0, proceedableBlocks.Count)]);
                proceedableBlocks.Clear ();
            }
        } else {
            if (punchExit) {
                PunchExitBlock ();
            }
            PunchMainPath ();
            while (true) {
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        if (!map [i] [j].isBlockedSlot () && !map [i] [j].isAnswerBlock &&
                            map [i] [j] != endBlock && map [i] [j].IsExtendable ()) {
                            
                            proceedableBlocks.Add (map [i] [j]);
                        }
                    }
                }
                if (proceedableBlocks.Count == 0) {
                    break;
                }
                MazeForwardOneBlock (proceedableBlocks [RandomStatic.Next (0, proceedableBlocks.Count)]);
                proceedableBlocks.Clear ();
            }
            while (true) {
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < height; j++) {
                        if (!map [i] [j].isBlockedSlot () && map [i] [j] != endBlock && map [i] [j].IsExtendable ()) {
                            proceedableBlocks.Add (map [i] [j]);
                        }
                    }
                }
                if (proceedableBlocks.Count == 0) {
                    break;
                }
                MazeForwardOneBlock (proceedableBlocks [RandomStatic.Next (0, proceedableBlocks.Count)]);
                proceedableBlocks.Clear ();
            }
        }
    }

    /// <summary>
    /// Picks random open answer cells other than the end and opens a wall from each until
    /// numberOfBranch walls are opened or no candidate remains. A cell stays listed after a
    /// success, so one cell can carry several stubs; a cell that fails is dropped.
    /// </summary>
    void PunchMainPath() {
        List<MazeBlock> proceedableBlocks = new List<MazeBlock> ();
        for (int i = 0; i < width; i++) {
            for (int j = 0; j < height; j++) {
                if (!map [i] [j].isBlockedSlot () && map [i] [j].isAnswerBlock &&
                    map [i] [j] != endBlock && map [i] [j].IsExtendable ()) {

                    proceedableBlocks.Add (map [i] [j]);
                }
            }
        }
        // i counts only successful openings, so the loop ends either at numberOfBranch or when
        // failures have emptied the candidate list.
        for (int i = 0; i < numberOfBranch && proceedableBlocks.Count > 0;) {
            MazeBlock block = proceedableBlocks [RandomStatic.Next (0, proceedableBlocks.Count)];
            if (MazeForwardOneBlock(block)){
                i++;
            } else {
                proceedableBlocks.Remove (block);
            }
        }
    }

    /// <summary>
    /// Like the MazeForwardOneBlock overload without next, but with no end-cell check, which lets
    /// PunchExitBlock open a wall out of the end cell itself.
    /// </summary>
    bool PunchForwardOneBlock(MazeBlock block) {
        int randomDirection = RandomStatic.Next (0, 4);
        DIRECTION direction = (DIRECTION)randomDirection;

        if (MazeBlock.IsNullOrOpenedBlock (block.left) &&
            MazeBlock.IsNullOrOpenedBlock (block.right) &&
            MazeBlock.IsNullOrOpenedBlock (block.top) &&
            MazeBlock.IsNullOrOpenedBlock (block.bottom)) {

            return false;
        }

        // A missing or open neighbour in the drawn direction leads to a fresh draw by recursion;
        // the first blocked neighbour drawn gets the shared wall opened on both sides.
        switch (direction) {
        case DIRECTION.UP:
            if (block.top == null)
                return PunchForwardOneBlock (block);
            if (block.top.isBlockedSlot ()) {
                block.top.wallBottom = false;
                block.wallTop = false;
            } else {
                return PunchForwardOneBlock (block);
            }
            break;
        case DIRECTION.DOWN:
            if (block.bottom == null)
                return PunchForwardOneBlock (block);
            if (block.bottom.isBlockedSlot ()) {
                block.bottom.wallTop = false;
                block.wallBottom = false;
            } else {
                return PunchForwardOneBlock (block);
            }
            break;
        case DIRECTION.LEFT:
            if (block.left == null)
                return PunchForwardOneBlock (block);
            if (block.left.isBlockedSlot ()) {
                block.left.wallRight = false;
                block.wallLeft = false;
            } else {
                return PunchForwardOneBlock (block);
            }
            break;
        case DIRECTION.RIGHT:
            if (block.right == null)
                return PunchForwardOneBlock (block);
            if (block.right.isBlockedSlot ()) {
                block.right.wallLeft = false;
                block.wallRight = false;
            } else {
                return PunchForwardOneBlock (block);
            }
            break;
        }

        return true;
    }
}
