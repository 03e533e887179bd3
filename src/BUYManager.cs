/*
 * Downloads a list of buy-button entries, picks the one for the current language and cup, and
 * shows its image as a clickable button. MugInformation parses the list into bm1 and calls
 * ImageDownload. That method starts LoadBuyButton for the match, or hides the button when there is
 * no match; a failed list request also hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public class BuyMug
{
    public int id;
    public int index;
    public string language;
    public string start_date;
    public string end_date;
    public string Url;
    public string Img;
}

[Serializable]
public class BuyMug1
{
    public List<BuyMug> ADS_APP;
}

public class BuyManager : MonoBehaviour
{
    public static BuyManager Instance;


    public BuyMug1 bm1;
    string mugInfo;
    public Image buyMugSprite;
    public Button buymug;
    public Manager mg;

    public enum lang
    {
        en=0,
        de
    }


    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        StartCoroutine(MugInformation());
    }

    IEnumerator MugInformation()
    {
        WWW www = new WWW("http://ads.example/MA4/api.php?btn_list");
        yield return www;

        if (String.IsNullOrEmpty(www.error))
        {
            mugInfo = www.text;
            bm1 = JsonUtility.FromJson<BuyMug1>(mugInfo);
           
            ImageDownload();
        }
        else
        {
            buyMugSprite.gameObject.SetActive(false);
            Debug.Log("ERROR: " + www.error);
            yield break;
        }
    }

    public void ImageDownload()
    {
        BuyMug mug;
        // The language comes from the saved "lang" preference, which defaults to 0 (English).
        // Entries use a one-based index, so cupIndex 0 matches index 1, and Find returns the first
        // match or null.
        if (PlayerPrefs.GetInt("lang", 0) == (int)lang.de)
        {
            mug = bm1.ADS_APP.Find(x => x.language == "German" && x.index == mg.cupIndex+1);
        }
        else
        {
            mug = bm1.ADS_APP.Find(x => x.language == "English" && x.index == mg.cupIndex+1);
        }
        if(mug!=null)
        {
            buyMugSprite.gameObject.SetActive(true);
            StartCoroutine(LoadBuyButton(mug.Img,mug.Url)); 
        }
        else
        {
            buyMugSprite.gameObject.SetActive(false);
        }
    }

    IEnumerator LoadBuyButton(string imageUrl, string clickUrl)
    {
        WWW www = new WWW(imageUrl);
        // Polls once per frame until the image download finishes. On error, the button keeps its
        // previous sprite and listener.
        while (!www.isDone)
            yield return null;

        if (www.error == null)
        {
            // The sprite spans the whole texture with a centered pivot. Old listeners are removed
            // first, so repeated calls leave one handler that opens the latest URL.
            Sprite sprite = Sprite.Create(www.texture, new Rect(0f, 0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            buyMugSprite.sprite = sprite;
            buymug.onClick.RemoveAllListeners();
            buymug.onClick.AddListener(() =>
            {
                Application.OpenURL(clickUrl);
            });
        }
    }
}
