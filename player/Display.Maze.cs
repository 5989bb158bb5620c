// The maze on the screen (the object tagged MazeParent), drawn from its blocks' wall sprites as a player sees it: the detective P,
// the exit door E, hint arrows ^ v < > and footsteps (.).
using System.Linq;
using System.Text;
using UnityEngine;

static partial class Display
{
    static void MazePicture(StringBuilder sb, Transform maze, int depth)
    {
        var blocks = maze.GetComponentsInChildren<MazeBlockBehavior>();
        if (blocks.Length == 0) return;
        var xs = blocks.Select(b => b.transform.localPosition.x).Distinct().OrderBy(v => v).ToList();
        var ys = blocks.Select(b => b.transform.localPosition.y).Distinct().OrderByDescending(v => v).ToList();
        int w = xs.Count, h = ys.Count;
        var cell = new MazeBlockBehavior[w, h];
        foreach (var b in blocks) cell[xs.IndexOf(b.transform.localPosition.x), ys.IndexOf(b.transform.localPosition.y)] = b;
        var (px, py) = Nearest(maze, GameObject.FindWithTag("Player"), xs, ys);
        var (ex, ey) = Nearest(maze, GameObject.FindWithTag("Finish"), xs, ys);
        for (int y = 0; y <= h; y++)
        {
            var line = new StringBuilder("+");
            for (int x = 0; x < w; x++)
                line.Append(y < h && Wall(cell[x, y], "top") || y > 0 && Wall(cell[x, y - 1], "bottom") ? "--+" : "  +");
            sb.Append(' ', depth * 2).Append(line).Append('\n');
            if (y == h) break;
            line.Clear();
            for (int x = 0; x < w; x++)
            {
                line.Append(Wall(cell[x, y], "left") || x > 0 && Wall(cell[x - 1, y], "right") ? '|' : ' ');
                line.Append(x == px && y == py ? "P " : x == ex && y == ey ? "E " : Mark(cell[x, y]));
            }
            line.Append(Wall(cell[w - 1, y], "right") ? '|' : ' ');
            sb.Append(' ', depth * 2).Append(line).Append('\n');
        }
    }

    static bool Wall(MazeBlockBehavior b, string side)
    {
        var t = b != null ? b.transform.Find(side) : null;
        return t != null && t.gameObject.activeSelf;
    }

    static string Mark(MazeBlockBehavior b)
    {
        if (b == null) return "  ";
        if (b.hint.gameObject.activeSelf) return "^v<>"[(int)b.hintDirection] + " ";
        return b.step.gameObject.activeSelf ? ". " : "  ";
    }

    static (int, int) Nearest(Transform maze, GameObject go, System.Collections.Generic.List<float> xs, System.Collections.Generic.List<float> ys)
    {
        if (go == null) return (-1, -1);
        var p = maze.InverseTransformPoint(go.transform.position);
        return (xs.IndexOf(xs.OrderBy(v => System.Math.Abs(v - p.x)).First()), ys.IndexOf(ys.OrderBy(v => System.Math.Abs(v - p.y)).First()));
    }
}
