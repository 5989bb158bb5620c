/*
 * Draws one maze cell and answers which way a path through it can go. SetWalls fills the wall
 * flags and removes the unused edge sprites, SetNextBlockBehavior stores the neighbours, and
 * SetBlockSize places and sizes the sprites. NextDirection reads the wall flags to decide whether
 * movement can continue on its own, and ShowHint and ShowStep turn the arrow sprites through
 * TurnSprite. SetWalls must run before the wall properties or NextDirection are used, because
 * walls stays null until then.
 */
using UnityEngine;

public class MazeBlockBehavior : MonoBehaviour
{
    public UISprite top;
    public UISprite bottom;
    public UISprite left;
    public UISprite right;

    public MazeBlock block;

    public UISprite hint;
    public UISprite step;

    [HideInInspector]
    public DIRECTION hintDirection;

    /// <summary>
    /// One flag per direction, indexed by the DIRECTION value; true means a wall blocks that side.
    /// </summary>
    bool[] walls = null;
    /// <summary>
    /// The neighbour properties index blocks directly, so they throw until SetNextBlockBehavior has
    /// created the array.
    /// </summary>
    public MazeBlockBehavior TopBlock
    {
        get { return blocks [0]; }
        set { blocks [0] = value; }
    }

    public MazeBlockBehavior BottomBlock
    {
        get { return blocks [1]; }
        set { blocks [1] = value; }
    }

    public MazeBlockBehavior LeftBlock
    {
        get { return blocks [2]; }
        set { blocks [2] = value; }
    }

    public MazeBlockBehavior RightBlock
    {
        get { return blocks [3]; }
        set { blocks [3] = value; }
    }

    public bool wallTop
    {
        get { return walls [(int)DIRECTION.UP]; }
        set { walls [(int)DIRECTION.UP] = value; }
    }

    public bool wallBottom
    {
        get { return walls [(int)DIRECTION.DOWN]; }
        set { walls [(int)DIRECTION.DOWN] = value; }
    }

    public bool wallLeft
    {
        get { return walls [(int)DIRECTION.LEFT]; }
        set { walls [(int)DIRECTION.LEFT] = value; }
    }

    public bool wallRight
    {
        get { return walls [(int)DIRECTION.RIGHT]; }
        set { walls [(int)DIRECTION.RIGHT] = value; }
    }

    MazeBlockBehavior[] blocks = null;

    void Start()
    {
    }

    [HideInInspector]
    public int answerLine;

    [HideInInspector]
    public DIRECTION stepDirection = DIRECTION.CHOICE;

    /// <summary>
    /// Shows or hides the hint arrow, then points it toward dir.
    /// </summary>
    public void ShowHint(bool show, DIRECTION dir)
    {
        hint.gameObject.SetActive(show);
        TurnSprite(hint, dir);
    }

    /// <summary>
    /// A CHOICE step has no single direction to draw, so the arrow stays hidden whatever show asks
    /// for.
    /// </summary>
    public void ShowStep(bool show)
    {
        if (stepDirection == DIRECTION.CHOICE)
        {
            step.gameObject.SetActive(false);
            return;
        }
        step.gameObject.SetActive(show);
        TurnSprite(step, stepDirection);
    }

    /// <summary>
    /// UP is the base pose, DOWN flips it vertically, LEFT rotates 90 degrees, and RIGHT rotates
    /// and flips. Any other value, such as CHOICE, leaves the sprite as it was.
    /// </summary>
    void TurnSprite(UISprite sprite, DIRECTION dir)
    {
        switch(dir)
        {
            case DIRECTION.UP:
                sprite.flip = UIBasicSprite.Flip.Nothing;
                sprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
                break;
            case DIRECTION.DOWN:
                sprite.flip = UIBasicSprite.Flip.Vertically;
                sprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
                break;
            case DIRECTION.LEFT:
                sprite.flip = UIBasicSprite.Flip.Nothing;
                sprite.transform.localRotation = Quaternion.Euler(0, 0, 90);
                break;
            case DIRECTION.RIGHT:
                sprite.flip = UIBasicSprite.Flip.Vertically;
                sprite.transform.localRotation = Quaternion.Euler(0, 0, 90);
                break;
        }
    }

    /// <summary>
    /// Edges sit half a cell from the centre, and each length gets one extra thickness so corners
    /// overlap. For example, width 40, height 40 and thickness 2 put top at y = 20, sized 42 by 2,
    /// with 20-pixel arrows.
    /// </summary>
    public void SetBlockSize(int width, int height, int lineThickness = 2)
    {
        top.transform.localPosition = new Vector3(0, height / 2f, 0);
        bottom.transform.localPosition = new Vector3(0, -height / 2f, 0);
        left.transform.localPosition = new Vector3(-width / 2f, 0, 0);
        right.transform.localPosition = new Vector3(width / 2f, 0, 0);

        // Arrows take half the cell width; the height is ignored.
        int spriteSize = (int)(width * 0.5);
        step.width = spriteSize;
        step.height = spriteSize;
        hint.width = spriteSize;
        hint.height = spriteSize;

        top.width = width + lineThickness;
        top.height = lineThickness;
        bottom.width = width + lineThickness;
        bottom.height = lineThickness;
        left.width = lineThickness;
        left.height = height + lineThickness;
        right.width = lineThickness;
        right.height = height + lineThickness;
    }

