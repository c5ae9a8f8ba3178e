// Stand-in for Facebook SDK: delivery of call results on the main thread, one frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    internal class FBDispatch : MonoBehaviour
    {
        static readonly Queue<Action> s_queue = new Queue<Action>();
        static FBDispatch s_pump;

        // A new pump (after the engine was reset) drops what the old one left.
        internal static void Post(Action action)
        {
            if (s_pump == null)
            {
                s_queue.Clear();
                GameObject go = new GameObject("FBDispatch");
                DontDestroyOnLoad(go);
                s_pump = go.AddComponent<FBDispatch>();
            }
            s_queue.Enqueue(action);
        }

        void Update()
        {
            for (int n = s_queue.Count; n > 0; n--)
            {
                s_queue.Dequeue()();
            }
        }
    }
}
