/*
 * Plays the game through the stub engine, one fresh scene per test, and checks what a player would
 * see, hear and keep. The constructor gives each test a new temporary
 * Application.persistentDataPath, captures Console output in a StringWriter and starts a scene;
 * Dispose puts the console back and unloads. Tests press named scene objects, advance time with
 * GameScene.Run and look objects up by name in scene.objects, while Logged counts what the game
 * wrote to the captured console. TapWhen times a tap against the turning gap of the next ring, as
 * a player would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    private const string INTERSTITIAL = "interstitial";
    private readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Held so Dispose can give the console back once the test's output has been captured.
    /// </summary>
    private readonly TextWriter console = Console.Out;
    private GameScene scene;

    public GameTests()
    {
        // A new directory per test keeps files written under persistentDataPath, such as the
        // screenshot, out of other tests; Restart keeps the same path within a test.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Console.SetOut(log);
        Restart();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        EngineHost.Unload();
    }

    // A new start of the game.
    private void Restart()
    {
        // Unload drops the previous objects and coroutines, sets Time.time back to 0 and clears
        // the loaded PlayerPrefs values, so a restart in mid-test reads saved state as a new start
        // would.
        EngineHost.Unload();
        scene = new GameScene();
        // One frame is run so the new scene has started before a test inspects it.
        scene.Run(GameScene.FRAME);
    }

    private void Play()
    {
        scene.Press("play");
        // Half a second after the press, the tests expect the rings dealt and the disk in place.
        scene.Run(0.5f);
    }

    private bool Shows(string name) => scene.objects[name].activeInHierarchy;
    private string Text(string name) => scene.objects[name].GetComponent<Text>().text;
    /// <summary>
    /// Shifts by 180 around GameScene.Wrap so the result is centred on zero, as the ±0.5 check in
    /// the deal test needs; with Wrap into 0 to 360, 350 gives Wrap(530) - 180 = -10.
    /// </summary>
    private static float Delta(float degrees) => GameScene.Wrap(degrees + 180) - 180;
    /// <summary>
    /// Worked through: with rotation z = 0 and endAngle 300, this gives 0 + 90 + 60 / 2 = 120
    /// degrees.
    /// </summary>
    private static float GapCenter(RotatingCircle ring) => ring.transform.rotation.eulerAngles.z + 90 + (360 - ring.CircleMesh.endAngle) / 2;
    /// <summary>
    /// Counts non-overlapping occurrences: a log holding "signed in" twice splits into three parts,
    /// giving 2.
    /// </summary>
    private int Logged(string text) => log.ToString().Split(text).Length - 1;

    // Waits as a player does until the next ring's gap will (or will not) face the disk when it sweeps into it, then
    // taps. The ring turns six more frames before it reaches the disk, which stays still once the tap lands.
    private void TapWhen(bool facing)
    {
        // NaN makes the first frame's offset NaN, and both comparisons below are false for NaN, so
        // no tap lands before one frame's turn has been measured.
        float previous = float.NaN;
        for (int frame = 0; frame < 60 * 600; frame++)
        {
            float center = GapCenter(scene.Rings()[4]);
            // Delta(center - previous) is the last frame's turn; six of them are added to predict
            // the gap, so a gap at 100 turning 2 per frame is judged at 112 against the disk
            // angle.
            float offset = Math.Abs(Delta(center + 6 * Delta(center - previous) - scene.DiskAngle()));
            // Facing needs the prediction within 4 degrees of the disk; not facing needs more than
            // 90, well clear of the gap.
            if (facing ? offset < 4 : offset > 90)
            {
                EngineHost.Press(KeyCode.Mouse0);
                scene.Run(0.5f);
                return;
            }
            previous = center;
            scene.Run(GameScene.FRAME);
        }
        // Reached only after 36000 frames without a match.
        Assert.Fail("the gap never came round");
    }

    [Fact]
    public void StartShowsTheMainMenuWithoutBoard()
    {
        Assert.True(Shows("MainMenuTitle") && Shows("play") && Shows("ProContainer"));
        Assert.False(Shows("GameOverTitle") || Shows("Score") || Shows("Disk"));
        Assert.Null(scene.Rings());
    }

    [Fact]
    public void PlayDealsSixRingsWithTheDiskTurningInTheOutermostGap()
    {
        Play();
        Assert.All(scene.Rings(), ring => Assert.True(ring.gameObject.activeSelf));
        // Index 5 is the outermost ring, with inner radius 5.1; the disk starts in its gap.
        Assert.Equal(5.1f, scene.Rings()[5].CircleMesh.innerRadius, 3);
        Assert.InRange(Delta(GapCenter(scene.Rings()[5]) - scene.DiskAngle()), -0.5f, 0.5f);
        Assert.Equal("0", Text("Score"));
        Assert.False(Shows("GameOverScreen"));
        GameController game = scene.objects["Game"].GetComponent<GameController>();
        // After six calls the disk hangs from ring 0, the innermost one.
        for (int step = 0; step < 6; step++)
        {
            game.SetMoveDiskPos();
        }
        Assert.Same(scene.Rings()[0].transform, scene.objects["Disk"].transform.parent);
    }

    [Fact]
    public void TapThroughTheGapScoresAndMovesTheRingsOut()
    {
        Play();
        RotatingCircle[] before = scene.Rings().ToArray();
        TapWhen(true);
        RotatingCircle[] after = scene.Rings();
        Assert.Equal("1", Text("Score"));
        // Each old ring moves one place outward, the old outermost is switched off and a new
        // innermost ring of radius 1.1 appears at index 0.
        Assert.Equal(before.Take(5), after.Skip(1));
        Assert.Equal(5.1f, after[5].CircleMesh.innerRadius, 3);
        Assert.DoesNotContain(after[0], before);
        Assert.Equal(1.1f, after[0].CircleMesh.innerRadius, 3);
        Assert.False(before[5].gameObject.activeSelf);
        Assert.True(Shows("Disk"));
    }

    [Fact]
    public void MissedTapEndsTheGameAndPlayStartsAgainAtZero()
    {
        Play();
        // Kept to check that the red of a miss gives way to the original colour.
        Color colors = Camera.main.backgroundColor;
        // Scoring once first makes the game-over score "1" rather than "0".
        TapWhen(true);
        TapWhen(false);
        Assert.Equal(new Color(183 / 255f, 28 / 255f, 28 / 255f), Camera.main.backgroundColor);
        Assert.False(Shows("Disk") || Shows("play"));
        // The game-over title and play button are expected 0.6 seconds after the miss, not at
        // once.
        scene.Run(0.6f);
        Assert.True(Shows("GameOverTitle") && Shows("play"));
        Assert.False(Shows("MainMenuTitle") || scene.Rings().Any(ring => ring.gameObject.activeSelf));
        Assert.Equal("1", Text("GameOverScore"));
        scene.Run(1);
        Assert.Equal(colors, Camera.main.backgroundColor);
        Play();
        Assert.Equal("0", Text("Score"));
        // A new game must bring every ring back to scale 1 in x.
        Assert.All(scene.Rings(), ring => Assert.Equal(1, ring.transform.localScale.x));
    }

    [Fact]
    public void TopScoreIsKeptAcrossStartsAndOnlyABetterScoreReplacesIt()
    {
        Play();
        TapWhen(true);
        TapWhen(false);
        // Same temporary directory, so the top score of 1 saved before must be read back by the
        // new start.
        Restart();
        Play();
        TapWhen(false);
        scene.Run(0.6f);
        Assert.Equal("0", Text("GameOverScore"));
        Assert.Equal("1", Text("TopScore"));
    }

    [Fact]
    public void SoundButtonMutesTheMusicAndTheChoiceIsKept()
    {
        AudioSource music = scene.objects["AudioManager"].GetComponent<AudioSource>();
        Assert.False(music.mute);
        scene.Press("sound");
        Assert.True(music.mute);
        Restart();
        music = scene.objects["AudioManager"].GetComponent<AudioSource>();
        Assert.True(music.mute);
        Assert.Equal("off", scene.objects["sound"].GetComponent<Image>().sprite.name);
        scene.Press("sound");
        Assert.False(music.mute);
        Assert.Equal("on", scene.objects["sound"].GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void PlayStartsTheMusicAndAMissStopsIt()
    {
        AudioSource music = scene.objects["AudioManager"].GetComponent<AudioSource>();
        Play();
        Assert.True(music.isPlaying);
        TapWhen(false);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void ProClearsTheAdsAndHidesTheRemoveAdsPanel()
    {
        // Given before Restart so the new scene starts as pro; EngineHost.Unload does not reset
        // the store, so finally takes the item back or later tests would start as pro.
        StoreInventory.GiveItem("pro_package", 1);
        try
        {
            Restart();
            Assert.False(Shows("ProContainer"));
            Advertisement.Show(INTERSTITIAL);
            Play();
            Assert.False(Advertisement.IsReady(INTERSTITIAL));
        }
        finally
        {
            StoreInventory.GiveItem("pro_package", -1);
        }
    }

    [Fact]
    public void RemoveAdsIsNotPaidUntilThePurchaseComes()
    {
        Restart();
        scene.Press("removeads");
        // The press alone only logs that the package was not paid and leaves the panel shown.
        Assert.Equal(1, Logged("pro_package was not paid"));
        Assert.True(Shows("ProContainer"));
        // The market purchase of the no-ads item is what hides the panel.
        StoreEvents.OnMarketPurchase(CoinsAsset.NO_ADS_LTVG, "", new Dictionary<string, string>());
        Assert.False(Shows("ProContainer"));
    }

    [Fact]
    public void InterstitialShowsOnGameOverAtMostOnceAMinuteAndNotAfterClearAllAds()
    {
        Play();
        Assert.True(Advertisement.IsReady(INTERSTITIAL));
        // This game over comes less than a minute after the start, so no interstitial is shown and
        // it stays ready.
        TapWhen(false);
        scene.Run(1);
        Assert.True(Advertisement.IsReady(INTERSTITIAL));
        // After a minute has passed, the next game over shows the interstitial, so it is no longer
        // ready.
        scene.Run(60);
        Play();
        TapWhen(false);
        scene.Run(1);
        Assert.False(Advertisement.IsReady(INTERSTITIAL));
        Play();
        // After clearAllAds, even a game over a minute later shows no interstitial.
        IABHandler.Instance.AdScript.clearAllAds();
        scene.Run(60);
        TapWhen(false);
        scene.Run(1);
        Assert.True(Advertisement.IsReady(INTERSTITIAL));
    }

    [Fact]
    public void ShareAsksPermissionThenSharesTheScreenshotOnceFocusIsBack()
    {
        scene.Press("share");
        // Nothing is shared on the press; the next frame delivers the return of focus that sharing
        // waits for.
        Assert.Equal(0, Logged("Share:"));
        scene.Run(GameScene.FRAME);
        string screenshot = Path.Combine(Application.persistentDataPath, "screenshot.png");
        // The screenshot file must begin with the PNG signature's first four bytes.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(screenshot).Take(4));
        Assert.Equal(1, Logged("Share: " + screenshot));
        scene.Press("share");
        // A second press shares at once, without running a frame.
        Assert.Equal(2, Logged("Share: " + screenshot));
    }

    [Fact]
    public void LeaderboardSignsInOnce()
    {
        scene.Press("leaderboard");
        scene.Press("leaderboard");
        Assert.Equal(1, Logged("signed in"));
        Assert.Equal(2, Logged("leaderboard opened"));
    }

    [Fact]
    public void BackKeyShowsTheExitPopUpOutsidePlayAndYesQuits()
    {
        bool quit = false;
        // Removed again before the asserts, so the static Application.quitting keeps no handler
        // into later tests.
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Play();
        // During play the back key must not open the pop-up.
        EngineHost.Press(KeyCode.Escape);
        scene.Run(GameScene.FRAME);
        Assert.False(Shows("ExitPopUp"));
        TapWhen(false);
        scene.Run(0.6f);
        EngineHost.Press(KeyCode.Escape);
        scene.Run(GameScene.FRAME);
        Assert.True(Shows("ExitPopUp"));
        scene.Press("yes");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void ExampleAnswersItsCommands()
    {
        // Drops the scene the constructor started before Program.Main builds and reads commands
        // from the redirected input.
        EngineHost.Unload();
        Console.SetIn(new StringReader("play\nfly\nwait 0.1\n"));
        Program.Main();
        string[] lines = log.ToString().Split('\n');
        // lines[0] is skipped; each command's answer is checked by its line prefix, "fly" giving
        // the unknown-command reply.
        Assert.StartsWith("GameOverScreen MainMenuTitle play", lines[1]);
        Assert.StartsWith("Score \"0\" | disk", lines[2]);
        Assert.StartsWith("unknown command: fly", lines[3]);
        Assert.StartsWith("Score \"0\" | disk", lines[4]);
    }
}
