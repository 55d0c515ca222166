/*
 * Drives one falling form. When first started in Basic mode it moves its Point child to a spawn
 * point chosen by spawnID. Each physics step it slows the body by formForce, and it freezes the
 * body and animation while the game is paused. A player touching it plays the player particle
 * effect there, fires GameOver and starts the strong camera shake.
 */
using UnityEngine;

public class FXController : MonoBehaviour, IFormData {

	public Rigidbody2D rigid;
	public Animation anim;

	public GameObject Point;

	public bool isPointEnabled{
		get { return Point.activeSelf; }
	}
	public int formID { get; set; }
	public int spawnID  { get;set; }
	public GameObject[] SpawnPoints;

	ParticleSystem PlayerParticle;
	public Vector2 formForce;
	System.Random r;

	public GameLevel GameMode;
	void Start () {
		SetUpForGameMode(GameMode);
		
	}

	void SetUpForGameMode(GameLevel mode){
        switch(mode){
            case GameLevel.Basic:
			    PlayerParticle = GameManager.CurrentManager.PlayerFX;
			    r = new System.Random();
			    SetSpawnPoint();
			    break;
            case GameLevel.Trouble:
                PlayerParticle = GameManager.CurrentManager.PlayerFX;
                break;
        }
	}

	public void SetFormData(IFormData data){
		formID = data.formID;
		spawnID = data.spawnID;
	}

	public void OnEnable(){
		Point.SetActive(true);
	}

	void SetSpawnPoint(){

		switch(spawnID){
			case 0:
				Point.transform.localPosition = SpawnPoints[r.Next(3,3)].transform.localPosition;
				break;
			case 1:
				Point.transform.localPosition = SpawnPoints[r.Next(1,3)].transform.localPosition;
				break;
			case 2:
				Point.transform.localPosition = SpawnPoints[r.Next(0,3)].transform.localPosition;
				break;
			case 3:
				Point.transform.localPosition = SpawnPoints[r.Next(0,3)].transform.localPosition;
				break;
			case 4:
				Point.transform.localPosition = SpawnPoints[r.Next(0,0)].transform.localPosition;
				break;
		}
	}

	public void OnTriggerEnter2D(Collider2D collidedObject){
		if(collidedObject.CompareTag("Player")){
			PlayerParticle.transform.position = collidedObject.transform.position;
			PlayerParticle.Play();
			GameEvent.FireGameEvent(GameEventParameter.GameOver);
			// This runs after every GameOver subscriber has handled the event, so its 0.35 shake
			// replaces the 0.15 shake that GameManager has just started.
			CameraController.Instance.ShakeGameOver();
		}
	}

	void FixedUpdate(){
		if(!GameManager.CurrentManager.IsPaused){
				// Subtracting formForce times the step gives a steady acceleration against
				// formForce; with formForce (0, 5) the vertical velocity drops by 5 per second.
				rigid.velocity -= formForce * Time.fixedDeltaTime;
		}
	}

	void Update(){
		// At EndOfGame neither branch runs, so the body and animation stay as they were when the
		// game ended.
		if(GameManager.CurrentManager.IsPaused && rigid.simulated && GameEvent.CurrentGameState != GameStateID.EndOfGame){
			rigid.simulated = false;
			anim.Stop();
		}
		else if(!GameManager.CurrentManager.IsPaused && !rigid.simulated && GameEvent.CurrentGameState != GameStateID.EndOfGame)
		{
			rigid.simulated = true;
			anim.Play();
		}
	}
}
