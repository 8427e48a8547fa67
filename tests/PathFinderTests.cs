/*
 * Exercises PathFinder on small voxel terrains built with SetSolid inside a Harness: ground paths
 * across a floor, a slope limit, flight through empty space, and enclosed endpoints. Solid cells
 * sit at whole-number coordinates, and path positions sit at cell centres such as 2.5. Each result
 * is read as a linked list from FirstNode along Next.
 */
using System.Collections.Generic;
using UltimateTerrains;
using UltimateTerrains.Pathfinder;
using Xunit;

public class PathFinderTests
{
    /// <summary>A terrain with an 11 x 11 floor of solid cells at y 0.</summary>
    private static UltimateTerrain Floor()
    {
        var terrain = Build.Go("Terrain").AddComponent<UltimateTerrain>();
        for (int x = 0; x <= 10; x++)
            for (int z = 0; z <= 10; z++) terrain.SetSolid(x, 0, z);
        return terrain;
    }

    /// <summary>The nodes from FirstNode along Next.</summary>
    private static List<Vector3d> Nodes(PathFinder.Result result)
    {
        var nodes = new List<Vector3d>();
        for (var n = result.FirstNode; n != null; n = n.Next) nodes.Add(n.Position);
        return nodes;
    }

    /// <summary>
    /// Both points rest on the floor row at y 0, six cells apart along x.
    /// </summary>
    private static readonly Vector3d Start = new Vector3d(2.5, 1.5, 2.5), Goal = new Vector3d(8.5, 1.5, 2.5);

    [Fact]
    public void FindPathWalksOnTheGroundAroundAWall()
    {
        using var h = new Harness();
        var terrain = Floor();
        // A wall two cells high at x 5 covers z 0 to 7, so the path has to pass round its end at z
        // 8 or beyond.
        for (int z = 0; z <= 7; z++) { terrain.SetSolid(5, 1, z); terrain.SetSolid(5, 2, z); }

        var result = new PathFinder(terrain).FindPath(Start, Goal, 1, 1);

        Assert.True(result.Found);
        var nodes = Nodes(result);
        Assert.Equal(Start, nodes[0]);
        Assert.Equal(Goal, nodes[nodes.Count - 1]);
        Assert.Contains(nodes, p => p.z > 8);
        for (int i = 1; i < nodes.Count - 1; i++)
        {
            // Every inner node lies in open air with a solid cell directly below it.
            Assert.False(terrain.GetVoxelAt(nodes[i]).IsInside);
            Assert.True(terrain.GetVoxelAt(nodes[i] + Vector3d.down).IsInside);
            // Consecutive nodes differ by at most one cell on each axis, so the squared distance
            // is at most 1 + 1 + 1 = 3.
            Assert.True(nodes[i].DistanceSquared(nodes[i - 1]) <= 3);
        }
    }

    [Fact]
    public void FindPathClimbsOnlyWithinMaxSlope()
    {
        using var h = new Harness();
        var terrain = Floor();
        // A ridge one cell high crosses the whole floor at x 5, so any ground path must step up
        // onto it.
        for (int z = 0; z <= 10; z++) terrain.SetSolid(5, 1, z);
        var finder = new PathFinder(terrain);

        // With a fourth argument of 1, the path climbs the ridge and has a node at y 2.5. With 0.5
        // it finds no path and FirstNode is null.
        var steep = finder.FindPath(Start, Goal, 1, 1);
        Assert.True(steep.Found);
        Assert.Contains(Nodes(steep), p => p.y == 2.5);

        var gentle = finder.FindPath(Start, Goal, 1, 0.5);
        Assert.False(gentle.Found);
        Assert.Null(gentle.FirstNode);
    }

    [Fact]
    public void FindPathInAirFliesWhereNoGroundIs()
    {
        using var h = new Harness();
        var terrain = Build.Go("Terrain").AddComponent<UltimateTerrain>();
        var finder = new PathFinder(terrain);
        var from = new Vector3d(0.5, 20.5, 0.5);
        var to = new Vector3d(6.5, 25.5, -3.5);

        // Empty terrain has no ground, so FindPath fails where FindPathInAir succeeds.
        Assert.False(finder.FindPath(from, to, 1, 1).Found);
        var flight = finder.FindPathInAir(from, to, 1);
        Assert.True(flight.Found);
        var nodes = Nodes(flight);
        Assert.Equal(to, nodes[nodes.Count - 1]);
        // Lowest cost first: in open air every step goes straight toward the goal.
        for (int i = 1; i < nodes.Count; i++) Assert.True(nodes[i].DistanceSquared(to) < nodes[i - 1].DistanceSquared(to));
    }

    [Fact]
    public void EnclosedGoalOrStartIsNotFound()
    {
        using var h = new Harness();
        var terrain = Build.Go("Terrain").AddComponent<UltimateTerrain>();
        for (int x = -2; x <= 2; x++)
            for (int y = -2; y <= 2; y++)
                for (int z = -2; z <= 2; z++)
                    if (System.Math.Max(System.Math.Abs(x), System.Math.Max(System.Math.Abs(y), System.Math.Abs(z))) == 2) terrain.SetSolid(x, y, z);

        var finder = new PathFinder(terrain);
        var inside = new Vector3d(0.5, 0.5, 0.5);
        var outside = new Vector3d(8.5, 0.5, 0.5);

        // The search runs from the goal: an enclosed goal empties the open list, an enclosed start
        // ends the search in open air after MaxSteps expansions.
        Assert.False(finder.FindPathInAir(outside, inside, 1).Found);
        Assert.False(finder.FindPathInAir(inside, outside, 1).Found);
    }
}
