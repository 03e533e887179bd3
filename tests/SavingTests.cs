/*
 * Checks the three exports: a PNG screenshot, a GIF at a chosen quality and an MP4 recording, each
 * written to the path given as the file dialog's answer. It also checks cancelling, by Escape or
 * by an empty answer. The results are read back from the written files with ImageSharp or ffprobe,
 * and the panels are checked to be back in their editing state afterwards.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using Xunit;

public class SavingTests
{
    [Fact]
    public void ScreenshotWritesAPngOfTheScreenshotTexture()
    {
        Manager manager = Scene.NewUser();
        string file = Path.Combine(Scene.Folder(), "shot.png");
        Scene.Answer(file);
        manager.SaveScreenshot();
        Scene.Run(2.2f);
        IImageInfo png = Image.Identify(file);
        Assert.Equal((574, 574), (png.Width, png.Height));
        Assert.Null(manager.recorder.mainCamera.targetTexture);
        Assert.False(manager.progressPanel.activeSelf);
    }

    [Fact]
    public void GifAtQualityTwoTakesOneTurnAtTwentyFramesASecond()
    {
        Manager manager = Scene.NewUser();
        string file = Path.Combine(Scene.Folder(), "mug.gif");
        Program.Execute("speed 360");
        manager.SaveGif();
        Assert.True(manager.qualityPanel.activeSelf);
        Scene.Answer(file);
        manager.SaveGifWithQuality(2);
        Assert.True(manager.progressPanel.activeSelf);
        Scene.Run(10, () => manager.optionsPanel.activeSelf);
        using (Image gif = Image.Load(file))
        {
            // At speed 360, twenty frames make one full turn. Each frame's GIF delay is 5
            // hundredths of a second, so 20 × 0.05 s = 1 s.
            Assert.Equal((20, 574, 574), (gif.Frames.Count, gif.Width, gif.Height));
            // A repeat count of 0 makes the GIF loop without end.
            Assert.Equal(0, gif.Metadata.GetGifMetadata().RepeatCount);
            Assert.All(gif.Frames.Cast<ImageFrame>(), frame => Assert.Equal(5, frame.Metadata.GetGifMetadata().FrameDelay));
        }
        Assert.False(manager.progressPanel.activeSelf);
    }

    [Fact]
    public void Mp4LastsAboutTheRecordingUnderTheChosenName()
    {
        Manager manager = Scene.NewUser();
        string file = Path.Combine(Scene.Folder(), "mug.mp4");
        Scene.Answer(file);
        manager.StartMovieRecording();
        Scene.Run(5, () => !manager.movieRecord);
        // ffprobe prints the duration in seconds as a bare number. It is parsed with the invariant
        // culture so that the decimal point is read correctly on any machine.
        Process probe = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries format=duration -of csv=p=0 " + file) { RedirectStandardOutput = true });
        // Capture runs from half a second after the start to RecordTime.
        Assert.InRange(double.Parse(probe.StandardOutput.ReadToEnd(), CultureInfo.InvariantCulture), 2, 3);
    }

    [Fact]
    public void EscapeWhileSavingBringsBackTheEditingView()
    {
        Manager manager = Scene.NewUser();
        Scene.Answer(Path.Combine(Scene.Folder(), "mug.gif"));
        manager.SaveGifWithQuality(1);
        Scene.Run(0.2f);
        // While the GIF is being saved the options panel is hidden; Escape must hide the progress
        // panel and bring the options panel back.
        Assert.False(manager.optionsPanel.activeSelf);
        Program.Execute("key Escape");
        Scene.Run(0.1f);
        Assert.False(manager.progressPanel.activeSelf);
        Assert.True(manager.optionsPanel.activeSelf);
    }

    [Fact]
    public void ACancelledDialogStartsNothing()
    {
        Manager manager = Scene.NewUser();
        foreach (string command in new[] { "SaveScreenshot", "SaveGifWithQuality 2", "StartMovieRecording" })
        {
            // An empty answer before each command cancels that export's dialog. None of the three
            // may leave a recording running, the progress panel showing, or the options panel
            // hidden.
            Scene.Answer("");
            Program.Execute(command);
        }
        Scene.Run(1.2f);
        Assert.False(manager.movieRecord);
        Assert.False(manager.recorder.isRecording);
        Assert.False(manager.progressPanel.activeSelf);
        Assert.True(manager.optionsPanel.activeSelf);
    }
}
