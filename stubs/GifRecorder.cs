// Stand-in for the GIF recorder plug-in (LineCut.GifEncoder.GifRecorder): takes the frames of a
// camera from the renderer stand-in and encodes them through ImageSharp.
using System;
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using UnityEngine;

namespace LineCut.GifEncoder
{
    public class GifRecorder : MonoBehaviour
    {
        public Camera mainCamera;
        public RenderTexture ScreenshotcameraRenderTexture;
        public bool isRecording, isEncoding;
        public float timeLeftAnimating, encodingProgressPercent;

        readonly List<Image<Rgba32>> frames = new List<Image<Rgba32>>();
        string path;
        int fps, width, height, frameCount, encoded;
        float startTime;

        /// <summary>
        /// Renders the camera into the screenshot texture, writes it as a PNG and gives the camera
        /// back to the screen.
        /// </summary>
        public void SaveGifScreenshot(string path)
        {
            mainCamera.targetTexture = ScreenshotcameraRenderTexture;
            using (Image<Rgba32> image = mainCamera.Render().ToImage())
            {
                image.SaveAsPng(path);
            }
            mainCamera.targetTexture = null;
        }

        /// <summary>
        /// Takes seconds x fps frames of mainCamera, then encodes them as a looping GIF of width x
        /// height. quality is a colour-sampling step, lower being better; ImageSharp quantises every
        /// pixel, which is the best it can ask, so it has nothing to tune.
        /// </summary>
        public void StartRecording(string path, int seconds, int fps, int width, int height, int quality)
        {
            this.path = path;
            this.fps = fps;
            this.width = width;
            this.height = height;
            frameCount = seconds * fps;
            frames.Clear();
            startTime = Time.realtimeSinceStartup;
            timeLeftAnimating = seconds;
            isRecording = true;
        }

        void Update()
        {
            if (isRecording)
            {
                // One frame for each 1/fps s that has passed, so the count holds however the frames fall.
                float elapsed = Time.realtimeSinceStartup - startTime;
                while (frames.Count < frameCount && frames.Count <= elapsed * fps)
                {
                    Image<Rgba32> frame = mainCamera.Render().ToImage();
                    frame.Mutate(x => x.Resize(width, height));
                    frames.Add(frame);
                }
                timeLeftAnimating = Math.Max(0, (float)frameCount / fps - elapsed);
                if (frames.Count == frameCount)
                {
                    isRecording = false;
                    isEncoding = true;
                    encoded = 0;
                    encodingProgressPercent = 0;
                }
            }
            else if (isEncoding)
            {
                Encode();
            }
        }

        /// <summary>
        /// One frame each Update into the first, which then is written as the GIF.
        /// </summary>
        void Encode()
        {
            if (encoded < frames.Count)
            {
                ImageFrame<Rgba32> frame = encoded == 0 ? frames[0].Frames.RootFrame : frames[0].Frames.AddFrame(frames[encoded].Frames.RootFrame);
                frame.Metadata.GetGifMetadata().FrameDelay = 100 / fps;
                if (encoded > 0)
                {
                    frames[encoded].Dispose();
                }
                encoded++;
                encodingProgressPercent = 100f * encoded / (frames.Count + 1);
                return;
            }
            isEncoding = false;
            frames[0].Metadata.GetGifMetadata().RepeatCount = 0;
            frames[0].SaveAsGif(path);
            frames[0].Dispose();
            encodingProgressPercent = 100;
        }
    }
}
