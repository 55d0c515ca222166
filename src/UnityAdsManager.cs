/*
 * Shows Unity Ads videos and uses them to unlock game modes. PlayAdOrPlayMode starts a mode at
 * once when the item is owned or already unlocked; otherwise it waits for a ready ad, shows it,
 * adds the id to enabledIds and enables that item's play button. basic_mode is unlocked in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using System.Collections.Generic;
using UnityEngine.UI;




public class UnityAdsManager : MonoBehaviour
{

    public static UnityAdsManager Instance;

    public GameObject adsWindow;

    public Text adsText;

    public GameObject background;

    public bool HasWatched { get; private set; }

    /// <summary>
    /// Ids unlocked by ads while this object lives; AddID keeps them free of duplicates.
    /// </summary>
    private List<string> enabledIds;

    private void Awake()
    {
        Instance = this;
        enabledIds = new List<string>();
    }

    private void Start()
    {
        InitializeUnityAds();
        AddID("basic_mode");
    }

    void AddID(string id)
    {
        if (!enabledIds.Contains(id))
            enabledIds.Add(id);
    }


    public void InitializeUnityAds()
    {
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
    }

    public void ShowVideoAd()
    {
        StartCoroutine(ShowAd());
    }

    IEnumerator ShowAd()
    {
        // Polls once per frame until an ad is ready; HasWatched is set as soon as Show is called,
        // not when playback ends.
        while (!Advertisement.IsReady())
        {
            yield return null;
        }
        Advertisement.Show();
        HasWatched = true;
    }

    IEnumerator ShowAdForMode(string item)
    {
        while (!Advertisement.IsReady())
        {
            yield return null;
        }
        Advertisement.Show();
        AddID(item);
        InventoryController.Current.currentShopItem[item].PlayButton.interactable = true;
    }

    public void PlayAdOrPlayMode(string item_id)
    {
        if (InventoryController.Current.HasItem(item_id) || enabledIds.Contains(item_id))
        {
            GameLevel mode = InventoryController.Current.currentShopItem[item_id].Mode;
            GameManager.CurrentManager.SetGameLevel(mode);
            GameManager.CurrentManager.CreateAllForms();
            GameManager.CurrentManager.StartGame();
        }
        else
        {
            StartCoroutine(ShowAdForMode(item_id));
        }
    }
}
