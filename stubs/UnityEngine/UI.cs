// Stand-in for Unity's UI, UnityEvent, event system and video player: the members that the scripts
// call. Nothing is drawn; the host clicks and reads them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class RawImage : Component
    {
        public Texture texture;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public Image image;
        public bool interactable = true;
    }

    public class Slider : Component
    {
        public float value;
    }

    public class Dropdown : Component
    {
        public int value;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component
    {
        public float playbackSpeed = 1;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.Networking
{
    // The scripts import this namespace and call nothing in it; a namespace exists only through a type.
    internal class UnityWebRequest
    {
    }
}
