/*
 * Keeps one AdScript, made in Awake, behind a static Instance so other code can reach the ads
 * through it.
 */
using UnityEngine;

public class IABHandler : MonoBehaviour
{
    public static IABHandler Instance { get; private set; }

    public AdScript AdScript { get; private set; }

    void Awake()
    {
        Instance = this;
        AdScript = new AdScript();
    }

    public void CheckLoadInterstetial()
    {
        AdScript.LoadInterstitial();
    }
}
