// Stand-in for Unity's objects: Object, GameObject, Component, Transform, RectTransform and
// MonoBehaviour with its coroutines. Only what the scripts call, with Unity's meaning; the scene and
// its frames are run by SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// The first component of type T on an active object, in the order they were created.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component component in SceneManager.components)
            {
                if (component is T found && component.gameObject.activeInHierarchy)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The scripts destroy only textures: their pixels are freed, so a later use fails, as in
        /// Unity. null is passed over.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Texture2D texture)
            {
                texture.pixels = null;
            }
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>
        /// As in Unity, typeof(RectTransform) among the components gives a UI object a RectTransform.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            SceneManager.objects.Add(this);
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value != active)
            {
                active = value;
                SceneManager.Refresh();
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Searches this object, then its active children depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            T found = GetComponent<T>();
            foreach (GameObject child in SceneManager.objects)
            {
                if (found == null && child.transform.parent == transform)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            return component;
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            SceneManager.components.Add(component);
        }

        /// <summary>
        /// The first active object of that name.
        /// </summary>
        public static GameObject Find(string name)
        {
            return SceneManager.objects.Find(o => o.name == name && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// The stand-in keeps no offsets between parent and child, so position is localPosition.
        /// </summary>
        public Vector3 position
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Vector3 eulerAngles
        {
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, live, started;

        /// <summary>
        /// Runs the routine up to its first yield at once; the frames run the rest.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            coroutine.Resume();
            SceneManager.coroutines.Add(coroutine);
            return coroutine;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// null, WaitForEndOfFrame and a WWW (done when made here) wait for the next frame, WaitForSeconds
    /// for its time and a Coroutine for that coroutine's end. An exception ends only this coroutine.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator routine;
        object waitFor;
        int waitFrame;
        float waitUntil;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal void Step()
        {
            Coroutine other = waitFor as Coroutine;
            bool ready = waitFor is WaitForSeconds ? Time.realtimeSinceStartup >= waitUntil
                : other != null ? other.done
                : Time.frameCount > waitFrame;
            if (!done && ready)
            {
                Resume();
            }
        }

        internal void Resume()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                SceneManager.LogException(e);
                done = true;
            }
            if (!done)
            {
                waitFor = routine.Current;
                waitFrame = Time.frameCount;
                WaitForSeconds wait = waitFor as WaitForSeconds;
                waitUntil = wait == null ? 0 : Time.realtimeSinceStartup + wait.seconds;
            }
        }
    }
}
