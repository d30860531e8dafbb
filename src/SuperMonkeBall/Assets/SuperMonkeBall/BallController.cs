/*
 * Drives the player ball. Input System callbacks set a movement vector and jump and god-mode
 * state, and FixedUpdate turns these into forces and a clamped horizontal velocity. Trigger
 * callbacks on tagged colliders track ground contact, coyote zones, bananas, the finish and death
 * planes. A stopwatch starts on the first frame the ball is away from its spawn point and stops
 * when the level is finished. Finishing or dying plays a clip, waits until the audio source stops,
 * then loads the highscore scene or reloads the level, with level, skin, final time and god-mode
 * use exchanged through GameController.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class BallController : MonoBehaviour
{
    [SerializeField] private float ballAcceleration = 10f;
    [SerializeField] private float maxBallSpeed = 5f;
    [SerializeField] private float jumpSpeed = 5f;
    [SerializeField] private Vector3 cameraOffset;
    [SerializeField] private float drag;

    [SerializeField] private TextMeshProUGUI collectibleCounter;
    [SerializeField] private TextMeshProUGUI collectMoreText;
    [SerializeField] private TextMeshProUGUI stopWatchTime;
    [SerializeField] private TextMeshProUGUI highscoreTime;

    [SerializeField] private AudioClip finishClip;
    [SerializeField] private AudioClip collectMoreClip;
    [SerializeField] private AudioClip deathClip;
    [SerializeField] private AudioClip jumpClip;
    [SerializeField] private AudioClip levelMusic;

    AudioSource audioSource;
    Camera mainCamera;

    [HideInInspector] public Rigidbody rb;
    DustSpawner dustSpawner;

    [HideInInspector] public Vector2 movementVector;
    float godModeFlyingVector;

    public bool godMode;
    /// <summary>
    /// Set on the first god-mode toggle and never cleared, so the run's time is not stored as a
    /// personal best.
    /// </summary>
    bool godModeWasEnabled;
    /// <summary>
    /// Jump state: grounded and coyote mirror trigger overlap, jumped records a jump since the last
    /// ground contact, and airJumpUsed blocks further jumps until a Ground trigger resets it.
    /// </summary>
    bool airJumpUsed;

    bool grounded;
    bool coyote;
    bool jumped;

    bool levelFinished;
    bool dead;

    int maxCollected;
    int collectedItems;
    int level;

    bool timerStarted;
    float startTime;
    float levelTime;
    Vector3 startPosition;

    GameController gameController;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
        mainCamera = Camera.main;
        timerStarted = false;
        // Start reads level and ballskin from this object, so a GameController must already exist
        // in the scene.
        gameController = FindFirstObjectByType<GameController>();
    }

    void Start()
    {
        mainCamera.transform.position = transform.position + cameraOffset;
        dustSpawner = FindFirstObjectByType<DustSpawner>();

        collectedItems = 0;
        // Inactive collectibles are counted too, so every one of them must be picked up before the
        // finish accepts the ball.
        maxCollected = FindObjectsByType<Collectible>(FindObjectsInactive.Include, FindObjectsSortMode.None).Length;
        collectibleCounter.text = $"Bananas: 0 / {maxCollected}";

        collectMoreText.text = "";

        audioSource = GetComponent<AudioSource>();
        audioSource.clip = levelMusic;
        audioSource.Play();

        stopWatchTime.text = "00.00";
        level = gameController.level;

        DisplayLocalHighscore();
        startPosition = transform.position;
        levelTime = 0;

        GetComponent<MeshRenderer>().material = gameController.ballskin;
    }

    void Update()
    {
        if (!levelFinished)
        {
            // startTime is captured only on the first frame the ball has moved; after that
            // levelTime keeps growing every frame until FinishRoutine sets levelFinished.
            if (timerStarted || startPosition != transform.position)
            {
                if (!timerStarted)
                {
                    startTime = Time.time;
                }
                timerStarted = true;
                levelTime = Time.time - startTime;
                // Two digits before and after the point, e.g. 7.3 seconds shows as 07.30.
                stopWatchTime.text = $"{levelTime:00.00}";
            }
        }
    }

    void LateUpdate()
    {
        // Follows the ball on x and z but keeps the camera's current height, which was set once in
        // Start, so jumps and falls do not move it vertically.
        Vector3 newPos = new Vector3(transform.position.x + cameraOffset.x, mainCamera.transform.position.y, transform.position.z + cameraOffset.z);

        mainCamera.transform.position = newPos;
    }

    void OnMovement(InputValue value)
    {
        movementVector = value.Get<Vector2>();
    }

    void OnJump()
    {
        if (godMode) return;

        if (airJumpUsed) return;

        // Only the coyote flag is checked, not grounded. The first jump inside a coyote zone
        // leaves airJumpUsed clear, so one more jump is allowed. A jump outside a zone, or a
        // repeat jump inside one, sets airJumpUsed, and any later jump is refused.
        if (!coyote || coyote && jumped)
        {
            airJumpUsed = true;
        }
        jumped = true;

        // Replaces the vertical speed outright, so a jump from a fall still rises at jumpSpeed.
        rb.velocity = new Vector3(rb.velocity.x, jumpSpeed, rb.velocity.z);

        audioSource.PlayOneShot(jumpClip, 1);
    }

    void OnGodMode()
    {
        godMode = !godMode;
        godModeWasEnabled = true;
        // While kinematic the body ignores physics and FixedUpdate moves the transform directly; a
        // second toggle restores it.
        rb.isKinematic = !rb.isKinematic;
    }

    void OnGodModeFlying(InputValue value)
    {
        godModeFlyingVector = value.Get<float>();
    }

    void OnMenu()
    {
        if(levelFinished) return;
        SceneManager.LoadScene("Menu");
    }

    void FixedUpdate()
    {
        if (godMode)
        {
            // Moves at ballAcceleration units per second per input axis, with the flying axis
            // mapped to y.
            transform.position += Time.fixedDeltaTime * ballAcceleration * new Vector3(movementVector.x, godModeFlyingVector, movementVector.y);
            return; 
        }

        rb.AddForce(new Vector3(movementVector.x * ballAcceleration, 0, movementVector.y * ballAcceleration));
        // Only horizontal speed is clamped; y is copied back from the body below, so gravity and
        // jumps are untouched. With maxBallSpeed 5, a velocity of (6, -2, 8) has horizontal length
        // 10 and becomes (3, -2, 4).
        Vector3 vel = Vector3.ClampMagnitude(new Vector3(rb.velocity.x, 0, rb.velocity.z), maxBallSpeed);

        if (grounded && movementVector == Vector2.zero)
        {
            // Brakes only on the ground with no input, pushing against the clamped horizontal
            // velocity.
            rb.AddForce(-vel * drag);
        }

        if (grounded && movementVector != Vector2.zero)
        {
            // Half a unit below the ball's centre; DustSpawner throttles how often this actually
            // emits.
            dustSpawner.SpawnParticles(transform.position - new Vector3(0, 0.5f, 0));
        }

        vel.y = rb.velocity.y;

        rb.velocity = vel;
    }

    void OnTriggerEnter(Collider other)
    {
        // Entering is handled like staying, so ground, coyote and death checks also take effect on
        // the first contact frame.
        OnTriggerEnterAndStay(other);

        if (other.CompareTag("Collectible"))
        {
            // Collectible disables its own collider on pickup, so each banana enters here only
            // once.
            collectedItems++;
            collectibleCounter.text = $"Bananas: {collectedItems}/{maxCollected}";
        }
        if (other.CompareTag("Finish"))
        {
            if (collectedItems == maxCollected)
            {
                StartCoroutine(FinishRoutine());
            }
            else
            {
                StartCoroutine(CollectMoreRoutine());
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        OnTriggerEnterAndStay(other);

        // The warning stays visible while the ball sits in the finish and is cleared in
        // OnTriggerExit.
        if (other.CompareTag("Finish") && collectedItems != maxCollected)
        {
            collectMoreText.text = "Pick up all bananas first!";
        }
    }

    void OnTriggerEnterAndStay(Collider other)
    {
        if (other.CompareTag("Ground"))
        {
            grounded = true;
            jumped = false;
            airJumpUsed = false;
        }
        if (other.CompareTag("Coyote"))
        {
            coyote = true;
        }
        if (other.CompareTag("DeathPlane"))
        {
            // Stay repeats this every physics step; the dead flag in DeathRoutine lets only the
            // first run proceed.
            StartCoroutine(DeathRoutine());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Ground"))
        {
            grounded = false;
        }
        if (other.CompareTag("Coyote"))
        {
            coyote = false;
        }
        if (other.CompareTag("Finish"))
        {
            collectMoreText.text = "";
        }
    }

    IEnumerator FinishRoutine()
    {
        // Trigger enter can fire again while the finish clip plays; only the first call proceeds.
        if (levelFinished) yield break;
        levelFinished = true;

        gameController.score = levelTime;
        gameController.godModeWasEnabled = godModeWasEnabled;

        // A level with no stored best reads float.MaxValue, so any time beats it; a stored 12.5
        // against a levelTime of 10.2 keeps 10.2.
        var prevHighscore = PlayerPrefs.GetFloat($"Highscore{level}", float.MaxValue);
        var newHighscore = Mathf.Min(prevHighscore, levelTime);

        // God-mode runs still reach the highscore scene with their time but never overwrite the
        // stored best.
        if (!godModeWasEnabled)
        {
            PlayerPrefs.SetFloat($"Highscore{level}", newHighscore);
        }
        PlayerPrefs.Save();

        DisplayLocalHighscore();

        audioSource.loop = false;
        audioSource.clip = finishClip;
        audioSource.volume = 0.25f;
        audioSource.Play();
        yield return new WaitWhile(() => audioSource.isPlaying);

        SceneManager.LoadScene($"Highscores Level {level}");
    }

    IEnumerator CollectMoreRoutine()
    {
        audioSource.PlayOneShot(collectMoreClip, 1);
        yield return new WaitWhile(() => audioSource.isPlaying);
    }

    IEnumerator DeathRoutine()
    {
        // Deaths are ignored in god mode, after finishing, and when a death is already playing
        // out.
        if (godMode) yield break;
        if (levelFinished) yield break;
        if (dead) yield break;
        dead = true;

        audioSource.loop = false;
        audioSource.clip = deathClip;
        audioSource.volume = 0.8f;
        audioSource.Play();
        yield return new WaitWhile(() => audioSource.isPlaying);

        // Reloading the scene by build index resets all level state, including the timer and the
        // collected bananas.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void DisplayLocalHighscore()
    {
        // The GetFloat default of 0 marks a level with no stored best and shows dashes; otherwise
        // the best is shown with two decimals, e.g. "PB: 12.50".
        highscoreTime.text = PlayerPrefs.GetFloat($"Highscore{level}") == 0 ? "PB: --.--" : $"PB: {PlayerPrefs.GetFloat($"Highscore{level}"):F2}";
    }
}
