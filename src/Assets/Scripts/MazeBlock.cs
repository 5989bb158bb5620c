/// <summary>
/// Models one maze cell with links to its four neighbours and four wall flags. Both are kept in
/// arrays indexed 0 top, 1 bottom, 2 left and 3 right, the same order as the first four DIRECTION
/// values. Cells are built either unlinked or linked, through a constructor or SetMazeBlockInfo.
/// The wall checks tell a fully walled cell from an open one, and whether a cell borders a fully
/// walled neighbour.
/// </summary>
public enum DIRECTION {
    UP, DOWN, LEFT, RIGHT, CHOICE
};

public class MazeBlock {
    MazeBlock[] blocks;
    bool[] walls;
    public bool isAnswerBlock;

    public MazeBlock() {
        // The arrays must be allocated before the wall properties are assigned, because each
        // property reads or writes an array slot.
        blocks = new MazeBlock[4];
        walls = new bool[4];
        wallTop = false;
        wallBottom = false;
        wallLeft = false;
        wallRight = false;
    }

    public MazeBlock(MazeBlock top, MazeBlock bottom, MazeBlock left, MazeBlock right,
        bool wallTop, bool wallBottom, bool wallLeft, bool wallRight) {
        blocks = new MazeBlock[4];
        walls = new bool[4];
        this.top = top;
        this.bottom = bottom;
        this.left = left;
        this.right = right;
        this.wallTop = wallTop;
        this.wallBottom = wallBottom;
        this.wallLeft = wallLeft;
        this.wallRight = wallRight;
        this.isAnswerBlock = false;
    }

    public MazeBlock top {
        get { return blocks [0]; }
        set { blocks [0] = value; }
    }
    public MazeBlock bottom {
        get { return blocks [1]; }
        set { blocks [1] = value; }
    }
    public MazeBlock left {
        get { return blocks [2]; }
        set { blocks [2] = value; }
    }
    public MazeBlock right {
        get { return blocks [3]; }
        set { blocks [3] = value; }
    }

    public bool wallTop {
        get { return walls [0]; }
        set { walls [0] = value; }
    }
    public bool wallBottom {
        get { return walls [1]; }
        set { walls [1] = value; }
    }
    public bool wallLeft {
        get { return walls [2]; }
        set { walls [2] = value; }
    }
    public bool wallRight {
        get { return walls [3]; }
        set { walls [3] = value; }
    }

    public void SetMazeBlockInfo(MazeBlock top, MazeBlock bottom, MazeBlock left, MazeBlock right,
        bool wallTop, bool wallBottom, bool wallLeft, bool wallRight) {
        this.top = top;
        this.bottom = bottom;
        this.left = left;
        this.right = right;
        this.wallTop = wallTop;
        this.wallBottom = wallBottom;
        this.wallLeft = wallLeft;
        this.wallRight = wallRight;
        this.isAnswerBlock = false;
    }

    /// <summary>
    /// True only when all four walls are set. For example, with wallLeft false the loop returns
    /// false at index 2.
    /// </summary>
    public bool isBlockedSlot() {
        for (int i = 0; i < 4; ++i) {
            if (!walls [i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true when any neighbour exists and is fully walled. A cell whose links are all null,
    /// or whose neighbours each lack at least one wall, returns false.
    /// </summary>
    public bool IsExtendable() {
        if (IsNullOrOpenedBlock (this.top) &&
            IsNullOrOpenedBlock (this.bottom) &&
            IsNullOrOpenedBlock (this.left) &&
            IsNullOrOpenedBlock (this.right)) {

            return false;
        }
        return true;
    }

    public static bool IsNullOrOpenedBlock(MazeBlock block) {
        if (block == null) {
            return true;
        }
        if (!block.isBlockedSlot()) {
            return true;
        }
        return false;
    }
}
