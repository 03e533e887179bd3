/*
 * Drives the mug editor through its Manager and console commands and checks the visible result. It
 * covers the labels in each language, which model is active, the colours and images written into
 * the mug materials, reset, rotation with its video, and the links. Pixels are read straight from
 * the material's "_MainTex" texture, whose rows count from the bottom, so a higher y is nearer the
 * top of the image.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class EditingTests
{
    /// <summary>
    /// Colours are compared as these three-float tuples through Scene.Rgb, so alpha is left out and
    /// is checked on its own where it matters.
    /// </summary>
    static readonly (float, float, float) Red = (1f, 0f, 0f), Blue = (0f, 0f, 1f);

    /// <summary>
    /// Looks the object up by its name and returns the string of its Text component.
    /// </summary>
    static string Label(string name)
    {
        return GameObject.Find(name).GetComponent<Text>().text;
    }

    /// <summary>
    /// The index y * width + x follows the texture's bottom-up row layout. GetPixels returns a
    /// copy, so reading never changes the material.
    /// </summary>
    static Color Pixel(Material material, int x, int y)
    {
        Texture2D texture = (Texture2D)material.GetTexture("_MainTex");
        return texture.GetPixels()[y * texture.width + x];
    }

    [Fact]
    public void StartUpShowsMugZeroInEnglishAndCountsTheSplashDownToSkip()
    {
        Manager manager = Scene.NewUser();
        Assert.Same(manager.allcup[0], manager.mugObject);
        Assert.Equal(new[] { manager.allcup[0] }, manager.allcup.Where(cup => cup.activeSelf));
        Assert.Equal("Reset", Label("ResetText"));
        Assert.Equal("Mug Model", Label("ChangeCupText"));
        // The splash counts down from 5 and the skip button stays disabled until the count ends.
        // Running 5.3 s gives the count its five seconds and a few frames more.
        Assert.Equal("5", manager.coutDown.text);
        Assert.False(manager.skip.interactable);
        Scene.Run(5.3f);
        Assert.Equal("Skip", manager.coutDown.text);
        Assert.True(manager.skip.interactable);
    }

    [Fact]
    public void LanguageIsSavedAndReadBackAtTheNextStart()
    {
        Scene.NewUser().ChangeLanguage(1);
        Assert.Equal("Zurücksetzen", Label("ResetText"));
        // After the second start the labels must be German and the dropdown must be at index 1,
        // without ChangeLanguage being called again.
        Manager manager = Scene.Start(Scene.Web);
        Assert.Equal("Becher Modell", Label("ChangeCupText"));
        Assert.Equal(1, manager.langDropDown.value);
    }

    [Fact]
    public void MugModelShowsThatModelAloneWithItsColourPanel()
    {
        Manager manager = Scene.NewUser();
        Program.Execute("ChangeCup 5");
        Assert.Equal(new[] { manager.allcup[5] }, manager.allcup.Where(cup => cup.activeSelf));
        Assert.Same(manager.allcup[5], manager.mugObject);
        Assert.False(manager.cup2ColorPanel.activeSelf);
        // Models 1 and 3 are the ones expected to show the second colour panel; model 5 hides it.
        foreach (int model in new[] { 1, 3 })
        {
            manager.ChangeCup(model);
            Assert.True(manager.cup2ColorPanel.activeSelf);
        }
        Vector2 size = manager.workbench.GetComponent<RectTransform>().sizeDelta;
        Assert.Equal((336f, 143f), (size.x, size.y));
    }

    [Fact]
    public void ColoursReachTheMaterialsOfTheModel()
    {
        Manager manager = Scene.NewUser();
        manager.ChangeCup(3);
        // On model 3 one colour reaches both cupMaterial and cupSideMaterial, with alpha 1. On
        // model 1, cupMaterial stays white and only the side material takes the colour.
        manager.ChangeColorCup2("#ff0000");
        Assert.Equal(Red, Scene.Rgb(manager.cupMaterial.color));
        Assert.Equal(Red, Scene.Rgb(manager.cupSideMaterial.GetColor("_Color")));
        Assert.Equal(1f, manager.cupSideMaterial.GetColor("_Color").a);
        manager.ChangeCup(1);
        // Both the "#" and the "0x" prefix are accepted for a hex colour.
        manager.ChangeColorCup2("0x0000ff");
        Assert.Equal((1f, 1f, 1f), Scene.Rgb(manager.cupMaterial.color));
        Assert.Equal(Blue, Scene.Rgb(manager.cupSideMaterial.GetColor("_Color")));
        manager.ChangeColorCup1("#ff0000");
        Assert.Equal(Red, Scene.Rgb(manager.cupSideMaterial.GetColor("_Color")));
        Program.Execute("OnColorChange #0000ff");
        Assert.Equal(Blue, Scene.Rgb(manager.cupSideMaterial.GetColor("_Color")));
        // Seven hex digits are one too many, so parsing must throw a plain Exception rather than
        // cut the string.
        Assert.Throws<Exception>(() => HelperMethods.Parse("#ff00000"));
    }

    [Fact]
    public void ImageFromTheDialogLandsAtTheTopLeftOfTheMugTexture()
    {
        Manager manager = Scene.NewUser();
        Scene.Answer(Scene.Png(100, 50));
        manager.OpenFile();
        // 100 x 50 becomes a 97 x 48 block in rows 822 to 869, rows counting from the bottom.
        Assert.Equal(Red, Scene.Rgb(Pixel(manager.cupMaterial, 10, 865)));
        Assert.Equal(Blue, Scene.Rgb(Pixel(manager.cupMaterial, 10, 825)));
        Assert.Equal(0f, Pixel(manager.cupMaterial, 10, 815).a);
        Assert.Equal(0f, Pixel(manager.cupMaterial, 100, 865).a);
        Texture texture = manager.cupMaterial.GetTexture("_MainTex");
        Scene.Answer("");
        // An empty answer is a cancelled dialog, so the material must keep the very same texture
        // object.
        manager.OpenFile();
        Assert.Same(texture, manager.cupMaterial.GetTexture("_MainTex"));
        Texture2D image = manager.myTex;
        Scene.Answer(Scene.Png(4096, 100));
        manager.OpenFile();
        // A 4096 × 100 image comes back as 2048 × 50: both sides are halved, so the ratio is kept.
        Assert.Equal((2048, 50), (manager.myTex.width, manager.myTex.height));
        // The textures that the new image replaces are freed.
        Assert.Throws<NullReferenceException>(() => image.GetPixels());
        Assert.Throws<NullReferenceException>(() => ((Texture2D)texture).GetPixels());
    }

    [Fact]
    public void ImageOnModelElevenFillsTheWorkbench()
    {
        Manager manager = Scene.NewUser();
        manager.ChangeCup(11);
        Scene.Answer(Scene.Png(100, 50));
        manager.OpenFile();
        Vector2 preview = manager.imagePreview.GetComponent<RectTransform>().sizeDelta;
        // On model 11 the preview takes the full workbench size, the same 336 × 143 that the model
        // test expects for the workbench.
        Assert.Equal((336f, 143f), (preview.x, preview.y));
        // As in the top-left test, red lands high and blue low. Here the colours are found at
        // column 1500, far past a 97-wide block, and across the texture's height.
        Assert.Equal(Blue, Scene.Rgb(Pixel(manager.cupMaterial, 1500, 10)));
        Assert.Equal(Red, Scene.Rgb(Pixel(manager.cupMaterial, 1500, 860)));
    }

    [Fact]
    public void ResetMakesEveryMugTextureTransparent()
    {
        Manager manager = Scene.NewUser();
        Scene.Answer(Scene.Png(100, 50));
        manager.OpenFile();
        Texture2D image = (Texture2D)manager.cupMaterial.GetTexture("_MainTex");
        manager.ResetImage();
        Assert.Throws<NullReferenceException>(() => image.GetPixels());
        Assert.False(manager.imagePreview.gameObject.activeSelf);
        foreach (Material material in new[] { manager.cupMaterial, manager.movieMaterial, manager.last, manager.mug8 })
        {
            // Every pixel of each of the four materials must have alpha 0, not only the area that
            // the image covered.
            Assert.True(((Texture2D)material.GetTexture("_MainTex")).GetPixels().All(c => c.a == 0));
        }
    }

    [Fact]
    public void RotationTurnsTheMugUntilStoppedAndDrivesTheVideo()
    {
        Manager manager = Scene.NewUser();
        manager.ChangeCup(9);
        VideoPlayer video = manager.mugObject.GetComponentInChildren<VideoPlayer>();
        Assert.True(video.isPlaying);
        Quaternion start = manager.mugObject.transform.localRotation;
        Scene.Run(0.3f);
        Assert.NotEqual(start, manager.mugObject.transform.localRotation);
        Assert.Same(manager.playSprite, manager.playButton.image.sprite);
        // ChangeRotation toggles. The first call stops both the turn and the video and shows
        // stopSprite; the second call restarts both.
        manager.ChangeRotation();
        Assert.False(video.isPlaying);
        // The rotation is sampled only after a short run, and it must then stay the same for the
        // next 0.3 s.
        Scene.Run(0.05f);
        Quaternion stopped = manager.mugObject.transform.localRotation;
        Scene.Run(0.3f);
        Assert.Equal(stopped, manager.mugObject.transform.localRotation);
        Assert.Same(manager.stopSprite, manager.playButton.image.sprite);
        manager.ChangeRotation();
        Assert.True(video.isPlaying);
        Scene.Run(0.1f);
        Assert.NotEqual(stopped, manager.mugObject.transform.localRotation);
    }

    [Fact]
    public void PanelsOpenAndCloseAndLinksPrintTheirAddress()
    {
        Manager manager = Scene.NewUser();
        Program.Execute("OpenUpPanel");
        Assert.True(manager.quickPanel.activeSelf);
        Program.Execute("HideQuickPanel");
        Assert.False(manager.quickPanel.activeSelf);
        Program.Execute("OpenWebsite");
        Program.Execute("DownloadNewVersion");
        Program.Execute("OpenFirstAd");
        // Each command adds its own OpenURL line, so every Contains check passes whatever order
        // the lines were printed in.
        Assert.Contains("OpenURL: http://www.mugstudio.example\n", Scene.Output.ToString());
        Assert.Contains("OpenURL: https://www.mugstudio.example/virtual-mug-animator-mock-free-software-download/", Scene.Output.ToString());
        Assert.Contains("OpenURL: http://unity3d.com/", Scene.Output.ToString());
    }
}