    public void AddLeftLineThickness(int thickness)
    {
        left.width += thickness;
        left.height += thickness;
    }

    public void AddRighttLineThickness(int thickness)
    {
        right.width += thickness;
        right.height += thickness;
    }

    /// <summary>
    /// Top and bottom edges grow at both ends, so their width gains twice the thickness, while left
    /// and right gain it once on each axis.
    /// </summary>
    public void AddTopLineThickness(int thickness)
    {
        top.height += thickness;
        top.width += thickness + thickness;
    }

    public void AddBottomLineThickness(int thickness)
    {
        bottom.height += thickness;
        bottom.width += thickness + thickness;
    }

    /// <summary>
    /// The flags record all four walls even when sprites are destroyed, so NextDirection still sees
    /// bottom and right walls.
    /// </summary>
    public void SetWalls(WALL top, WALL bottom, WALL left, WALL right, bool optimize = true)
    {
        walls = new bool[4];
        walls [(int)DIRECTION.UP] = (top == WALL.ON);
        walls [(int)DIRECTION.DOWN] = (bottom == WALL.ON);
        walls [(int)DIRECTION.LEFT] = (left == WALL.ON);
        walls [(int)DIRECTION.RIGHT] = (right == WALL.ON);

        this.top.gameObject.SetActive(walls [(int)DIRECTION.UP]);
        this.bottom.gameObject.SetActive(walls [(int)DIRECTION.DOWN]);
        this.left.gameObject.SetActive(walls [(int)DIRECTION.LEFT]);
        this.right.gameObject.SetActive(walls [(int)DIRECTION.RIGHT]);

        // With optimize the bottom and right sprites are removed whatever their flags say, so this
        // cell can draw only its top and left edges.
        if (optimize)
        {
            Destroy(this.bottom.gameObject);
            Destroy(this.right.gameObject);
        }

        // Unity's Destroy is deferred to the end of the frame, so the SetActive calls above still
        // act. The !optimize checks keep bottom and right from being destroyed twice.
        if (!walls [(int)DIRECTION.UP])
        {
            Destroy(this.top.gameObject);
        }
        if (!walls [(int)DIRECTION.DOWN] && !optimize)
        {
            Destroy(this.bottom.gameObject);
        }
        if (!walls [(int)DIRECTION.LEFT])
        {
            Destroy(this.left.gameObject);
        }
        if (!walls [(int)DIRECTION.RIGHT] && !optimize)
        {
            Destroy(this.right.gameObject);
        }
        // New walls invalidate any earlier step or hint arrow.
        stepDirection = DIRECTION.CHOICE;
        hintDirection = DIRECTION.CHOICE;
    }

    public void SetNextBlockBehavior(MazeBlockBehavior top, MazeBlockBehavior bottom, MazeBlockBehavior left, MazeBlockBehavior right)
    {
        blocks = new MazeBlockBehavior[4];

        blocks [(int)DIRECTION.UP] = top;
        blocks [(int)DIRECTION.DOWN] = bottom;
        blocks [(int)DIRECTION.LEFT] = left;
        blocks [(int)DIRECTION.RIGHT] = right;
    }



    /// <summary>
    /// Returns the only open way forward, or CHOICE when the path branches or dead-ends. The
    /// direction the mover came from is never considered.
    /// </summary>
    public DIRECTION NextDirection(DIRECTION previousDirection)
    {
        // The three directions other than a reversal of previousDirection; walls is indexed by
        // them, so their values must lie in 0 to 3.
        int[] candidates = new int[3];
        switch (previousDirection)
        {
            case DIRECTION.UP:
                candidates [0] = (int)DIRECTION.UP;
                candidates [1] = (int)DIRECTION.LEFT;
                candidates [2] = (int)DIRECTION.RIGHT;
                break;
            case DIRECTION.DOWN:
                candidates [0] = (int)DIRECTION.DOWN;
                candidates [1] = (int)DIRECTION.LEFT;
                candidates [2] = (int)DIRECTION.RIGHT;
                break;
            case DIRECTION.LEFT:
                candidates [0] = (int)DIRECTION.UP;
                candidates [1] = (int)DIRECTION.DOWN;
                candidates [2] = (int)DIRECTION.LEFT;
                break;
            case DIRECTION.RIGHT:
                candidates [0] = (int)DIRECTION.UP;
                candidates [1] = (int)DIRECTION.DOWN;
                candidates [2] = (int)DIRECTION.RIGHT;
                break;
        }

        int possibleWays = 0;
        int i = 4;
        for (int j = 0; j < 3; j++)
        {
            if (!walls [candidates [j]])
            {
                i = candidates [j];
                possibleWays++;
            }
        }
        // Example: coming UP with the up and right walls on and left open gives one way, so LEFT
        // is returned. With both left and right open it returns CHOICE.
        if (possibleWays >= 2 || possibleWays == 0)
        {
            return DIRECTION.CHOICE;
        }
        return (DIRECTION)i;
    }
}
