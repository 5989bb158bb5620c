using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The maze rules the game rests on, through the game's own Maze class.
public class MazeTests
{
    [Fact]
    public void LoadMaze_reads_walls_of_a_maze_file()
    {
        // 2x2, start (0,0), end (1,1); path (0,0)->(0,1)->(1,1); a wall between (0,0) and (1,0) (format: gameplay notes 2.C).
        var file = new byte[] { 2, 0, 0, 0, 2, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 3, 0, 0, 0, 0xB7, 0xD0 };
        var maze = new Maze();
        maze.LoadMaze(new TextAsset(file));

        Assert.Equal((2, 2, 0, 0, 1, 1), (maze.Width, maze.Height, maze.StartingX, maze.StartingY, maze.EndX, maze.EndY));
        var m = maze.Map;
        Assert.True(m[0][0].wallTop && m[0][0].wallLeft && m[0][0].wallRight && !m[0][0].wallBottom);
        Assert.True(m[1][0].wallLeft && m[1][0].wallTop && m[1][0].wallRight && !m[1][0].wallBottom);
        Assert.True(!m[0][1].wallTop && !m[0][1].wallRight && m[0][1].wallBottom && m[0][1].wallLeft);
        Assert.True(!m[1][1].wallTop && !m[1][1].wallLeft && m[1][1].wallBottom && m[1][1].wallRight);
        Assert.True(Reachable(maze));
    }

    [Theory]
    [InlineData(10, 13, 40, 5)]   // EASY, as GameManager.GameStartDaily sizes it
    [InlineData(28, 35, 160, 20)] // HELL
    public void GenerateMaze_as_the_daily_quest_calls_it_has_a_reachable_exit(int w, int h, int pathLength, int branches)
    {
        for (int seed = 0; seed < 5; seed++)
        {
            var maze = new Maze(w, h, 0, seed, w - 1, h - 1 - seed, pathLength, branches, seed, seed, true);
            maze.GenerateMaze();
            Assert.True(Reachable(maze));
            for (int x = 0; x < w; x++) Assert.True(maze.Map[x][0].wallTop && maze.Map[x][h - 1].wallBottom);
            for (int y = 0; y < h; y++) Assert.True(maze.Map[0][y].wallLeft && maze.Map[w - 1][y].wallRight);
        }
    }

    [Theory]
    [InlineData(5, 5, 30, 2)]   // a path longer than the maze has cells
    [InlineData(6, 6, 0, 200)]  // more branches than the answer path can give
    public void GenerateMaze_ends_when_the_path_or_branches_asked_cannot_be_had(int w, int h, int pathLength, int branches)
    {
        var maze = new Maze(w, h, 0, 0, w - 1, h - 1, pathLength, branches, 1, 1, true);
        Assert.True(System.Threading.Tasks.Task.Run(maze.GenerateMaze).Wait(30000));
        Assert.True(Reachable(maze));
    }

    static bool Reachable(Maze maze)
    {
        var seen = new HashSet<(int, int)> { (maze.StartingX, maze.StartingY) };
        var todo = new Queue<(int x, int y)>(seen);
        while (todo.Count > 0)
        {
            var (x, y) = todo.Dequeue();
            if (x == maze.EndX && y == maze.EndY) return true;
            var b = maze.Map[x][y];
            foreach (var (open, nx, ny) in new[] { (!b.wallTop, x, y - 1), (!b.wallBottom, x, y + 1), (!b.wallLeft, x - 1, y), (!b.wallRight, x + 1, y) })
                if (open && nx >= 0 && ny >= 0 && nx < maze.Width && ny < maze.Height && seen.Add((nx, ny))) todo.Enqueue((nx, ny));
        }
        return false;
    }
}
