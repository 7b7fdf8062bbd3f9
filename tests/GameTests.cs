/*
 * Plays the game's scene frame by frame and checks menus, steering, AI behaviour, knockouts,
 * ranking, levels, maps, names, and the ad, analytics and notification calls. xUnit makes a new
 * instance for each test, so the constructor seeds Random with 7, empties PlayerPrefs, redirects
 * standard error into a buffer and loads a scene, and Dispose restores standard error. Tests
 * either click through scene.click, which returns null when the click goes through and a message
 * otherwise, or set player fields directly, then move time on with Engine.Frame and Engine.Run.
 * Many assertions count lines that were written to standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game played through the example's scene: clicks as the example's commands give them, the
/// pointer through Input and time through frames. Each test starts a fresh, seeded scene with empty
/// PlayerPrefs, and keeps the log to read what the SDK stand-ins were told.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Kept so Dispose can put the process-wide error stream back. Console.Error, PlayerPrefs,
    /// Random and the engine's object list are all shared statics, which is why test
    /// parallelization is switched off for the assembly.
    /// </summary>
    private readonly TextWriter standardError = Console.Error;
    /// <summary>
    /// Gathers standard error for the whole test across reloads, so logCount totals include lines
    /// from every scene loaded during it.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private Scene scene;

    public GameTests()
    {
        // Seeding fixes the sequence UnityEngine.Random gives, so each run of a test sees the same
        // random choices.
        Random.InitState(7);
        // Clears values saved by an earlier test. loadScene does not clear them, and
        // levelAndXpPersistToTheNextStart relies on that.
        PlayerPrefs.DeleteAll();
        Console.SetError(log);
        loadScene();
    }

    public void Dispose()
    {
        Console.SetError(standardError);
    }

    private void loadScene()
    {
        // The engine is emptied before the new scene is built, and one frame then runs before any
        // test reads the scene.
        Engine.Clear();
        scene = new Scene();
        Engine.Frame();
    }

    private void startRound()
    {
        // The round begins exactly two seconds after the click (see
        // startShowsTheTutorialThenBeginsTheRound), so the state here is IN_GAME.
        Assert.Null(scene.click("start"));
        Engine.Run(2);
    }

    private int logCount(string text)
    {
        // A message logged twice counts 2, because each line of the captured output that contains
        // the text is counted.
        return log.ToString().Split('\n').Count(line => line.Contains(text));
    }

    /// <summary>Drops the player off the platform and plays on until the game-over panel shows.</summary>
    private void knockOutPlayer()
    {
        // The 250-frame cap makes a panel that never shows fail the assertion below instead of
        // looping forever.
        scene.myPlayer.transform.position = new Vector3(0, 1.8f, -30);
        for (int i = 0; i < 250 && !scene.uiManager.gameOverPanel.activeSelf; i++)
        {
            Engine.Frame();
        }
        Assert.True(scene.uiManager.gameOverPanel.activeSelf);
    }

    [Fact]
    public void startShowsTheTutorialThenBeginsTheRound()
    {
        Assert.Null(scene.click("start"));
        Assert.True(scene.uiManager.tutorialPanel.activeInHierarchy);
        Assert.False(scene.uiManager.mainMenuPanel.activeSelf);
        // The state is still MAIN_MENU at 1.9 s and IN_GAME 0.1 s later, which pins the tutorial
        // to two seconds.
        Engine.Run(1.9f);
        Assert.Equal(GameStates.MAIN_MENU, scene.gameManager.gameState);

        Engine.Run(0.1f);
        Assert.False(scene.uiManager.tutorialPanel.activeSelf);
        Assert.Equal(GameStates.IN_GAME, scene.gameManager.gameState);
        Assert.Equal("0", scene.uiManager.inGameKillText.text);
        // Starting the round releases every body, so neither the AIs nor the player stay
        // kinematic.
        Assert.All(scene.ais(), ai => Assert.False(ai._rigidbody.isKinematic));
        Assert.False(scene.myPlayer._rigidbody.isKinematic);
        // With the main menu hidden, clicking start returns the not-on-screen message instead of
        // null.
        Assert.Equal("The start button is not on screen.", scene.click("start"));
    }

    [Fact]
    public void dragSteersThePlayerAndTheCameraFollows()
    {
        startRound();
        // Pressing at (500, 500), letting a frame pass, then moving to (500, 600) is a 100-pixel
        // upward drag, which must become Vector3.forward.
        Engine.PointerDown(new Vector2(500, 500));
        Engine.Frame();
        Engine.PointerMove(new Vector2(500, 600));
        Engine.Run(1);

        MyPlayer player = scene.myPlayer;
        Assert.Equal(Vector3.forward, player.direction);
        // The player starts at z -20 (checked in continueBanksTheXpAndSetsUpTheNextMap), so z
        // above -17 means more than 3 units of forward travel in about a second.
        Assert.True(player.transform.position.z > -17);
        Assert.Equal(0, player.transform.eulerAngles.y, 1);
        // The camera must trail 20 units behind in z on the player's x, to three decimals.
        Assert.Equal(player.transform.position.z - 20, scene.mainCamera.transform.position.z, 3);
        Assert.Equal(player.transform.position.x, scene.mainCamera.transform.position.x, 3);
        Assert.InRange(float.Parse(player.scoreText.text), 0.9f, 1.1f);
    }

    [Fact]
    public void aisSpawnApartAtTheMapsSpawnPointsWithNamesAndColours()
    {
        List<Player> ais = scene.ais();
        Assert.Equal(10, ais.Count);
        // Distinct comes before the count, so any repeated name brings the total below 10.
        Assert.Equal(10, ais.Select(ai => ai.nameText.text).Distinct().Count(name => scene.nameManager.nameList.Contains(name)));
        List<Vector3> spawnPoints = scene.mapManager.getActiveMapPositionList();
        foreach (Player ai in ais)
        {
            Assert.Contains(ai.transform.position, spawnPoints);
            Assert.Contains(ai._renderer.materials[0].GetColor("_Color"), scene.colorManager.colorList);
            // Each AI must be more than 3 units from the player and, checked pair by pair, from
            // every other AI.
            Assert.True(Vector3.Distance(ai.transform.position, scene.myPlayer.transform.position) > 3);
            Assert.All(ais.Where(other => other != ai), other => Assert.True(Vector3.Distance(ai.transform.position, other.transform.position) > 3));
        }
    }

    [Fact]
    public void aisChaseARivalAfterFiveSecondsWithoutAHit()
    {
        // No round is started here, so the checks at 4.8 s and 5.2 s bracket the five-second mark
        // counted from the scene's first frame.
        Engine.Run(4.8f);
        Assert.All(scene.ais(), ai => Assert.False(ai.engagedToAPlayer));
        Engine.Run(0.4f);
        Assert.All(scene.ais(), ai => Assert.True(ai.engagedToAPlayer && ai.targetPlayer != null));
    }

    [Fact]
    public void aiTurnsAwayFromTheVoidAhead()
    {
        startRound();
        Player ai = scene.ais()[0];
        Vector3 overTheEdge = new Vector3(30, 1.8f, -7);
        // The AI is freed from any target and faces inward (negative x) toward a target past the
        // edge, and one frame must leave that target unchanged.
        ai.engagedToAPlayer = false;
        ai.targetPlayer = null;
        ai.targetPos = overTheEdge;
        ai.direction = -Vector3.right;
        ai.transform.position = new Vector3(15.3f, 1.8f, -7);
        Engine.Frame();
        Assert.Equal(overTheEdge, ai.targetPos);

        // Once it faces +x toward x 30, the AI must either pick a player or take a target short of
        // x 16, and its direction must turn away from pure +x.
        ai.direction = Vector3.right;
        Engine.Frame();
        Assert.True(ai.targetPlayer != null || ai.targetPos.x < 16);
        Assert.True(ai.direction.x < 1);
    }

    [Fact]
    public void bumpMarksTheHitBumperAndKnocksItAlongTheHittersWay()
    {
        startRound();
        Player ai = scene.ais()[0];
        // The AI is placed 1.2 units along +x from the player's start and set to chase it, so
        // contact should come within the 50-frame cap.
        ai.transform.position = new Vector3(1.2f, 1.8f, -20);
        ai._rigidbody.velocity = Vector3.zero;
        ai.targetPlayer = scene.myPlayer;
        ai.engagedToAPlayer = true;
        for (int i = 0; i < 50 && ai.lastBeenHitBy == null; i++)
        {
            Engine.Frame();
        }
        // Each side records the other as its last hitter and both move to layer 9. The AI, on the
        // +x side, is knocked along +x faster than 20.
        Assert.True(ai.lastBeenHitBy == scene.myPlayer);
        Assert.True(scene.myPlayer.lastBeenHitBy == ai);
        Assert.Equal(9, ai.gameObject.layer);
        Assert.Equal(9, scene.myPlayer.gameObject.layer);
        Assert.True(ai._rigidbody.velocity.x > 20);

        // Nothing else may touch it while it waits to leave layer 9.
        scene.ais().FindAll(other => other != ai).ForEach(other => UnityEngine.Object.Destroy(other.gameObject));
        // The player is frozen and moved away so that only the timer can change the layer below.
        scene.myPlayer.freeze();
        scene.myPlayer.transform.position = new Vector3(15, 1.8f, 8);
        // Layer 9 still holds after 1.9 s and is back to 0 by 2.0 s, counted from the frame the
        // hit was seen.
        Engine.Run(1.9f);
        Assert.Equal(9, ai.gameObject.layer);
        Engine.Run(0.1f);
        Assert.Equal(0, ai.gameObject.layer);
    }

    [Fact]
    public void knockedOutAiCreditsTheLastHitterAndTheLastOneOutWins()
    {
        startRound();
        scene.myPlayer.direction = Vector3.zero;
        Player ai = scene.ais()[0];
        ai.lastBeenHitBy = scene.myPlayer;
        // x 20 is past the x 16 bound of the test above, and the AI is already marked as hit by
        // the player, so its fall is credited to the player.
        ai.transform.position = new Vector3(20, 1.8f, -7);
        Engine.Run(1.5f);

        // The destroyed AI equals null by the UnityEngine equality, yet its fields can still be
        // read, which lets the particle system be checked.
        Assert.True(ai == null);
        Assert.True(ai._particleSystem.isPlaying);
        Assert.Equal(3, ai._particleSystem.transform.position.y);
        Assert.Equal(9, scene.ais().Count);
        Assert.Equal(1, scene.myPlayer.getKillCount());
        Assert.Equal("1", scene.uiManager.inGameKillText.text);
        Assert.True(scene.myPlayer.getScore() >= 10);
        Assert.Equal(0.6f, scene.myPlayer.playerSize, 4);

        foreach (Player other in scene.ais())
        {
            // Each remaining AI goes to x 20 at its own z, 2 units apart, which leaves the player
            // as the last one on the platform.
            other.transform.position = new Vector3(20, 1.8f, -7 + 2 * scene.ais().IndexOf(other));
        }
        Engine.Run(1.5f);
        Assert.Empty(scene.ais());
        Assert.True(scene.uiManager.gameOverPanel.activeSelf);
        Assert.Equal("1", scene.uiManager.rankText.text);
        Assert.True(scene.uiManager.rank1Panel.activeSelf);
        Assert.False(string.IsNullOrEmpty(scene.uiManager.rank1DescriptionText.text));
    }

    [Fact]
    public void fallenPlayerSeesGameOverASecondLater()
    {
        startRound();
        // Unlike knockOutPlayer, this loop waits on the state and has no frame cap.
        scene.myPlayer.transform.position = new Vector3(0, 1.8f, -30);
        while (scene.gameManager.gameState == GameStates.IN_GAME)
        {
            Engine.Frame();
        }
        Assert.True(scene.myPlayer.transform.position.y <= 0.1f);
        // The panel is still hidden 0.96 s after the state changes and shows at 1.0 s.
        Engine.Run(0.96f);
        Assert.False(scene.uiManager.gameOverPanel.activeSelf);
        Engine.Run(0.04f);

        Assert.True(scene.uiManager.gameOverPanel.activeSelf);
        Assert.False(scene.uiManager.inGamePanel.activeSelf);
        // The player falls first with no kills, so it ranks 11th of 11: ten AIs plus the player.
        Assert.Equal("11", scene.uiManager.rankText.text);
        Assert.Equal("0", scene.uiManager.killText.text);
        Assert.Equal(scene.myPlayer.getScore() + " !", scene.uiManager.xpText.text);
        Assert.True(scene.uiManager.doubleXpButton.interactable);
    }

    [Fact]
    public void continueBanksTheXpAndSetsUpTheNextMap()
    {
        startRound();
        // One second of play gives a score above zero to bank.
        Engine.Run(1);
        knockOutPlayer();
        int score = scene.myPlayer.getScore();
        int map = scene.mapManager.activeMapIndex;
        List<Player> oldAis = scene.ais();
        Assert.Null(scene.click("continue"));

        Assert.True(scene.uiManager.mainMenuPanel.activeSelf);
        Assert.False(scene.uiManager.gameOverPanel.activeSelf);
        Assert.True(score > 0);
        // The banked XP shows against level 1's need of 150.
        Assert.Equal(score + " / 150", scene.levelManager.ratioText.text);
        Assert.NotEqual(map, scene.mapManager.activeMapIndex);
        Assert.True(scene.mapManager.mapList[scene.mapManager.activeMapIndex].activeSelf);
        Assert.Equal(new Vector3(0, 1.8f, -20), scene.myPlayer.transform.position);
        Assert.True(scene.myPlayer._rigidbody.isKinematic);
        Assert.Equal(0, scene.myPlayer.getScore());
        Assert.All(oldAis, ai => Assert.True(ai == null));
        Assert.Equal(10, scene.ais().Count);
        Assert.Equal(0, logCount("interstitial shown"));
    }

    [Fact]
    public void doubleXpBanksTwiceTheScoreOnce()
    {
        startRound();
        Engine.Run(1);
        knockOutPlayer();
        int score = scene.myPlayer.getScore();
        // The click banks twice the score at once and logs one DoubleXpClicked event.
        Assert.Null(scene.click("double"));

        Assert.True(scene.uiManager.mainMenuPanel.activeSelf);
        Assert.Equal(2 * score, scene.levelManager.CURRENT_XP);
        Assert.Equal(1, logCount("design event MyMetaData:DoubleXpClicked"));
        // Calling onIncentivizedAdSuccess by hand must leave the whole XP at twice the score and
        // log no second event.
        AdManager.instance.onIncentivizedAdSuccess();
        Assert.Equal(2 * score, scene.levelManager.WHOLE_XP);
        Assert.Equal(1, logCount("design event MyMetaData:DoubleXpClicked"));
    }

    [Fact]
    public void colourArrowsCycleThePlayersColourAndWrapBothWays()
    {
        List<Color> colours = scene.colorManager.colorList;
        // The player starts on colour 0, so prev wraps to the last colour on both materials, and
        // next then wraps back to 0.
        Assert.Null(scene.click("prev"));
        Assert.Equal(colours[colours.Count - 1], scene.myPlayer._renderer.materials[0].GetColor("_Color"));
        Assert.Equal(colours[colours.Count - 1], scene.myPlayer._renderer.materials[1].GetColor("_Color"));
        Assert.Null(scene.click("next"));
        Assert.Equal(colours[0], scene.myPlayer._renderer.materials[0].GetColor("_Color"));
        Assert.Null(scene.click("next"));
        Assert.Equal(colours[1], scene.myPlayer._renderer.materials[0].GetColor("_Color"));
    }

    [Fact]
    public void levelAndXpPersistToTheNextStart()
    {
        // 200 XP passes level 1's need of 150 and leaves 50 toward level 2's 250. loadScene keeps
        // PlayerPrefs, so the reload reads both values back.
        scene.levelManager.collectXp(200);
        loadScene();
        Assert.Equal("Level 2", scene.levelManager.levelText.text);
        Assert.Equal("50 / 250", scene.levelManager.ratioText.text);
        // 6000 XP in all reaches exactly level 11, which fits needs rising by 100 a level: 150 +
        // 250 + ... + 1050 = 6000. Both progress bars are hidden at that level.
        scene.levelManager.collectXp(5800);
        loadScene();
        Assert.Equal(11, scene.levelManager.LEVEL);
        Assert.False(scene.levelManager.levelBarContainer.activeSelf);
        Assert.False(scene.levelManager.level10ProgressBarContainer.activeSelf);
    }

    [Fact]
    public void adsStartWithABannerOneConsentAndARewardedAd()
    {
        Assert.Equal(1, logCount("banner shown at the bottom"));
        Assert.Equal(1, logCount("GDPR consent True"));
        Assert.True(AdManager.instance.isIncentivizedAvailable());
        // Right after the start a rewarded ad is ready, but an interstitial may not show yet.
        Assert.False(AdManager.instance.canShowAd());
        loadScene();
        // The log spans both loads, so a count still at 1 means the consent line was not written
        // again on reload.
        Assert.Equal(1, logCount("GDPR consent True"));
    }

    [Fact]
    public void notificationsStartWithTheOpenedHandler()
    {
        Assert.Equal(1, logCount("OneSignal: started for YOUR_ONESIGNAL_APP_ID, opened notifications handled"));
        Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.inFocusDisplayType);
    }

    [Fact]
    public void analyticsStartsWithTheGame()
    {
        Assert.Equal(1, logCount("GameAnalytics: initialized"));
    }

    [Fact]
    public void gameManagerStaysOnlyInItsOwnBuild()
    {
        Assert.True(scene.gameManager != null);
        // Application.identifier is a shared static, so the finally block restores it for the
        // tests that follow.
        string identifier = Application.identifier;
        try
        {
            Engine.Clear();
            scene = new Scene();
            // The identifier changes after the scene is built but before its first frame, and
            // after that frame the game manager is gone.
            Application.identifier = "com.another.build";
            Engine.Frame();
            Assert.True(scene.gameManager == null);
        }
        finally
        {
            Application.identifier = identifier;
        }
    }

    [Fact]
    public void denemePlayerMovesKnocksBackDecaysAndResets()
    {
        // This scene is built alone on a cleared engine, replacing the one the constructor loaded.
        Engine.Clear();
        DenemePlayer deneme = Scene.buildDeneme();
        Engine.Frame();
        float mass = deneme.mass;
        Engine.Run(1);
        // One second brings mass to 199/200 of its start, and the body rests at y 1.85.
        Assert.Equal(mass * 199 / 200, deneme.mass, 3);
        Assert.Equal(1.85f, deneme.transform.position.y, 3);

        // GUI button 0 sets the direction to forward and turns the attack path so its local x
        // points along +z.
        Engine.ClickGuiButton(0);
        Assert.Equal(Vector3.forward, deneme.direction);
        Assert.True(deneme.attackPath.transform.localRotation * Vector3.right == Vector3.forward);
        Engine.Run(0.5f);
        Rigidbody body = deneme.GetComponent<Rigidbody>();
        Assert.True(body.velocity.z > 1);
        // Button 1 throws the body back: z velocity goes from above 1 to below -5.
        Engine.ClickGuiButton(1);
        Assert.True(body.velocity.z < -5);

        // Deactivating resets mass to 0.995, direction to zero and the name to 00000.
        deneme.gameObject.SetActive(false);
        Assert.Equal(0.995f, deneme.mass, 4);
        Assert.Equal(Vector3.zero, deneme.direction);
        Assert.Equal("00000", deneme.name);
    }

    [Fact]
    public void relativeSizeScalesTheKnockback()
    {
        // The private GetRelativeSize is reached through reflection and takes the opponent's size
        // first, then the player's.
        MethodInfo relativeSize = typeof(Player).GetMethod("GetRelativeSize", BindingFlags.Instance | BindingFlags.NonPublic);
        float relative(float opponent, float mine) => (float)relativeSize.Invoke(scene.myPlayer, new object[] { opponent, mine });
        // Sizes 0.55 against 0.5 give 1; 0.864 against 0.5 gives 1 + 0.364 = 1.364, and the
        // reverse gives 1 - 0.364 = 0.636.
        Assert.Equal(1, relative(0.55f, 0.5f));
        Assert.Equal(1.364f, relative(0.864f, 0.5f), 4);
        Assert.Equal(0.636f, relative(0.5f, 0.864f), 4);
    }

    [Fact]
    public void collectXpCrossesSeveralLevelsWithOneEvent()
    {
        scene.levelManager.collectXp(100);
        // This call takes the total from 100 to 400 = 150 + 250, crossing two levels to land on
        // level 3 with 0 left. Only one LevelUpped event is logged, and it names level 3.
        scene.levelManager.collectXp(300);
        Assert.Equal(3, scene.levelManager.LEVEL);
        Assert.Equal(0, scene.levelManager.CURRENT_XP);
        Assert.Equal(400, scene.levelManager.WHOLE_XP);
        Assert.Equal("0 / 350", scene.levelManager.ratioText.text);
        Assert.Equal(1, logCount("design event MyMetaData:LevelUpped"));
        Assert.Equal(1, logCount("design event MyMetaData:LevelUppedTo_3 1"));
    }

    [Fact]
    public void mapsDoNotRepeatWithinACycle()
    {
        // Four cycles of three maps each, where the first map of the first cycle is the one
        // already active. Each cycle must show all three indices once, with only that map and its
        // plane active. Repeats across a cycle boundary are not checked because seen is reset each
        // cycle.
        for (int cycle = 0; cycle < 4; cycle++)
        {
            var seen = new HashSet<int>();
            for (int i = 0; i < 3; i++)
            {
                if (cycle + i > 0)
                {
                    scene.mapManager.activateNextMap();
                }
                int active = scene.mapManager.activeMapIndex;
                Assert.True(seen.Add(active));
                Assert.Equal(new[] { 0, 1, 2 }.Select(m => m == active), scene.mapManager.mapList.Select(map => map.activeSelf));
                Assert.Equal(new[] { 0, 1, 2 }.Select(m => m == active), scene.mapManager.planeList.Select(plane => plane.activeSelf));
            }
        }
    }

    [Fact]
    public void gameOverRanksTheFallenPlayer()
    {
        startRound();
        scene.myPlayer.incrementKillCount();
        // gameOver is called directly. With one kill against the AIs' none, the rank text is 2 and
        // the winner panel stays hidden.
        scene.gameManager.gameOver(false);
        Assert.Equal("2", scene.uiManager.rankText.text);
        Assert.False(scene.uiManager.rank1Panel.activeSelf);

        // Once an AI has two kills to the player's one, the rank becomes 11.
        scene.ais()[3].incrementKillCount();
        scene.ais()[3].incrementKillCount();
        scene.gameManager.gameOver(false);
        Assert.Equal("11", scene.uiManager.rankText.text);
    }

    [Fact]
    public void interstitialWaitsForItsCooldown()
    {
        // An interstitial is too early at 44.5 s from the start and allowed at 45.5 s, so the
        // cooldown ends between the two.
        Engine.Run(44.5f);
        AdManager.instance.showAd();
        Assert.Equal(0, logCount("interstitial shown"));
        Engine.Run(1);
        Assert.True(AdManager.instance.canShowAd());
        AdManager.instance.showAd();
        Assert.Equal(1, logCount("interstitial shown"));
        Assert.False(AdManager.instance.canShowAd());

        // Another 45.5 s clears the cooldown again, and showing a rewarded ad starts it anew.
        Engine.Run(45.5f);
        Assert.True(AdManager.instance.canShowAd());
        AdManager.instance.showIncentivizedAd();
        Assert.False(AdManager.instance.canShowAd());
    }

    [Fact]
    public void namesDoNotRepeatUntilEveryNameIsGiven()
    {
        // Ten AI names plus two drawn ones equal the whole sorted list, so the list holds twelve
        // names and none repeats until all have been given.
        List<string> names = scene.ais().Select(ai => ai.nameText.text).ToList();
        names.Add(scene.nameManager.getRandomName(false));
        names.Add(scene.nameManager.getRandomName(false));
        Assert.Equal(scene.nameManager.nameList.OrderBy(n => n), names.OrderBy(n => n));

        // The query is lazy and Distinct().Count() enumerates it once, so exactly twelve draws are
        // made, and all twelve must differ.
        var nextCycle = Enumerable.Range(0, 12).Select(i => scene.nameManager.getRandomName(false));
        Assert.Equal(12, nextCycle.Distinct().Count());
    }
}
