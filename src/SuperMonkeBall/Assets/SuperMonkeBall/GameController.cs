/*
 * Persistent singleton that carries the ball skin, current level, last finish time and god-mode
 * use between scenes. The first instance survives scene loads, and later copies destroy themselves
 * in Awake. Its own music plays in every scene whose name does not start with "Level" and stops
 * when a level scene becomes active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    private static GameController instance;
    private AudioSource audioSource;

    public Material ballskin;
    public int level;
    public float score;
    public bool godModeWasEnabled;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Returning before the subscription below means only the surviving instance reacts to
            // scene changes.
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        audioSource = GetComponent<AudioSource>();
        SceneManager.activeSceneChanged += SceneChanged;
    }

    void SceneChanged(Scene oldScene, Scene newScene)
    {
        if (newScene.name.StartsWith("Level"))
        {
            audioSource.Stop();
        }
        else
        {
            // Already-playing music continues across menu and highscore scenes without restarting.
            if (!audioSource.isPlaying)
                audioSource.Play();
        }
    }
}
