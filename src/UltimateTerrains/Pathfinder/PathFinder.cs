/*
 * Searches the terrain's voxel space for a route, either across walkable ground or freely through
 * empty space. Both public methods run the search from the destination back to the start, so the
 * returned node sits at the start and following Next leads to the destination. The search expands
 * nodes taken from a heap over a fixed neighbour table and records visited grid cells in a
 * dictionary. That dictionary belongs to the instance and is cleared at the start of each search,
 * so one PathFinder must not run two searches at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UltimateTerrains.Pathfinder {
    public class PathFinder {
        private readonly UltimateTerrain terrain;
        /// <summary>
        /// Caps the nodes taken from the heap per search and sets the visited set's initial
        /// capacity; hitting the cap makes the search return null.
        /// </summary>
        private const int MaxSteps = 1000;

        private readonly Dictionary<Vector3i, bool> visited = new Dictionary<Vector3i, bool>(MaxSteps, new Vector3iComparer());

        public PathFinder(UltimateTerrain terrain) {
            this.terrain = terrain;
        }

        /// <summary>
        /// Done is always true from FindPath and FindPathInAir; Found is true only when a node
        /// chain came back.
        /// </summary>
        public class Result {
            public bool Done;
            public bool Found;
            public SearchNode FirstNode;

            public Result(bool done, bool found, SearchNode firstNode) {
                Done = done;
                Found = found;
                FirstNode = firstNode;
            }
        }

        public Result FindPath(Vector3d start, Vector3d end, double step, double maxSlope) {
            // Start and end are swapped so the chain built from back-links comes out in walking
            // order.
            SearchNode res = FindPathReversed(end, start, true, step, maxSlope);
            return new Result(true, res != null, res);
        }

        public Result FindPathInAir(Vector3d start, Vector3d end, double step) {
            // A maxSlope of 1 leaves the visited grid's vertical cell size equal to step.
            SearchNode res = FindPathReversed(end, start, false, step, 1);
            return new Result(true, res != null, res);
        }


        private struct Surrounding {
            private readonly Vector3d point;
            /// <summary>
            /// Length of the unscaled offset: 1 for straight moves, about 1.414 for two-axis
            /// diagonals and 1.732 for three-axis ones.
            /// </summary>
            public readonly double Cost;

            public Surrounding(double x, double y, double z) {
                point = new Vector3d(x, y, z);
                Cost = point.Magnitude;
            }

            public Vector3d Point(double step) {
                return point * step;
            }
        }
        
        /// <summary>
        /// All 26 neighbours of a cell: 8 at the same height, 9 above and 9 below.
        /// </summary>
        private static readonly Surrounding[] Surroundings = new Surrounding[] {
            new Surrounding(-1, 0,  1),
            new Surrounding( 0, 0,  1),
            new Surrounding( 1, 0,  1),
            new Surrounding(-1, 0,  0),
            new Surrounding( 1, 0,  0),
            new Surrounding(-1, 0, -1),
            new Surrounding( 0, 0, -1),
            new Surrounding( 1, 0, -1),

            new Surrounding(-1, 1,  1),
            new Surrounding( 0, 1,  1),
            new Surrounding( 1, 1,  1),
            new Surrounding(-1, 1,  0),
            new Surrounding( 0, 1,  0),
            new Surrounding( 1, 1,  0),
            new Surrounding(-1, 1, -1),
            new Surrounding( 0, 1, -1),
            new Surrounding( 1, 1, -1),

            new Surrounding(-1, -1,  1),
            new Surrounding( 0, -1,  1),
            new Surrounding( 1, -1,  1),
            new Surrounding(-1, -1,  0),
            new Surrounding( 0, -1,  0),
            new Surrounding( 1, -1,  0),
            new Surrounding(-1, -1, -1),
            new Surrounding( 0, -1, -1),
            new Surrounding( 1, -1, -1)
        };

        /// <summary>
        /// The 25 neighbours used on the ground: 9 below, 8 level and 8 above, leaving out straight
        /// up.
        /// </summary>
        private static readonly Surrounding[] GroundSurroundings = new Surrounding[] {
            new Surrounding(-1, -1,  1),
            new Surrounding( 0, -1,  1),
            new Surrounding( 1, -1,  1),
            new Surrounding(-1, -1,  0),
            new Surrounding( 0, -1,  0),
            new Surrounding( 1, -1,  0),
            new Surrounding(-1, -1, -1),
            new Surrounding( 0, -1, -1),
            new Surrounding( 1, -1, -1),
            
            new Surrounding(-1,  0,  1),
            new Surrounding( 0,  0,  1),
            new Surrounding( 1,  0,  1),
            new Surrounding(-1,  0,  0),
            new Surrounding( 1,  0,  0),
            new Surrounding(-1,  0, -1),
            new Surrounding( 0,  0, -1),
            new Surrounding( 1,  0, -1),

            new Surrounding(-1, 1,  1),
            new Surrounding( 0, 1,  1),
            new Surrounding( 1, 1,  1),
            new Surrounding(-1, 1,  0),
            new Surrounding( 1, 1,  0),
            new Surrounding(-1, 1, -1),
            new Surrounding( 0, 1, -1),
            new Surrounding( 1, 1, -1)
        };

        /// <summary>
        /// The four cells one step up and one step along x or z, which IsWalkable requires to be
        /// free.
        /// </summary>
        private static readonly Surrounding[] UpperSurroundings = new Surrounding[] {
            new Surrounding( 0, 1,  1),
            new Surrounding(-1, 1,  0),
            new Surrounding( 1, 1,  0),
            new Surrounding( 0, 1, -1)
        };

        internal SearchNode FindPathReversed(Vector3d start, Vector3d end, bool aboveGroundOnly, double step, double maxSlope) {
            var root = new SearchNode(start, 0, 0, null);

            var heap = new MinHeap();
            heap.Add(root);
            
            double invVoxelSize = 1.0 / step;
            // Vertical cells are step * maxSlope tall, matching the scaled vertical offsets used
            // in ground mode.
            double invVoxelSizeSlope = 1.0 / (step * maxSlope);
            
            Vector3d down = Vector3d.down * step * maxSlope;

            visited.Clear();
            Vector3i visitedKey = new Vector3i(start.x * invVoxelSize, start.y * invVoxelSizeSlope, start.z * invVoxelSize);
            visited.Add(visitedKey, true);

            int steps = 0;
            while (heap.HasNext() && steps < MaxSteps) {
                steps++;
                SearchNode cur = heap.ExtractFirst();
                // The goal test is in world units, not steps: any node within √3 ≈ 1.73 of the
                // target passes, and the exact target is then appended as the final node.
                if (Vector3d.DistanceSquared(cur.Position, end) <= 3) { //1+1+1
                    return new SearchNode(end, cur.Cost + 1, cur.PathCost + 1, cur);
                }

                foreach (Surrounding point in aboveGroundOnly ? GroundSurroundings : Surroundings) {
                    Vector3d voxelPos = point.Point(step);
                    // With step 1 and maxSlope 0.5, neighbour (1,1,0) becomes the offset
                    // (1,0.5,0).
                    if (aboveGroundOnly) voxelPos.y *= maxSlope;
                    voxelPos = cur.Position + voxelPos;

                    Vector3i key = new Vector3i(voxelPos.x * invVoxelSize, voxelPos.y * invVoxelSizeSlope, voxelPos.z * invVoxelSize);
                    if (visited.ContainsKey(key)) continue;

                    SpaceTools.Voxel voxel = terrain.GetVoxelAt(voxelPos);

                    if (voxel.IsInside) continue;

                    if (aboveGroundOnly && !IsWalkable(step, maxSlope, voxelPos, down)) continue;
                    
                    // A cell is marked only after passing the solid and walkable checks, so a
                    // rejected cell can be tried again from another node.
                    visited.Add(key, true);

                    // Step costs use the unscaled neighbour length, not multiplied by step or
                    // maxSlope.
                    double dist = cur.PathCost + point.Cost;

                    // Adds the squared distance to the target: with PathCost 2, a diagonal step of
                    // about 1.414 and the target 3 away, cost is 3.414 + 9 = 12.414.
                    double cost = dist + voxelPos.DistanceSquared(end);
                    var node = new SearchNode(voxelPos, (float) cost, (float) dist, cur);
                    heap.Add(node);
                }
            }

            // Reached when the heap empties or MaxSteps expansions pass without meeting the goal.
            return null;
        }

        /// <summary>
        /// A position is walkable when the cell step * maxSlope below it reports IsInside and none
        /// of the four UpperSurroundings cells, heights scaled by maxSlope, does.
        /// </summary>
        private bool IsWalkable(double step, double maxSlope, Vector3d voxelPos, Vector3d down) {
            if (!terrain.GetVoxelAt(voxelPos + down).IsInside) return false;
            foreach(var point in UpperSurroundings) {
                Vector3d upperOffset = point.Point(step);
                upperOffset.y *= maxSlope;
                if (terrain.GetVoxelAt(voxelPos + upperOffset).IsInside) return false;
            }
            return true;
        }
    }
}
