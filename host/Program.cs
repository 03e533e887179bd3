/*
 * Runs the game's scripts without Unity. Main hands BuildScene to SceneManager, then runs a frame
 * about every 16 ms while a reader task feeds typed lines from standard input. Execute turns each
 * line into one of these: a wait, a click on an active object by name, a slider, mouse or key
 * input, or a reflective call to a public Manager method with at most one argument. BuildScene
 * creates every object and wires Manager, AdsInformation and BuyManager by hand, so the names it
 * gives are the ones a click line must use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LineCut.GifEncoder;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// The start: builds the scene that Unity would load, runs about 60 frames a second and takes typed
/// lines from standard input for the clicks.
/// </summary>
public class Program
{
    public static void Main()
    {
        SceneManager.LoadScene(BuildScene);
        // Carries typed lines from the reader task to the frame loop. CompleteAdding at the end of
        // input lets IsCompleted stop the loop once the last line has been taken.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        SemaphoreSlim ran = new SemaphoreSlim(0);
        // The next line is read only after the last one has run, so a dialog reads its answer itself.
        Task.Run(() =>
        {
            string typed;
            while ((typed = Console.ReadLine()) != null)
            {
                lines.Add(typed);
                ran.Wait();
            }
            // Reached when ReadLine gives null, that is, when standard input is closed.
            lines.CompleteAdding();
        });
        float resumeAt = 0;
        while (!lines.IsCompleted)
        {
            SceneManager.RunFrame();
            string line;
            // A line such as "wait 2" makes Execute return 2, which sets resumeAt two seconds
            // ahead. Frames keep running for those seconds before TryTake looks at the next line.
            // Every other line returns 0, so the next line can be taken on the following frame.
            if (Time.realtimeSinceStartup >= resumeAt && lines.TryTake(out line))
            {
                // Returns from Main at once, without running the lines still queued.
                if (line.Trim() == "quit")
                {
                    return;
                }
                resumeAt = Time.realtimeSinceStartup + Execute(line);
                ran.Release();
            }
            Thread.Sleep(16);
        }
    }

    /// <summary>
    /// Runs one typed line and answers how many seconds of frames must pass before the next.
    /// </summary>
    public static float Execute(string line)
    {
        // Splits on single spaces, so "click  Skip" with two spaces gives an empty second word. A
        // missing word makes words[1] throw, and the catch below reports it.
        string[] words = line.Trim().Split(' ');
        Manager manager = Manager.myInstance;
        try
        {
            switch (words[0])
            {
                // A blank line does nothing and asks for no wait.
                case "":
                    break;
                case "wait":
                    return Number(words[1]);
                case "click":
                    // Find returns only active objects, so a button on a hidden panel cannot be
                    // clicked until the scripts show it.
                    Click(GameObject.Find(words[1]) ?? throw new ArgumentException("there is no active " + words[1]));
                    break;
                case "speed":
                    manager.speedSlider.value = Number(words[1]);
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
                    break;
                case "key":
                    // Only names defined in KeyCode parse, as in "key Escape". Input then reports
                    // the key as down for one frame.
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    break;
                default:
                    // Any other first word is taken as the name of a public Manager method. A
                    // method with parameters gets words[1], converted to the type of its first
                    // parameter. A method without parameters gets null.
                    MethodInfo method = typeof(Manager).GetMethod(words[0]) ?? throw new ArgumentException("Manager has no " + words[0]);
                    ParameterInfo[] parameters = method.GetParameters();
                    method.Invoke(manager, parameters.Length == 0 ? null : new object[] { Argument(words[1], parameters[0].ParameterType) });
                    break;
            }
        }
        catch (Exception e)
        {
            // Invoke wraps the method's own exception in a TargetInvocationException, so the inner
            // one is printed when present. Every failure is reported this way and then asks for no
            // wait.
            Console.WriteLine("Cannot run \"" + line + "\": " + (e.InnerException ?? e).Message);
        }
        return 0;
    }

    static float Number(string text)
    {
        // Invariant culture makes "0.5" read with a dot, whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static object Argument(string text, Type type)
    {
        Color color;
        if (type != typeof(Color))
        {
            // For example, "3" becomes the int 3 for an int parameter, and "true" becomes a bool.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        // Text that does not parse as a colour throws a FormatException, which Execute prints.
        if (!ColorUtility.TryParseHtmlString(text, out color))
        {
            throw new FormatException(text + " is not a #rrggbb colour");
        }
        return color;
    }

    /// <summary>
    /// Its IPointerClickHandler (the ads), else its Button.
    /// </summary>
    static void Click(GameObject target)
    {
        IPointerClickHandler handler = target.GetComponent<IPointerClickHandler>();
        if (handler != null)
        {
            handler.OnPointerClick(new PointerEventData());
        }
        else
        {
            // With neither a click handler nor a Button, GetComponent gives null and this call
            // throws, which Execute reports as a failed line.
            target.GetComponent<Button>().onClick.Invoke();
        }
    }

    static GameObject Ui(string name, GameObject parent)
    {
        GameObject ui = new GameObject(name, typeof(RectTransform));
        // A null parent leaves the object at the root of the scene.
        ui.transform.parent = parent == null ? null : parent.transform;
        return ui;
    }

    static T Ui<T>(string name, GameObject parent) where T : Component, new()
    {
        return Ui(name, parent).AddComponent<T>();
    }

    static Button UiButton(string name, GameObject parent)
    {
        Button button = Ui<Button>(name, parent);
        // The button's image is an Image added to the same object.
        button.image = button.gameObject.AddComponent<Image>();
        return button;
    }

    /// <summary>
    /// Art is a blank placeholder.
    /// </summary>
    static Sprite Blank()
    {
        // A 1x1 texture covered by a full rect, with the pivot at its centre.
        return Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// The scene, wired as the scene file would wire it; the serialized classes hold empty lists, as
    /// Unity's scene loading leaves them.
    /// </summary>
    public static void BuildScene()
    {
        GameObject camera = new GameObject("Main Camera");
        GifRecorder recorder = camera.AddComponent<GifRecorder>();
        recorder.mainCamera = camera.AddComponent<Camera>();
        // SaveGifScreenshot renders mainCamera into this 574x574 texture.
        recorder.ScreenshotcameraRenderTexture = new RenderTexture(574, 574, 24);
        Camera uiCamera = new GameObject("UI Camera").AddComponent<Camera>();
        new GameObject("VRCapture").AddComponent<VRCapture.VRCapture>();

        // Sixteen mugs, Mug0 to Mug15, each with its index in its name. The video player is made a
        // child of Mug9.
        GameObject[] allcup = new GameObject[16];
        for (int i = 0; i < allcup.Length; i++)
        {
            allcup[i] = new GameObject("Mug" + i);
        }
        new GameObject("Video").AddComponent<VideoPlayer>().transform.parent = allcup[9].transform;

        GameObject canvas = Ui("Canvas", null);
        GameObject options = Ui("OptionsPanel", canvas);
        // These labels are created by name only, with no reference kept to them.
        foreach (string label in new string[] { "ResetText", "ImageText", "ScreenshotText", "SaveGIFText", "RotationText", "InstructionsText", "ChangeCupText" })
        {
            Ui<Text>(label, options);
        }
        GameObject workbench = Ui("Workbench", options);
        Image imagePreview = Ui<Image>("ImagePreview", workbench);
        imagePreview.gameObject.AddComponent<ResizableImage>();
        Button buyMug = UiButton("BuyMug", options);
        GameObject progressPanel = Ui("ProgressPanel", canvas);
        GameObject sideAdPanel = Ui("SideAdPanel", canvas);
        GameObject splashPanel = Ui("SplashPanel", canvas);
        GameObject diffVersionPanel = Ui("DiffVersionPanel", canvas);
        RawImage sideAd = Ui<RawImage>("SideAd", sideAdPanel);
        RawImage mainAd = Ui<RawImage>("SplashAd", splashPanel);
        // Both ads get a click handler, which Click uses ahead of any Button, and a GIF player for
        // their RawImage.
        foreach (RawImage ad in new RawImage[] { sideAd, mainAd })
        {
            ad.gameObject.AddComponent<ClickableAd>();
            ad.gameObject.AddComponent<UniGifImage>();
        }

        // Manager is created before AdsInformation and BuyManager, which are handed it through mg.
        Manager manager = new GameObject("Manager").AddComponent<Manager>();
        manager.cam = camera;
        manager.cam2 = uiCamera;
        manager.recorder = recorder;
        manager.allcup = allcup;
        manager.optionsPanel = options;
        manager.workbench = workbench;
        manager.workArea = (RectTransform)workbench.transform;
        manager.imagePreview = imagePreview;
        manager.progressPanel = progressPanel;
        manager.progressBar = Ui<Text>("ProgressBar", progressPanel);
        manager.sideAdPanel = sideAdPanel;
        manager.sideAd = sideAd;
        manager.splashPanel = splashPanel;
        manager.mainAd = mainAd;
        manager.adText = Ui<Text>("AdText", splashPanel);
        manager.coutDown = Ui<Text>("CountDown", splashPanel);
        manager.skip = UiButton("Skip", splashPanel);
        manager.continueButton = Ui("ContinueButton", splashPanel);
        // Starts hidden, so GameObject.Find, and with it "click ContinueButton", misses it until
        // something activates it.
        manager.continueButton.SetActive(false);
        manager.diffVersionPanel = diffVersionPanel;
        manager.contactLink = Ui("ContactLink", canvas);
        manager.quickPanel = Ui("QuickPanel", canvas);
        // Also starts hidden, so nothing under it can be found until it is shown.
        manager.quickPanel.SetActive(false);
        manager.qualityPanel = Ui("QualityPanel", canvas);
        manager.cup2ColorPanel = Ui("Cup2ColorPanel", options);
        manager.speedSlider = Ui<Slider>("SpeedSlider", options);
        // The slider starts at 45 until a speed line changes it.
        manager.speedSlider.value = 45;
        manager.playButton = UiButton("PlayButton", options);
        manager.playSprite = Blank();
        manager.stopSprite = Blank();
        manager.LangImage = Ui<Image>("LangImage", options);
        manager.langSprite = new Sprite[] { Blank(), Blank() };
        manager.langDropDown = Ui<Dropdown>("LangDropdown", options);
        manager.logoImage = Ui<Image>("Logo", options);
        manager.buyNow = buyMug;
        manager.buyMugSprite = Blank();
        manager.cupMaterial = new Material();
        manager.cupSideMaterial = new Material();
        manager.movieMaterial = new Material();
        manager.last = new Material();
        manager.mug8 = new Material();
        manager.ADS_APPSide = new AdsCell();
        manager.ADS_APPSplash = new AdsCell();

        AdsInformation adsInformation = new GameObject("AdsInformation").AddComponent<AdsInformation>();
        adsInformation.mg = manager;
        adsInformation.whatsnew = Ui<Text>("WhatsNew", diffVersionPanel);
        adsInformation.ac1 = new AdsCell1 { ADS_APP = new List<AdsCell>() };
        adsInformation.vd1 = new VertionData1 { ADS_APP = new List<VertionData>() };

        BuyManager buyManager = new GameObject("BuyManager").AddComponent<BuyManager>();
        buyManager.mg = manager;
        buyManager.buyMugSprite = buyMug.image;
        buyManager.buymug = buyMug;
        buyManager.bm1 = new BuyMug1 { ADS_APP = new List<BuyMug>() };
    }
}
