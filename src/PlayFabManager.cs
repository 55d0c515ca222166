/*
 * Drives a PlayFab sign-in and profile setup as a chain of asynchronous requests. A successful
 * login calls SetUpPlayer(1). Each later step's success callback calls SetUpPlayer with the next
 * number, so account info, user data, rank, inventory and then news are fetched in that order
 * while a status text and slider show the stage. The results (name, join date, lost count, rank)
 * are kept in properties that other classes read, and the manager publishes itself through the
 * static Instance set in Awake. Most failure callbacks close the setting-up panel and show a
 * popup, which ends the chain at that step.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayFabManager : MonoBehaviour {

	/// <summary>
	/// Set only by the login success callback and sent by GetPlayerInfo and GetCurrentUserData, so
	/// those requests must run after login succeeds.
	/// </summary>
	string playfabID;
	/// <summary>
	/// Assigned in Awake. PlayerData.SetNewScore reads Instance.IsLoggedIn, so Instance must be set
	/// before scores are saved.
	/// </summary>
	public static PlayFabManager Instance;
	/// <summary>
	/// Becomes true only in the login success callback, and PlayerData uses it to choose between
	/// the offline and logged-in high-score keys.
	/// </summary>
	public bool IsLoggedIn;
	/// <summary>
	/// Holds the username given at login and is passed to GetPlayerInfo in step 1.
	/// </summary>
	string MyID;

	public string PlayerName { get; private set; }
	public int PlayerRank { get; private set; }
	public DateTime JoinDate { get; private set; }
	public int gamesLost { get; private set; }
	public int OnlineLobbyUsers { get; private set; }

	/// <summary>
	/// Indexed by the zero-based leaderboard position in GetLeaderBoard, so the entry at position 0
	/// fills element 0, position 1 fills element 1, and so on.
	/// </summary>
	public List<LeaderBoardUser> leaderBoardUser;

	/// <summary>
	/// sut shows the current setup stage text and sus shows the stage number 1 to 4; case 5 of
	/// SetUpPlayer updates neither.
	/// </summary>
	public Text sut;
    public Slider sus;

	[HideInInspector]
	public Transform inventoryAttachPoint;
    [HideInInspector]
    public GameObject _inventoryItem;

	private Dictionary<string, GameObject> lobbyList;

	void Awake()
	{
		gamesLost = 0;
		// The title id is set here, before any request is made, because the login and register
		// requests copy it from PlayFabSettings.
		PlayFabSettings.TitleId = "YOUR_TITLE_ID";
		Instance = this;
	}
	#region VERIFICATION
	/// <summary>
	/// Logs in with username and password. Success records the id and username and starts setup
	/// step 1; failures are sorted by error code below.
	/// </summary>
	public void LoginOrRegisterPlayer(string username, string password)
	{
		var request = new LoginWithPlayFabRequest 
		{
			TitleId = PlayFabSettings.TitleId,
			Password = password,
			Username = username
		};

		PlayFabClientAPI.LoginWithPlayFab (request, (result) => {
				playfabID = result.PlayFabId;
                IsLoggedIn = true;
				MyID = username;
                SetUpPlayer(1);
			},
			error => {
				// An unknown account opens the question panel instead of an error popup. A banned
				// account and every other error each get their own popup.
				if(error.Error == PlayFabErrorCode.AccountNotFound)
				{
					UIStateController.Instance.OpenQuestionPanel();

				}
                else if (error.Error == PlayFabErrorCode.AccountBanned)
                {
                    UIStateController.Instance.FirePopPupMessage("Hell No!", "Your accout has been banned from our services. You can still play offline.");
                }
				else
				{
					UIStateController.Instance.FirePopPupMessage("Login Error!", "Username could be taken or: " + error.ErrorMessage);
				}
			});
        }

    /// <summary>
    /// Reads the NewsMessage, NewsID and NewsLink title data and shows the news only when its id
    /// differs from the last id stored as watched.
    /// </summary>
    public void GetAppNews()
    {
        List<string> Datakeys = new List<string>();
        Datakeys.Add("NewsMessage");
        Datakeys.Add("NewsID");
        Datakeys.Add("NewsLink");
        GetTitleDataRequest request = new GetTitleDataRequest();
        request.Keys = Datakeys;
        PlayFabClientAPI.GetTitleData(request, result =>
        {
            string title;
            // A missing key leaves its string null rather than throwing, and that null is passed
            // on to the news check and display.
            result.Data.TryGetValue("NewsMessage", out title);

            string id;
            result.Data.TryGetValue("NewsID", out id);

            string link;
            result.Data.TryGetValue("NewsLink", out link);

            // Example: the stored id is "0" and the server returns "3", so the news is shown and
            // "3" is stored. A later call that gets "3" again shows nothing.
            bool hasAlreadyWatched = PlayerData.HasAlreadyWatchedNews(id);

            if(!hasAlreadyWatched)
            {
                UIStateController.Instance.FireAppNews(title, link);
                PlayerData.SetWatchedNewsID(id);
            }

        }, error => {
            UIStateController.Instance.FirePopPupMessage("Ops!", "There was a problem getting the Daily News. Please report this to the admins!");
        });
    }

	/// <summary>
	/// Registers with a username only, since an email isn't required. Success hands off to
	/// GameManager.CurrentManager.CallLogin; failure closes the setup and login panels and shows
	/// the reason.
	/// </summary>
	public void RegisterPlayer(string userName, string passWord)
	{
		var request = new RegisterPlayFabUserRequest
		{
			TitleId = PlayFabSettings.TitleId,
			RequireBothUsernameAndEmail = false,
			Password = passWord,
            Username = userName
        };

		PlayFabClientAPI.RegisterPlayFabUser(request, (result) => { 
      GameManager.CurrentManager.CallLogin();

		},(error) => { UIStateController.Instance.CloseSettingUpPanel(); UIStateController.Instance.CloseLoginPannels(); 
			UIStateController.Instance.FirePopPupMessage("Error!", "Couldn't register because: " + error.ErrorMessage); 
			Debug.Log("Info: " + userName);
		});
    }
	#endregion
    void GetPlayerInfo(string user)
	{
		// Step 1 request; its callbacks continue at step 2 or end the chain with an error popup.
		PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest{PlayFabId = playfabID, Username = user}, OnGetAccountInformation, OnGetAccountInformationError);
	}

    /// <summary>
    /// Stores the account username and creation date. GetMyRank later finds the player's own
    /// leaderboard entry by matching this PlayerName.
    /// </summary>
    void OnGetAccountInformation(GetAccountInfoResult result) {
        PlayerName = result.AccountInfo.Username;
        JoinDate = result.AccountInfo.Created;
        SetUpPlayer(2);
    }

    void OnGetAccountInformationError(PlayFabError error) {
        UIStateController.Instance.CloseSettingUpPanel();
        UIStateController.Instance.FirePopPupMessage("Error!", "Couldn't get account data! Try again.");
    }

    /// <summary>
    /// Writes the lost count as a string under the "Lost" key, the same key GetCurrentUserData
    /// parses back into gamesLost.
    /// </summary>
    public void SetNewUserData(string lost) {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest {
            Data = new Dictionary<string, string> 
            {
                {"Lost", lost}
            }
        }, result => {
            Debug.Log("Data has been set!");
        }, error => {
            Debug.Log("Error while setting user data: " + error.ErrorMessage);
        });
    }

	/// <summary>
	/// Uploads PlayerData.getHighScore, the logged-in high score, as the HScore statistic that
	/// GetLeaderBoard and GetMyRank read.
	/// </summary>
	public void SetUserStatistics () {
		PlayFabClientAPI.UpdatePlayerStatistics (new UpdatePlayerStatisticsRequest
			{
				Statistics = new List<StatisticUpdate>
				{
					new StatisticUpdate{StatisticName = "HScore", Value = PlayerData.getHighScore},
				}
			}, result => { Debug.Log("Player Statistics updated!");
			},
			error => { Debug.LogError("Error while updating player statistics: " + error.ErrorMessage); });
	}
    
    /// <summary>
    /// Sends the store receipt JSON and its signature for server validation;
    /// PurchaseController.ProcessPurchase calls it on Android.
    /// </summary>
    public void ValidateUserPurchase(string receipt, string signature) {
        PlayFabClientAPI.ValidateGooglePlayPurchase(new ValidateGooglePlayPurchaseRequest {
            ReceiptJson = receipt,
            Signature = signature
        }, result => { 
            UIStateController.Instance.FirePopPupMessage("Yay!", "Thanks for the purchase! Please restart your app.");
        }, error => {
            UIStateController.Instance.FirePopPupMessage("Validation Error", "Info: " + error.ErrorMessage);
        });
    }
  	/// <summary>
  	/// Step 4. For each non-null item it builds an InventoryItem, registers it with
  	/// InventoryController and adds a UI row under inventoryAttachPoint.
  	/// </summary>
  	void GetPlayerInventory() {
  		GetUserInventoryRequest request = new GetUserInventoryRequest();
  		PlayFabClientAPI.GetUserInventory(request, result => {

  			int index = 0;
  			foreach(var item in result.Inventory) {
  				if(item != null) {
					InventoryItem invetoryItem = new InventoryItem(item.ItemId, item.DisplayName, item.PurchaseDate);
					InventoryController.Current.AddItemToInventory(invetoryItem);
					GameObject attach = Instantiate(_inventoryItem, Vector3.zero, Quaternion.identity);
  					attach.transform.SetParent(inventoryAttachPoint, false);
  					// The icon comes from the shop entry that has the same item id; without such
  					// an entry the row gets a null icon.
  					attach.GetComponent<InventoryData>().SetInventoryData(invetoryItem.Name, invetoryItem.PurchasedTime, InventoryController.Current.currentShopItem.TryGetValue(item.ItemId, out ShopItem shopItem) ? shopItem.Icon : null);
  				    RectTransform rectTransform = attach.GetComponent<RectTransform>();
					// Rows stack downward 83 units apart from y = 258: index 0 gives 258, 1 gives
					// 175, 2 gives 92. Only non-null items advance the index.
					rectTransform.anchoredPosition = new Vector2(-7, 258 - (index * 83));
  				    index++;
  				}
  			}
			// The shop is refreshed only after every owned item has been registered, and then
			// setup moves to its last step.
			InventoryController.Current.UpdateShop();
			SetUpPlayer(5);
  		}, error => { UIStateController.Instance.CloseSettingUpPanel(); UIStateController.Instance.FirePopPupMessage("Error!", "Couldn't get player Inventory! Try again.");});
  	}

    /// <summary>
    /// Step 2. If there is no "Lost" entry, gamesLost keeps its earlier value, which is 0 from
    /// Awake on first use.
    /// </summary>
    void GetCurrentUserData ()
    {
        var request = new GetUserDataRequest();
        request.PlayFabId = playfabID;
        PlayFabClientAPI.GetUserData(request, result => {
            foreach (var userData in result.Data)
            {
                if (userData.Key == "Lost")
                {
                    // int.Parse throws on a value that isn't an integer, and then the
                    // SetUpPlayer(3) call below is not reached.
                    gamesLost = int.Parse(userData.Value.Value);
                }
            }
            SetUpPlayer(3);
        }, (fail) => { UIStateController.Instance.CloseSettingUpPanel(); UIStateController.Instance.FirePopPupMessage("Error!", "Couldn't get player data! Try again.");});
    }

    /// <summary>
    /// Writes each returned HScore entry's display name and score into the leaderboard row at that
    /// entry's position.
    /// </summary>
    public void GetLeaderBoard()
    {
        var request = new GetLeaderboardRequest();
        request.StatisticName = "HScore";
        PlayFabClientAPI.GetLeaderboard(request, result => {
            foreach (var entry in result.Leaderboard)
            {
                leaderBoardUser[entry.Position].Name.text = entry.DisplayName;
                leaderBoardUser[entry.Position].Score.text = entry.StatValue.ToString();
            }
        }, error => { UIStateController.Instance.CloseSettingUpPanel(); UIStateController.Instance.FirePopPupMessage("Error!", "Couldn't get rank data! Try again.");});
    }

    /// <summary>
    /// Looks for the entry whose display name equals PlayerName and converts its zero-based
    /// position to a rank: position 0 is rank 1.
    /// </summary>
    public void GetMyRank()
    {
        var request = new GetLeaderboardRequest();
        request.StatisticName = "HScore";
        PlayFabClientAPI.GetLeaderboard(request, result =>
        {
            foreach (var entry in result.Leaderboard)
            {
                if (entry.DisplayName == PlayerName)
                {
                    PlayerRank = entry.Position + 1;
                    UIStateController.Instance.SetUserInfo();
                    break;
                }
            }
            // This runs whether or not a match was found; with no match, PlayerRank keeps its
            // previous value and setup still moves on.
            SetUpPlayer(4);
        }, error => { UIStateController.Instance.CloseSettingUpPanel(); UIStateController.Instance.FirePopPupMessage("Error!", "Couldn't get rank data! Try again.");});
    }

	/// <summary>
	/// Setup state machine keyed by step number; each request's success callback calls back in with
	/// the next id, and any id outside 1 to 5 does nothing.
	/// </summary>
	public void SetUpPlayer(int id)
	{
		switch(id)
		{
			case 1:	sut.text = "Getting Account Data...";
                    sus.value = 1;
					UIStateController.Instance.CloseLoginPannels();
					UIStateController.Instance.ShowSettingUpPanel();
					GetPlayerInfo(MyID);
					break;

			case 2:	sut.text = "Getting Player Data...";
                    sus.value = 2;
					GetCurrentUserData();
					break;

			case 3: sut.text = "Getting Ranking Data...";
                    sus.value = 3;
					// Both leaderboard requests start at once, but only GetMyRank's callback
					// advances to step 4, so the row-filling request doesn't hold up setup.
					GetLeaderBoard();
					GetMyRank();
                    break;
            case 4: sut.text = "Getting Inventory...";
                    sus.value = 4;

                    GetPlayerInventory();
                    break;
			// The last step closes the progress panel, refreshes the shown user info and then
			// checks for news.
			case 5:
					UIStateController.Instance.CloseSettingUpPanel();
					UIStateController.Instance.SetUserInfo();
					GetAppNews();
					break;
		}

	}

}

/// <summary>
/// Serializable so that each name and score Text pair can be assigned in the Inspector.
/// </summary>
[System.Serializable]
public class LeaderBoardUser {
	public Text Name;
	public Text Score;
}
