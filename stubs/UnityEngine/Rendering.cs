// Stand-in for Unity's Camera, RenderTexture and renderer. The renderer is not rebuilt: a camera
// renders as its background colour, into a frame of its target texture's size, or of the screen's
// when it has none. The recorders read those frames.
using System;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Camera : Component
    {
        public Color backgroundColor;
        public RenderTexture targetTexture;

        /// <summary>
        /// The first camera of the scene that is active.
        /// </summary>
        public static Camera main
        {
            get { return FindObjectOfType<Camera>(); }
        }

        /// <summary>
        /// The point position.z in front of the camera under that screen point, through Unity's
        /// default 60 degree field of view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = position.z * (float)Math.Tan(Math.PI / 6);
            System.Numerics.Vector3 offset = new System.Numerics.Vector3(
                (position.x / Screen.width * 2 - 1) * half * Screen.width / Screen.height,
                (position.y / Screen.height * 2 - 1) * half,
                position.z);
            offset = System.Numerics.Vector3.Transform(offset, transform.localRotation.ToNumerics());
            return new Vector3(transform.position.x + offset.X, transform.position.y + offset.Y, transform.position.z + offset.Z);
        }

        internal Texture2D Render()
        {
            Texture2D frame = targetTexture != null
                ? new Texture2D(targetTexture.width, targetTexture.height, TextureFormat.RGBA32, false)
                : new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
            Array.Fill(frame.pixels, backgroundColor);
            return frame;
        }
    }
}
