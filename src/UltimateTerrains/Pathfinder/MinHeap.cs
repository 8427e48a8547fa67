namespace UltimateTerrains.Pathfinder {
    /// <summary>
    /// Open list of the path finder: nodes kept in a list sorted by Cost through their NextListElem
    /// link, so ExtractFirst gives the lowest Cost first; equal costs come out in the order added.
    /// </summary>
    public class MinHeap {
        private SearchNode head;

        public bool HasNext() {
            return head != null;
        }

        public void Add(SearchNode node) {
            if (head == null || node.Cost < head.Cost) {
                node.NextListElem = head;
                head = node;
                return;
            }
            SearchNode current = head;
            while (current.NextListElem != null && current.NextListElem.Cost <= node.Cost) {
                current = current.NextListElem;
            }
            node.NextListElem = current.NextListElem;
            current.NextListElem = node;
        }

        public SearchNode ExtractFirst() {
            SearchNode first = head;
            head = head.NextListElem;
            first.NextListElem = null;
            return first;
        }
    }
}
