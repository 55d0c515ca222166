/*
 * Controls which UI objects are visible. OnGameStateChanged walks the UserInterface list and shows
 * or hides each entry by comparing its DesignedState with GameEvent.CurrentGameState, and the
 * other public methods open and close single panels. Most popup panels switch PopupBackgroundImage
 * along with themselves, so each open call should be matched by its close call. Profile and
 * leaderboard open only after a PlayFabManager login and otherwise fall back to the login panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UIStateController : MonoBehaviour {

    public static UIStateController Instance;
    /// <summary>
    /// One entry set in the Inspector: PrefabItem belongs to DesignedState, IsButton makes it show
    /// at EndOfGame, and DesignedForPuase keeps it shown during Pause.
    /// </summary>
    [Serializable]
    public class UIItem
    {
        public GameObject PrefabItem;
        public GameStateID DesignedState;
        public bool IsButton;
        public bool DesignedForPuase;
    }
    public List<UIItem> UserInterface;

    // popup window
    [Header("Popup Attributes")]
    public GameObject PopUpWindow;
    public GameObject PopupBackgroundImage;
    public Text PopUpTitle;
    public Text PopUpMessage;

    // login panel
    [Header("Login Attributes")]
    public GameObject LoginPanelObject;
    public GameObject QuestionPanelObject;
    public GameObject ProfilePanel;

    // leaderboard
    [Header("Leaderboard Attributes")]
    public GameObject LeaderBoard;

    [Header("Settings Panel")]
    public GameObject SettingUpPanel;

    [Header("Help Panel")]
    public GameObject HelpPanel;

    [Header("InventoryPanel")]
    public GameObject InventoryPanel;

    [Header("News Panel")]
    public GameObject NewsPanel;
    public Text NewsPanelText;
    private string newsLink;

    [Header("Profile Panel")]
    public Text ProfileName;
    public Text ProfileScore;
    public Text ProfileVip;
    public Text ProfileJoinedDate;
    public Text ProfileRank;
    public Text profileLostGames;


    public void Awake()
    {
        Instance = this;
    }

    // check the state based on change
    public void OnGameStateChanged()
    {

        for (int i = 0; i < UserInterface.Count; i++)
        {
            // && binds tighter than ||, so an item is switched on when it belongs to the current
            // state and is hidden, or when it is a button and the state is EndOfGame, whatever its
            // DesignedState.
            if (UserInterface[i].DesignedState == GameEvent.CurrentGameState && UserInterface[i].PrefabItem.activeSelf == false || UserInterface[i].IsButton && GameEvent.CurrentGameState == GameStateID.EndOfGame)
            {

                // Items tagged Special are never switched on here, though the else branch can
                // still hide them.
                if (!UserInterface[i].PrefabItem.CompareTag("Special"))
                {
                    UserInterface[i].PrefabItem.SetActive(true);
                }

            }
            else if (UserInterface[i].DesignedState != GameEvent.CurrentGameState && UserInterface[i].PrefabItem.activeSelf == true)
            {
                //unless is the end of game
                if (UserInterface[i].IsButton && GameEvent.CurrentGameState == GameStateID.EndOfGame)
                {
                    return;
                }
                // handle exception of pause
                if (UserInterface[i].DesignedForPuase && GameEvent.CurrentGameState == GameStateID.Pause)
                {
                    // An active item meant for pause stays active when the state becomes Pause,
                    // even though its DesignedState differs.
                    UserInterface[i].PrefabItem.SetActive(true);
                }
                else
                {
                    UserInterface[i].PrefabItem.SetActive(false);
                }

            }
        }

    }

    /// <summary>
    /// Keeps the link for a later OpenNewsLink call; each new news message replaces it.
    /// </summary>
    public void FireAppNews(string message, string link)
    {
        PopupBackgroundImage.SetActive(true);
        NewsPanel.SetActive(true);
        NewsPanelText.text = message;
        newsLink = link;
    }
    public void DisableBackGroundImage()
    {
        PopupBackgroundImage.SetActive(false);
    }

    public void OpenNewsLink()
    {
        Application.OpenURL(newsLink);
    }
    public void OpenInventoryPanel()
    {
        InventoryPanel.SetActive(true);
    }

    public void CloseInventoryPanel()
    {
        InventoryPanel.SetActive(false);
    }
    public void ShowSettingUpPanel()
    {
        PopupBackgroundImage.SetActive(true);
        SettingUpPanel.SetActive(true);
    }

    public void CloseSettingUpPanel()
    {
        PopupBackgroundImage.SetActive(false);
        SettingUpPanel.SetActive(false);
        // Also hides the question panel, which OpenQuestionPanel may have shown in place of the
        // login panel.
        QuestionPanelObject.SetActive(false);
    }

    public void OpenProfilePanel()
    {
        // Without a login the profile panel is not shown; the login panel opens instead and brings
        // up the background itself.
        if (!PlayFabManager.Instance.IsLoggedIn)
        {
            OpenLoginPanel();
            return;
        }
        PopupBackgroundImage.SetActive(true);
        ProfilePanel.SetActive(true);
    }

    public void OpenHelpPanel()
    {
        HelpPanel.SetActive(true);
    }

    public void CloseHelpPanel()
    {
        HelpPanel.SetActive(false);
    }

    /// <summary>
    /// Fills the profile texts from PlayFabManager, PlayerData and InventoryController; VIP reads
    /// Yes only when the inventory holds vip_licence.
    /// </summary>
    public void SetUserInfo()
    {
        ProfileName.text = PlayFabManager.Instance.PlayerName;
        ProfileScore.text = PlayerData.getHighScore.ToString();
        ProfileJoinedDate.text = PlayFabManager.Instance.JoinDate.ToShortDateString();
        profileLostGames.text = PlayFabManager.Instance.gamesLost.ToString();
        ProfileVip.text = InventoryController.Current.HasItem("vip_licence") == true ? "Yes" :  "No";
        // A rank of zero or less shows "Over 100", so 0 gives "Over 100" and 7 gives "7".
        ProfileRank.text = PlayFabManager.Instance.PlayerRank > 0 ? PlayFabManager.Instance.PlayerRank.ToString() : "Over 100";
    }

    public void OpenLeaderBoardPanel()
    {
        if (!PlayFabManager.Instance.IsLoggedIn)
        {
            OpenLoginPanel();
            return;
        }
        PopupBackgroundImage.SetActive(true);
        LeaderBoard.SetActive(true);
    }

    public void CloseLeaderBoardPanel()
    {
        PopupBackgroundImage.SetActive(false);
        LeaderBoard.SetActive(false);
    }

    public void CloseProfilePanel()
    {
        PopupBackgroundImage.SetActive(false);
        ProfilePanel.SetActive(false);
    }

    public void OpenLoginPanel()
    {
        // Calls PreSetLoginData on the GameManager before showing the form, and hides the question
        // panel so only the login form shows.
        GameManager.CurrentManager.PreSetLoginData();

        PopupBackgroundImage.SetActive(true);
        LoginPanelObject.SetActive(true);
        QuestionPanelObject.SetActive(false);
    }

    public void CloseLoginPannels()
    {
        // Leaves QuestionPanelObject as it is; CloseSettingUpPanel is the method that hides it.
        LoginPanelObject.SetActive(false);
        PopupBackgroundImage.SetActive(false);
    }


    public void OpenQuestionPanel()
    {
        LoginPanelObject.SetActive(false);
        QuestionPanelObject.SetActive(true);
    }

    private void ClearPopUp()
    {
        PopUpTitle.text = string.Empty;
        PopUpMessage.text = string.Empty;
    }

    public void FirePopPupMessage(string title, string message)
    {
        ClearPopUp();
        PopUpTitle.text = title;
        PopUpMessage.text = message;
        PopupBackgroundImage.SetActive(true);
        PopUpWindow.SetActive(true);
    }


    public void ClosePopUp()
    {
        PopUpWindow.SetActive(false);
        PopupBackgroundImage.SetActive(false);
    }

}
