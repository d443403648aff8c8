// Stand-in for the Unity engine: script lifecycle, coroutines, time and the frame step.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        private bool awoken;

        internal void Enable()
        {
            if (!awoken)
            {
                awoken = true;
                Call("Awake");
                Engine.toStart.Add(this);
            }
            Call("OnEnable");
        }

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.done = true;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeTime;
        internal bool done;

        // Runs to the next yield; anything but WaitForSeconds resumes on the next frame.
        internal void Resume()
        {
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            // Yielding a Coroutine or a nested IEnumerator does not wait for it to finish here,
            // unlike Unity; the routine just resumes on the next step.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            resumeTime = Time.time + (wait == null ? 0f : wait.seconds);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }

    // The engine's player loop; only the host and the tests call it.
    public static class Engine
    {
        internal static List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static Dictionary<Object, float> toDestroy = new Dictionary<Object, float>();

        /// <summary>
        /// Each step runs Start and coroutines but calls no Update or LateUpdate, unlike Unity,
        /// which calls them every frame.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.time += seconds * Time.timeScale;
            foreach (MonoBehaviour behaviour in toStart.ToArray())
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    toStart.Remove(behaviour);
                    behaviour.Call("Start");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && Time.time >= coroutine.resumeTime)
                {
                    coroutine.Resume();
                }
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
            foreach (KeyValuePair<Object, float> item in new List<KeyValuePair<Object, float>>(toDestroy))
            {
                if (Time.time >= item.Value)
                {
                    toDestroy.Remove(item.Key);
                    Object.Destroy(item.Key);
                }
            }
        }

        internal static void Enable(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in gameObject.components.ToArray())
            {
                (component as MonoBehaviour)?.Enable();
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Enable(child.gameObject);
            }
        }

        // Deactivating or destroying an object stops its coroutines, as in Unity.
        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine coroutine in coroutines)
            {
                if (!coroutine.owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                }
            }
        }
    }
}
