/*
 * Checks the start-up advertising against the folder that stands in for the servers: which ads and
 * addresses are chosen for each language, how a version mismatch opens the what's-new panel, what
 * a click prints, and that start-up goes on when nothing can be downloaded. Each test builds its
 * scene and runs a fraction of a second of frames so that downloads and coroutines can finish. It
 * then reads fields of the Manager and AdsInformation, or the shared output.
 */
using UnityEngine;
using Xunit;

public class AdsTests
{
    /// <summary>
    /// Pairs an ad's id with its address, read from the ClickableAd on the same object as the
    /// image, so that one Equal or Contains checks both at once.
    /// </summary>
    static (int, string) Ad(UnityEngine.UI.RawImage image)
    {
        ClickableAd ad = image.GetComponent<ClickableAd>();
        return (ad.id, ad.getMeUrl);
    }

    [Fact]
    public void StartUpShowsEnglishAdsFromTheServer()
    {
        Manager manager = Scene.NewUser();
        Scene.Run(0.5f);
        Assert.Equal(1, manager.sideAd.texture.width);
        Assert.Equal(1, manager.mainAd.texture.width);
        // The side ad may be either of the two English entries, so both pairs are accepted.
        Assert.Contains(Ad(manager.sideAd), new[] { (1, "https://shop.example/en/side-1"), (2, "https://shop.example/en/side-2") });
        Assert.Equal((3, "https://shop.example/en/splash"), Ad(manager.mainAd));
        Assert.Equal("https://shop.example/en/main-A", manager.addsInfo.mainAdUrlA);
        Assert.NotNull(manager.logoImage.sprite);
        Assert.False(manager.diffVersionPanel.activeSelf);
    }

    [Fact]
    public void GermanPicksGermanAds()
    {
        Scene.NewUser().ChangeLanguage(1);
        Manager manager = Scene.Start(Scene.Web);
        Scene.Run(0.5f);
        Assert.Equal((4, "https://shop.example/de/side"), Ad(manager.sideAd));
        Assert.Equal((5, "https://shop.example/de/splash"), Ad(manager.mainAd));
        Assert.Equal("https://shop.example/de/main-A", manager.addsInfo.mainAdUrlA);
        // Without a German side ad on the server, the side ad is the one of ads_de.json.
        AdsInformation.Instance.ac1.ADS_APP.RemoveAll(ad => ad.aid == 4);
        // Removing entry 4 from the list that was already downloaded and loading again shows how
        // the choice falls back when the language has no side ad.
        manager.LoadTextureAds();
        Scene.Run(0.2f);
        Assert.Equal((0, "https://shop.example/de/side-1"), Ad(manager.sideAd));
        Assert.Equal((5, "https://shop.example/de/splash"), Ad(manager.mainAd));
    }

    [Fact]
    public void AnotherServerVersionOpensWhatsNew()
    {
        Manager manager = Scene.NewUser();
        manager.versionName = "13";
        Scene.Run(0.5f);
        Assert.True(manager.diffVersionPanel.activeSelf);
        Assert.Equal("Version 14 is out: new mug models.", AdsInformation.Instance.whatsnew.text);
    }

    [Fact]
    public void ClickOnAnAdReportsItsIdAndOpensItsAddress()
    {
        Scene.NewUser();
        Scene.Run(0.5f);
        Program.Execute("click SplashAd");
        Scene.Run(0.1f);
        // Both lines are matched as one string, which also fixes their order: "Succ" must come on
        // the line right after the address.
        Assert.Contains("OpenURL: https://shop.example/en/splash\nSucc\n", Scene.Output.ToString());
    }

    [Fact]
    public void BuyMugButtonOpensTheEntryOfTheModelAndHidesWithoutOne()
    {
        Manager manager = Scene.NewUser();
        Scene.Run(0.3f);
        GameObject buyMug = BuyManager.Instance.buymug.gameObject;
        Assert.NotNull(BuyManager.Instance.buyMugSprite.sprite);
        Program.Execute("click BuyMug");
        Assert.Contains("OpenURL: https://shop.example/en/mug-1\n", Scene.Output.ToString());
        // The expected addresses number the entries from one: model 0 opens mug-1 and model 3
        // opens mug-4. Model 1 has no entry, so its button is hidden.
        manager.ChangeCup(1);
        Assert.False(buyMug.activeSelf);
        manager.ChangeCup(3);
        Scene.Run(0.1f);
        Program.Execute("click BuyMug");
        Assert.Contains("OpenURL: https://shop.example/en/mug-4\n", Scene.Output.ToString());
    }

    [Fact]
    public void WithoutTheServersStartUpLogsTheErrorsAndGoesOn()
    {
        Manager manager = Scene.NewUser("");
        Scene.Run(0.3f);
        Assert.Contains("ERROR: Cannot resolve destination host", Scene.Output.ToString());
        Assert.False(BuyManager.Instance.buymug.gameObject.activeSelf);
        // Changing the mug and showing the options panel must still work even though every
        // download failed.
        manager.ChangeCup(2);
        Assert.Same(manager.allcup[2], manager.mugObject);
        Assert.True(manager.optionsPanel.activeSelf);
    }
}
