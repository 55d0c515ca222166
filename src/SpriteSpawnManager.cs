using UnityEngine;

public class SpriteSpawnManager : MonoBehaviour {

    // spawn timer
    public float spawnTime;         // time between spawn of next object
    private float currentTime;

    // RANDOM VALUE
    private System.Random randomValue;



    private void Awake()
    {
        GameEvent.Subscribe(OnContinueGame);

        randomValue = new System.Random();
    }

    private void OnDestroy()
    {
        GameEvent.UnSubscribe(OnContinueGame);
    }

    private void Start()
    {
        // only here for first time loading
        GameEvent.SetGameState(GameStateID.Menu);
    }

    // spawn form everytime the time is greater than the current time
    // the current time skip ahead by the spawn tim + timer
    private void Update()
    {
        // Spawning needs three things at once: the timer has run out, the state is Playing and the
        // game is not paused. Time.time keeps running during a pause, so a spawn can fire on the
        // first frame after unpausing.
        if (Time.time > currentTime && GameEvent.CurrentGameState == GameStateID.Playing && !GameManager.CurrentManager.IsPaused)
        {
            SpawnObject();
            currentTime = Time.time + spawnTime;
        }
    }


    private void SpawnForSpecificMode(GameLevel mode)
    {
        switch (mode)
        {
            case GameLevel.Basic:
                int chooseNextBasicForm;
                // Loops until it picks an index whose form is not active; SpawnObject calls it only
                // when there is one.
                do
                {
                    // Next's upper bound is exclusive, so a list of length 4 yields 0 to 3; an
                    // empty list always yields 0.
                    chooseNextBasicForm = randomValue.Next(0, GameManager.CurrentManager.FormListBasic.Length);
                }
                while (GameManager.CurrentManager.IsFormActive( chooseNextBasicForm));
                GameManager.CurrentManager.SpawnFormByID(chooseNextBasicForm);
                break;
            case GameLevel.Trouble:
                int chooseNextTroubleForm;
                do
                {
                    chooseNextTroubleForm = randomValue.Next(0, GameManager.CurrentManager.FormListTrouble.Length);
                }
                while (GameManager.CurrentManager.IsFormActive(chooseNextTroubleForm));
                GameManager.CurrentManager.SpawnFormByID(chooseNextTroubleForm);
                break;
        }
    }

    private void SpawnObject()
    {
        GameManager manager = GameManager.CurrentManager;
        int forms = manager.CurrentMode == GameLevel.Basic ? manager.FormListBasic.Length : manager.FormListTrouble.Length;
        // When every form of the mode is active, this spawn is skipped; the next is tried a spawnTime later.
        for (int i = 0; i < forms; i++)
        {
            if (!manager.IsFormActive(i))
            {
                SpawnForSpecificMode(manager.CurrentMode);
                break;
            }
        }
    }
    public void OnContinueGame(GameEventParameter parameter, object content)
    {
        if (parameter == GameEventParameter.Playing)
        {
            // Moving to Playing pushes the first spawn back by one full interval, for example
            // spawnTime 2 at time 10 gives the first spawn after 12.
            currentTime = Time.time + spawnTime;
        }
    }
}
