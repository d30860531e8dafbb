/*
 * Main menu: restores the saved ball skin, lets the player choose one of two skins by storing the
 * material on GameController and the skin name in PlayerPrefs, and loads a level after setting
 * GameController.level.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    private GameController gameController;

    [SerializeField] Material leMonkeMaterial;
    [SerializeField] Material harambeMaterial;
    [SerializeField] Image leMonkeBackground;
    [SerializeField] Image harambeBackground;

    private void Awake()
    {
        gameController = FindFirstObjectByType<GameController>();
    }

    void Start()
    {
        // leMonke is the default; any other stored string selects neither skin and leaves ballskin
        // unchanged.
        string skin = PlayerPrefs.GetString("ballskin", "leMonke");
        if (skin == "leMonke") SelectLeMonke();
        if (skin == "harambe") SelectHarambe();
    }

    public static void GoToScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    public void GoToLevel1()
    {
        // This must be set before the load, because BallController reads it in Start to pick the
        // highscore key.
        gameController.level = 1;
        SceneManager.LoadScene("Level 1");
    }

    public void GoToLevel2()
    {
        gameController.level = 2;
        SceneManager.LoadScene("Level 2");
    }

    public void SelectLeMonke()
    {
        leMonkeBackground.gameObject.SetActive(true);
        harambeBackground.gameObject.SetActive(false);
        gameController.ballskin = leMonkeMaterial;
        PlayerPrefs.SetString("ballskin", "leMonke");
        PlayerPrefs.Save();
    }

    public void SelectHarambe()
    {
        harambeBackground.gameObject.SetActive(true);
        leMonkeBackground.gameObject.SetActive(false);
        gameController.ballskin = harambeMaterial;
        PlayerPrefs.SetString("ballskin", "harambe");
        PlayerPrefs.Save();
    }
}
