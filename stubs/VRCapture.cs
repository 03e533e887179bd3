// Stand-in for the VRCapture video-capture plug-in: while it runs it takes Camera.main's
// frames from the renderer stand-in and pipes them to Debian's ffmpeg, which encodes
// MY_DOCUMENTS_PATH + sFileName + ".mp4".
using System.Diagnostics;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace VRCapture
{
    public static class VRCommonUtils
    {
        public static string sFileName;
        public static string MY_DOCUMENTS_PATH;
    }

    public class VRCapture : MonoBehaviour
    {
        const int FrameRate = 30;
        public static VRCapture Instance;
        Process ffmpeg;
        float startTime;
        int written;

        void Awake()
        {
            Instance = this;
        }

        public void StartCapture()
        {
            // The backslash that the scripts append for Windows stands for this machine's separator.
            string file = VRCommonUtils.MY_DOCUMENTS_PATH.Replace('\\', Path.DirectorySeparatorChar) + VRCommonUtils.sFileName + ".mp4";
            Texture2D frame = Camera.main.Render();
            ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", new string[]
            {
                "-y", "-loglevel", "error", "-f", "rawvideo", "-pix_fmt", "rgba", "-s", frame.width + "x" + frame.height,
                "-r", FrameRate.ToString(), "-i", "-", "-pix_fmt", "yuv420p", file
            }) { RedirectStandardInput = true });
            startTime = Time.realtimeSinceStartup;
            written = 0;
        }

        void Update()
        {
            // One frame for each 1/30 s that has passed, so the video lasts as long as the capture.
            while (ffmpeg != null && written <= (Time.realtimeSinceStartup - startTime) * FrameRate)
            {
                using (Image<Rgba32> image = Camera.main.Render().ToImage())
                {
                    byte[] bytes = new byte[image.Width * image.Height * 4];
                    image.CopyPixelDataTo(bytes);
                    ffmpeg.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                }
                written++;
            }
        }

        public void StopCapture()
        {
            Update();
            ffmpeg.StandardInput.Close();
            ffmpeg.WaitForExit();
            ffmpeg = null;
        }
    }
}
