/*
 * Fetches version info and an ad list from a remote API as JSON, then serves filtered ads to other
 * scripts. Start runs Version, which fills vd1 and only then starts the GetAds coroutine, because
 * that coroutine reads vd1. Once ac1 is filled, GetAds asks Manager to load the ad textures and,
 * if the versions differ, also shows the release notes panel. The GetAds overload that takes a
 * type and a language picks one matching entry from ac1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class AddsInfo {

    public string appversion;
    public string mainAdA;
    public string mainAdUrlA;
    public string mainAdB;
    public string mainAdUrlB;
    public string mainAdC;
    public string mainAdUrlC;
    public string sideAd1;
    public string sideAdUrl1;
    public string sideAd2;
    public string sideAdUrl2;
    public string sideAd3;
    public string sideAdUrl3;
    public string sideAd4;
    public string sideAdUrl4;
    public string sideAd5;
    public string sideAdUrl5;
    public string latestVersion;
}

/// <summary>
/// JsonUtility fills fields by matching names, so each field must keep the spelling of its JSON
/// key.
/// </summary>
[Serializable]
public class AdsCell
{
    public int aid;
    public string ad_type;
    public string ad_lang;
    public string start_date;
    public string end_date;
    public string ad_url;
    public string ad_image;
}

[Serializable]
public class AdsCell1
{
    /// <summary>
    /// JsonUtility needs an object at the root, so the array sits in this field, whose name must
    /// match the response key.
    /// </summary>
    public List<AdsCell> ADS_APP;
}
[Serializable]
public class VertionData
{
    public string app_version;
    public string app_description;
}

[Serializable]
public class VertionData1
{
    public List<VertionData> ADS_APP;
}

public class AdsInformation : MonoBehaviour
{
    public static AdsInformation Instance;


    public AdsCell1 ac1;
    public VertionData1 vd1;
    string adInfo;
    public Manager mg;
    public float version;

    public Text whatsnew;

    public enum adType
    {
        Splash=0,
        Side
    }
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
        StartCoroutine(Version());
    }

    IEnumerator GetAds()
    {
        WWW www = new WWW("http://ads.example/MA4/api.php?advert_list");
        yield return www;

        if (String.IsNullOrEmpty(www.error))
        {
            adInfo = www.text;
            ac1 = JsonUtility.FromJson<AdsCell1>(adInfo);

            // Only the first entry of the version list is compared with the running app's version.
            if (vd1.ADS_APP[0].app_version == Manager.myInstance.versionName)
            {
                mg.LoadTextureAds();
            }
            else
            {
                // A different version still loads the ads, and also puts the release notes into
                // whatsnew and shows the mismatch panel.
                mg.LoadTextureAds();
                whatsnew.text = vd1.ADS_APP[0].app_description;
                Manager.myInstance.diffVersionPanel.SetActive(true);
            }
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
            yield break;
        }
    }


    IEnumerator Version()
    {
        WWW www = new WWW("http://ads.example/MA4/api.php");
        // Wait for the download to complete
        yield return www;

        if (String.IsNullOrEmpty(www.error))
        {
            string data = www.text;

            vd1 = JsonUtility.FromJson<VertionData1>(data);

            StartCoroutine(GetAds());
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
            yield break;
        }
    }



    /// <summary>
    /// Filters ac1 on the ad_type and ad_lang strings. Any language other than de falls back to
    /// English, and any type other than Side falls back to splash ads. It reads ac1, so it is meant
    /// for use after the ad list has arrived.
    /// </summary>
    public AdsCell GetAds(adType type, lang language)
    {
        AdsCell1 ads = new AdsCell1();
        if (type == adType.Side)
        {
            if (language == lang.de)
            {
                ads.ADS_APP = ac1.ADS_APP.FindAll(x => x.ad_lang == "German" && x.ad_type == "Side ad");
            }
            else
            {
                ads.ADS_APP = ac1.ADS_APP.FindAll(x => x.ad_lang == "English" && x.ad_type == "Side ad");
            }
        }
        else
        {
            if (language == lang.de)
            {
                ads.ADS_APP = ac1.ADS_APP.FindAll(x => x.ad_lang == "German" && x.ad_type == "Splash ad");
            }
            else
            {
                ads.ADS_APP = ac1.ADS_APP.FindAll(x => x.ad_lang == "English" && x.ad_type == "Splash ad");
            }


        }
        int count = ads.ADS_APP.Count;

        // Random.Range with int bounds excludes the maximum, so 3 matches give index 0, 1 or 2. A
        // single match is returned directly, and no match gives null.
        if (count > 1)
        {
            return ads.ADS_APP[UnityEngine.Random.Range(0, count)];
        }
        else
        {
            return count == 1 ? ads.ADS_APP[0] : null;
        }

    }

}
