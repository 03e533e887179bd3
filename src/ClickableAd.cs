/*
 * Opens an ad's link when its object is clicked and reports the click to the ad API by id, logging
 * any request error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickableAd : MonoBehaviour, IPointerClickHandler
{
    public string getMeUrl;
    public int id;

    public void OnPointerClick(PointerEventData eventData)
    {
        StartCoroutine(ReportClick());
        Application.OpenURL(getMeUrl);

    }
	IEnumerator ReportClick()
	{
		// The report runs alongside opening the URL, and its result only affects the log.
		WWW www = new WWW("http://ads.example/MA4/api.php?advert_id="+id);
		yield return www;

		if (String.IsNullOrEmpty(www.error))
		{
            print("Succ");
		}
		else
		{
			Debug.Log("ERROR: " + www.error);
			yield break;
		}
	}
}
