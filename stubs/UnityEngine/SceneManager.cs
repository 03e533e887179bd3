// Stand-in for Unity's player: loads the scene that the host builds and runs its frames. Unity calls
// Awake, OnEnable, OnDisable, Start and Update by name, so these are found by reflection; an exception
// in one is logged and ends only that call, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static bool loaded;

        /// <summary>
        /// Drops the scene that ran before, lets build create the new one's objects, then calls Awake
        /// and OnEnable on each component of the active objects in the order they were created.
        /// </summary>
        public static void LoadScene(Action build)
        {
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            loaded = false;
            build();
            loaded = true;
            Refresh();
        }

        /// <summary>
        /// One frame: Start where it has not run yet, Update, then the coroutines.
        /// </summary>
        public static void RunFrame()
        {
            Time.NextFrame();
            Input.NextFrame();
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.live)
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// After SetActive: Awake (the first time) and OnEnable for each behaviour that has become
        /// active, OnDisable for each that no longer is.
        /// </summary>
        internal static void Refresh()
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (loaded && behaviour.live != behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.live = !behaviour.live;
                    if (behaviour.live && !behaviour.awake)
                    {
                        behaviour.awake = true;
                        Call(behaviour, "Awake");
                    }
                    Call(behaviour, behaviour.live ? "OnEnable" : "OnDisable");
                }
            }
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo callback = behaviour.GetType().GetMethod(method,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                callback?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e)
        {
            Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
