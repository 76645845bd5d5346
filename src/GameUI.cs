/*
 * Drives the menu UI: it hides the pro offer and clears ads once the store is ready and pro is
 * owned, or after a pro purchase event. It also toggles music with a matching icon, shares a
 * screenshot, and shows an exit popup on Escape. Sharing without permission is deferred and
 * retried when the app regains focus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Soomla;
using Soomla.Store;

public class GameUI : MonoBehaviour
{
    [SerializeField] private GameObject proContainer;
    [SerializeField] private GameObject gameOverContainer;
    [SerializeField] private ExitPopUpUtils exitPopUtils;
    [SerializeField] private Image soundImage;
    [SerializeField] private Sprite[] soundSprites;
    [SerializeField] private ShareUtils shareImageUtils;

    /// <summary>
    /// Set when a share was requested before permission was granted; OnApplicationFocus consumes
    /// it.
    /// </summary>
    private bool doShare;
    
    void Awake()
    {
        // Disable FullScreen on big screens
        Screen.fullScreen = false;
        doShare = false;
    }

    void Start()
    {
        // Unsubscribed after the first purchase event in onMarketPurchase, or in OnDestroy.
        StoreEvents.OnMarketPurchase += onMarketPurchase;

        if (!DataManager.Instance.Initialized)
        {
            // If DataManager is not ready, the store check runs from its OnSetupComplete event;
            // otherwise it runs at once.
            DataManager.Instance.OnSetupComplete += () => { onSoomlaStoreInitialized(); };
            DataManager.Instance.Initialize();
        }
        else
        {
            onSoomlaStoreInitialized();
        }
        CheckSounds();
    }

    public void ShareScreenShot()
    {
        if (ShareUtils.CheckRequestPermission())
        {
            shareImageUtils.ScreenshotEncodeAndShare();
        }
        else
        {
            // The share is retried in OnApplicationFocus once the user returns.
            doShare = true;
        }
    }

    public void ShowLeaderboard()
    {
        LeaderBoardHandler.Instance.TryShowLeaderboard();
    }

    public void ShowAchievments()
    {
    }

    public void ToggleSound()
    {
        AudioManager.SetMusic(!AudioManager.HasMusic());
        CheckSounds();
    }

    public void RemoveAds()
    {
        OnProItemBuyClicked();
    }

    public void OnProItemBuyClicked()
    {
        StoreInventory.BuyItem(CoinsAsset.NO_ADS_LTVG.ItemId);
    }

    public void onSoomlaStoreInitialized()
    {
        PurchasableVirtualItem proItem = StoreInfo.GetPurchasableItemWithProductId("pro_package");
        MarketItem proMarketItem = ((PurchaseWithMarket)proItem.PurchaseType).MarketItem;
        if(DataManager.Instance.HasPro()) {
            IABHandler.Instance.AdScript.clearAllAds();
            proContainer.SetActive(false);
        }
    }

    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        // The handler unsubscribes on the first purchase of any item, so only that first purchase
        // can hide the pro container.
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
        
        if(pvi.ItemId.Equals("pro_package")) {
            proContainer.SetActive(false);
        }
    }

    void OnDestroy()
    {
        StoreEvents.OnMarketPurchase -= onMarketPurchase;
    }

    public void CheckSounds()
    {
        if (AudioManager.HasMusic())
        {
            // Sprite 1 shows music on and sprite 0 music off, so soundSprites needs at least two
            // entries.
            soundImage.sprite = soundSprites[1];
        }
        else
        {
            soundImage.sprite = soundSprites[0];
        }
    }

    // Quit game confirmation
    void Update()
    {
        // The exit popup appears only while the game over container is visible in the hierarchy.
        if (Input.GetKeyDown(KeyCode.Escape) && gameOverContainer.activeInHierarchy)
        {
            exitPopUtils.ShowExitPopUps();
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        Debug.Log(":::: FOCUS::" + focusStatus);
        // Only a gained focus with a pending share retries, and then only if permission was
        // granted.
        if(focusStatus && doShare) {
            doShare = false;

            if(ShareUtils.HasPermission()) {
                shareImageUtils.ScreenshotEncodeAndShare();
            }
        }
    }

}
