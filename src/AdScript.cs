using UnityEngine.Advertisements;

public class AdScript
{
    private const string INTERSTITIAL_PLACEMENT = "interstitial";

    private bool adsCleared;

    // Loads an interstitial when none is ready.
    public void LoadInterstitial()
    {
        if (!adsCleared && !Advertisement.IsReady(INTERSTITIAL_PLACEMENT))
        {
            Advertisement.Load(INTERSTITIAL_PLACEMENT);
        }
    }

    public void ShowInterstitial()
    {
        if (!adsCleared && Advertisement.IsReady(INTERSTITIAL_PLACEMENT))
        {
            Advertisement.Show(INTERSTITIAL_PLACEMENT);
        }
    }

    // No ad loads or shows after this.
    public void clearAllAds()
    {
        adsCleared = true;
    }
}
