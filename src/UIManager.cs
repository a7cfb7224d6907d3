using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a progress tracker for each race runner and opens the game-over panel with the results.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    [Header("Race progress")]
    [SerializeField]
    private Slider trackerTemplate;

    [Header("Game over")]
    [SerializeField]
    private GameObject gameOverPanel;
    [SerializeField]
    private Text[] rankTexts;
    [SerializeField]
    private Text resultText;

    private List<CharacterController> runners = new List<CharacterController>();
    private List<Slider> trackers = new List<Slider>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A copy of the template beside it, showing the runner's skin and sized by the factor.
    /// </summary>
    public void InitTracker(CharacterController runner, CharacterInfo skin, float factor)
    {
        Slider tracker = Instantiate(trackerTemplate, trackerTemplate.transform.parent);
        tracker.gameObject.SetActive(true);
        tracker.GetComponentInChildren<Image>().material = skin.skinMaterial;
        tracker.transform.localScale = Vector3.one * factor;

        runners.Add(runner);
        trackers.Add(tracker);
    }

    void Update()
    {
        for (int i = 0; i < trackers.Count; i++)
        {
            trackers[i].value = runners[i].GetCurrentPosNormilized();
        }
    }

    public void GameOver()
    {
        gameOverPanel.SetActive(true);

        // Only a race has a finishing order and a winner.
        if (GameManager.instance.levelType == GameManager.LevelType.Race)
        {
            List<GameObject> finishedPlayers = GameManager.instance.finishedPlayers;

            for (int i = 0; i < rankTexts.Length && i < finishedPlayers.Count; i++)
            {
                rankTexts[i].text = (i + 1) + ". " + finishedPlayers[i].name;
            }

            resultText.text = GameManager.playerWin ? "胜利" : "失败";
        }
    }
}
