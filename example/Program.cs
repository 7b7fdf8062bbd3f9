/*
 * Turns console lines into the device's input. Each command becomes a Scene.click, a pointer
 * gesture or a number of frames on Engine, and after each one printScreen reads back the panels,
 * texts and player state that the game's scripts set. Engine owns the clock and the pointer, so
 * Main reaches game code only through button actions and frames. runDeneme runs the same read,
 * act, print loop against one bumper from Scene.buildDeneme, using immediate-mode GUI clicks
 * instead of scene buttons.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: builds the scene and plays it from typed commands, printing the screen after each.
/// With "deneme" it runs the test bumper's scene instead. The game's own log goes to standard error.
/// </summary>
public static class Program
{
    const string help = "Commands: start, drag X Y, release, wait S, continue, double, next, prev";
    static readonly Vector2 screenCentre = new Vector2(540, 960);

    public static void Main(string[] args)
    {
        // Set before any parsing or printing, so "0.5" parses and times print with a dot whatever
        // the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length > 0 && args[0] == "deneme")
        {
            runDeneme();
            return;
        }
        Scene scene = new Scene();
        // One frame first, so every script has had its Start before the first screen is printed.
        Engine.Frame();
        Console.WriteLine(help);
        printScreen(scene);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Repeated spaces give no empty words, and a blank line is skipped without printing a
            // screen.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            string said = null;
            switch (words[0])
            {
                case "start":
                case "continue":
                case "double":
                case "next":
                case "prev":
                    // The command word doubles as the button's key in Scene.buttons. click gives
                    // null on success, or else the reason the button did nothing.
                    said = scene.click(words[0]);
                    break;
                // A drag always starts from the screen centre, with X and Y as offsets: "drag 100
                // -50" presses at (540, 960), runs a frame, moves to (640, 910) and runs another.
                // The pointer stays held until "release". A drag with missing or unparsable
                // numbers fails the guard and falls to default.
                case "drag" when words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y):
                    Engine.PointerDown(screenCentre);
                    Engine.Frame();
                    Engine.PointerMove(new Vector2(screenCentre.x + x, screenCentre.y + y));
                    Engine.Frame();
                    break;
                case "release":
                    // The release flag lasts only for the next frame, since Frame clears it at its
                    // end.
                    Engine.PointerUp();
                    Engine.Frame();
                    break;
                case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds):
                    // Seconds are rounded to whole 0.02 s frames: "wait 1" runs 50 frames and
                    // "wait 0.005" runs none.
                    Engine.Run(seconds);
                    break;
                default:
                    said = "Unknown command: " + line.Trim() + ". " + help;
                    break;
            }
            if (said != null)
            {
                Console.WriteLine(said);
            }
            printScreen(scene);
        }
    }

    static void printScreen(Scene scene)
    {
        UIManager ui = scene.uiManager;
        LevelManager level = scene.levelManager;
        Console.WriteLine("---- " + Time.time.ToString("0.00") + " s ----");
        if (ui.mainMenuPanel.activeInHierarchy)
        {
            string bar = level.levelBarContainer.activeInHierarchy ? level.levelText.text + ", xp " + level.ratioText.text : "level bar hidden";
            Console.WriteLine("[Main menu] " + bar + "   (start, next, prev)");
        }
        if (ui.tutorialPanel.activeInHierarchy)
        {
            Console.WriteLine("[Tutorial] drag to steer your bumper");
        }
        if (ui.inGamePanel.activeInHierarchy)
        {
            Console.WriteLine("[In game] kills " + ui.inGameKillText.text + ", score " + scene.myPlayer.scoreText.text);
        }
        if (ui.gameOverPanel.activeInHierarchy)
        {
            Console.WriteLine("[Game over] rank " + ui.rankText.text + ", kills " + ui.killText.text + ", xp " + ui.xpText.text
                + "   (continue; double " + (ui.doubleXpButton.interactable ? "ready" : "not interactable") + ")");
        }
        if (ui.rank1Panel.activeInHierarchy)
        {
            Console.WriteLine("[Rank 1] " + ui.rank1DescriptionText.text);
        }
        var ais = scene.ais();
        Console.WriteLine("Map " + (scene.mapManager.activeMapIndex + 1) + ", AIs left " + ais.Count + ": " + string.Join(", ", ais.Select(p => p.nameText.text)));
        Color c = scene.myPlayer._renderer.materials[0].GetColor("_Color");
        // IndexOf compares all four channels exactly, since Color has only the default struct
        // equality. A colour not in the list is printed as raw RGBA.
        int colorIndex = scene.colorManager.colorList.IndexOf(c);
        Console.WriteLine("Player at " + scene.myPlayer.transform.position + ", colour " + (colorIndex < 0 ? c.ToString() : Scene.colorNames[colorIndex]));
    }

    static void runDeneme()
    {
        DenemePlayer deneme = Scene.buildDeneme();
        Rigidbody body = deneme.GetComponent<Rigidbody>();
        Console.WriteLine("Commands: gui 0 (move forward), gui 1 (knock back), wait S");
        Engine.Frame();
        // line starts empty, so the first pass prints the state before any input is read.
        string line = "";
        do
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 2 && words[0] == "gui" && int.TryParse(words[1], out int index))
            {
                Engine.ClickGuiButton(index);
            }
            else if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], out float seconds))
            {
                Engine.Run(seconds);
            }
            else if (words.Length > 0)
            {
                Console.WriteLine("Unknown command: " + line.Trim());
            }
            // The aim is the attack path's local rotation applied to the x axis, so it is given
            // relative to the bumper.
            Console.WriteLine("---- " + Time.time.ToString("0.00") + " s ---- mass " + deneme.mass.ToString("0.000") + ", at " + deneme.transform.position
                + ", velocity " + body.velocity + ", aim " + deneme.attackPath.transform.localRotation * Vector3.right);
        } while ((line = Console.ReadLine()) != null);
    }
}
