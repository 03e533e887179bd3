using System;
using System.IO;
using System.Threading;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host's scene as the program does and runs its frames; dialogs read their answer from
/// standard input, and the output is kept.
/// </summary>
static class Scene
{
    public static readonly string Web = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/web"));
    public static StringWriter Output;

    /// <summary>
    /// A first start for a new user, whose settings folder is empty.
    /// </summary>
    public static Manager NewUser(string webRoot = null)
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder());
        return Start(webRoot ?? Web);
    }

    public static Manager Start(string webRoot)
    {
        Environment.SetEnvironmentVariable("WWW_ROOT", webRoot);
        Output = new StringWriter();
        Console.SetOut(Output);
        SceneManager.LoadScene(Program.BuildScene);
        return Manager.myInstance;
    }

    public static void Run(float seconds, Func<bool> until = null)
    {
        float end = UnityEngine.Time.realtimeSinceStartup + seconds;
        while (UnityEngine.Time.realtimeSinceStartup < end && (until == null || !until()))
        {
            SceneManager.RunFrame();
            Thread.Sleep(10);
        }
    }

    public static void Answer(string line)
    {
        Console.SetIn(new StringReader(line + "\n"));
    }

    public static string Folder()
    {
        return Directory.CreateTempSubdirectory().FullName;
    }

    /// <summary>
    /// A PNG whose top half is red and bottom half blue.
    /// </summary>
    public static string Png(int width, int height)
    {
        string file = Path.Combine(Folder(), "image.png");
        using (Image<Rgba32> image = new Image<Rgba32>(width, height, new Rgba32(0, 0, 255)))
        {
            for (int y = 0; y < height / 2; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    image[x, y] = new Rgba32(255, 0, 0);
                }
            }
            image.SaveAsPng(file);
        }
        return file;
    }

    public static (float, float, float) Rgb(UnityEngine.Color color)
    {
        return (color.r, color.g, color.b);
    }
}
