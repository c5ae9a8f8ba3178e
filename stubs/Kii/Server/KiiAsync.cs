// Stand-in for Kii Cloud SDK (KiiCorp.Cloud.Storage): delivery of asynchronous results on the main thread, one frame later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KiiCorp.Cloud.Storage
{
    internal class KiiAsync : MonoBehaviour
    {
        static readonly Queue<Action> s_queue = new Queue<Action>();
        static KiiAsync s_pump;

        // work runs on a later frame; done follows with its exception, or null. A new pump (after the
        // engine was reset) drops what the old one left.
        internal static void Post(Action work, Action<Exception> done)
        {
            if (s_pump == null)
            {
                s_queue.Clear();
                GameObject go = new GameObject("KiiAsync");
                DontDestroyOnLoad(go);
                s_pump = go.AddComponent<KiiAsync>();
            }
            s_queue.Enqueue(delegate()
            {
                Exception error = null;
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done(error);
            });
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
