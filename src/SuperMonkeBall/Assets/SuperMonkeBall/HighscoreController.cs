/*
 * Shows online top-ten tables and submits the player's time. With levelNum 0 it fills the tables
 * for both levels; otherwise it fills that level's table, shows the last time from GameController,
 * prefills the saved name, and disables saving after god-mode runs. APIRequest runs each request
 * as a coroutine, sending a GET when there is no body and a PUT when there is, then passes the
 * response text and a success flag to a callback. A submission wraps the score in an HMAC
 * envelope, and a successful save reloads the table.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HighscoreController : MonoBehaviour
{
    [SerializeField] private int levelNum;
    [SerializeField] private TextMeshProUGUI namesLevel1;
    [SerializeField] private TextMeshProUGUI scoresLevel1;
    [SerializeField] private TextMeshProUGUI namesLevel2;
    [SerializeField] private TextMeshProUGUI scoresLevel2;

    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TMP_InputField nameInput;
    [SerializeField] private TextMeshProUGUI errorTextfield;
    [SerializeField] private Button saveHighscoreButton;
    [SerializeField] private string serverUrl = "https://highscores.games.example/api/highscores/supermonkeball";

    GameController gameController;

    /// <summary>
    /// JsonUtility reads and writes these public fields by name, so the JSON keys are name and
    /// score.
    /// </summary>
    [Serializable]
    class Highscore
    {
        public string name;
        public float score;

        public Highscore(string name, float score)
        {
            this.name = name;
            this.score = score;
        }
    }

    [Serializable]
    class HighscoreList
    {
        /// <summary>
        /// JsonUtility cannot parse a top-level array, so the response must be an object holding a
        /// highscores array.
        /// </summary>
        public Highscore[] highscores;
    }

    /// <summary>
    /// Serialized as hmac plus data; the MAC is computed once, at construction, over data's
    /// JsonUtility text, so changing data afterwards would leave it stale.
    /// </summary>
    [Serializable]
    class HMACData<T> {
        public string hmac;
        public T data;

        public HMACData(T data)
        {
            this.data = data;
            string dataStr = JsonUtility.ToJson(this.data);
            hmac = MacJson(dataStr);
        }

        private string MacJson(string json)
        {
            byte[] key = Encoding.UTF8.GetBytes("HMAC_KEY_PLACEHOLDER");
            using (var hmac = new HMACSHA256(key))
            {
                byte[] dataBytes = Encoding.UTF8.GetBytes(json);
                byte[] hash = hmac.ComputeHash(dataBytes);
                // HMAC-SHA256 yields 32 bytes, which Base64 turns into 44 characters.
                return Convert.ToBase64String(hash);
            }
        }
    }

    private void Start()
    {
        gameController = FindFirstObjectByType<GameController>();
        // This runs before the early return, so the overview scene with levelNum 0 still loads
        // both tables.
        GetHighscores(levelNum);
        if (levelNum == 0) return;

        nameInput.text = PlayerPrefs.GetString("username", "");
        // Capped at 999.99 and right-aligned to width 6 with two decimals, e.g. 7.5 shows as "
        // 7.50".
        scoreText.text = $"{Mathf.Min(gameController.score, 999.99f),6:F2}";

        saveHighscoreButton.interactable = !gameController.godModeWasEnabled;
    }

    public static void GoToScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    void SetHighscoreText(Highscore[] highscores, TextMeshProUGUI namesText, TextMeshProUGUI scoresText)
    {
        string names = string.Empty;
        string scores = string.Empty;
        // At most ten rows; names are cut to ten characters, the same limit SaveHighscore
        // enforces.
        for(int i = 0; i < highscores.Length && i < 10; i++)
        {
            var highscore = highscores[i];
            names += $"{(highscore.name.Length > 10 ? highscore.name[..10] : highscore.name)}\n";
            scores += $"{Mathf.Min(highscore.score, 999.99f),6:F2}\n";
        }
        namesText.text = names;
        scoresText.text = scores;
    }

    void GetHighscores(int level)
    {
        if (level == 0)
        {
            GetHighscores(1);
            GetHighscores(2);
            return;
        }
        var namesText = level switch { 1 => namesLevel1, 2 => namesLevel2, _ => null };
        var scoresText = level switch { 1 => scoresLevel1, 2 => scoresLevel2, _ => null };
        // For level 2 the request path is "/2?limit=10"; each level's callback runs whenever its
        // own request completes.
        StartCoroutine(APIRequest($"/{level}?limit=10", (resp, success) => {
            if (!success)
            {
                StartCoroutine(Error("Error while getting highscores."));
                return;
            }
            var highscoreList = JsonUtility.FromJson<HighscoreList>(resp);
            SetHighscoreText(highscoreList.highscores, namesText, scoresText);
        }));
    }

    public void SaveHighscore()
    {
        string name = nameInput.text;
        // Names must be 1 to 10 characters long.
        if (name.Length < 1 || name.Length > 10)
        {
            StartCoroutine(Error("Name length has to be between 1 and 10 characters."));
            return;
        }

        PlayerPrefs.SetString("username", name);
        PlayerPrefs.Save();

        // The button is disabled before sending and turned back on only if the save fails, so a
        // run can be saved once from this screen.
        saveHighscoreButton.interactable = false;
        var data = new HMACData<Highscore>(new Highscore(name, gameController.score));
        StartCoroutine(APIRequest($"/{levelNum}", JsonUtility.ToJson(data), (x, success) => {
            if (!success)
            {
                StartCoroutine(Error("Error while saving highscore."));
                saveHighscoreButton.interactable = true;
                return;
            }
            GetHighscores(levelNum);
        }));
    }

    IEnumerator APIRequest(string path, Action<string, bool> callback)
    {
        // Passing a null body makes the request a GET.
        yield return StartCoroutine(APIRequest(path, null, callback));
    }

    IEnumerator APIRequest(string path, string json, Action<string, bool> callback)
    {
        string url = $"{serverUrl}{path}";
        UnityWebRequest req;
        if (json == null)
        {
            req = UnityWebRequest.Get(url);
        }
        else
        {
            req = UnityWebRequest.Put(url, json);
        }
        yield return req.SendWebRequest();
        callback(req.downloadHandler.text, req.result == UnityWebRequest.Result.Success);
        // The request is disposed right after the callback, so callbacks must read the response
        // text synchronously.
        req.Dispose();
    }

    IEnumerator Error(string errorText)
    {
        errorTextfield.text = errorText;
        yield return new WaitForSeconds(5f);
        // Clears only if no newer error has replaced the message during the 5 seconds; a newer
        // message is cleared by its own coroutine.
        if (errorTextfield.text == errorText)
        {
            errorTextfield.text = "";
        }
    }
}
