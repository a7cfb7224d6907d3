using System;
using System.IO;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the levels as the start builds them, seeded, with the game's log captured.
/// </summary>
public class LevelTests
{
    /// <summary>
    /// Collects every Console line once the constructor redirects output. Count splits it on '\n'
    /// and counts the lines that contain the text, so "plays win" matches each sound line whose
    /// clip name starts with win.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public LevelTests()
    {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
        Console.SetOut(log);
    }

    /// <summary>
    /// FindObjectOfType gives null when no PlayerInput is live, so reading transform then throws
    /// instead of returning a value.
    /// </summary>
    static Transform Player => Object.FindObjectOfType<PlayerInput>().transform;
    static Animator[] Bodies => Object.FindObjectsOfType<CharacterController>().Select(r => r.anim).ToArray();
    /// <summary>
    /// First throws when no live Text has that name, so a missing label fails the test rather than
    /// yielding null.
    /// </summary>
    static string Text(string name) => Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
    int Count(string line) => log.ToString().Split('\n').Count(l => l.Contains(line));

    /// <summary>
    /// The press is applied only after time reaches the given second. At(3, true) followed by
    /// RunUntil(60) therefore holds the button from 3 s to 60 s.
    /// </summary>
    static void At(float time, bool hold)
    {
        Levels.RunUntil(time);
        Levels.Press(hold);
    }

    static GameObject Box(string tag, Vector3 position, Vector3 size)
    {
        // The name and tag are the same, and layer 8 is the layer the raycasts in these tests hit.
        // Obstacle-tagged boxes knock runners down, while an Untagged box serves only as a wall in
        // sight.
        GameObject box = new GameObject(tag) { tag = tag, layer = 8 };
        box.transform.localPosition = position;
        BoxCollider collider = box.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = true;
        Engine.Load();
        return box;
    }

    /// <summary>
    /// Hides the box for 0.1 s and then shows it again, so runners already inside it touch it
    /// afresh without being moved.
    /// </summary>
    static void Retouch(GameObject box)
    {
        box.SetActive(false);
        Levels.RunUntil(Time.time + 0.1f);
        box.SetActive(true);
    }

    [Fact]
    public void RaceStartsWithOneRunnerPerPathAndNobodyMovesInTheIntro()
    {
        Levels.Race();
        Levels.RunUntil(2.9f);
        CharacterController[] runners = Object.FindObjectsOfType<CharacterController>();
        Assert.Equal(4, GameManager.instance.players.Count);
        // FindObjectsOfType gives no order the test relies on, so the lanes are sorted first: x
        // values of -3, -1, 1 and 3 mean one runner per path.
        Assert.Equal(new float[] { -3, -1, 1, 3 }, runners.Select(r => r.transform.position.x).OrderBy(x => x));
        Assert.All(runners, r => Assert.Equal(0, r.GetCurrentPosNormilized()));
    }

    [Fact]
    public void HoldRunsThePlayerReleaseStopsItAndAHoldInTheIntroIsIgnored()
    {
        Levels.Race();
        At(1, true);
        // The hold at 1 s falls in the intro and is ignored. Pressing again at 4 s starts the run:
        // z is still 0 at that instant, and by the release at 6 s the player has covered more than
        // 5 units.
        At(4, true);
        Assert.Equal(0, Player.position.z);
        At(6, false);
        Assert.True(Player.position.z > 5);
        Levels.RunUntil(9);
        float stopped = Player.position.z;
        Levels.RunUntil(10);
        Assert.True(Player.position.z - stopped < 0.05f);
    }

    [Fact]
    public void AiRunnersStartAfterTheirDelayAndStopWhileAnObstacleIsInSight()
    {
        Levels.Race();
        Levels.RunUntil(3.06f);
        Transform[] ais = Object.FindObjectsOfType<AIInput>().Select(a => a.transform).ToArray();
        Assert.All(ais, a => Assert.Equal(0, a.position.z));
        Levels.RunUntil(5);
        Assert.All(ais, a => Assert.True(a.position.z > 0));
        // The wall sits 5 units ahead of the first AI and 0.5 up. That runner covers less than
        // 0.05 units between 8 s and 9 s while the wall is in sight, and more than 1 unit in the
        // second after the wall is hidden.
        GameObject wall = Box("Untagged", ais[0].position + new Vector3(0, 0.5f, 5), Vector3.one);
        Levels.RunUntil(8);
        float stopped = ais[0].position.z;
        Levels.RunUntil(9);
        Assert.True(ais[0].position.z - stopped < 0.05f);
        wall.SetActive(false);
        Levels.RunUntil(10);
        Assert.True(ais[0].position.z - stopped > 1);
    }

