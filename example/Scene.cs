/*
 * Builds the game's objects, wires the inspector references the scripts read, and hands them to
 * the host through public fields and the buttons table. Objects without a parent go through make,
 * which holds them inactive in roots until the constructor's last loop, so every field is assigned
 * before any script wakes. Children share that inactivity through their root. The bumper prefab
 * and the map platforms are built with new GameObject instead, so they stay out of roots.
 * buildDeneme is static and builds its own small scene without any of these.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what the game's Unity scene holds: its objects with their inspector values, the three maps
/// and the inactive bumper prefab. Every object is woken once all are built, as a scene load does.
/// </summary>
public class Scene
{
    /// <summary>
    /// Entry i names colorList[i], so both lists must keep the same length and order.
    /// </summary>
    public static readonly string[] colorNames = { "red", "blue", "green", "yellow", "purple" };

    public GameManager gameManager;
    public UIManager uiManager;
    public LevelManager levelManager;
    public MapManager mapManager;
    public ColorManager colorManager;
    public NameManager nameManager;
    public MyPlayer myPlayer;
    public Camera mainCamera;

    /// <summary>The on-screen buttons by name, each with what a click on it does.</summary>
    public readonly Dictionary<string, (Button button, System.Action click)> buttons = new Dictionary<string, (Button, System.Action)>();

    /// <summary>
    /// Filled by make in creation order, which is also the order in which the final loop activates
    /// them.
    /// </summary>
    private readonly List<GameObject> roots = new List<GameObject>();

    public Scene()
    {
        mainCamera = make("Main Camera").AddComponent<Camera>();
        mainCamera.transform.position = new Vector3(0, 12, -40);

        uiManager = make("UIManager").AddComponent<UIManager>();
        levelManager = make("LevelManager").AddComponent<LevelManager>();
        GameObject canvas = make("Canvas");

        uiManager.mainMenuPanel = make("Main Menu", canvas);
        // The level bars are children of the main menu panel, so hiding the menu hides them too.
        levelManager.levelBarContainer = make("Level Bar", uiManager.mainMenuPanel);
        levelManager.levelProgressBar = make("Progress", levelManager.levelBarContainer).AddComponent<Image>();
        levelManager.levelText = text("Level", levelManager.levelBarContainer);
        levelManager.ratioText = text("Ratio", levelManager.levelBarContainer);
        levelManager.level10ProgressBarContainer = make("Level 10 Bar", uiManager.mainMenuPanel);
        levelManager.level10ProgressBar = make("Progress", levelManager.level10ProgressBarContainer).AddComponent<Image>();
        button("start", uiManager.mainMenuPanel, () => uiManager.startClicked());
        button("next", uiManager.mainMenuPanel, () => uiManager.colorClicked(true));
        button("prev", uiManager.mainMenuPanel, () => uiManager.colorClicked(false));

        uiManager.inGamePanel = make("In Game", canvas);
        uiManager.inGameKillText = text("Kills", uiManager.inGamePanel);
        // Made under the in-game panel, but kept in a local until myPlayer exists to receive it.
        Text scoreText = text("Score", uiManager.inGamePanel);
        uiManager.inGameKillText.text = scoreText.text = "0";
        uiManager.tutorialPanel = make("Tutorial", canvas);

        uiManager.gameOverPanel = make("Game Over", canvas);
        uiManager.rankText = text("Rank", uiManager.gameOverPanel);
        uiManager.killText = text("Kills", uiManager.gameOverPanel);
        uiManager.xpText = text("XP", uiManager.gameOverPanel);
        button("continue", uiManager.gameOverPanel, () => uiManager.continueClicked());
        // AdManager.instance is read only at click time, by when the AdManager object made further
        // down exists.
        uiManager.doubleXpButton = button("double", uiManager.gameOverPanel, () => AdManager.instance.ShowIncentivizedAdForDoubleXp());
        // A child of the game over panel, so it can show only while that panel does.
        uiManager.rank1Panel = make("Rank 1", uiManager.gameOverPanel);
        uiManager.rank1DescriptionText = text("Message", uiManager.rank1Panel);
        // Only the main menu stays active. Each of these four gets its own inactive flag, which
        // activating the roots does not undo.
        foreach (GameObject panel in new[] { uiManager.inGamePanel, uiManager.tutorialPanel, uiManager.gameOverPanel, uiManager.rank1Panel })
        {
            panel.SetActive(false);
        }

        mapManager = make("MapManager").AddComponent<MapManager>();
        mapManager.mapList = new List<GameObject>();
        mapManager.planeList = new List<GameObject>();
        for (int m = 0; m < 3; m++)
        {
            buildMap(m);
        }

        colorManager = make("ColorManager").AddComponent<ColorManager>();
        colorManager.colorList = new List<Color> { new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.8f, 0.3f), new Color(0.95f, 0.85f, 0.2f), new Color(0.6f, 0.3f, 0.8f) };
        nameManager = make("NameManager").AddComponent<NameManager>();
        nameManager.nameList = new List<string> { "Ace", "Blaze", "Comet", "Dash", "Echo", "Flash", "Ghost", "Hawk", "Iron", "Jolt", "Knight", "Lynx" };
        make("AdManager").AddComponent<AdManager>();
        make("NotificationManager").AddComponent<NotificationManager>();

        GameObject prefab = new GameObject("Bumper");
        prefab.SetActive(false);
        // The returned script is not kept. This object is not in roots, so it stays inactive and
        // reaches the game only as gameManager.playerPrefab.
        bumper<Player>(prefab);

        myPlayer = bumper<MyPlayer>(make("Player"));
        myPlayer.isMyPlayer = true;
        myPlayer.scoreText = scoreText;
        // Inside the platform (x -8..16, z -23..9) and 0.25 above its top at 1.55.
        myPlayer.transform.position = new Vector3(0, 1.8f, -20);

        gameManager = make("GameManager").AddComponent<GameManager>();
        gameManager.myPlayer = myPlayer;
        gameManager.playerPrefab = prefab;
        gameManager.APP_IDENTIFIER = Application.identifier;

        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// A map root at the origin with twelve spawn points and the void markers round its platform
    /// (trigger boxes on layer 8); the platform itself, x -8..16, z -23..9, top at y 1.55.
    /// </summary>
    private void buildMap(int m)
    {
        GameObject map = make("Map " + (m + 1));
        for (int i = 0; i < 12; i++)
        {
            // Four columns by three rows: i % 4 picks a column 5 apart in x and i / 4 a row 8
            // apart in z, with the whole grid shifted by m in x for each map. For map 0, spawn 6
            // (i = 5): x = -4 + 0 + 5 = 1 and z = -14 + 8 = -6. The grids span x -4..13 and z
            // -14..2.
            make("Spawn " + (i + 1), map).transform.position = new Vector3(-4 + m + 5 * (i % 4), 1.8f, -14 + 8 * (i / 4));
        }
        // The four voids are walls 2 thick just outside the platform's edges: x -10..-8, x 16..18,
        // z -25..-23 and z 9..11. Their lengths of 36 and 28 close the corners.
        box("Void", map, new Vector3(-9, 1.8f, -7), new Vector3(2, 4, 36), true);
        box("Void", map, new Vector3(17, 1.8f, -7), new Vector3(2, 4, 36), true);
        box("Void", map, new Vector3(4, 1.8f, -24), new Vector3(28, 4, 2), true);
        box("Void", map, new Vector3(4, 1.8f, 10), new Vector3(28, 4, 2), true);
        mapManager.mapList.Add(map);
        // Platforms are added in the same order as maps, so planeList[m] belongs to mapList[m].
        // All three have the same size and place.
        mapManager.planeList.Add(box("Platform " + (m + 1), null, new Vector3(4, 1.05f, -7), new Vector3(24, 1, 32), false));
    }

    /// <summary>A bumper: body, five materials, the script, its name label and its knock-out particles.</summary>
    private static T bumper<T>(GameObject go) where T : Player, new()
    {
        go.AddComponent<Rigidbody>();
        go.AddComponent<Renderer>().materials = new[] { new Material(), new Material(), new Material(), new Material(), new Material() };
        T player = go.AddComponent<T>();
        GameObject label = new GameObject("Name");
        label.transform.SetParent(go.transform, false);
        label.transform.localPosition = new Vector3(0, 1.5f, 0);
        player.nameText = label.AddComponent<TextMeshPro>();
        GameObject particles = new GameObject("Particles");
        particles.transform.SetParent(go.transform, false);
        player._particleSystem = particles.AddComponent<ParticleSystem>();
        // 1 << 8 = 256 is the mask of layer 8, the layer box gives the void triggers.
        player.boslukLayerMask = 1 << 8;
        return player;
    }

    /// <summary>
    /// The test bumper's scene, instead of the game's: a wide platform with one DenemePlayer on it.
    /// </summary>
    public static DenemePlayer buildDeneme()
    {
        // A 40 by 40 platform centred at the origin with its top at y 1.55, under the bumper's
        // start at y 1.85.
        box("Platform", null, new Vector3(0, 1.05f, 0), new Vector3(40, 1, 40), false);
        GameObject go = new GameObject("DenemePlayer");
        // Held inactive until attackPath is set, so the script finds it assigned when woken.
        go.SetActive(false);
        go.transform.position = new Vector3(0, 1.85f, 0);
        go.AddComponent<Rigidbody>();
        DenemePlayer deneme = go.AddComponent<DenemePlayer>();
        deneme.attackPath = new GameObject("Attack Path");
        deneme.attackPath.transform.SetParent(go.transform, false);
        go.SetActive(true);
        return deneme;
    }

    /// <summary>
    /// A root starts inactive and is queued in roots. A child is parented keeping its local values,
    /// and stays inactive in the hierarchy through its root.
    /// </summary>
    private GameObject make(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
            roots.Add(go);
        }
        else
        {
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    private Text text(string name, GameObject parent)
    {
        return make(name, parent).AddComponent<Text>();
    }

    private Button button(string name, GameObject parent, System.Action click)
    {
        Button b = make(name, parent).AddComponent<Button>();
        buttons[name] = (b, click);
        return b;
    }

    private static GameObject box(string name, GameObject parent, Vector3 position, Vector3 size, bool isVoid)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the box at the scene root. The position that follows is in world
        // space, which is the same as local for map children, because the map root is at the
        // origin.
        go.transform.SetParent(parent?.transform, false);
        go.transform.position = position;
        BoxCollider collider = go.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = isVoid;
        // Void triggers go on layer 8 to match each bumper's boslukLayerMask, and solid boxes stay
        // on layer 0.
        go.layer = isVoid ? 8 : 0;
        return go;
    }

    /// <summary>
    /// Clicks a button as a player would: one that is off screen or not interactable does nothing
    /// and says why. The click takes a frame.
    /// </summary>
    public string click(string name)
    {
        (Button b, System.Action action) = buttons[name];
        // Visibility is checked first, so a button under a hidden panel reports "not on screen"
        // even if it is also not interactable.
        if (!b.gameObject.activeInHierarchy)
        {
            return "The " + name + " button is not on screen.";
        }
        if (!b.interactable)
        {
            return "The " + name + " button is not interactable.";
        }
        action();
        // The frame after the action lets the scripts react before the caller prints the screen.
        Engine.Frame();
        return null;
    }

    /// <summary>The AI bumpers still in the round.</summary>
    public List<Player> ais()
    {
        return new List<Player>(System.Array.FindAll(Object.FindObjectsOfType<Player>(), p => !p.isMyPlayer));
    }
}
