// Stand-in for the Ultimate Terrains voxel engine: a terrain answering from solid unit cells that the host sets, and its vector types.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UltimateTerrains
{
    public struct Vector3d
    {
        public double x, y, z;
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3d down => new Vector3d(0, -1, 0);
        public double Magnitude => Math.Sqrt(x * x + y * y + z * z);
        public double DistanceSquared(Vector3d other) => DistanceSquared(this, other);
        public static double DistanceSquared(Vector3d a, Vector3d b) => (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3d operator *(Vector3d a, double d) => new Vector3d(a.x * d, a.y * d, a.z * d);
    }

    public struct Vector3i
    {
        public int x, y, z;
        public Vector3i(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        /// <summary>Each coordinate is floored.</summary>
        public Vector3i(double x, double y, double z) : this((int)Math.Floor(x), (int)Math.Floor(y), (int)Math.Floor(z)) { }
    }

    public class Vector3iComparer : IEqualityComparer<Vector3i>
    {
        public bool Equals(Vector3i a, Vector3i b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public int GetHashCode(Vector3i v) => HashCode.Combine(v.x, v.y, v.z);
    }

    public static class SpaceTools
    {
        public struct Voxel
        {
            public bool IsInside;
        }
    }

    /// <summary>The terrain is a host of its own: here a set of solid unit cells.</summary>
    public class UltimateTerrain : MonoBehaviour
    {
        private readonly HashSet<Vector3i> solid = new HashSet<Vector3i>(new Vector3iComparer());

        /// <summary>Host side: makes the unit cell at (x, y, z) solid or empty.</summary>
        public void SetSolid(int x, int y, int z, bool isSolid = true)
        {
            if (isSolid) solid.Add(new Vector3i(x, y, z));
            else solid.Remove(new Vector3i(x, y, z));
        }

        public SpaceTools.Voxel GetVoxelAt(Vector3d position) =>
            new SpaceTools.Voxel { IsInside = solid.Contains(new Vector3i(position.x, position.y, position.z)) };
    }
}
