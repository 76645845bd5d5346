using System;
using Soomla.Store;
using UnityEngine;

public class DataManager : MonoBehaviour
{
    private const string TOP_SCORE_KEY = "TopScore";

    public static DataManager Instance { get; private set; }

    public int CurrentScore { get; set; }
    public PlayerData PlayerData { get; private set; }
    public bool Initialized { get; private set; }

    public event Action OnSetupComplete;

    void Awake()
    {
        Instance = this;
    }

    // Loads the player's data and starts the store; Initialized and OnSetupComplete follow once it is up.
    public void Initialize()
    {
        PlayerData = new PlayerData { TopScore = PlayerPrefs.GetInt(TOP_SCORE_KEY) };
        StoreEvents.OnSoomlaStoreInitialized += OnStoreInitialized;
        SoomlaStore.Initialize(new CoinsAsset());
    }

    void OnStoreInitialized()
    {
        StoreEvents.OnSoomlaStoreInitialized -= OnStoreInitialized;
        Initialized = true;
        OnSetupComplete?.Invoke();
    }

    // Whole seconds of the game's clock.
    public int GetCurrentTime()
    {
        return (int)Time.realtimeSinceStartup;
    }

    public bool HasPro()
    {
        return StoreInventory.GetItemBalance(CoinsAsset.NO_ADS_LTVG.ItemId) > 0;
    }

    // Keeps the score as the top score when it beats it.
    public void CompleteLevel()
    {
        if (CurrentScore > PlayerData.TopScore)
        {
            PlayerData.TopScore = CurrentScore;
            PlayerPrefs.SetInt(TOP_SCORE_KEY, CurrentScore);
            PlayerPrefs.Save();
        }
    }
}
