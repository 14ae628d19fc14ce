// Stand-in for the Unity player loop: a small static entry for the start and the tests (not Unity API).
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class StandIn
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static Thread mainThread = Thread.CurrentThread;

        /// <summary>
        /// Unity objects are touched only from the thread that runs the frames; calls from any
        /// other thread (finalizers) change nothing.
        /// </summary>
        internal static bool OnMainThread => Thread.CurrentThread == mainThread;

        public static bool QuitRequested { get; internal set; }

        public static IEnumerable<GameObject> RootObjects => objects.Where(o => o.transform.parent is null).ToList();

        /// <summary>
        /// One frame: Start for behaviours that have not started, then Update, then the deferred Destroys.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.keysDown = new HashSet<KeyCode>(pendingKeys);
            pendingKeys.Clear();
            foreach (var behaviour in behaviours.ToList())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    behaviour.SendMessage("Start");
                }
            }
            foreach (var behaviour in behaviours.ToList())
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                    behaviour.SendMessage("Update");
            foreach (var obj in pendingDestroy.ToList()) obj.DestroyNow();
            pendingDestroy.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            Input.keysDown.Clear();
        }

        /// <summary>
        /// The key reads as pressed (Input.GetKeyDown) during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        public static void SendApplicationPause(bool pause)
        {
            foreach (var behaviour in behaviours.ToList())
                if (behaviour.isActiveAndEnabled && !behaviour.destroyed) behaviour.SendMessage("OnApplicationPause", pause);
        }

        /// <summary>
        /// Destroys every object at once, so a fresh scene can be built; the calling thread runs the frames from now on.
        /// </summary>
        public static void UnloadScene()
        {
            mainThread = Thread.CurrentThread;
            foreach (var root in RootObjects) root.DestroyNow();
            behaviours.Clear();
            pendingDestroy.Clear();
            pendingKeys.Clear();
            QuitRequested = false;
        }
    }
}
