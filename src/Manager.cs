/*
 * Drives a mug preview tool: it loads a user image and pastes it onto a transparent texture that
 * becomes the selected mug model's main texture. Each frame it spins that model, and it can export
 * the view as a GIF, a PNG screenshot or an MP4 recording. On enable it sets the window size,
 * selects model 0 and applies the saved language. Unless ads is false, it also downloads the ad
 * JSON and starts a five-second countdown before the splash can be skipped. Export coroutines
 * switch to a square capture layout through MoveCamera(false) and set switchBack when they finish,
 * and Update then restores the normal layout. bRotate, saveGifFile, cupIndex and maxSizeW/maxSizeH
 * are shared by the UI handlers, the coroutines and Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
using SFB;
using LitJson;

using UnityEngine.Video;
using UnityEngine.Networking;
using UnityEngine.Events;


/// <summary>
/// Scene controller whose UI and scene references are assigned in the Inspector; its public methods
/// are entry points for buttons, dropdowns and sliders.
/// </summary>
public class Manager : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable, after ChangeCup(0) has already run, so it stays null until this
    /// component is first enabled.
    /// </summary>
    public static Manager myInstance;
    public string versionName = "14";
    public string hostUrl="http://www.mugstudio.example/MugAnimator30/";
    public GameObject mugObject;
    public Slider speedSlider;

    /// <summary>
    /// Seconds of capture used by WaitForMovieCamera and the wait length in WaitForGIF.
    /// </summary>
    public float RecordTime = 3;
    /// <summary>
    /// While true, Update turns mugObject about its Y axis by speedSlider.value degrees per second
    /// and shows playSprite on playButton; while false it shows stopSprite.
    /// </summary>
    public bool bRotate = true;
    public Image imagePreview;
    public Material cupMaterial;
    public Material cupSideMaterial;

    public GameObject optionsPanel;
    public GameObject progressPanel;
    public Text progressBar;
    string m_LastFile = string.Empty;
    public GameObject sideAdPanel;

    public RawImage sideAd;

    public GameObject splashPanel;
    public RawImage mainAd;
    public Text adText;
    /// <summary>
    /// Replaced as a whole by ProcessJson after each successful download; LoadTextures takes its
    /// first side ad and ad A as fallbacks.
    /// </summary>
    public AddsInfo addsInfo;
    public bool ads = true;

    public GameObject cam;
    /// <summary>
    /// Pixel size of the texture painted onto the mug: LoadPNG shrinks images to fit it,
    /// RedrawTexture builds textures of this size, and ChangeCup resets it to 2048 x 870.
    /// </summary>
    public int maxSizeW = 2048;
    public int maxSizeH = 870;
    /// <summary>
    /// Index into allcup of the visible model; it decides which extra materials RedrawTexture
    /// updates and whether ChangeColorCup2 also recolors the main material.
    /// </summary>
    public int cupIndex;
    /// <summary>
    /// Percentage from 0 to 100, shown by Update while m_IsSaving is true.
    /// </summary>
    private float m_Progress;
    public bool m_IsSaving = false;
    string saveGifFile;

    /// <summary>
    /// One-shot flag: on the next frame Update restores the configurator panels and camera, then
    /// clears it.
    /// </summary>
    bool switchBack = false;
    public string movieDirectory;
    public string movieFilename;

    /// <summary>
    /// Last image opened by OpenFile, capped to maxSizeW x maxSizeH; RedrawTexture rescales it to
    /// the preview size on every call.
    /// </summary>
    public Texture2D myTex;
    public float adjustY = 0;

    /// <summary>
    /// Real time at which LoadTextures finished showing the splash ad.
    /// </summary>
    public float TimeWhenAds = 0;
    public bool movieRecord = false;
    public GameObject continueButton;

    public Sprite playSprite, stopSprite;
    public Button playButton;
    /// <summary>
    /// Chosen in SaveGifWithQuality; values 1, 2 and 3 each start the recorder with a different
    /// frame rate.
    /// </summary>
    int qualityChosen = 1;

    public GameObject diffVersionPanel, contactLink;
    public GameObject quickPanel;

    public GameObject cup2ColorPanel;
    public Material movieMaterial;
    public GameObject workbench;
    public GameObject qualityPanel;
    public Image logoImage;


    public LineCut.GifEncoder.GifRecorder recorder;


    public Camera cam2;


    public Image LangImage;
    public Sprite[] langSprite;
    public Dropdown langDropDown;
    /// <summary>
    /// After ChangeCup exactly one entry is active, the one whose index equals cupIndex.
    /// </summary>
    public GameObject[] allcup;

    public Button skip;
    public Text coutDown;

    public Material last;
    public Material mug8;
    public AdsCell ADS_APPSide;
    public AdsCell ADS_APPSplash;

    public RectTransform workArea;
    public Button buyNow;
    public Sprite buyMugSprite;

    /// <summary>
    /// 0 selects English and 1 selects German. Labels are found by object name with
    /// GameObject.Find, which only returns active objects, so each named label must be active when
    /// this runs. Any other value changes no labels but is still stored, and GetAds and
    /// LoadTextures treat every value except 1 as English.
    /// </summary>
    public void ChangeLanguage(int num)
    {
        if (num == 0)
        {
            LangImage.sprite = langSprite[0];

            GameObject.Find("ResetText").gameObject.GetComponent<Text>().text = "Reset";
            GameObject.Find("ImageText").gameObject.GetComponent<Text>().text = "Image";
            GameObject.Find("ScreenshotText").gameObject.GetComponent<Text>().text = "Screenshot";
            GameObject.Find("SaveGIFText").gameObject.GetComponent<Text>().text = "Save GIF";
            GameObject.Find("RotationText").gameObject.GetComponent<Text>().text = "Rotation speed:";
            GameObject.Find("InstructionsText").gameObject.GetComponent<Text>().text = "1. Select Image \n2. Select Rotation Speed\n3. Save to GIF & PNG";
            GameObject.Find("ChangeCupText").gameObject.GetComponent<Text>().text = "Mug Model";
        }
        else if(num==1)
        {
            LangImage.sprite = langSprite[1];
            GameObject.Find("ResetText").gameObject.GetComponent<Text>().text = "Zurücksetzen";
            GameObject.Find("ImageText").gameObject.GetComponent<Text>().text = "Bild";
            GameObject.Find("ScreenshotText").gameObject.GetComponent<Text>().text = "Bildschirmfoto";
            GameObject.Find("SaveGIFText").gameObject.GetComponent<Text>().text = "Save GIF";
            GameObject.Find("RotationText").gameObject.GetComponent<Text>().text = "Drehgeschwindigkeit:";
            GameObject.Find("InstructionsText").gameObject.GetComponent<Text>().text = "1.Wählen Sie das Bild aus \n2. Wählen Sie die Drehzahl\n3. Save GIF & PNG";
            GameObject.Find("ChangeCupText").gameObject.GetComponent<Text>().text = "Becher Modell";
        }

        // Stored before GetAds starts, because that coroutine reads the language back from
        // PlayerPrefs to choose the ad file.
        PlayerPrefs.SetInt("lang", num);
        
        StartCoroutine(GetAds());
    }

    public void OpenUpPanel()
    {
        quickPanel.gameObject.SetActive(true);
    }
 
    /// <summary>
    /// Downloads the German ad file when the stored language is 1 and the default file otherwise,
    /// then parses it with ProcessJson. It does not load ad images; that only happens when
    /// LoadTextureAds is called.
    /// </summary>
    IEnumerator GetAds()
    {
        int language = PlayerPrefs.GetInt("lang");
        if (language == 1)
        {
            hostUrl = "http://www.mugstudio.example/MugAnimator30/";
        }
        else
        {
            hostUrl = "http://www.mugstudio.example/MugAnimator30/";
        }

        string url = hostUrl + "ads.json";
        if (language == 1)
        {
            url = hostUrl + "ads_de.json";
        }
        else
        {
            url = hostUrl + "ads.json";
        }
        Debug.Log("Url: " + url);
            
        // The coroutine resumes on the next line once the request has finished, whether it
        // succeeded or failed.
        WWW www = new WWW(url);

        yield return www;
        // On an error the ad data stays unchanged. ProcessJson only runs when the download
        // succeeded.
        if (string.IsNullOrEmpty(www.error))
        {
            ProcessJson(www.text);
            
        }
        else
        {
            Debug.Log("ERROR: " + www.error); 


            
        }
    }

    /// <summary>
    /// On a macOS player the suffix is appended to versionName on every call; the page opened is
    /// the same on every platform.
    /// </summary>
    public void DownloadNewVersion()
    {
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            versionName = versionName + "mac";
        }
        Application.OpenURL("https://www.mugstudio.example/virtual-mug-animator-mock-free-software-download/");
    }

    /// <summary>
    /// Builds a texture at the downloaded image's size, fills it with LoadImageIntoTexture and
    /// wraps it in a sprite that has a centre pivot and 100 pixels per unit.
    /// </summary>
    IEnumerator DownloadLogo(string url)
    {
        WWW www = new WWW(url);

        yield return www;
        Texture2D texture = new Texture2D(www.texture.width, www.texture.height, TextureFormat.DXT1, false);
        www.LoadImageIntoTexture(texture);
        Rect rec = new Rect(0, 0, texture.width, texture.height);
        Sprite spriteToUse = Sprite.Create(texture, rec, new Vector2(0.5f, 0.5f), 100);
        logoImage.sprite = spriteToUse;
        www.Dispose();
        www = null;
    }

    /// <summary>
    /// The logo download starts first. The keys are then read into a fresh AddsInfo, which is
    /// assigned only after every read has finished, so this method never leaves addsInfo half
    /// filled.
    /// </summary>
    void ProcessJson(string jsonString)
    {
        StartCoroutine(DownloadLogo("https://www.mugstudio.example/MugAnimator30/logo2.png"));
        JsonData jsonValue = JsonMapper.ToObject(jsonString);

        AddsInfo info = new AddsInfo();

        info.mainAdA = jsonValue["mainAdA"].ToString();
        info.mainAdUrlA = jsonValue["mainAdUrlA"].ToString();
        info.mainAdB = jsonValue["mainAdB"].ToString();
        info.mainAdUrlB = jsonValue["mainAdUrlB"].ToString();
        info.mainAdC = jsonValue["mainAdC"].ToString();
        info.mainAdUrlC = jsonValue["mainAdUrlC"].ToString();

        info.sideAd1 = jsonValue["sideAd1"].ToString();
        info.sideAdUrl1 = jsonValue["sideAdUrl1"].ToString();
        info.sideAd2 = jsonValue["sideAd2"].ToString();
        info.sideAdUrl2 = jsonValue["sideAdUrl2"].ToString();
        info.sideAd3 = jsonValue["sideAd3"].ToString();
        info.sideAdUrl3 = jsonValue["sideAdUrl3"].ToString();
        info.sideAd4 = jsonValue["sideAd4"].ToString();
        info.sideAdUrl4 = jsonValue["sideAdUrl4"].ToString();
        info.sideAd5 = jsonValue["sideAd5"].ToString();
        info.sideAdUrl5 = jsonValue["sideAdUrl5"].ToString();

        info.appversion = jsonValue["appversion"].ToString();

        addsInfo = info;
    }
    /// <summary>
    /// Entry point for loading the ad images; the work is done by the coroutine LoadTextures.
    /// </summary>
    public void LoadTextureAds()
    {
        StartCoroutine(LoadTextures());
    }
 
    /// <summary>
    /// Picks the side and splash ads for the stored language and loads their GIF images one after
    /// the other. It then sets the click targets, reveals the continue button and main ad, and
    /// stores the time at which they appeared.
    /// </summary>
    IEnumerator LoadTextures()
    {
        string sideAdImage = addsInfo.sideAd1;
        string sideAdURL = addsInfo.sideAdUrl1;
        string mainAdImage = addsInfo.mainAdA;
        string mainAdURL = addsInfo.mainAdUrlA;
        
        int language = PlayerPrefs.GetInt("lang");

        // The side and splash ads are taken from AdsInformation, which overrides the addsInfo
        // defaults set above. Where it lists no ad of that type and language, the default stays.
        if (language == 1)
        {
            ADS_APPSide = AdsInformation.Instance.GetAds(AdsInformation.adType.Side, AdsInformation.lang.de)
                ?? new AdsCell { ad_image = sideAdImage, ad_url = sideAdURL };

            sideAdImage = ADS_APPSide.ad_image;
            sideAdURL = ADS_APPSide.ad_url;


            ADS_APPSplash = AdsInformation.Instance.GetAds(AdsInformation.adType.Splash, AdsInformation.lang.de)
                ?? new AdsCell { ad_image = mainAdImage, ad_url = mainAdURL };
            mainAdImage = ADS_APPSplash.ad_image;
            mainAdURL = ADS_APPSplash.ad_url;

        }
        else
        {
            ADS_APPSide = AdsInformation.Instance.GetAds(AdsInformation.adType.Side, AdsInformation.lang.en)
                ?? new AdsCell { ad_image = sideAdImage, ad_url = sideAdURL };

            sideAdImage = ADS_APPSide.ad_image;
            sideAdURL = ADS_APPSide.ad_url;


            ADS_APPSplash = AdsInformation.Instance.GetAds(AdsInformation.adType.Splash, AdsInformation.lang.en)
                ?? new AdsCell { ad_image = mainAdImage, ad_url = mainAdURL };
            mainAdImage = ADS_APPSplash.ad_image;
            mainAdURL = ADS_APPSplash.ad_url;

        }


    


            // The GIF is fetched only while the side ad object is active in the hierarchy; its
            // click URL and id are assigned either way.
            UniGifImage gifImage = sideAd.gameObject.GetComponent<UniGifImage>();
            if (sideAd.gameObject.activeInHierarchy)
            {
                // Yielding on the nested coroutine makes the splash image wait until the side
                // image has finished loading.
                yield return StartCoroutine(gifImage.SetGifFromUrlCoroutine(sideAdImage, true));
            }
            sideAd.gameObject.GetComponent<ClickableAd>().getMeUrl = sideAdURL;
            sideAd.gameObject.GetComponent<ClickableAd>().id = ADS_APPSide.aid;
 
        

        UniGifImage gifImage2 = mainAd.gameObject.GetComponent<UniGifImage>();
        if (mainAd.gameObject.activeInHierarchy)
        {
            yield return StartCoroutine(gifImage2.SetGifFromUrlCoroutine(mainAdImage, true));
        }
        mainAd.gameObject.GetComponent<ClickableAd>().getMeUrl = mainAdURL;
        mainAd.gameObject.GetComponent<ClickableAd>().id = ADS_APPSplash.aid;
        // The continue button and main ad appear only after both image loads have completed.
        continueButton.SetActive(true);
        mainAd.gameObject.SetActive(true);

        TimeWhenAds = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// Hides the splash panel after three seconds of scaled time.
    /// </summary>
    IEnumerator DisappearAd()
    {
        yield return new WaitForSeconds(3);
        splashPanel.SetActive(false);
    }



	void Start ()
    {

    }

    /// <summary>
    /// Hides the splash panel and re-enables the main camera object.
    /// </summary>
    public void CloseAds()
    {
        splashPanel.SetActive(false);
        cam.gameObject.SetActive(true);
    }


    public void OnDisable()
    {
    }

    /// <summary>
    /// Hides the placed image and replaces the mug texture with a fully transparent one through the
    /// reset branch of RedrawTexture.
    /// </summary>
    public void ResetImage()
    {
        imagePreview.gameObject.SetActive(false);
        RedrawTexture(0, 0, true);
    }

    /// <summary>
    /// Shows allcup[num] and hides every other model, making the shown one mugObject. If num is
    /// outside allcup, every model is hidden and mugObject keeps the previous model. Models 1 and 3
    /// get a blue side colour and the colour panel, while others get a white main colour. Model 9
    /// restarts its video, and every call then clears the image and resets the texture size and
    /// workbench.
    /// </summary>
    public void ChangeCup(int num)
    {
        // Set before the loop because ChangeColorCup2 reads cupIndex; with num 3 it therefore also
        // recolors the main material.
        cupIndex = num;
        bool restartVideo = false;
        Color color = new Color(1, 1, 1);
        cupMaterial.SetColor("_Color", color);
        cup2ColorPanel.gameObject.SetActive(false);
        int width = 2048;
        int height = 870;
        for (int i = 0; i < allcup.Length; i++)
        {
            if (i == num)
            {
                allcup[i].SetActive(true);
                mugObject = allcup[i];

                if(num == 3)
                {
                    ChangeColorCup2("#249fed");
                    cup2ColorPanel.gameObject.SetActive(true);
                }
                if (num == 1)
                {
                    ChangeColorCup1("#249fed");
                    cup2ColorPanel.gameObject.SetActive(true);
                }
                if(num != 3 && num != 1)
                    cupMaterial.color = Color.white;
                
            }
            else
            {
                allcup[i].SetActive(false);
            }
        }

        if (num == 9)
        {
            restartVideo = true;
        }
        // Only model 9 restarts its video, and only if the model has a VideoPlayer among its
        // children.
        if (restartVideo && mugObject.GetComponentInChildren<VideoPlayer>() != null)
        {
            mugObject.GetComponentInChildren<VideoPlayer>().Stop();
            mugObject.GetComponentInChildren<VideoPlayer>().Play();
        }

        ResetImage();

        maxSizeW = width;
        maxSizeH = height;

        // The workbench keeps a fixed height of 143 and the texture's aspect ratio: with 2048 x
        // 870 the width is 2048 * 143 / 870 = 336.7, truncated to 336.
        int workbenchHeight = 143;
        int workbenchWidth = (int)((float)maxSizeW * workbenchHeight / maxSizeH);
        workbench.GetComponent<RectTransform>().sizeDelta = new Vector2(workbenchWidth, workbenchHeight);

        FindObjectOfType<BuyManager>().ImageDownload();
    }


    /// <summary>
    /// Only the side material takes the picked colour; the main material keeps its colour.
    /// </summary>
    public void OnColorChange(Color color)
    {
        cupSideMaterial.SetColor("_Color", color);
    }
    public void HideQuickPanel()
    {
        quickPanel.gameObject.SetActive(false);
    }   

    /// <summary>
    /// For model 3 both the main and side materials take the colour; for every other model only the
    /// side material does.
    /// </summary>
    public void ChangeColorCup2(string hexColor)
    {
        if (cupIndex == 3)
        {

            Color color = HelperMethods.Parse(hexColor);

            cupMaterial.SetColor("_Color", color);
            cupSideMaterial.SetColor("_Color", color);
        }
        else
        {
            Color color = HelperMethods.Parse(hexColor);

            cupSideMaterial.SetColor("_Color", color);
        }

    }
    /// <summary>
    /// Recolors only the side material, whatever cupIndex is.
    /// </summary>
    public void ChangeColorCup1(string hexColor)
    {
        Color color = HelperMethods.Parse(hexColor);

        cupSideMaterial.SetColor("_Color", color);
        

    }

    /// <summary>
    /// Runs the full start-up sequence each time this component is enabled, not only once.
    /// </summary>
    void OnEnable()
    {
        Application.runInBackground = true;
        Screen.SetResolution(980, 574, false);
        ChangeCup(0);
        myInstance = this;
        langDropDown.value = PlayerPrefs.GetInt("lang");


        // PlayerPrefs.GetInt returns 0 for a missing key, so a first run gets English on both
        // paths; ChangeLanguage then writes the key.
        if (!PlayerPrefs.HasKey("lang"))
        {
            ChangeLanguage(0);
        }
        else
        {
            ChangeLanguage(PlayerPrefs.GetInt("lang"));
        }

        // Applied after ChangeCup(0), so the main material starts out white.
        cupMaterial.color = new Color(1, 1, 1);
        diffVersionPanel.gameObject.SetActive(false);
        progressPanel.gameObject.SetActive(false);
        qualityPanel.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(false);
        optionsPanel.gameObject.SetActive(true);
        imagePreview.gameObject.SetActive(false);
        mainAd.gameObject.SetActive(true);
        // Restores the 980 x 574 configurator window and its grey background.
        MoveCamera(true);

        splashPanel.SetActive(true);
        
        // With ads disabled, the method returns before the ad download and countdown, so skip
        // keeps the interactable state set in the Inspector.
        if (!ads)
        {
            splashPanel.SetActive(false);
            mainAd.gameObject.SetActive(false);
            sideAdPanel.gameObject.SetActive(false);
            contactLink.gameObject.SetActive(false);
            return;
        }
        // ChangeLanguage above has already started one GetAds, so with ads enabled two downloads
        // run, and each one that succeeds replaces addsInfo.
        StartCoroutine(GetAds());

        skip.interactable = false;

       StartCoroutine(CountDown());
    }


    /// <summary>
    /// Five waits of one second in scaled time, then the button text becomes Skip and the button is
    /// enabled.
    /// </summary>
    IEnumerator CountDown()
    {
        coutDown.text = "5";
        yield return new WaitForSeconds(1f);
        coutDown.text = "4";
        yield return new WaitForSeconds(1f);
        coutDown.text = "3";
        yield return new WaitForSeconds(1f);
        coutDown.text = "2";
        yield return new WaitForSeconds(1f);
        coutDown.text = "1";
        yield return new WaitForSeconds(1f);
        coutDown.text = "Skip";
        skip.interactable = true;
    }

    /// <summary>
    /// Returns null when the file does not exist. Images are only ever scaled down, width first and
    /// then height: a 4096 x 1000 image becomes 2048 x 500 after the width pass and passes the
    /// height check. A 1000 x 1740 image passes the width check and becomes 500 x 870.
    /// </summary>
    public Texture2D LoadPNG(string filePath)
    {

        Texture2D tex = null;
        byte[] fileData;

        if (File.Exists(filePath))
        {
            fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            tex.LoadImage(fileData);

            if (tex.width > maxSizeW)
            {
                float scale = (float)maxSizeW / tex.width;
                int newWidth = maxSizeW;
                int newHeight = (int)(tex.height * scale);
                TextureScale.Bilinear(tex, newWidth, newHeight);
                tex.Apply();
            }
            if (tex.height > maxSizeH)
            {
                float scale = (float)maxSizeH / tex.height;
                int newHeight = maxSizeH;
                int newWidth = (int)(tex.width * scale);
                if (newWidth > maxSizeW)
                {
                    newWidth = maxSizeW;
                }
                TextureScale.Bilinear(tex, newWidth, newHeight);
                tex.Apply();
            }
        }

        return tex;
    }
    /// <summary>
    /// Update turns the model by speedSlider.value degrees per second, so one turn takes 360 /
    /// value seconds: 45 gives 8 s and 90 gives 4 s. A slider value of 0 gives infinity.
    /// </summary>
    float GetRotationTime()
    {
        float speed = speedSlider.value;
        float rotationTime = 360.0f / speed;// rotationTime - time in sec
        Debug.Log("Full rotation in: " + rotationTime.ToString("0.00"));
        return rotationTime;
    }
    /// <summary>
    /// Exports a GIF of one full turn at the chosen quality. The capture layout is set up, the
    /// model is reset to its start angle and the recorder is started. The coroutine then shows the
    /// remaining time while recording and the percentage while encoding, opens the finished file
    /// and flags the return to the configurator.
    /// </summary>
    IEnumerator WaitForGIFMyExporter()
    {
        progressBar.text = "Animating...";
        optionsPanel.SetActive(false);
        progressPanel.gameObject.SetActive(true);
        progressBar.gameObject.SetActive(true);
        sideAdPanel.gameObject.SetActive(false);
        bRotate = true;
        if (mugObject.GetComponentInChildren<VideoPlayer>() != null)
        {
            mugObject.GetComponentInChildren<VideoPlayer>().Stop();
            // The video speed follows the slider relative to 45: at slider 45 it is 1.45, the same
            // rate restored after export, and at 90 it is 2.9.
            mugObject.GetComponentInChildren<VideoPlayer>().playbackSpeed = 1.45f * speedSlider.value / 45;
            mugObject.GetComponentInChildren<VideoPlayer>().Play();
        }

        MoveCamera(false);
        // Rotation is held off until the end of the frame in which the window was resized, then
        // the model is set back to identity, so every GIF starts from the same angle.
        bRotate = false;
        yield return new WaitForEndOfFrame();
        bRotate = true;

        mugObject.transform.localRotation = Quaternion.identity;

        if (qualityChosen == 1)
        {
            // 6 fps
            recorder.StartRecording(saveGifFile, (int)GetRotationTime(), 6, 574, 574, 20);
        }
        if (qualityChosen == 2)
        {
            // 20 fps
            recorder.StartRecording(saveGifFile, (int)GetRotationTime(), 20, 574, 574, 10);
        }
        if (qualityChosen == 3)
        {
            // 24 fps
            recorder.StartRecording(saveGifFile, (int)GetRotationTime(), 24, 574, 574, 5);
        }
        // wait until processing is over
        while (recorder.isRecording)
        {
            progressBar.text = "Animating (" + recorder.timeLeftAnimating.ToString("0.00") + " s)";
            yield return null;
        }
        while (recorder.isEncoding)
        {
            progressBar.text = "Processing... " + recorder.encodingProgressPercent.ToString("0.00") + "%";
            yield return null;
        }



        m_LastFile = saveGifFile;
        Debug.Log("Saved to: " + saveGifFile);
        // Passing the saved file path to OpenURL hands the GIF to the system's default viewer.
        Application.OpenURL(saveGifFile); 

        // back to configurator
        switchBack = true;
        m_IsSaving = false;

        if (mugObject.GetComponentInChildren<VideoPlayer>() != null)
        {
            mugObject.GetComponentInChildren<VideoPlayer>().playbackSpeed = 1.45f;
        }
        mugObject.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Sets up the capture layout and waits RecordTime seconds, then only changes the progress
    /// text; nothing here sets switchBack.
    /// </summary>
    IEnumerator WaitForGIF()
    {
        
        progressBar.text = "Animating...";
        optionsPanel.SetActive(false);
        progressPanel.gameObject.SetActive(true);
        progressBar.gameObject.SetActive(true);
        sideAdPanel.gameObject.SetActive(false);

        if (mugObject.GetComponentInChildren<VideoPlayer>() != null)
        {
            mugObject.GetComponentInChildren<VideoPlayer>().Stop();
            mugObject.GetComponentInChildren<VideoPlayer>().Play();
        }

        MoveCamera(false);

        // progress bar
        yield return new WaitForSeconds(RecordTime);
        progressBar.text = "Processing...";

        string fileName = Path.GetFileNameWithoutExtension(saveGifFile);

    }
    /// <summary>
    /// Only turns rotation back on.
    /// </summary>
    public void BeginGif()
    {
        bRotate = true;
    }

    /// <summary>
    /// While m_IsSaving is true, Update rewrites the progress text every frame from m_Progress.
    /// </summary>
    void OnGIFProcessingDone()
    {
        m_IsSaving = true;
    }

    /// <summary>
    /// Takes a fraction and stores it as a percentage: 0.25 is shown as 25.0%.
    /// </summary>
    void OnGIFFileSaveProgress(int id, float percent)
    {
        m_Progress = percent * 100f;
    }

    void OnGIFFileSaved(int id, string filepath)
    {
        m_LastFile = filepath;
        Debug.Log("Saved to: " + filepath);

        // back to configurator
        switchBack = true;
        m_IsSaving = false;
    }

    /// <summary>
    /// Points the recorder's main camera at its screenshot render texture and waits one second
    /// before the recorder saves the PNG to saveGifFile. It waits another second and then hides the
    /// progress UI.
    /// </summary>
    IEnumerator GifSave()
    {
        Debug.Log("Gif save");
        progressBar.text = "Processing...";
        progressPanel.gameObject.SetActive(true);
        progressBar.gameObject.SetActive(true);

        recorder.mainCamera.targetTexture = recorder.ScreenshotcameraRenderTexture;
        yield return new WaitForSeconds(1);
        recorder.SaveGifScreenshot(saveGifFile);
        yield return new WaitForSeconds(1);

        progressPanel.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(false);

        yield return null;

    }
    /// <summary>
    /// An empty path means the save dialog was cancelled, and then nothing is saved.
    /// </summary>
    public void SaveScreenshot()
    {
        saveGifFile = StandaloneFileBrowser.SaveFilePanel("Save File", string.Empty, "Mug Animation", "png");
        Debug.Log(saveGifFile);
        if (saveGifFile == string.Empty)
        {
            return;
        }
        StartCoroutine(GifSave());
    }
    /// <summary>
    /// The quality is stored before the dialog opens, so cancelling still changes qualityChosen for
    /// the next export.
    /// </summary>
    public void SaveGifWithQuality(int quality)
    {
        qualityPanel.gameObject.SetActive(false);
        qualityChosen = quality;
        saveGifFile = StandaloneFileBrowser.SaveFilePanel("Save File", string.Empty, "Mug Animation", "gif");
        Debug.Log(saveGifFile);
        if (saveGifFile == string.Empty)
        {
            return;
        }
        StartCoroutine(WaitForGIFMyExporter());
    }
    public void SaveGif()
    {
        qualityPanel.gameObject.SetActive(true);
    }
    public void OpenFirstAd()
    {
        Application.OpenURL("http://unity3d.com/");
    }

    /// <summary>
    /// Builds a new texture with the source format and no mipmaps, sampling the source bilinearly
    /// at normalised coordinates (j / width, i / height) for each target pixel. The work is a CPU
    /// loop: a 2048 x 870 target makes about 1.78 million samples.
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false); 
        for (int i = 0; i < result.height; ++i)
        {
            for (int j = 0; j < result.width; ++j)
            {
                Color newColor = source.GetPixelBilinear((float)j / (float)result.width, (float)i / (float)result.height);
                result.SetPixel(j, i, newColor);
            }
        }
        result.Apply();
        return result;
    }

    /// <summary>
    /// With reset, builds a transparent maxSizeW x maxSizeH texture and gives it to all four
    /// materials. Otherwise it pastes myTex, scaled to the preview's size in texture pixels, at
    /// offset (x, y) into a transparent texture. Pixels with alpha 0.1 or less are made fully
    /// transparent, and only cupMaterial and the current model's extra material receive the result.
    /// </summary>
    public void RedrawTexture(float x, float y, bool reset = false)
    {
        Color transparentColor = new Color(1, 1, 1, 0);

        if (reset)
        {
            // This local shadows the myTex field, so the loaded image survives a reset and can be
            // redrawn later.
            Texture2D myTex = new Texture2D(maxSizeW, maxSizeH, TextureFormat.RGBA32, false);
            Color[] c = myTex.GetPixels();
            for (int i = 0; i < c.Length; i++)
            {
                c[i] = transparentColor;
            }
            myTex.SetPixels(c);
            myTex.wrapMode = TextureWrapMode.Clamp;
            myTex.Apply();
            // The texture cupMaterial held until now is destroyed before the new one is assigned.
            Destroy(cupMaterial.GetTexture("_MainTex"));
            cupMaterial.SetTexture("_MainTex", myTex);
            movieMaterial.SetTexture("_MainTex", myTex);
            
            last.SetTexture("_MainTex", myTex);
            mug8.SetTexture("_MainTex", myTex);
            
            return;
        }

        int bgWidth = (int)this.workbench.GetComponent<RectTransform>().sizeDelta.x;
        int bgHeight = (int)this.workbench.GetComponent<RectTransform>().sizeDelta.y;

        // Inverse of the scale in OpenFile, mapping workbench units to texture pixels: 2048 / 336
        // is about 6.10 and 870 / 143 is about 6.08.
        float scaleX = (float)maxSizeW / bgWidth;
        float scaleY = (float)maxSizeH / bgHeight;

        // Unlike the reset texture, this one is created with mipmaps.
        Texture2D targetTex = new Texture2D(maxSizeW, maxSizeH, TextureFormat.RGBA32, true);

        // A preview of 168 x 71 workbench units becomes about 1024 x 431 texture pixels.
        Texture2D resizedTexture =
            ScaleTexture(this.myTex,
                (int)(this.imagePreview.GetComponent<RectTransform>().sizeDelta.x * scaleX),
                (int)(this.imagePreview.GetComponent<RectTransform>().sizeDelta.y * scaleY)
                );

        Color[] imageColors = resizedTexture.GetPixels();
        Color[] targetColors = targetTex.GetPixels();
        for (int i = 0; i < targetColors.Length; i++)
        {
            targetColors[i] = transparentColor;
        }
        targetTex.SetPixels(targetColors);
        targetTex.Apply();

        for (int i = 0; i < imageColors.Length; ++i)
        {
            if (imageColors[i].a <= 0.1f)
            {
                imageColors[i] = transparentColor;
            }
        }

        // The preview offset is given in workbench units and is scaled into texture pixels.
        // Example: workbench width 344 with maxSizeW 2048 gives scaleX of about 5.95, so x = 50
        // becomes x1 = 297.
        int x1 = (int)(x * scaleX);
        int y1 = (int)(-y * scaleY);


        // Keeps the image inside the texture horizontally: with a 2048 wide texture and a 1024
        // wide image, x1 ends between 0 and 1024.
        if (x1 <= 0)
        {
            x1 = 0;
        }
        if (x1 >= (targetTex.width - resizedTexture.width))
        {
            x1 = (targetTex.width - resizedTexture.width);
        }

        // Texture rows count upward from the bottom, while UI y grows downward, so the offset is
        // negated and measured from the top. Example: maxSizeH 870, image height 300, y1 100 gives
        // targetY = 870 - 300 - 100 = 470.
        int targetY = maxSizeH - resizedTexture.height - y1;
        if (targetY < 0)
        {
            targetY = 0;
        }

        // This upper clamp runs after the lower one, so an image taller than maxSizeH ends with a
        // negative targetY.
        if (targetY >= (maxSizeH - resizedTexture.height))
        {
            targetY = (maxSizeH - resizedTexture.height);
        }

        targetTex.SetPixels(x1, targetY, resizedTexture.width, resizedTexture.height, imageColors);
        Destroy(resizedTexture);
        targetTex.wrapMode = TextureWrapMode.Clamp;
        targetTex.Apply();
        Destroy(cupMaterial.GetTexture("_MainTex"));
        cupMaterial.SetTexture("_MainTex", targetTex);

        // Models 4 and 7 also update movieMaterial, model 9 updates last and model 8 updates mug8;
        // every other model only changes cupMaterial.
        if(cupIndex == 4 || cupIndex == 7)
        {
            movieMaterial.SetTexture("_MainTex", targetTex);
            print(movieMaterial.GetPassName(0));
        }

        if (cupIndex == 9)
        {
            last.SetTexture("_MainTex", targetTex);
        }
        if (cupIndex == 8)
        {
            mug8.SetTexture("_MainTex", targetTex);
        }
    }

    /// <summary>
    /// Several files may be selected but only the first is used, and on a macOS player its first
    /// seven characters are dropped. The image's pixel size is scaled down to workbench units, so a
    /// 2048 x 870 image gives a 336 x 143 preview. With the preview at the origin, RedrawTexture(0,
    /// 0) places the image at the top-left of the mug texture.
    /// </summary>
    public void OpenFile()
    {
        var myPaths = StandaloneFileBrowser.OpenFilePanel("Open File", string.Empty, string.Empty, true);

        if (myPaths.Length >= 1)
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                myPaths[0] = myPaths[0].Substring(7);
            }
            Debug.Log(myPaths[0]);

            int bgWidth = (int)this.workbench.GetComponent<RectTransform>().sizeDelta.x;
            int bgHeight = (int)this.workbench.GetComponent<RectTransform>().sizeDelta.y;
            Debug.Log("WB size: " + bgWidth + " " + bgHeight);

            float scaleX = (float)bgWidth / maxSizeW;
            float scaleY = (float)bgHeight / maxSizeH;

            // The previous image is destroyed before loading, so only one full-size copy is kept
            // in myTex.
            Destroy(myTex);
            myTex = LoadPNG(myPaths[0]);
            myTex.wrapMode = TextureWrapMode.Clamp;
            Rect rec = new Rect(0, 0, myTex.width, myTex.height);

            int updatedWidth = (int)(myTex.width * scaleX);
            int updatedHeight = (int)(myTex.height * scaleY);

            // The sprite uses its own texture from a second LoadPNG call, separate from myTex,
            // with its pivot at the bottom-left corner.
            imagePreview.sprite = Sprite.Create(LoadPNG(myPaths[0]), rec, new Vector2(0, 0));
            Debug.Log("Image set, cup index: " + cupIndex);
            imagePreview.gameObject.SetActive(true);

            imagePreview.GetComponent<RectTransform>().sizeDelta = new Vector3(updatedWidth, updatedHeight);
            imagePreview.GetComponent<RectTransform>().localPosition = new Vector2(0, 0);

            RedrawTexture(0, 0);
            // Models 11, 12 and 15 also have ResizableImage.SetTomax applied after the image is
            // placed.
            if(cupIndex == 11 || cupIndex == 12 || cupIndex == 15)
            {
                FindObjectOfType<ResizableImage>().SetTomax();
            }
            return;
        }
    }
    /// <summary>
    /// Turns this object's own transform, not mugObject, towards the mouse in the horizontal plane.
    /// The angle is the negated Atan2 of the z and x differences in degrees. The Slerp step is
    /// speedSlider.value * deltaTime, which Slerp clamps to at most 1, so a high slider value snaps
    /// to the target.
    /// </summary>
    public void RotateByMouse()
    {
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = Camera.main.transform.position.y - transform.position.y;

        Vector3 mouseInWorldCoords = Camera.main.ScreenToWorldPoint(mousePos);

        float angle = -Mathf.Atan2(transform.position.z - mouseInWorldCoords.z,
                                                this.transform.position.x - mouseInWorldCoords.x) * Mathf.Rad2Deg;

        this.transform.localRotation = Quaternion.Slerp(
            this.transform.localRotation,
            Quaternion.Euler(0, angle, 0),
                speedSlider.value * Time.deltaTime
            );
    }
    /// <summary>
    /// Toggles rotation and stops or plays the model's video to match; Stop rewinds the video
    /// rather than pausing it.
    /// </summary>
    public void ChangeRotation()
    {
        bRotate = !bRotate;
        if (!bRotate)
        {
            if (mugObject.GetComponentInChildren<VideoPlayer>() != null)
            {
                mugObject.GetComponentInChildren<VideoPlayer>().Stop();
            }
        }
        else
        {
            if (mugObject.GetComponentInChildren<VideoPlayer>() != null)
            {
                mugObject.GetComponentInChildren<VideoPlayer>().Play();
            }
        }
    }

    /// <summary>
    /// Rotates the model, swaps the play button sprite only when it differs and shows save
    /// progress. It also handles the return to the configurator that export code or Escape
    /// requests.
    /// </summary>
    void Update()
    {
        if (bRotate)
        {
            if (playButton.image.sprite != playSprite)
                playButton.image.sprite = playSprite;
        }
        else
        {
            if (playButton.image.sprite != stopSprite)
                playButton.image.sprite = stopSprite;
        }

        if (bRotate)
        {
                mugObject.transform.Rotate(new Vector3(0, speedSlider.value * Time.deltaTime, 0));
        }

        // While the splash panel is active, adText is cleared every frame.
        if (splashPanel.gameObject.activeSelf)
        {
            int second = (int)(5 - Time.realtimeSinceStartup);
            if (second <= 0)
            {
            }
           
            adText.text = string.Empty;
        }

        


        if (m_IsSaving)
        {
                progressBar.text = "Processing: " + m_Progress.ToString("0.0") + "%";
        }
        // Escape only flags the return to the configurator; a coroutine that is still running
        // keeps going.
        if (progressPanel.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        {
            switchBack = true;
            m_IsSaving = false;
        }
        if (switchBack)
        {
            progressPanel.gameObject.SetActive(false);
            optionsPanel.gameObject.SetActive(true);
            progressBar.gameObject.SetActive(false);
            // The side ad panel is shown first and hidden again just below when ads are disabled.
            sideAdPanel.gameObject.SetActive(true);
            switchBack = false;
            MoveCamera(true);

            if (!ads)
            {
                splashPanel.SetActive(false);
                mainAd.gameObject.SetActive(false);
                sideAdPanel.gameObject.SetActive(false);
                contactLink.gameObject.SetActive(false);
            }
        }
       
    }

    /// <summary>
    /// With back false, the window becomes 574 x 574, the same size passed to the GIF recorder,
    /// with a white background on both cameras and the capture camera pose. With back true, the 980
    /// x 574 window, the grey #D9D9D9 background and the configurator pose are restored.
    /// </summary>
    void MoveCamera(bool back)
    {
        if (!back)
        {
            Screen.SetResolution(574, 574, false);
            cam.GetComponent<Camera>().backgroundColor = new Color(1, 1, 1);
            cam2.backgroundColor = new Color(1, 1, 1);
            cam.gameObject.transform.position = new Vector3(-25, 85, -135);
            cam.gameObject.transform.eulerAngles = new Vector3(20f, 0, 2);
        }
        else
        {
            Screen.SetResolution(980, 574, false);
            Color color;
            ColorUtility.TryParseHtmlString("#D9D9D9FF", out color);

            cam.GetComponent<Camera>().backgroundColor = color;
            cam2.backgroundColor = color;
            cam.gameObject.transform.eulerAngles = new Vector3(15f, 0, 0);
            cam.gameObject.transform.position = new Vector3(-37, 85, -140);
        }
    }
    /// <summary>
    /// Sets up the capture layout and restarts the model's video, then waits 0.5 s before starting
    /// the MP4 capture. The capture stops once RecordTime seconds of real time have passed since
    /// timeStart, or earlier on Escape. The half-second wait counts towards that window, so
    /// RecordTime 3 captures about 2.5 s.
    /// </summary>
    IEnumerator WaitForMovieCamera()
    {
        movieRecord = true;

        progressBar.text = "Animating...";
        sideAdPanel.gameObject.SetActive(false);
        optionsPanel.SetActive(false);
        progressPanel.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(false);

        if (mugObject.GetComponentInChildren<VideoPlayer>() != null)
        {
            mugObject.GetComponentInChildren<VideoPlayer>().Stop();
            mugObject.GetComponentInChildren<VideoPlayer>().Play();
        }

        MoveCamera(false);


        float timeStart = Time.realtimeSinceStartup;

        yield return new WaitForSeconds(0.5f);
        VRCapture.VRCapture.Instance.StartCapture();
        // Start Capture
        while (Time.realtimeSinceStartup <= RecordTime + timeStart)
        {

            float percent = Time.realtimeSinceStartup - timeStart;
            percent = (percent / RecordTime) * 100f;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                break;
            }
            yield return null;
        }
        movieDirectory = new FileInfo(saveGifFile).Directory.FullName;
        VRCapture.VRCapture.Instance.StopCapture();
        switchBack = true;
        movieRecord = false;
    }

    public void OpenWebsite()
    {
        Application.OpenURL("http://www.mugstudio.example");
    }

    public void ContinueRotation()
    {
        bRotate = true;
    }
    /// <summary>
    /// Forces rotation on and asks for an output file, where a null or empty path cancels and
    /// clears movieRecord. Otherwise it passes the file name and folder to the capture library
    /// before starting the recording coroutine.
    /// </summary>
    public void StartMovieRecording()
    {
        movieRecord = true;
        bRotate = true;
        saveGifFile = StandaloneFileBrowser.SaveFilePanel("Save Folder", string.Empty, "Mug Animation", "mp4");
        if (string.IsNullOrEmpty(saveGifFile))
        {
            movieRecord = false;
            return;
        }
        string fileName = Path.GetFileNameWithoutExtension(saveGifFile);
        movieFilename = fileName;
        movieDirectory = new FileInfo(saveGifFile).Directory.FullName;
        // The folder gets a trailing Windows-style separator before it is handed to the capture
        // library.
        movieDirectory = movieDirectory + "\\";
        VRCapture.VRCommonUtils.sFileName = movieFilename;
        VRCapture.VRCommonUtils.MY_DOCUMENTS_PATH = movieDirectory;
        Debug.Log("Mp4 recording: " + movieDirectory + " " + movieFilename);

        StartCoroutine(WaitForMovieCamera());
        
    }
    
}
