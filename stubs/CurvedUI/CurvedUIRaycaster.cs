// Stand-in for CurvedUI's raycaster: hit tests against the RectTransforms of its canvas.
using System.Collections.Generic;
using UnityEngine;

namespace CurvedUI
{
    /// <summary>A rect holds a point when the point lies within sizeDelta (times scale) around the rect's position; what lies under a CanvasGroup that does not block raycasts is not hit.</summary>
    public class CurvedUIRaycaster : MonoBehaviour
    {
        /// <summary>Screen positions are read in the canvas's own plane, one unit a pixel; topmost (last drawn) first.</summary>
        public List<GameObject> GetObjectsUnderScreenPos(Vector2 pos) => HitsAt(transform.InverseTransformPoint(new Vector3(pos.x, pos.y, transform.position.z)));

        public List<GameObject> GetObjectsHitByRay(Ray ray)
        {
            Vector3 normal = transform.forward;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return new List<GameObject>();
            float d = Vector3.Dot(transform.position - ray.origin, normal) / denom;
            if (d < 0) return new List<GameObject>();
            return HitsAt(transform.InverseTransformPoint(ray.GetPoint(d)));
        }

        private List<GameObject> HitsAt(Vector3 local)
        {
            var hits = new List<GameObject>();
            foreach (var rt in GetComponentsInChildren<RectTransform>())
            {
                if (rt == transform || !BlocksRaycasts(rt)) continue;
                var p = transform.InverseTransformPoint(rt.position);
                var size = Vector3.Scale(rt.sizeDelta, Div(rt.lossyScale, transform.lossyScale));
                if (Mathf.Abs(local.x - p.x) <= size.x / 2 && Mathf.Abs(local.y - p.y) <= size.y / 2) hits.Add(rt.gameObject);
            }
            hits.Reverse();
            return hits;
        }

        /// <summary>No CanvasGroup above it has blocksRaycasts off.</summary>
        private static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.blocksRaycasts) return false;
            return true;
        }

        private static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }
}