    [Fact]
    public void FallenRunnersAreBackThreeSecondsAfterTheirLastFallThenIgnoreObstacles()
    {
        Levels.Race();
        Levels.RunUntil(1);
        // The rock is 10 wide at the origin, so it spans every lane from x -3 to 3. All four
        // runners fall, and no virtual camera exists while they are down.
        GameObject rock = Box("Obstacle", Vector3.zero, new Vector3(10, 2, 1));
        Levels.RunUntil(2.5f);
        Assert.All(Bodies, b => Assert.False(b.enabled));
        Assert.Empty(Object.FindObjectsOfType<CinemachineVirtualCamera>());
        // The second touch comes at about 2.6 s, so runners are still down at 4.3 s and up at 5.7
        // s, just over 3 s later. The touch after 5.7 s no longer knocks them down.
        Retouch(rock);
        Levels.RunUntil(4.3f);
        Assert.All(Bodies, b => Assert.False(b.enabled));
        Levels.RunUntil(5.7f);
        Assert.All(Bodies, b => Assert.True(b.enabled));
        Assert.Equal(4, Object.FindObjectsOfType<CinemachineVirtualCamera>().Length);
        Retouch(rock);
        Levels.RunUntil(6.5f);
        Assert.All(Bodies, b => Assert.True(b.enabled));
    }

    [Fact]
    public void WinningSavesProgressByTheLevelUpRuleWithTheWinSoundAndRanks()
    {
        PlayerPrefs.SetInt("playerLevel", 2);
        // The log is not cleared between the two races, so each count equals the race number.
        for (int race = 1; race <= 2; race++)
        {
            Levels.Race();
            At(3, true);
            Levels.RunUntil(60);
            Assert.True(GameManager.playerWin);
            Assert.Equal(race, Count("plays win"));
            Assert.Equal(race, Count("would show an AdMob interstitial"));
            Assert.Equal(race, Count("would initialize AdMob"));
            Assert.Equal("1. " + Player.name, Text("Rank 1"));
            Assert.True(Player.GetComponentInChildren<Animator>().GetBool("isDancing"));
            Assert.Equal(0, Player.GetComponentInChildren<Animator>().GetFloat("Speed"));
            Assert.Equal("下一关", Text("Next"));
            Assert.Equal("Side", Levels.LiveCamera);
            Assert.False(Object.FindObjectOfType<Rotating>().enabled);
        }
        // Two wins starting from playerLevel 2 save level 3, and levelsCompleted ends at 0.
        Assert.Equal(3, PlayerPrefs.GetInt("playerLevel"));
        Assert.Equal(0, PlayerPrefs.GetInt("levelsCompleted"));
    }

    [Fact]
    public void LosingSetsTheNextButtonToRestartAndShowsNoAdsWhenBought()
    {
        PlayerPrefs.SetInt("noAds", 1);
        Levels.Race();
        At(3, true);
        // Releasing at 5 s leaves the player last, which is why the Rank 4 label shows the
        // player's name.
        At(5, false);
        Levels.RunUntil(60);
        Assert.False(GameManager.playerWin);
        Assert.Equal("重新开始", Text("Next"));
        Assert.Equal("4. " + Player.name, Text("Rank 4"));
        Assert.Equal("Back", Levels.LiveCamera);
        Assert.Equal(0, Count("plays win") + Count("would show") + PlayerPrefs.GetInt("levelsCompleted"));
    }

    [Fact]
    public void EachRunnersTrackerFollowsItsProgress()
    {
        Levels.Race();
        At(3, true);
        Levels.RunUntil(10);
        float[] progress = Object.FindObjectsOfType<CharacterController>().Select(r => r.GetCurrentPosNormilized()).OrderBy(p => p).ToArray();
        // Only the sorted sets of values are compared, so this checks that the trackers hold the
        // same progress values, not which tracker belongs to which runner.
        Assert.Equal(progress, Object.FindObjectsOfType<Slider>().Select(s => s.value).OrderBy(v => v));
        Assert.True(progress[0] > 0);
    }

