/*
 * Central game controller, kept as a static instance. Awake subscribes to game events and builds
 * one Form per prefab of the current level, passing itself as the IFormData that carries each
 * form's index and spawn ID. UI buttons call its start, restart, pause, menu, shop and login
 * methods, which mostly switch the game state. On GameOver it shakes the camera and saves the high
 * score and lost games. It fades out 1.5 seconds later, and after one more second it hides all
 * forms, sets EndOfGame, shows the scores and may show a video ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class GameManager : MonoBehaviour,IFormData {

	public static GameManager CurrentManager;
	public GameObject[] FormListBasic;
    public GameObject[] FormListTrouble;
	public Transform[] spawnPoint;
    public Transform troubleSpawnPoint;
	public Text scoreText;
	int score_;

	//GameState
	public bool IsPaused;
	//Animation
	public Animation fadeAnim;
	System.Random r;

	/// <summary>
	/// Starts with one empty slot so CreateAllForms can tell from slot 0 whether forms already
	/// exist; SetUpForMode then resizes it to the prefab count.
	/// </summary>
	Form[] formSlot = new Form[1];

	public GameObject Player;

    //Game Score
    public Text ScoreText;
    public Text HighScoreText;

    public Text wastedPointsText;

  
	public GameObject TabIcon;

    public Animation ScoreAnim;

    [HideInInspector]
	public int wastedPoints;
	public Vector3 playerDefaultPosition;
  
    //MenuStuf
    public InputField passwordInput;
    public InputField UserNameInput;
    public Toggle loginToggle;

    //Effects
    public ParticleSystem PointFX;
    public ParticleSystem PlayerFX;
    //GameModes
    GameLevel level = GameLevel.Basic;
    public GameLevel CurrentMode
    {
        get { return level; }
    }
    public int formID { get; set; }
    public int spawnID { get; set; }
    Vector3 zeroVec = Vector3.zero;
	// Use this for initialization
	public void Awake () {
        // Desktop players get a fixed 400 by 700 window; other platforms keep their resolution.
        if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Screen.SetResolution(400, 700, false);
        }
        PlayerData.SetUpNewsPrefs();
        r = new System.Random();
        GameEvent.Subscribe(OnGameEvent);
        CurrentManager = this;
		CreateAllForms();
        //Disable VSYNC 
        QualitySettings.vSyncCount = 0;
        QualitySettings.antiAliasing = 0;
        QualitySettings.realtimeReflectionProbes = false; 
        QualitySettings.maxQueuedFrames = 60;
	}

	void OnDestroy(){
		GameEvent.UnSubscribe(OnGameEvent);
	}
	
	void SetUpForMode(GameLevel mode){
        switch(mode){
            case GameLevel.Basic:
                formSlot = new Form[FormListBasic.Length];
                break;
            case GameLevel.Trouble:
                formSlot = new Form[FormListTrouble.Length];
                break;
        }
	}

    public void CallLogin(){
        LoginUser(UserNameInput.text, passwordInput.text);
    }
    public void OpenGameModes()
    {
        GameEvent.SetGameState(GameStateID.GameModes);
    }
    public void CallRegister(){
        // The fields are passed password first to match RegisterUser's parameter order, and
        // RegisterUser hands them on to RegisterPlayer username first.
        RegisterUser(passwordInput.text,UserNameInput.text);
    }

    public void SetGameLevel(GameLevel _level)
    {
        level = _level;
    }

	public void CreateAllForms(){
        // Old forms are destroyed before SetUpForMode replaces the array, because after that their
        // objects could no longer be reached; destroying them also removes each form's event
        // subscription.
        if(formSlot[0] != null)
        {
            for(int i = 0; i < formSlot.Length; i++)
            {
                formSlot[i].DestoryObject();
                formSlot[i] = null;
            }
        }
		SetUpForMode(level);
        switch(level)
        {
            case GameLevel.Basic:
                for(int i = 0; i < FormListBasic.Length;i++){
                    // Each Basic form gets a random spawn point; Next excludes the upper bound, so
                    // with 3 points the index is 0, 1 or 2.
                    int randomSpawn = r.Next(0, spawnPoint.Length);
                    GameObject go = Instantiate(FormListBasic[i],spawnPoint[randomSpawn].position,Quaternion.identity);
                    // formID and spawnID must be set before new Form, because the constructor
                    // copies them from this object.
                    formID = i;
                    spawnID = randomSpawn;
                    formSlot[i] =  new Form(i,go,spawnPoint[randomSpawn],this);
                }
                break;
            case GameLevel.Trouble:
                for(int i = 0; i < FormListTrouble.Length;i++){
			      GameObject go = Instantiate(FormListTrouble[i],troubleSpawnPoint.position,Quaternion.identity);
                  formID = i;
                  spawnID = 0;
			      formSlot[i] =  new Form(i,go,troubleSpawnPoint,this);
		        }
                break;
        }
	}

    public void StartAds()
    {
    }
	public void UpdateWastedPoints(){
		// Shows the wasted count against the two allowed misses, for example 1/2.
		wastedPointsText.text = string.Format("{0}/2",wastedPoints);
	}
	public void StartGame()
	{
        GameEvent.SetGameState(GameStateID.Waiting);
        Player.SetActive(true);
		TabIcon.SetActive(true);
               wastedPoints = 0;
                score_ = 0;
			UpdateWastedPoints();
	}
	
	//Restart Button

	public void QuitApp(){
		Application.Quit();
	}
	public void RestartGame(){
        // Unlike StartGame, this also puts the player back at its default position and rotation
        // and fires Playing, which lets GroundDetector count collisions again.
        GameEvent.SetGameState(GameStateID.Waiting);
        Player.transform.position = playerDefaultPosition;
        Player.transform.eulerAngles = zeroVec;
		Player.SetActive(true);
		score_ = 0;
		wastedPoints = 0;
		UpdateWastedPoints();
		TabIcon.SetActive(true);
        GameEvent.FireGameEvent(GameEventParameter.Playing);
    }
	public void Menu(){
        Player.transform.position = playerDefaultPosition;
        Player.transform.eulerAngles = zeroVec;
        GameEvent.SetGameState(GameStateID.Menu);
	}


	public void UpdateScore(){
        ScoreAnim.Play();
		score_ ++;
		scoreText.text = score_.ToString();
	}

	public void ShowShop()
    {
        if (!PlayFabManager.Instance.IsLoggedIn)
        {
            UIStateController.Instance.OpenLoginPanel();
        }
        else{
            GameEvent.SetGameState(GameStateID.Shop);
        }
	}

    public void ShowMenu()
    {
        GameEvent.SetGameState(GameStateID.Menu); 
    }

   public void OpenFaceBook()
   {
        Application.OpenURL("https://www.facebook.com/MibeVik/");
   }

	void ClearAndResetForms(){
		for(int i = 0; i < formSlot.Length;i++){
			formSlot[i].Reset();
		}
	}

	void DisableForms(){
		for(int i = 0; i <formSlot.Length; i++){
			formSlot[i].DisableObject();
		}
	}

	public bool IsFormActive(int formID){
		// Form IDs equal their slot index, so an ID indexes formSlot directly.
		return formSlot[formID].itemObject.activeSelf;
	}

    void StopAllForms(){
        for(int i = 0; i < formSlot.Length;i++){
            formSlot[i].Stop();
        }
    }

	public void SpawnFormByID(int formID){
		formSlot[formID].EnableObject();
	}

	public void PauseGame(){
		// Either the Pause state or the IsPaused flag counts as paused, so the call resumes if
		// either is set and pauses otherwise; FXController reads IsPaused to freeze forms.
		if(GameEvent.CurrentGameState == GameStateID.Pause || IsPaused)
		{
			GameEvent.SetGameState(GameStateID.Playing);
			GameEvent.FireGameEvent(GameEventParameter.Playing);
			IsPaused = false;
		}
		else
		{
			GameEvent.SetGameState(GameStateID.Pause);
			GameEvent.FireGameEvent(GameEventParameter.GamePuased);
			IsPaused = true;
		}
	}

    public void PreSetLoginData()
    {
        if (PlayerPrefs.HasKey("mail"))
        {
            UserNameInput.text = PlayerData.Email;
            passwordInput.text = PlayerData.Pass;
        }
    }

    void LoginUser(string username,string password)
    {
        // An empty username or password makes the call do nothing; login data is stored only when
        // the remember toggle is on.
        if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
        {
            if (loginToggle.isOn)
            {
                PlayerData.SetLoginData(username,password);
            }
            PlayFabManager.Instance.LoginOrRegisterPlayer(username, password);
        }
    }

    void RegisterUser(string password,string username){
        if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username))
        {
               PlayFabManager.Instance.RegisterPlayer(username, password);
        }
    }

	//CallBacks
	public void OnGameEvent(GameEventParameter parameter,object content)
	{
		switch (parameter)
		{
		case GameEventParameter.GameStarted:
			   TabIcon.SetActive(false);
			break;
		case GameEventParameter.GameOver:
			CameraController.Instance.ShakeCamera();
                // The high score is saved, and statistics are sent when logged in, only when this
                // run beats the stored high score; the lost-game count is updated on every game
                // over.
                if (score_ > PlayerData.getHighScore)
                {
                    PlayerData.SetNewScore(score_);
                    if (PlayFabManager.Instance.IsLoggedIn)
                    {
                        PlayFabManager.Instance.SetUserStatistics();
                    }
                }
                PlayerData.SetLostGame();
                if (PlayFabManager.Instance.IsLoggedIn)
                {
                    PlayFabManager.Instance.SetNewUserData(PlayerData.getLostGames.ToString());
                }
			// Invoke by name delays the fade by 1.5 seconds; renaming InvokeGameOver without
			// updating this string would stop the fade from starting.
			Invoke("InvokeGameOver",1.5f);
			break;
		}
	}

	void InvokeGameOver(){
		// Starting by name works only for coroutines on this component and stops working if
		// FadeGameOver is renamed.
		StartCoroutine("FadeGameOver");
	}

   public IEnumerator FadeGameOver(){
		fadeAnim.Play();
		yield return new WaitForSeconds(1);
		DisableForms();
		// The in-game score label is cleared while ScoreText keeps the final score for the end
		// screen.
		scoreText.text = "0";
		GameEvent.SetGameState(GameStateID.EndOfGame);
        ScoreText.text = score_.ToString();
        if (PlayFabManager.Instance.IsLoggedIn)
        {
            // Logged-in players see the stored high score, and other players see the locally kept
            // one.
            HighScoreText.text = PlayerData.getHighScore.ToString();
        }
        else{
            HighScoreText.text = PlayerData.getHighScoreLocal.ToString(); 
        }
        // The video ad is skipped when the player owns the no_ads item or HasWatched is set.
        if (!InventoryController.Current.HasItem("no_ads") && !UnityAdsManager.Instance.HasWatched)
        {
            UnityAdsManager.Instance.ShowVideoAd();
        }
	}
}
