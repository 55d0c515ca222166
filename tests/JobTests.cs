/*
 * Checks the game's jobs with one test each, then three rules that span several jobs: high scores,
 * login errors and adverts. Each test gets a fresh Linux start from GameTest, and it may restart
 * on another platform with Start, which also empties Printed. Each scenario is a list of command
 * strings passed to Do: clicks on a script's method with arguments, taps, waits in seconds, hit,
 * hide and show on named objects, typing, toggles and done. The assertions then read objects by
 * path, the game state, PlayerPrefs, the purchasing and PlayFab state, and the console output.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// One test a job of shared/jobs.md, numbered as there, then the rules that the jobs rest on.
public class JobTests : GameTest
{
    [Fact]
    public void J01_StartShowsTheMenu_AndDesktopSetsTheResolution()
    {
        Assert.Equal(GameStateID.Menu, State);
        Assert.True(On("MenuItems"));
        Assert.False(On("PlayingItems"));
        Assert.False(On("SpecialOffer"));
        Assert.Equal(0, Screen.width);
        // Start sets the screen back to 0 by 0 before Program.Start runs, so the 400 by 700 read
        // next can only come from the desktop start.
        Start(RuntimePlatform.WindowsPlayer);
        Assert.Equal((400, 700), (Screen.width, Screen.height));
    }

    [Fact]
    public void J02_OpenGameModes()
    {
        Do("click GameManager.OpenGameModes");
        Assert.Equal(GameStateID.GameModes, State);
        Assert.True(On("GameModesItems"));
        Assert.False(On("MenuItems"));
    }

    [Fact]
    public void J03_BasicRoundWaits_ThenTheTapStartsIt()
    {
        Do("click UnityAdsManager.PlayAdOrPlayMode basic_mode");
        Assert.Equal(GameStateID.Waiting, State);
        // Before the tap, the waiting state shows the tap icon, the miss counter reads 0 of 2 and
        // the fourth form is not active.
        Assert.False(On("Form4(Clone)"));
        Assert.True(On("TabIcon"));
        Assert.Equal(("0/2", "0"), (Text("Wasted"), Text("PlayingItems/Score")));
        Do("tap");
        Assert.Equal(GameStateID.Playing, State);
        Assert.False(On("TabIcon"));
    }

    [Fact]
    public void J03_AfterARoundOver_TheNextRoundsTapHidesTheIcon_AndMissesCount()
    {
        Round();
        // A hit on Form1 ends the first round, the 3 s wait reaches the end of game (J10 shows 2.6
        // s is enough) and Menu leaves it; the next Round's tap must still hide the icon and count
        // a miss.
        Do("hit Player Form1(Clone)", "wait 3", "click GameManager.Menu");
        Round();
        Assert.False(On("TabIcon"));
        Do("hit Ground Form1(Clone)");
        Assert.Equal("1/2", Text("Wasted"));
    }

    [Fact]
    public void J04_FormsSpawnAtAllowedSpots_NoneWhilePaused_NoneWhenAllAreActive()
    {
        Round();
        Assert.All(Enumerable.Range(1, 4), i => Assert.True(On($"Form{i}(Clone)")));
        foreach (FXController form in Enumerable.Range(1, 4).Select(i => Get<FXController>($"Form{i}(Clone)")))
        {
            // The row is chosen by spawnID: a form with spawnID 1 may stand only at SpawnPoints[1]
            // or [2], one with spawnID 4 only at [0]; the match is made on the local x.
            int[] allowed = new[] { new[] { 3 }, new[] { 1, 2 }, new[] { 0, 1, 2 }, new[] { 0, 1, 2 }, new[] { 0 } }[form.spawnID];
            Assert.Contains(allowed, i => form.SpawnPoints[i].transform.localPosition.x == form.Point.transform.localPosition.x);
        }
        // Form2 is missed 2 s into the round and must not come back during 2 s of pause; once play
        // resumes, 1.6 s is enough for it to respawn.
        Do("wait 2", "hit Ground Form2(Clone)", "click GameManager.PauseGame", "wait 2");
        Assert.False(On("Form2(Clone)"));
        Do("click GameManager.PauseGame", "wait 1.6");
        Assert.True(On("Form2(Clone)"));
    }

    [Fact]
    public void J05_TapHopsTheCube_WithItsSound_AndTurnsIt()
    {
        // The first tap starts the round; after the second, the cube moves straight up at 6, has
        // turned, and the Hop sound has been printed.
        Do("click UnityAdsManager.PlayAdOrPlayMode basic_mode", "tap", "tap");
        var cube = Get<Rigidbody2D>("Player");
        Assert.Equal((0f, 6f), (cube.velocity.x, cube.velocity.y));
        Assert.NotEqual(0f, cube.rotation);
        Assert.Contains("sound Hop", Printed);
    }

    [Fact]
    public void J06_CatchingAPoint_Scores()
    {
        Round();
        // Catching Form1's Point raises the score to 1, hides that Point, plays the Score sound
        // and the point effect, and shakes the camera.
        Do("hit Player Form1(Clone)/Point");
        Assert.Equal("1", Text("PlayingItems/Score"));
        Assert.False(On("Form1(Clone)/Point"));
        Assert.Contains("sound Score", Printed);
        Assert.True(Get<ParticleSystem>("PointFX").isPlaying && Shaken);
    }

    [Fact]
    public void J07_Misses_AreCountedUntilTheThirdEndsTheRound()
    {
        Round();
        // Form1 is first moved to y -5, so the later check that a miss puts it back at y 6 can't
        // pass by chance.
        Get<Transform>("Form1(Clone)").position = new Vector3(0, -5, 0);
        Do("hit Ground Form1(Clone)");
        Assert.Equal("1/2", Text("Wasted"));
        Assert.False(On("Form1(Clone)"));
        Assert.Equal(6f, Get<Transform>("Form1(Clone)").position.y);
        // A Ground hit on a form whose Point was caught hides the form but leaves the count at 1
        // of 2.
        Do("hit Player Form2(Clone)/Point", "hit Ground Form2(Clone)");
        Assert.Equal("1/2", Text("Wasted"));
        Assert.False(On("Form2(Clone)"));
        Do("hit Ground Form3(Clone)");
        Assert.Equal("2/2", Text("Wasted"));
        // This is the third counted miss (Form1, Form3, Form4), and it ends the round by hiding
        // the Player.
        Do("hit Ground Form4(Clone)");
        Assert.False(On("Player"));
    }

    [Fact]
    public void J07_AFormOutOfView_IsReset()
    {
        // The first trouble click only plays the advert that unlocks the mode (see J13) and the
        // second starts it; hiding one part resets the whole form without counting a miss.
        Do("click UnityAdsManager.PlayAdOrPlayMode trouble", "click UnityAdsManager.PlayAdOrPlayMode trouble", "tap", "wait 2", "hide TroubleForm1(Clone)/LeftPart");
        Assert.False(On("TroubleForm1(Clone)"));
        Assert.Equal("0/2", Text("Wasted"));
    }

    [Fact]
    public void J08_CrashingIntoAForm_EndsTheRound()
    {
        Round();
        Do("hit Player Form2(Clone)");
        Assert.False(On("Player"));
        Assert.True(Get<ParticleSystem>("PlayerFX").isPlaying && Shaken);
    }

    [Fact]
    public void J09_OutOfTheScreenForTwoSeconds_EndsTheRound()
    {
        Round();
        // Coming back into view after 1 s restarts the count, so 2 s more in view leave the Player
        // on; only 2 s out of view in a row end the round.
        Do("hide Player", "wait 1", "show Player", "wait 2");
        Assert.True(On("Player"));
        Do("hide Player", "wait 2");
        Assert.False(On("Player"));
    }

    [Fact]
    public void J10_RoundOver_ShowsTheScores_CountsTheLoss_AndPlaysAnAdvert()
    {
        Round();
        // After the crash, the fade is playing at 1.6 s while the state is still Playing; 1 s
        // more, 2.6 s in all, reaches EndOfGame.
        Do("hit Player Form1(Clone)/Point", "hit Player Form2(Clone)", "wait 1.6");
        Assert.True(Get<Animation>("Fade").isPlaying);
        Assert.Equal(GameStateID.Playing, State);
        Do("wait 1");
        Assert.Equal(GameStateID.EndOfGame, State);
        Assert.True(On("EndOfGameItems") && On("RestartButton") && On("MenuButton"));
        Assert.False(On("Form1(Clone)"));
        // On a first round the score of 1 also becomes the high score, and the playing score goes
        // back to 0.
        Assert.Equal(("1", "1", "0"), (Text("EndOfGameItems/Score"), Text("EndOfGameItems/HighScore"), Text("PlayingItems/Score")));
        Assert.Equal(1, PlayerPrefs.GetInt(PlayerData.lostKey));
        Assert.Contains("advert plays", Printed);
    }

    [Fact]
    public void J11_PauseFreezesTheFormsAndTheCube()
    {
        Round();
        Do("click GameManager.PauseGame");
        Assert.Equal(GameStateID.Pause, State);
        Assert.True(On("PauseItems") && On("PlayingItems"));
        // Pausing stops the simulation of both the forms and the cube, and resuming starts it
        // again.
        Assert.False(Get<Rigidbody2D>("Form1(Clone)").simulated || Get<Rigidbody2D>("Player").simulated);
        Do("click GameManager.PauseGame");
        Assert.Equal(GameStateID.Playing, State);
        Assert.True(Get<Rigidbody2D>("Form1(Clone)").simulated && Get<Rigidbody2D>("Player").simulated);
    }

    [Fact]
    public void J12_Restart_Menu_Quit_Page()
    {
        Round();
        Get<Transform>("Player").position = new Vector3(3, 3, 0);
        // The Player is moved to (3, 3) and a miss is counted first, so the check shows that
        // RestartGame brings back both the position (0, -2) and 0 of 2, then waits for a tap.
        Do("hit Ground Form1(Clone)", "tap", "click GameManager.RestartGame");
        Assert.Equal(GameStateID.Waiting, State);
        Assert.Equal((0f, -2f, "0/2"), (Get<Transform>("Player").position.x, Get<Transform>("Player").position.y, Text("Wasted")));
        Assert.True(On("TabIcon"));
        Do("click GameManager.Menu");
        Assert.Equal(GameStateID.Menu, State);
        Do("click GameManager.OpenGameModes", "click GameManager.ShowMenu");
        Assert.Equal(GameStateID.Menu, State);
        Do("click GameManager.OpenFaceBook", "click GameManager.QuitApp");
        Assert.Contains("open https://www.facebook.com/", Printed);
        Assert.True(EngineLoop.HasQuit);
    }

    [Fact]
    public void J13_TroubleMode_UnlockedByAnAdvert()
    {
        Do("click UnityAdsManager.PlayAdOrPlayMode trouble");
        Assert.Contains("advert plays", Printed);
        Assert.Equal(GameStateID.Menu, State);
        // The first trouble click plays the advert and stays in Menu, but it leaves the trouble
        // button usable for the next click.
        Assert.True(Get<Button>("GameModesItems/trouble").interactable);
        Do("click UnityAdsManager.PlayAdOrPlayMode trouble", "tap", "wait 2");
        Assert.Equal(GameLevel.Trouble, Get<GameManager>("GameManager").CurrentMode);
        Assert.Equal(6f, Get<Transform>("TroubleForm2(Clone)").position.y);
        // A Ground hit on RightPart counts one miss for the whole TroubleForm1 and hides it.
        Do("hit Ground TroubleForm1(Clone)/RightPart");
        Assert.Equal("1/2", Text("Wasted"));
        Assert.False(On("TroubleForm1(Clone)"));
    }

    [Fact]
    public void J14_LogIn_FetchesTheProfile_AndRemembersTheLogin()
    {
        OtherPlayer("alice", 0);
        Do("toggle RememberMe");
        Login("alice");
        Assert.True(PlayFabManager.Instance.IsLoggedIn);
        Assert.False(On("LoginPanel") || On("SettingUpPanel"));
        // Both panels are closed after the login, but the setup panel's text and its slider at 4
        // still show the last setup step.
        Assert.Equal(("Getting Inventory...", 4f), (Text("SettingUpPanel/Text"), Get<Slider>("SettingUpPanel/Slider").value));
        Assert.Equal(("alice", "1", "0"), (Text("ProfilePanel/Name"), Text("ProfilePanel/Rank"), Text("ProfilePanel/LostGames")));
        Assert.Equal("alice", Text("Row1/Name"));
        // Typing over the user name and reopening the login panel brings back the remembered name
        // and password, because RememberMe was toggled before the login.
        Do("type UserName x", "click UIStateController.OpenLoginPanel");
        Assert.Equal(("alice", "secret"), (Get<InputField>("UserName").text, Get<InputField>("Password").text));
    }

    [Fact]
    public void J15_Register_LogsTheNewAccountIn()
    {
        Register("bob");
        Assert.True(PlayFabManager.Instance.IsLoggedIn);
        Assert.Equal("bob", Text("ProfilePanel/Name"));
    }

    [Fact]
    public void J16_Profile_AsksForTheLoginFirst()
    {
        Do("click UIStateController.OpenProfilePanel");
        Assert.True(On("LoginPanel"));
        Assert.False(On("ProfilePanel"));
        Register("bob");
        Do("click UIStateController.OpenProfilePanel");
        Assert.True(On("ProfilePanel"));
        // bob has posted no score and reads Over 100, while alice in J14, with a posted score of
        // 0, ranks 1.
        Assert.Equal(("bob", "No", "Over 100", "0"), (Text("ProfilePanel/Name"), Text("Vip"), Text("Rank"), Text("LostGames")));
        Assert.Equal(System.DateTime.Now.ToShortDateString(), Text("Joined"));
        Do("click UIStateController.CloseProfilePanel");
        Assert.False(On("ProfilePanel"));
    }

    [Fact]
    public void J17_Leaderboard_ListsTheBestFirst()
    {
        Do("click UIStateController.OpenLeaderBoardPanel");
        Assert.True(On("LoginPanel"));
        OtherPlayer("carol", 3);
        OtherPlayer("dave", 9);
        Register("bob");
        Do("click UIStateController.OpenLeaderBoardPanel");
        Assert.True(On("LeaderBoard"));
        // The rows are ordered by score, so dave (9) comes before carol (3) although carol was set
        // up first.
        Assert.Equal(("dave", "9", "carol", "3"), (Text("Row1/Name"), Text("Row1/Score"), Text("Row2/Name"), Text("Row2/Score")));
        Do("click UIStateController.CloseLeaderBoardPanel");
        Assert.False(On("LeaderBoard"));
    }

    [Fact]
    public void J18_News_ShowsOncePerNewsID_AndOpensItsLink()
    {
        Register("bob");
        Assert.True(On("NewsPanel"));
        Assert.StartsWith("Welcome!", Text("NewsText"));
        Do("click UIStateController.OpenNewsLink");
        Assert.Contains("open https://localhost/news", Printed);
        Get<Transform>("NewsPanel").gameObject.SetActive(false);
        Login("bob");
        // The news panel is closed directly and bob logs in again, and the same news is not shown
        // a second time.
        Assert.False(On("NewsPanel"));
    }

    [Fact]
    public void J19_Shop_NeedsTheLogin_AndShowsTheStorePrices()
    {
        Do("click GameManager.ShowShop");
        Assert.True(On("LoginPanel"));
        Assert.Equal(GameStateID.Menu, State);
        // The store prices are filled in even though the shop itself stays closed until a login.
        Assert.Equal(("1.99 USD", "0.99 USD"), (Text("ShopItems/trouble/Price"), Text("ShopItems/no_ads/Price")));
        Register("bob");
        Do("click GameManager.ShowShop");
        Assert.Equal(GameStateID.Shop, State);
    }

    [Fact]
    public void J20_Buying_AnswersUnpaid_AndNamesWhatIsMissing()
    {
        Do("wait 0.1", "click PurchaseController.BuyNonConsumable");
        // With UnityPurchasing.Paid left false by the reset, the purchase is declined and the
        // popup names that reason.
        Assert.Equal(("Failed", "Couldnt buy, info: PaymentDeclined"), (Text("PopUp/Title"), Text("PopUp/Message")));
        Do("click PurchaseController.BuyProductID basic_mode");
        Assert.Contains("Product is not available!", Text("PopUp/Message"));
        Do("click PurchaseController.RestorePurchases");
        Assert.Contains("Not supported", Printed);
        // On Linux, restoring prints Not supported; after a restart on iPhone it continues
        // instead.
        Start(RuntimePlatform.IPhonePlayer);
        Do("wait 0.1", "click PurchaseController.RestorePurchases");
        Assert.Contains("RestorePurchases continuing", Printed);
    }

    [Fact]
    public void J21_PaidOnAndroid_IsValidated_AndOwnedAtTheNextLogin()
    {
        Start(RuntimePlatform.Android);
        Register("bob");
        UnityPurchasing.Paid = true;
        Do("click PurchaseController.BuyProductID vip_licence", "click PurchaseController.BuyNonConsumable");
        // With Paid set on Android, buying the VIP licence answers Yay!; the following login is
        // what lists it in the inventory.
        Assert.Equal("Yay!", Text("PopUp/Title"));
        Login("bob");
        InventoryData[] listed = EngineLoop.Objects.Where(o => o.name == "InventoryItem(Clone)").Select(o => o.GetComponent<InventoryData>()).ToArray();
        Assert.Equal(new[] { "VIP Licence", "Trouble Mode" }, listed.Select(item => item.ItemName.text));
        // The first listed item's icon is the sprite named vip_licence, and its purchase text
        // parses to today's date.
        Assert.Equal(("vip_licence", System.DateTime.Today), (listed[0].Icon.sprite.name, System.DateTime.Parse(listed[0].Purchased.text).Date));
        Assert.Equal(("Bought", "Unconsumable", "PLAY", "Yes"), (Text("ShopItems/vip_licence/Buy"), Text("ShopItems/vip_licence/Ads"), Text("ShopItems/trouble/Ads"), Text("Vip")));
        Do("click UIStateController.OpenInventoryPanel");
        Assert.True(On("InventoryPanel"));
        Do("click UIStateController.CloseInventoryPanel", "click PurchaseController.BuyNonConsumable");
        // Buying an item that is already owned gives the Can't buy product! popup.
        Assert.Equal("Can't buy product!", Text("PopUp/Title"));
        Do("click UnityAdsManager.PlayAdOrPlayMode trouble");
        // Trouble Mode, now owned, starts straight into Waiting with no advert.
        Assert.Equal(GameStateID.Waiting, State);
        // An owned item that the shop's list doesn't hold doesn't stop the login's setup.
        InventoryController.Current.currentShopItem.Remove("trouble");
        Login("bob");
        Assert.False(On("SettingUpPanel"));
    }

    [Fact]
    public void J22_Sounds_AndMute()
    {
        Do("click SfxController.PlayUIClickSound");
        Assert.Contains("sound Click", Printed);
        Do("click SfxController.MuteAudio");
        Assert.True(Get<AudioSource>("SfxController").mute && Get<AudioSource>("Music").mute && Get<AudioSource>("Player").mute);
        Assert.True(On("SoundOff") && !On("SoundOn"));
        Do("click SfxController.MuteAudio");
        Assert.False(Get<AudioSource>("SfxController").mute || Get<AudioSource>("Music").mute || Get<AudioSource>("Player").mute);
        Assert.True(On("SoundOn") && !On("SoundOff"));
    }

    [Fact]
    public void J23_Panels()
    {
        Do("click UIStateController.OpenHelpPanel");
        Assert.True(On("HelpPanel"));
        Do("click UIStateController.CloseHelpPanel", "click UIStateController.FirePopPupMessage Hello Nice to see you");
        Assert.False(On("HelpPanel"));
        Assert.True(On("PopUp") && On("PopupBackground"));
        Assert.Equal(("Hello", "Nice to see you"), (Text("PopUp/Title"), Text("PopUp/Message")));
        Do("click UIStateController.ClosePopUp");
        Assert.False(On("PopUp") || On("PopupBackground"));
        Do("click UIStateController.OpenLeaderBoardPanel", "click UIStateController.DisableBackGroundImage");
        Assert.False(On("PopupBackground"));
    }

    [Fact]
    public void J24_OnScreenKeyboard_FillsTheField()
    {
        Start(RuntimePlatform.Android);
        Do("click MobileInputController.Open UserName", "type UserName bob", "done");
        Assert.Equal("bob", Get<InputField>("UserName").text);
        Assert.False(TouchScreenKeyboard.Opened.active);
    }

    [Fact]
    public void J25_LobbyRow()
    {
        Do("click LobbyUserInfo.SetUserInfo bob 2");
        // State 2 shows Playing in purple; after states 1 and then 7 the row reads Offline in red,
        // and the name is unchanged.
        Assert.Equal(("bob", "<color=#C600FFFF>Playing</color>"), (Text("LobbyRow/Name"), Text("LobbyRow/State")));
        Do("click LobbyUserInfo.SetNewState 1", "click LobbyUserInfo.SetNewState 7");
        Assert.Equal(("bob", "<color=#FF0000FF>Offline</color>"), (Text("LobbyRow/Name"), Text("LobbyRow/State")));
    }

    [Fact]
    public void HighScore_IsLocalWhenLoggedOut_AndSentWhenLoggedIn()
    {
        Round();
        Do("hit Player Form1(Clone)/Point", "hit Player Form2(Clone)/Point", "hit Player Form3(Clone)", "wait 3");
        // Logged out, the high score is the local best, 2 from this round.
        Assert.Equal("2", Text("EndOfGameItems/HighScore"));
        Register("bob");
        Round();
        Do("hit Player Form1(Clone)/Point", "hit Player Form2(Clone)", "wait 3");
        // Logged in, a round of 1 shows a high score of 1, not the earlier local 2.
        Assert.Equal(("1", "1"), (Text("EndOfGameItems/Score"), Text("EndOfGameItems/HighScore")));
        Login("bob");
        // LostGames reads 2, so the round lost before registering also counts.
        Assert.Equal(("bob", "1", "1", "2"), (Text("Row1/Name"), Text("Row1/Score"), Text("ProfilePanel/Rank"), Text("LostGames")));
    }

    [Fact]
    public void LoginAndRegister_ErrorPaths()
    {
        Do("type UserName bob", "click GameManager.CallLogin", "click GameManager.CallRegister");
        // With no password typed, neither call shows a popup or the question panel, and neither
        // logs in.
        Assert.False(On("PopUp") || On("QuestionPanel") || PlayFabManager.Instance.IsLoggedIn);
        Login("nobody");
        // Logging in with an unknown name opens the question panel.
        Assert.True(On("QuestionPanel"));
        OtherPlayer("bob", 0);
        Login("bob", "wrong");
        Assert.Equal("Login Error!", Text("PopUp/Title"));
        Register("bob");
        // Registering a name that is already taken shows Error! and leaves the player logged out
        // with the panels closed.
        Assert.Equal("Error!", Text("PopUp/Title"));
        Assert.False(On("LoginPanel") || On("SettingUpPanel") || PlayFabManager.Instance.IsLoggedIn);
    }

    [Fact]
    public void Adverts_AfterTheFirstRoundOverOnly_AndNoneWithNoAds()
    {
        for (int round = 0; round < 2; round++)
        {
            Round();
            Do("hit Player Form1(Clone)", "wait 3");
        }
        // Two round overs print the advert only once.
        Assert.Single(Regex.Matches(Printed, "advert plays"));
        // Start empties Printed, so the check at the end covers only the rounds after this
        // restart.
        Start(RuntimePlatform.Android);
        Register("bob");
        UnityPurchasing.Paid = true;
        Do("click PurchaseController.BuyProductID no_ads");
        Login("bob");
        Round();
        Do("hit Player Form1(Clone)", "wait 3");
        Assert.Equal(GameStateID.EndOfGame, State);
        Assert.DoesNotContain("advert plays", Printed);
    }
}
