/*
 * Controls the player body in a tap-to-hop 2D game. Update turns input into a hop request or
 * starts the game, FixedUpdate applies the hop and spins the body while play is running and
 * unpaused, and LateUpdate moves the trail to the collider's centre. Physics is switched off
 * whenever play stops or pauses. Leaving the screen for two seconds fires GameOver, and the
 * GameOver handler disables the player.
 */
using UnityEngine;

public class PlayerMoveController : MonoBehaviour
{
    public float moveSpeed;
    public float rotationSpeed;
    public Rigidbody2D rigidBody2D;

    Vector2 moveDirectionLeft, moveDirectionRight;

    public ParticleSystem PlayerParticle;
    public AudioSource PlayerAudio;
    public Transform trailParticle;
    public Collider2D playerCollider;
    public GameObject outOfScreenText;

    /// <summary>
    /// Set by input in Update and cleared by CubeHop in FixedUpdate, so a tap between physics steps
    /// is kept and applied once.
    /// </summary>
    bool IsHop;
    bool dirRight = true;

    public Vector2 CubeHopForce;
    /// <summary>
    /// z is fixed at 1 in Awake; only x and y change each frame.
    /// </summary>
    Vector3 trailPosition = Vector3.zero;
    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so the handler stays registered while the
        // object is disabled.
        GameEvent.OnEventCall += OnGameEvent;
        // The body stays frozen until the first input starts the game.
        rigidBody2D.simulated = false;
        trailPosition.z = 1f;
    }

    void OnDestroy()
    {
        GameEvent.UnSubscribe(OnGameEvent);
    }

    public void OnEnable()
    {
        trailParticle.gameObject.SetActive(true);
    }

    private void FixedUpdate()
    {
        if (GameEvent.CurrentGameState == GameStateID.Playing)
        {
            if(GameManager.CurrentManager.IsPaused == false && IsHop == true)
            {
                // The hop is applied before the rotation step below.
                CubeHop();
            }
        } 
        // Pausing or leaving the Playing state turns physics off here. On resume, the check below
        // turns it back on in the same step, so the body continues from where it stopped.
        if (GameEvent.CurrentGameState == GameStateID.Playing && GameManager.CurrentManager.IsPaused == false)
        {
            rigidBody2D.MoveRotation(rigidBody2D.rotation + rotationSpeed * Time.fixedDeltaTime);
        }
        else
        {
            rigidBody2D.simulated = false;
        }
        
        if(GameEvent.CurrentGameState == GameStateID.Playing && GameManager.CurrentManager.IsPaused == false && rigidBody2D.simulated == false)
        {
            rigidBody2D.simulated = true;
        }
    }

    void LateUpdate()
    {
        if (GameEvent.CurrentGameState == GameStateID.Playing && GameManager.CurrentManager.IsPaused == false)
        {
            // Uses the collider's bounds centre instead of the transform position.
            trailParticle.position = SetTrailPosition(playerCollider.bounds.center.x, playerCollider.bounds.center.y);
        }
    }

    Vector3 SetTrailPosition(float x, float y)
    {
        trailPosition.x = x;
        trailPosition.y = y;

        return trailPosition;
    }
    // Update is called once per frame

    void Update()
    {
        // Desktop uses the left mouse button and Android uses the first touch's Began phase. In
        // both, the tap that starts the game from Waiting doesn't also hop, because the hop check
        // runs against the state as it was before the game starts.
        if (Application.platform != RuntimePlatform.Android)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (GameEvent.CurrentGameState == GameStateID.Playing)
                {
                    IsHop = true;
                }

                else if (GameEvent.CurrentGameState == GameStateID.Waiting)
                {
                    GameEvent.SetGameState(GameStateID.Playing);
                    GameEvent.FireGameEvent(GameEventParameter.GameStarted, null);
                    rigidBody2D.simulated = true;
                }
            }
        }
        else
        {
            if (Input.touchCount > 0)
            {
                Touch finger = Input.GetTouch(0);
                if (finger.phase == TouchPhase.Began)
                {
                    if (GameEvent.CurrentGameState == GameStateID.Playing)
                    {
                        IsHop = true;
                    }
                }
            }
            if (Input.touchCount > 0)
            {
                Touch finger = Input.GetTouch(0);
                if (finger.phase == TouchPhase.Began)
                {
                    if (GameEvent.CurrentGameState == GameStateID.Waiting)
                    {
                        GameEvent.SetGameState(GameStateID.Playing);
                        GameEvent.FireGameEvent(GameEventParameter.GameStarted, null);
                        rigidBody2D.simulated = true;
                    }
                }
            }
        }
    }

    void ChangeMoveDirection()
    {
        if(dirRight == true)
        {
            dirRight = false;
            PlayerAudio.Play();
        }
      
        else if(dirRight == false)
        {
            dirRight = true;
            PlayerAudio.Play();
        }
    }

    /// <summary>
    /// Zeroing the velocity first makes every hop start the same way, no matter how fast the body
    /// was falling.
    /// </summary>
    void CubeHop()
    {
        rigidBody2D.velocity = Vector2.zero;
        rigidBody2D.AddForce(CubeHopForce);
        PlayerAudio.Play();
        IsHop = false;
    }


    /// <summary>
    /// Schedules game over two seconds after the player leaves the view, unless the game has ended
    /// or the object is inactive.
    /// </summary>
    public void OnBecameInvisible()
    {
        if (GameEvent.CurrentGameState != GameStateID.EndOfGame && gameObject.activeSelf)
        {
            Invoke("OnOutOfScreenView", 2.0f);
        }
    }

    /// <summary>
    /// Coming back into view within those two seconds cancels the pending game over.
    /// </summary>
    public void OnBecameVisible()
    {
        if (IsInvoking("OnOutOfScreenView"))
        {
            CancelInvoke("OnOutOfScreenView");
        }
    }

    void OnOutOfScreenView()
    {
        GameEvent.FireGameEvent(GameEventParameter.GameOver, null);
        outOfScreenText.SetActive(false);
    }

    /// <summary>
    /// On GameOver it hides the player, stops its physics and hides the trail; OnEnable turns the
    /// trail back on when the player is enabled again.
    /// </summary>
    void OnGameEvent(GameEventParameter parameter, object content)
    {
        if (parameter == GameEventParameter.GameOver)
        {
            gameObject.SetActive(false);
            rigidBody2D.simulated = false;
            trailParticle.gameObject.SetActive(false);
        }
    }
}
