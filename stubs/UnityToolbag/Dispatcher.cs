// Stand-in for UnityToolbag's Dispatcher: queued actions run on the main loop by the Dispatcher in the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityToolbag
{
    public class Dispatcher : MonoBehaviour
    {
        private static readonly Queue<Action> queue = new Queue<Action>();

        public static void InvokeAsync(Action action)
        {
            lock (queue) queue.Enqueue(action);
        }

        private void Update()
        {
            while (true)
            {
                Action next;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    next = queue.Dequeue();
                }
                try { next(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void OnDestroy()
        {
            lock (queue) queue.Clear();
        }
    }
}
