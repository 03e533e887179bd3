// Stand-in for the TextureScale utility: resizes a texture in place with bilinear filtering, handed
// on to ImageSharp.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using UnityEngine;

public class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        using (Image<Rgba32> image = tex.ToImage())
        {
            image.Mutate(x => x.Resize(newWidth, newHeight, KnownResamplers.Triangle));
            tex.Read(image.Frames.RootFrame);
        }
    }
}