    [Fact]
    public void TheBonusCrowdRunsWithTheButtonLosesHitRunnersAndEarnsCoins()
    {
        PlayerPrefs.SetInt("coins", 10);
        Levels.Bonus();
        At(5, true);
        BonusCharacterController crowd = BonusCharacterController.instance;
        CinemachineTargetGroup group = Object.FindObjectOfType<CinemachineTargetGroup>();
        // Twenty crowd members, each with its own offset, and one camera-group target for each of
        // them.
        Assert.Equal(20, crowd.bonusCharacters.Select(b => b.GetComponent<CharacterController>().offset).Distinct().Count());
        Assert.Equal(20, group.m_Targets.Count);
        crowd.ChangeCameraTarget();
        Assert.Equal(crowd.bonusCharacters[10].transform, CameraController.instance.GetTarget());
        float[] before = crowd.bonusCharacters.Select(b => b.transform.position.z).ToArray();
        Levels.RunUntil(6);
        // The indexed overload compares each member with its own z from 6 s earlier.
        Assert.All(crowd.bonusCharacters, (b, i) => Assert.True(b.transform.position.z > before[i] + 1));
        Levels.RunUntil(60);
        int saved = crowd.bonusCharacters.Count;
        // At least one member is lost and at least one survives. Coins rise by exactly the number
        // of survivors, and a product of 1 means one win sound and one ad line.
        Assert.InRange(saved, 1, 19);
        Assert.Equal(saved, group.m_Targets.Count);
        Assert.Equal(10 + saved, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, Count("plays win") * Count("would show an AdMob interstitial"));
    }

    [Fact]
    public void LosingTheWholeCrowdEndsTheBonusWithTheLostSoundAndNoCoins()
    {
        PlayerPrefs.SetInt("coins", 10);
        Levels.Bonus();
        Levels.RunUntil(3.5f);
        // The box is 10 by 2 by 10 and centered 2 units ahead, so it covers the whole crowd. The
        // level ends with coins unchanged and one more lost sound than win sounds.
        Box("Obstacle", new Vector3(0, 0, 2), new Vector3(10, 2, 10));
        Levels.RunUntil(6);
        Assert.True(Levels.Over);
        Assert.Equal(10, PlayerPrefs.GetInt("coins"));
        Assert.Equal(1, Count("plays lost") - Count("plays win"));
    }

    [Fact]
    public void ThePlayerEnteringTheEventTriggerSwitchesTheLiveCamera()
    {
        Levels.Race();
        At(3, true);
        Assert.Equal("Back", Levels.LiveCamera);
        Levels.RunUntil(12);
        Assert.Equal("Side", Levels.LiveCamera);
    }

    [Fact]
    public void ThePlayerGetsTheSavedSkinAndItsNameAndAiRunnersRandomOnes()
    {
        PlayerPrefs.SetInt("selectedSkin", 3);
        Levels.Race();
        Levels.RunUntil(0.1f);
        // Saved skin 3 gives the player this name and a material named Red. Each AI name must be a
        // line of Names.txt, and each AI's material must be the same object its CharacterSkin
        // holds.
        Assert.Equal("小红帽", Player.name);
        Assert.Equal("Red", Player.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
        string[] names = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Names.txt"));
        Assert.All(Object.FindObjectsOfType<AIInput>(), ai => Assert.Contains(ai.name, names));
        Assert.All(Object.FindObjectsOfType<AIInput>(), ai => Assert.Same(ai.GetComponent<CharacterSkin>().skin.skinMaterial, ai.GetComponentInChildren<SkinnedMeshRenderer>().material));
        Transform label = Object.FindObjectOfType<Billboard>().transform;
        // The label's forward y matches the y of the direction to the main camera to 3 decimal
        // places.
        Assert.Equal((Camera.main.transform.position - label.position).normalized.y, label.forward.y, 3);

        GameObject named = new GameObject("Named");
        // The text ends with "\r\n", yet the name must be one of the two entries, so line endings
        // and the trailing empty line are never chosen.
        named.AddComponent<RandomName>().textFile = new TextAsset { text = "甲\r\n乙\r\n" };
        Engine.Load();
        Assert.Contains(named.name, new[] { "甲", "乙" });
    }

    [Fact]
    public void ResetLevelCompleteClearsTheLevelsCompleted()
    {
        PlayerPrefs.SetInt("levelsCompleted", 1);
        Levels.Race();
        GameManager.instance.ResetLevelComplete();
        Assert.Equal(0, PlayerPrefs.GetInt("levelsCompleted"));
    }
}
