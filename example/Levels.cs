// The start's engine part: builds each level in code the way its scene would hold it, with the
// inspector values its scripts read, runs its frames and passes the hold button on.
using System;
using System.Linq;
using System.Reflection;
using Cinemachine;
using PathCreation;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Levels
{
    const int ObstacleLayer = 8;
    static GameObject gameOverPanel;

    public static bool Over => gameOverPanel.activeSelf;

    /// <summary>
    /// Four paths side by side, and one named Event Path that the game keeps for itself.
    /// </summary>
    public static void Race()
    {
        Engine.Unload();
        for (int i = 0; i < 4; i++)
        {
            Path("Path " + (i + 1), -3 + 2 * i);
        }
        Path("Event Path", 10);
        GameManager manager = Common(GameManager.LevelType.Race);
        Set(manager, "playerPrefab", Player());
        Set(manager, "enemyPrefab", Enemy());
        Engine.Load();
    }

    /// <summary>
    /// One shared path and the crowd of the player's bonus prefab, framed by a camera group.
    /// </summary>
    public static void Bonus()
    {
        Engine.Unload();
        Path("Path", 0);
        GameManager manager = Common(GameManager.LevelType.Bonus);
        new GameObject("Target Group").AddComponent<CinemachineTargetGroup>();
        GameObject crowd = Engine.Prefab(new GameObject("Crowd"));
        BonusCharacterController controller = crowd.AddComponent<BonusCharacterController>();
        Set(controller, "spawnPoints", Enumerable.Range(0, controller.characters)
            .Select(i => Child(crowd, "Spawn " + i, new Vector3(-1.5f + i % 4, 0, 4 - i / 4)).transform).ToArray());
        GameObject runner = Runner("Runner", "Player");
        runner.AddComponent<BonusCharacter>();
        Set(controller, "bonusCharacterPrefab", runner);
        Set(manager, "playerBonusPrefab", crowd);
        Engine.Load();
    }

    public static void RunUntil(float time)
    {
        while (Time.time < time - 1e-4f && !Over)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// The active virtual camera of the highest priority, or none while tracking is stopped.
    /// </summary>
    public static string LiveCamera => Object.FindObjectsOfType<CinemachineVirtualCamera>()
        .OrderByDescending(c => c.Priority).Select(c => c.name).FirstOrDefault() ?? "none";

    public static void Press(bool hold) => Object.FindObjectOfType<PlayerInputUI>().Move(hold);

    public static void Report()
    {
        foreach (CharacterController runner in Object.FindObjectsOfType<CharacterController>())
        {
            Console.WriteLine("runner " + runner.name + ", skin " + runner.GetComponent<CharacterSkin>().skin.name);
        }
        Console.WriteLine("finishing order: " + string.Join(", ", Object.FindObjectsOfType<Text>().Where(t => t.name.StartsWith("Rank") && t.text != null).Select(t => t.text)));
        Console.WriteLine(GameManager.instance.levelType == GameManager.LevelType.Race
            ? "result: " + (GameManager.playerWin ? "won" : "lost")
            : "result: " + BonusCharacterController.instance.bonusCharacters.Count + " runners saved");
        Console.WriteLine("next button: " + GameManager.instance.nextBtn.GetComponent<Text>().text);
        Console.WriteLine("live camera: " + LiveCamera);
        foreach (string key in new[] { "playerLevel", "levelsCompleted", "coins" })
        {
            Console.WriteLine(key + ": " + PlayerPrefs.GetInt(key, key == "playerLevel" ? 1 : 0));
        }
    }

    static GameManager Common(GameManager.LevelType levelType)
    {
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.localPosition = new Vector3(0, 5, -8);
        GameObject rig = new GameObject("Cameras");
        Set(rig.AddComponent<CameraController>(), "cameras", new[] { "Back", "Side", "Top", "Win" }
            .Select(n => Child(rig, n).AddComponent<CinemachineVirtualCamera>()).ToArray());

        GameObject canvas = new GameObject("Canvas");
        UIManager ui = canvas.AddComponent<UIManager>();
        GameObject tracker = Child(Child(canvas, "Progress Bar"), "Tracker");
        tracker.SetActive(false);
        Child(tracker, "Skin").AddComponent<Image>();
        Set(ui, "trackerTemplate", tracker.AddComponent<Slider>());
        gameOverPanel = Child(canvas, "Game Over");
        gameOverPanel.SetActive(false);
        Set(ui, "gameOverPanel", gameOverPanel);
        Set(ui, "rankTexts", Enumerable.Range(1, 4).Select(i => Child(gameOverPanel, "Rank " + i).AddComponent<Text>()).ToArray());
        Set(ui, "resultText", Child(gameOverPanel, "Result").AddComponent<Text>());
        Child(canvas, "Hold Button").AddComponent<PlayerInputUI>();
        new GameObject("ServicesManager").AddComponent<ServicesManager>();

        GameObject sounds = Engine.Prefab(new GameObject("SoundManager"));
        sounds.AddComponent<AudioSource>();
        SoundManager soundManager = sounds.AddComponent<SoundManager>();
        soundManager.win = new AudioClip { name = "win" };
        soundManager.lost = new AudioClip { name = "lost" };

        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.levelType = levelType;
        manager.nextBtn = Child(gameOverPanel, "Next");
        manager.nextBtn.AddComponent<Text>().text = "下一关";
        Set(manager, "soundManager", sounds);

        Trigger("Side Camera", "Untagged", 30).AddComponent<EventTrigger>().cameraAngle = CameraController.CameraAngle.Side;
        Trigger("Finish", "Finish", 98).AddComponent<Finish>();
        Sweeper();
        return manager;
    }

    /// <summary>
    /// An arm of blades turning about a hub beside the track, sweeping across the lanes from the
    /// start side towards the finish.
    /// </summary>
    static void Sweeper()
    {
        GameObject sweeper = new GameObject("Sweeper");
        sweeper.transform.localPosition = new Vector3(-6, 0, 70);
        GameObject arm = Child(sweeper, "Arm");
        arm.transform.localRotation = Quaternion.Euler(new Vector3(0, 225, 0));
        for (int r = 2; r <= 10; r++)
        {
            GameObject blade = Child(arm, "Blade", new Vector3(r, 0.5f, 0));
            blade.tag = "Obstacle";
            blade.layer = ObstacleLayer;
            blade.AddComponent<BoxCollider>().isTrigger = true;
        }
        Child(sweeper, "Model").AddComponent<Animator>();
        Rotating rotating = sweeper.AddComponent<Rotating>();
        Set(rotating, "rotatingPart", arm.AddComponent<Rigidbody>());
        Set(rotating, "speed", -30f);
        sweeper.AddComponent<AnimationTime>().startTime = 0.5f;
        sweeper.AddComponent<Obstacle>().monoBehaviours = new MonoBehaviour[] { rotating };
    }

    static GameObject Runner(string name, string tag)
    {
        GameObject runner = Engine.Prefab(new GameObject(name) { tag = tag });
        runner.AddComponent<BoxCollider>().size = new Vector3(0.6f, 2, 0.6f);
        runner.AddComponent<AudioSource>().clip = new AudioClip { name = "fall" };
        GameObject model = Child(runner, "Model");
        model.AddComponent<Animator>();
        model.AddComponent<SkinnedMeshRenderer>();
        GameObject hips = Child(runner, "Hips");
        hips.AddComponent<Rigidbody>();
        runner.AddComponent<CharacterSkin>();
        runner.AddComponent<CharacterController>().hips = hips.transform;
        return runner;
    }

    static GameObject Player()
    {
        GameObject player = Runner("Player", "Player");
        player.GetComponent<CharacterSkin>().randomSkin = false;
        player.AddComponent<PlayerInput>();
        return player;
    }

    static GameObject Enemy()
    {
        GameObject enemy = Runner("Enemy", "Enemy");
        AIInput ai = enemy.AddComponent<AIInput>();
        Set(ai, "rayOrigins", new[] { Child(enemy, "Eyes", new Vector3(0, 0.5f, 0.4f)).transform });
        Set(ai, "sightDistance", 2.5f);
        Set(ai, "obstacleLayer", (LayerMask)(1 << ObstacleLayer));
        enemy.AddComponent<RandomName>();
        Child(enemy, "Name Label", new Vector3(0, 2.5f, 0)).AddComponent<Billboard>();
        return enemy;
    }

    static void Path(string name, float x) => new GameObject(name).AddComponent<PathCreator>().path = new VertexPath(new Vector3(x, 0, 0), new Vector3(x, 0, 100));

    static GameObject Trigger(string name, string tag, float z)
    {
        GameObject trigger = new GameObject(name) { tag = tag };
        trigger.transform.localPosition = new Vector3(0, 0, z);
        BoxCollider box = trigger.AddComponent<BoxCollider>();
        box.size = new Vector3(10, 2, 1);
        box.isTrigger = true;
        return trigger;
    }

    static GameObject Child(GameObject parent, string name, Vector3 position = default)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = position;
        return child;
    }

    /// <summary>
    /// Sets an inspector value, private [SerializeField] fields included.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
