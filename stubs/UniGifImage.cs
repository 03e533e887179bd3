// Stand-in for the UniGif plug-in's UniGifImage: downloads a GIF through WWW, decodes its frames and
// their delays with ImageSharp, and shows them in the RawImage on its object.
using System.Collections;
using System.Collections.Generic;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;
using UnityEngine.UI;

public class UniGifImage : MonoBehaviour
{
    readonly List<Texture2D> frames = new List<Texture2D>();
    readonly List<float> delays = new List<float>();
    int current;
    float shownAt;
    bool playing;

    /// <summary>
    /// Shows the first frame; with autoPlay, Update steps through the frames by their delays.
    /// </summary>
    public IEnumerator SetGifFromUrlCoroutine(string url, bool autoPlay = true)
    {
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("UniGif: " + url + ": " + www.error);
            yield break;
        }
        frames.Clear();
        delays.Clear();
        using (Image<Rgba32> gif = SixLabors.ImageSharp.Image.Load<Rgba32>(www.bytes))
        {
            foreach (ImageFrame<Rgba32> frame in gif.Frames)
            {
                Texture2D texture = new Texture2D(frame.Width, frame.Height, TextureFormat.RGBA32, false);
                texture.Read(frame);
                frames.Add(texture);
                delays.Add(frame.Metadata.GetGifMetadata().FrameDelay / 100f);
            }
        }
        current = 0;
        shownAt = Time.realtimeSinceStartup;
        GetComponent<RawImage>().texture = frames[0];
        playing = autoPlay;
    }

    void Update()
    {
        if (playing && Time.realtimeSinceStartup - shownAt >= delays[current])
        {
            current = (current + 1) % frames.Count;
            shownAt = Time.realtimeSinceStartup;
            GetComponent<RawImage>().texture = frames[current];
        }
    }
}
