/*
 * Holds one pathfinding node: its position, the estimated total cost, the accumulated step cost
 * and a back-link to the node it was reached from.
 */
using UnityEngine;

namespace UltimateTerrains.Pathfinder {
    public class SearchNode {
        public readonly Vector3d Position;
        public readonly float Cost;
        public readonly float PathCost;
        /// <summary>
        /// Null only on the search's root; in PathFinder results the chain runs from start toward
        /// destination.
        /// </summary>
        public readonly SearchNode Next;

        public SearchNode NextListElem;

        public SearchNode(Vector3d position, float cost, float pathCost, SearchNode next) {
            Position = position;
            Cost = cost;
            PathCost = pathCost;
            Next = next;
        }

        public override string ToString() {
            return $"{nameof(SearchNode)}[position=({Position.x},{Position.y},{Position.z}), cost={Cost}, pathCost={PathCost}]";
        }
    }
}
