/*
 * Singleton that runs a level. Awake gathers every scene path not named Event Path. Start spawns
 * the runners, waits three seconds, switches to Gameplay and raises OnStart, and each runner
 * claims a path through GetAPath. Finish arrivals reach PlayerArrived, which settles a race
 * result; StartGameOver then pauses the game, raises OnGameOver, pays coins or saves progress, and
 * after two seconds plays a sound and shows the game-over UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathCreation;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [Header("Prefabs")]
    [SerializeField]
    GameObject playerBonusPrefab;
    [SerializeField]
    GameObject playerPrefab;
    [SerializeField]
    GameObject enemyPrefab;
    [SerializeField]
    GameObject soundManager;

    [HideInInspector]
    public GameState gameState = GameState.Pause;
    public LevelType levelType = LevelType.Race;

    private List<PathCreator> pathList = new List<PathCreator>();

    [HideInInspector]
    public List<GameObject> players = new List<GameObject>();
    [HideInInspector]
    public List<GameObject> finishedPlayers = new List<GameObject>();

    /// <summary>
    /// Once one of these flags is set the other cannot be, because each branch in PlayerArrived
    /// checks the other flag first.
    /// </summary>
    bool playerWon;
    bool playerLost;

    bool bonusFinished;

    //win or lose
    public static bool playerWin = false;

    public GameObject nextBtn = null;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        FindPaths();

        Instantiate(soundManager);
    }

    void Start()
    {
        if (ServicesManager.instance != null)
        {
            ServicesManager.instance.InitializeAdmob();
            ServicesManager.instance.InitializeUnityAds();
        }

        StartCoroutine(StartGame());
    }

    public delegate void StartAction();
    public static event StartAction OnStart;

    public delegate void GameOverAction();
    public static event GameOverAction OnGameOver;

    IEnumerator StartGame()
    {
        SpawnPlayers();

        //Intro
        yield return new WaitForSeconds(3);

        gameState = GameState.Gameplay;

        if (OnStart != null)
        {
            OnStart();
        }
    }

    private void SpawnPlayers()
    {
        //SinglePlayer
        if (levelType == LevelType.Race)
        {
            // One runner per path: 4 paths give the player plus 3 enemies, and with no paths only
            // the player is spawned.
            int runnersToSpawn = pathList.Count;

            GameObject player = Instantiate(playerPrefab);
            CameraController.instance.SetTarget(player.transform);

            players.Add(player);

            runnersToSpawn--;

            while(runnersToSpawn > 0)
            {
                GameObject enemyPlayer = Instantiate(enemyPrefab);
                players.Add(enemyPlayer);
                runnersToSpawn--;
            }
        }
        else
        {
            GameObject player = Instantiate(playerBonusPrefab);
            players.Add(player);
        }
    }

    private void FindPaths()
    {
        PathCreator[] tempList = FindObjectsOfType<PathCreator>();

        for (int i = 0; i < tempList.Length; i++)
        {
            if (tempList[i].name != "Event Path")
            {
                pathList.Add(tempList[i]);
            }
        }
    }

    public PathCreator GetAPath()
    {
        // With no paths left, the caller gets null and CharacterController never moves along a
        // path.
        if (pathList.Count <= 0)
        {
            return null;
        }

        int rnd = Random.Range(0, pathList.Count);

        PathCreator randomPath = pathList[rnd];

        // In races each path goes to at most one runner; bonus characters can share a path.
        if (levelType == LevelType.Race)
            //Remove only if this is normal mode.
            pathList.RemoveAt(rnd);

        return randomPath;
    }

    private void SavePlayerProgress()
    {
        int levelsCompleted = PlayerPrefs.GetInt("levelsCompleted", 0);
        levelsCompleted++;

        PlayerPrefs.SetInt("levelsCompleted", levelsCompleted);

        int playerLevel = PlayerPrefs.GetInt("playerLevel", 1);
        // Integer division, so level 1 needs 1 completed level, and levels 4 and 5 both need 3.
        int levelsToLevelUp = (playerLevel / 2) + 1;

        if (levelsCompleted >= levelsToLevelUp)
        {
            PlayerPrefs.SetInt("playerLevel", playerLevel+1);
            PlayerPrefs.SetInt("levelsCompleted", 0);
        }
    }

    public void ResetLevelComplete()
    {
        // The counter is read back as 0 and the threshold is at least 1, so this clears progress
        // without raising the level.
        PlayerPrefs.SetInt("levelsCompleted", 0);

        int levelsCompleted = PlayerPrefs.GetInt("levelsCompleted", 0);
        int playerLevel = PlayerPrefs.GetInt("playerLevel", 1);

        int levelsToLevelUp = (playerLevel / 2) + 1;

        if (levelsCompleted >= levelsToLevelUp)
        {
            PlayerPrefs.SetInt("playerLevel", playerLevel+1);
            PlayerPrefs.SetInt("levelsCompleted", 0);
        }
    }

    public void PlayerArrived(GameObject player)
    {
        if (levelType == LevelType.Race)
        {
            Debug.Log("1111111111");
            players.Remove(player);

            finishedPlayers.Add(player);

            // players no longer holds this runner, so Count > 1 means at least two are still
            // running; with four runners, finishing first or second wins.
            if (player.tag == "Player" && players.Count > 1)//win
            {
                Debug.Log("2222222222");
                if (!playerLost)
                {
                    Debug.Log("3333333333");
                    playerWon = true;

                    playerWin = true;
                }
            }

            // When at most one runner is left the race ends: that runner is added as finished, and
            // a player who has not won has lost.
            if (players.Count <= 1)
            {
                Debug.Log("444444444");

                if (players.Count > 0)
                {
                    Debug.Log("55555555555");
                    finishedPlayers.Add(players[0]);
                }

                if (!playerWon)//lost
                {
                    Debug.Log("6666666666");
                    playerLost = true;

                    playerWin = false;
                }

                StartGameOver();
            }
        }
        else
        {
            if (bonusFinished)
            {
                return;
            }

            bonusFinished = true;
            Debug.Log("777777777");
            StartGameOver();
        }
    }

    public void StartGameOver()
    {
        // Blocks repeat calls, for example when BonusCharacter and ChangeCameraTarget both report
        // an empty crowd.
        if (gameState != GameState.Gameplay)
        {
            return;
        }

        CameraController.instance.SetTarget(null);
        gameState = GameState.Pause;

        if (levelType == LevelType.Race)
        {
            StartCoroutine(GameOver());
        }
        else
        {
            StartCoroutine(BonusGameOver());
        }
    }

    IEnumerator BonusGameOver()
    {
        if (ServicesManager.instance != null && PlayerPrefs.GetInt("noAds") == 0)
        {
            ServicesManager.instance.ShowInterstitialAdmob();
            ServicesManager.instance.ShowInterstitialUnityAds();
        }

        if (OnGameOver != null)
            OnGameOver();

        //bonus coint base on number of player * currentLevel
        int bonusCoins = BonusCharacterController.instance.bonusCharacters.Count * PlayerPrefs.GetInt("playerLevel", 1);
        int coins = PlayerPrefs.GetInt("coins", 0) + bonusCoins;
        PlayerPrefs.SetInt("coins", coins);

        yield return new WaitForSeconds(2);

        // The win sound plays only when this level earned coins.
        if (bonusCoins > 0)
        {
            SoundManager.instance.PlaySound(SoundManager.instance.win);
        }
        else
        {
            SoundManager.instance.PlaySound(SoundManager.instance.lost);
        }

        UIManager.instance.GameOver();
    }

    IEnumerator GameOver()
    {
        if (ServicesManager.instance != null && PlayerPrefs.GetInt("noAds") == 0)
        {
            ServicesManager.instance.ShowInterstitialAdmob();
            ServicesManager.instance.ShowInterstitialUnityAds();
        }

        if (OnGameOver != null)
            OnGameOver();

        if (playerWon)
        {
            Debug.Log("SavePlayerProgress1111");
        }

        yield return new WaitForSeconds(2);

        if (playerWon)
        {
            Debug.Log("playerWon111111111111");
            SavePlayerProgress();
            SoundManager.instance.PlaySound(SoundManager.instance.win);
        }
        else
        {
            Debug.Log("playerWon2222222222");
            // After a loss the next button shows a fixed caption; nextBtn must be assigned in the
            // Inspector.
            nextBtn.GetComponent<Text>().text = "重新开始";
        }

        UIManager.instance.GameOver();
    }

    public enum GameState
    {
        Pause,
        Gameplay
    };

    //level type
    [System.Serializable]
    public enum LevelType
    {
        Race,
        Bonus
    }
}
