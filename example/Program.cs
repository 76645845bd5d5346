/*
 * Runs the game as a console program: GameScene builds the scene's objects and components by hand,
 * sets their serialized fields by reflection and then activates the scene. Program reads one
 * command per line from standard input. The words tap and back press a key through EngineHost,
 * wait only lets time pass, and any other word presses the button of that name. After each command
 * the game advances in fixed 1/60-second frames, and a one-line description of the visible UI, the
 * disk's angle and the rings' gaps is printed. The loop ends at the end of input or once
 * Application.quitting is raised.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Lean;
using UnityEngine;
using UnityEngine.UI;

// Does what Unity does for the game: builds its scene, runs its frames and takes the player's input.
public class GameScene
{
    /// <summary>
    /// One frame's time in seconds; Run turns a span of time into a count of these, so 0.5 s is 30
    /// frames.
    /// </summary>
    public const float FRAME = 1 / 60f;

    /// <summary>
    /// Every object made through Create, keyed by name; a repeated name would replace the earlier
    /// entry, and the ring template is made directly, so it is not here.
    /// </summary>
    public readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    /// <summary>
    /// The Canvas's descendants in creation order, which is the order Describe prints them in; the
    /// Canvas itself is not included.
    /// </summary>
    private readonly List<GameObject> ui = new List<GameObject>();
    private readonly GameController controller;

    // Built inactive with its serialized fields set, then activated, as Unity loads a scene.
    public GameScene()
    {
        GameObject scene = Create("Scene", null);
        scene.SetActive(false);
        Create("Main Camera", scene).AddComponent<Camera>();
        Create("LeanTouch", scene).AddComponent<LeanTouch>();
        Create("DataManager", scene).AddComponent<DataManager>();
        Create("IABHandler", scene).AddComponent<IABHandler>();
        Create("LeaderBoardHandler", scene).AddComponent<LeaderBoardHandler>();
        GameObject audio = Create("AudioManager", scene);
        AudioSource music = audio.AddComponent<AudioSource>();
        music.clip = new AudioClip();
        music.loop = true;
        Wire(audio.AddComponent<AudioManager>(), "musicSource", music, "effectsSource", audio.AddComponent<AudioSource>(),
            "circleMovedClip", new AudioClip(), "circleHitClip", new AudioClip());

        GameObject center = Create("CenterCircle", scene);
        center.AddComponent<MeshFilter>();
        center.AddComponent<MeshRenderer>();
        center.AddComponent<BuildFilledCircleMesh>().radius = 0.8f;
        GameObject ring = new GameObject("Circle");
        // The ring template stays inactive and outside the scene, so activating the scene does not
        // activate it.
        ring.SetActive(false);
        // A 330-degree arc leaves a 30-degree gap.
        AddCircleMesh(ring, 1.3f, 0.5f, 330);
        ring.AddComponent<CircleCollider2D>();
        ring.AddComponent<RotatingCircle>();
        GameObject disk = Create("Disk", scene);
        // An inner radius of 0 and a full 360 degrees make a solid disk, 0.3 wide to match its
        // collider.
        AddCircleMesh(disk, 0, 0.3f, 360);
        disk.AddComponent<CircleCollider2D>().radius = 0.3f;
        disk.AddComponent<MovingCircle>().cricleRadius = 0.3f;

        GameObject canvas = Create("Canvas", scene);
        ExitPopUpUtils exitPopUpUtils = canvas.AddComponent<ExitPopUpUtils>();
        GameUI gameUI = canvas.AddComponent<GameUI>();
        Text score = AddText("Score", canvas);
        GameObject screen = Create("GameOverScreen", canvas);
        GameObject title = Create("MainMenuTitle", screen);
        GameObject gameOver = Create("GameOverTitle", screen);
        Text gameOverScore = AddText("GameOverScore", gameOver);
        Text topScore = AddText("TopScore", gameOver);
        Button play = AddButton("play", screen);
        // The sound button carries an Image, so Describe prints its sprite's name, one of the two
        // soundSprites set below.
        Image soundImage = AddButton("sound", screen, gameUI.ToggleSound).gameObject.AddComponent<Image>();
        AddButton("share", screen, gameUI.ShareScreenShot);
        AddButton("leaderboard", screen, gameUI.ShowLeaderboard);
        GameObject pro = Create("ProContainer", screen);
        AddButton("removeads", pro, gameUI.RemoveAds);
        GameObject exitPopUp = Create("ExitPopUp", canvas);
        // Hidden, so its yes button can only be pressed after ExitPopUpUtils.ShowExitPopUps shows
        // it.
        exitPopUp.SetActive(false);
        AddButton("yes", exitPopUp, exitPopUpUtils.ConfirmExit);

        GameObject game = Create("Game", scene);
        ShareUtils shareUtils = game.AddComponent<ShareUtils>();
        controller = game.AddComponent<GameController>();
        controller.uiElements = new GameController.UIElements
        {
            scoreText = score, gameOverScreen = screen, playButton = play, mainMenuTitle = title,
            gameOverTitle = gameOver, gameOverScore = gameOverScore, gameOverTopScore = topScore
        };
        Wire(controller, "shareUtils", shareUtils, "shadowContainer", Create("ShadowContainer", scene),
            "circlesContainer", Create("CirclesContainer", scene), "shadowMaterial", new Material(),
            "circleDisappearMaterial", new Material(), "circleMaterial", new Material(),
            "movingDisk", disk, "circlePrefab", ring, "centerCircle", center);
        Wire(exitPopUpUtils, "exitPopUp", exitPopUp);
        Wire(gameUI, "proContainer", pro, "gameOverContainer", screen, "exitPopUtils", exitPopUpUtils,
            "soundImage", soundImage, "soundSprites", new[] { new Sprite { name = "off" }, new Sprite { name = "on" } },
            "shareImageUtils", shareUtils);
        scene.SetActive(true);
    }

    public void Run(float seconds)
    {
        // Math.Round picks the frame count: FRAME itself gives 1 frame, 0.5 gives 30, and zero or
        // negative seconds give none.
        for (int i = 0; i < Math.Round(seconds / FRAME); i++)
        {
            EngineHost.RunFrame(FRAME);
        }
    }

    // Presses the button of that name; a hidden one can't be pressed. False where there is no such button.
    public bool Press(string button)
    {
        Button pressed = objects.GetValueOrDefault(button)?.GetComponent<Button>();
        if (pressed != null && pressed.gameObject.activeInHierarchy)
        {
            pressed.onClick.Invoke();
        }
        // A hidden button still counts as found, so Main runs its time and prints without an
        // unknown-command message.
        return pressed != null;
    }

    // The rings by slot, 5 the outermost, as GameController holds them.
    public RotatingCircle[] Rings()
    {
        // Reads GameController's private m_Circles by reflection; if that field is renamed,
        // GetField gives null and this line throws.
        return (RotatingCircle[])typeof(GameController).GetField("m_Circles", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
    }

    public float DiskAngle()
    {
        Vector3 position = objects["Disk"].transform.position;
        // Atan2 gives -180 to 180 degrees around the origin, and Wrap maps that to 0..360, so a
        // disk at (0, -1) reads 270.
        return Wrap((float)(Math.Atan2(position.y, position.x) * 180 / Math.PI));
    }

    /// <summary>
    /// C# % keeps the dividend's sign, hence the 360 added before the second %: -90 gives -90, then
    /// 270, then 270; 450 gives 90.
    /// </summary>
    public static float Wrap(float degrees) => ((degrees % 360) + 360) % 360;

    // What the screen shows: the active titles and panels with their texts and sprites, then the disk's angle and each
    // ring's gap from the outermost in, as GameController.CheckCollision reads them.
    public string Describe()
    {
        // Text components appear in quotes and Image sprites in brackets, as in name "text" or
        // name[sprite].
        List<string> parts = ui.Where(o => o.activeInHierarchy).Select(o => o.name
            + (o.GetComponent<Text>() is Text text ? " \"" + text.text + "\"" : "")
            + (o.GetComponent<Image>() is Image image ? "[" + image.sprite.name + "]" : "")).ToList();
        if (objects["Disk"].activeInHierarchy)
        {
            parts.Add("| disk " + DiskAngle().ToString("0") + " | gaps");
            // Reverse takes slot 5 first, so gaps print from the outermost ring in, and only
            // active rings are listed.
            foreach (RotatingCircle ring in Rings().Reverse().Where(r => r.gameObject.activeInHierarchy))
            {
                // The mesh's gap starts at 90 degrees and turns with the ring's z rotation; 3
                // degrees are trimmed from each end, hence the 6 below. For z 0 and endAngle 330
                // this prints 93-117.
                float start = ring.transform.rotation.eulerAngles.z + 90 + 3;
                parts.Add(Wrap(start).ToString("0") + "-" + Wrap(start + 360 - ring.CircleMesh.endAngle - 6).ToString("0"));
            }
        }
        return string.Join(" ", parts);
    }

    private GameObject Create(string name, GameObject parent)
    {
        GameObject created = new GameObject(name);
        created.transform.SetParent(parent?.transform);
        objects[name] = created;
        // A child joins ui when its parent is the Canvas or is already in ui, so parents must be
        // created before their children.
        if (parent != null && (parent.name == "Canvas" || ui.Contains(parent)))
        {
            ui.Add(created);
        }
        return created;
    }

    private Text AddText(string name, GameObject parent) => Create(name, parent).AddComponent<Text>();

    private Button AddButton(string name, GameObject parent, UnityEngine.Events.UnityAction onClick = null)
    {
        Button button = Create(name, parent).AddComponent<Button>();
        // With the default null, as for play, no listener is added here.
        button.onClick.AddListener(onClick);
        return button;
    }

    private static void AddCircleMesh(GameObject target, float innerRadius, float circleWidth, float endAngle)
    {
        target.AddComponent<MeshFilter>();
        target.AddComponent<MeshRenderer>();
        BuildCircleMesh mesh = target.AddComponent<BuildCircleMesh>();
        mesh.innerRadius = innerRadius;
        mesh.circleWidth = circleWidth;
        mesh.endAngle = endAngle;
    }

    // Sets serialized fields, private ones too, as the scene's loader does.
    private static void Wire(object component, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            // Names and values must alternate. A name that matches no field makes GetField return
            // null and throws, and an odd count reads past the array at i + 1.
            component.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .SetValue(component, namesAndValues[i + 1]);
        }
    }
}

public static class Program
{
    public static void Main()
    {
        bool quit = false;
        // Application.quitting, raised by Application.Quit through the exit popup's yes button,
        // ends the loop before the next read.
        Application.quitting += () => quit = true;
        GameScene scene = new GameScene();
        // One frame runs before the first Describe, so the first printout shows the state after a
        // frame.
        scene.Run(GameScene.FRAME);
        Console.WriteLine("commands: play, tap, wait SECONDS, back, yes, sound, share, leaderboard, removeads");
        Console.WriteLine(scene.Describe());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // The appended empty word keeps words[1] in range: "wait" alone gives ["wait", ""],
            // whose parse fails, and a blank line gives [""], which names no button.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
            // Tap, back and button presses run half a second; wait replaces this through its out
            // parameter.
            float seconds = 0.5f;
            if (words[0] == "tap" || words[0] == "back")
            {
                EngineHost.Press(words[0] == "tap" ? KeyCode.Mouse0 : KeyCode.Escape);
            }
            else if (words[0] == "wait" ? !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) : !scene.Press(words[0]))
            {
                Console.WriteLine("unknown command: " + line);
                continue;
            }
            // When the command itself quit, as yes does, no more frames run or print.
            if (!quit)
            {
                scene.Run(seconds);
                Console.WriteLine(scene.Describe());
            }
        }
    }
}
