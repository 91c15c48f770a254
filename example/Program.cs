// The start: does Unity's part for the game's scripts in a console. It builds the three scenes from
// the real classes, wired as the Unity editor holds them, runs the player loop on the stand-in engine,
// reads one command a line from standard input and prints what a player would see.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using TwentyTwentyFive;
using TwentyTwentyFive.Movement;
using TwentyTwentyFive.TwentyTwentyFive;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Object = UnityEngine.Object;

internal static class Program
{
    /// <summary>
    /// Keyboard control names a command may tap; Move, Interact and Exit are bound to w a s d, the
    /// four arrows, r and escape.
    /// </summary>
    private static readonly string[] Keys =
        { "w", "a", "s", "d", "upArrow", "downArrow", "leftArrow", "rightArrow", "r", "escape", "space", "m", "b" };

    private static void Main()
    {
        Host.AddScene(0, Title);
        Host.AddScene(1, Level);
        Host.AddScene(2, HighScores);
        Host.Load(0);
        Host.Seconds(1);
        Show();
        string line;
        // Null means end of input and ends the program. A blank line reaches the empty case in
        // Run, so it only moves the game on by Seconds(1) before the print.
        while ((line = Console.ReadLine()) != null)
        {
            Run(line.Trim());
            Host.Seconds(1);
            Show();
        }
    }

    private static void Run(string line)
    {
        // At most two parts, the command and the rest kept whole, so "type" can take a name with
        // spaces.
        var words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "":
                break;
            case "stick":
                // Invariant culture, so "0.5" parses the same in any locale. Fewer than two
                // numbers throws IndexOutOfRangeException and text that is not a number throws
                // FormatException; nothing here catches either, so such a line ends the program.
                var xy = rest.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                Tap(() => Host.Pad("leftStick", new Vector2(xy[0], xy[1])), () => Host.Pad("leftStick", Vector2.zero));
                break;
            case "pad":
                // (1, 0) has magnitude 1, above the 0.5 at which a control counts as pressed, so a
                // button goes down and comes back up.
                Tap(() => Host.Pad(rest, new Vector2(1, 0)), () => Host.Pad(rest, Vector2.zero));
                break;
            case "type":
                var field = Object.FindObjectOfType<TMP_InputField>();
                if (field) field.text = rest;
                else Console.WriteLine("There is no input field here.");
                break;
            case "click":
                // Buttons are matched by their GameObject's name, as MakeButton gives it; with
                // duplicates the first one found wins.
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == rest);
                if (button) button.onClick.Invoke();
                else Console.WriteLine($"There is no button '{rest}' here.");
                break;
            case "wait":
                // Same parsing as stick: a missing or non-numeric value throws.
                Host.Seconds(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            default:
                // A key in the list is tapped under its own control name; anything else prints the
                // help.
                if (Keys.Contains(words[0])) Tap(() => Host.Key(words[0], true), () => Host.Key(words[0], false));
                else Console.WriteLine($"Unknown command. Keys: {string.Join(" ", Keys)}; stick X Y; pad NAME; type TEXT; click NAME; wait S");
                break;
        }
    }

    /// <summary>Down for one frame, up the next.</summary>
    private static void Tap(Action down, Action up)
    {
        down();
        Host.Frames(1);
        up();
    }

    private static void Show()
    {
        Console.WriteLine($"== scene {SceneManager.GetActiveScene().buildIndex} ==");
        var board = Object.FindObjectOfType<BoardManager>();
        if (board) ShowBoard(board);
        var blob = Object.FindObjectOfType<Container>();
        if (blob) Console.WriteLine($"blob: {blob.GetComponent<MeshFilter>().mesh.vertices.Length} vertices");
        var prompt = Object.FindObjectOfType<ToggleMaterial>();
        // Prints the name of whichever prompt object is showing: the gamepad one while it is
        // active, otherwise the keyboard one.
        if (prompt) Console.WriteLine($"prompt: {(prompt.gamepadObject.activeSelf ? prompt.gamepadObject : prompt.nonGamepadMaterial).name}");
        // Disabled labels are left out; TrimEnd drops trailing blank lines and spaces.
        foreach (var label in Object.FindObjectsOfType<TextMeshProUGUI>().Where(l => l.enabled))
        {
            Console.WriteLine(label.text.TrimEnd());
        }
        Console.WriteLine($"buttons: {string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name))}");
    }

    /// <summary>Rows run along +x (Down), columns along +z (Right): P player, F finish, # closed, . tile.</summary>
    private static void ShowBoard(BoardManager board)
    {
        // Level builds a Roll with every BoardManager; without one this line fails.
        var player = Object.FindObjectOfType<Roll>().transform;
        // The collider's size turned with the player, so a standing 1x2x1 block covers one cell
        // and one lying along x or z covers two. A turn can make components negative, hence
        // Math.Abs below.
        var extent = player.rotation * player.GetComponent<BoxCollider>().size;
        // Keyed by rounded (x, z); two tiles in one cell would make ToDictionary throw, which is
        // why Level leaves the finish cell out of its tile loop. A board with no tiles makes Min
        // and Max below throw.
        var cells = board.GetComponentsInChildren<TileAsset>().ToDictionary(
            t => (Mathf.RoundToInt(t.transform.position.x), Mathf.RoundToInt(t.transform.position.z)));
        for (int x = cells.Keys.Min(c => c.Item1); x <= cells.Keys.Max(c => c.Item1); x++)
        {
            var row = "  ";
            for (int z = cells.Keys.Min(c => c.Item2); z <= cells.Keys.Max(c => c.Item2); z++)
            {
                // A cell is covered when its centre lies strictly within half the extent of the
                // player's centre. Lying along x at x = 0.5 with extent.x 2, rows 0 and 1 are both
                // within 1 and both show P; standing at x = 0 with extent 1, row 1 is 1 away, not
                // under 0.5.
                bool covered = Math.Abs(x - player.position.x) < Math.Abs(extent.x) / 2
                    && Math.Abs(z - player.position.z) < Math.Abs(extent.z) / 2;
                // P wins over F and #; a gap in the grid prints a space.
                row += !cells.TryGetValue((x, z), out var cell) ? ' '
                    : covered ? 'P' : cell is Finish ? 'F' : cell is Tile { canEnter: false } ? '#' : '.';
            }
            Console.WriteLine(row);
        }
    }

    private static void Title()
    {
        var blob = new GameObject("Blob");
        var container = blob.AddComponent<Container>();
        Host.Set(container, "gridScale", new Vector3Int(24, 24, 24));
        container.resolution = 0.02f;
        container.threshold = 0.5f;
        container.calculateNormals = true;

        var ballPrefab = Host.Prefab("Ball");
        var prefabBall = ballPrefab.AddComponent<BouncingBall>();
        prefabBall.factor = 1f;
        ballPrefab.AddComponent<BounceTransform>();
        var manager = blob.AddComponent<MetaBallManager>();
        Host.Set(manager, "_metaBall", prefabBall);
        manager.ganzScaleFactor = 1f;
        manager.ballAmount = 4;

        // The first ball of the grid is placed in the scene, so the light can follow it.
        var litBall = Object.Instantiate(prefabBall, Vector3.zero, Quaternion.identity);
        litBall.transform.parent = blob.transform;
        litBall.PositionInGrid = Vector3.one;
        container.balls.Add(litBall);
        var light = new GameObject("Light").AddComponent<MetaLight>();
        light.linkedMetaball = litBall;
        light.intensity = 1f;

        var keyboardPrompt = new GameObject("keyboard: A grows the blob, B drops a ball, click Play");
        var gamepadPrompt = new GameObject("gamepad: click Play");
        // The gamepad prompt starts hidden, so the keyboard prompt is the one printed until
        // ToggleMaterial changes it.
        gamepadPrompt.SetActive(false);
        var toggle = new GameObject("Prompt").AddComponent<ToggleMaterial>();
        toggle.gamepadObject = gamepadPrompt;
        toggle.nonGamepadMaterial = keyboardPrompt;

        var menu = new GameObject("Menu");
        var score = menu.AddComponent<PlayerScoreManager>();
        var scenes = menu.AddComponent<SceneManagerWrapper>();
        // Listeners run in the order added, so the score is reset before scene 1 is asked for.
        MakeButton("Play", null, score.ResetPlayerScore, () => scenes.LoadScene(1));
    }

    private static void Level()
    {
        // Tagged MainCamera so that Camera.main finds it.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        var shake = camera.AddComponent<ScreenShake>();
        camera.transform.position = new Vector3(-4f, 6f, 2.5f);

        var board = new GameObject("Board").AddComponent<BoardManager>();
        var tiles = new System.Collections.Generic.List<Transform>();
        // Inside the 4 by 6 grid; the loop skips this cell so the Finish alone holds it.
        var finishCell = new Vector3(2, 0, 4);
        for (int x = 0; x < 4; x++)
        for (int z = 0; z < 6; z++)
        {
            if (new Vector3(x, 0, z) == finishCell) continue;
            var tile = new GameObject($"Tile {x},{z}");
            tile.transform.parent = board.transform;
            tile.transform.position = new Vector3(x, 0, z);
            tile.AddComponent<BoxCollider>();
            // Only (1, 2) cannot be entered; the board prints it as #.
            tile.AddComponent<Tile>().canEnter = !(x == 1 && z == 2);
            tiles.Add(tile.transform);
        }
        var finishObject = new GameObject("Finish");
        finishObject.transform.parent = board.transform;
        finishObject.transform.position = finishCell;
        finishObject.AddComponent<BoxCollider>();
        var finish = finishObject.AddComponent<Finish>();
        var flag = new GameObject("Flag");
        flag.transform.parent = finishObject.transform;
        flag.AddComponent<Animator>().enabled = false;

        var player = new GameObject("Player");
        player.transform.position = new Vector3(0, 1, 0);
        var roll = player.AddComponent<Roll>();
        roll.boardManager = board;
        // No BoxCollider is added here, so this relies on Roll having brought one along; the same
        // goes for PlayerScoreManager below.
        var box = player.GetComponent<BoxCollider>();
        // Two tall: standing on end the block covers one cell, lying down it covers two.
        box.size = new Vector3(1, 2, 1);
        Host.Set(roll, "boxCollider", box);
        var playerScore = player.GetComponent<PlayerScoreManager>();
        Host.Set(playerScore, "_scoreText", MakeLabel("Score", ""));

        var confetti = new GameObject("Confetti");
        var pop = new GameObject("Tile pop").AddComponent<GridTilePopAnimation>();
        pop.tiles = tiles.ToArray();
        pop.upperTiles = new[] { player.transform, finishObject.transform };
        pop.particleSystems = new[] { confetti };

        var finished = new UnityEvent();
        // Reaching the finish saves the score first, then shakes the camera, then runs the tiles
        // in reverse.
        finished.AddListener(playerScore.SavePlayerScore);
        finished.AddListener(shake.InvokeShake);
        finished.AddListener(pop.ReverseTiles);
        Host.Set(finish, "onFinished", finished);
    }

    private static void HighScores()
    {
        var scoreText = MakeLabel("You scored", "");
        var yourScoreText = MakeLabel("Your score", "Type your name and click Submit to enter the table.");

        var input = new GameObject("Score input");
        var scoreInput = input.AddComponent<ScoreInput>();
        scoreInput.SubmitButton = MakeButton("Submit", input.transform);
        var nameField = new GameObject("Name");
        nameField.transform.parent = input.transform;
        scoreInput.NameInput = nameField.AddComponent<TMP_InputField>();

        var display = new GameObject("Score display");
        var scoreDisplay = display.AddComponent<ScoreDisplay>();
        scoreDisplay.HighScoreText = MakeLabel("Top scores", "", display.transform);
        display.SetActive(false);

        var resetButton = MakeButton("Reset", null);
        resetButton.gameObject.SetActive(false);

        var managers = new GameObject("High scores");
        var highScores = managers.AddComponent<HighScoreManager>();
        managers.AddComponent<PlayerScoreManager>();
        highScores.scoreInput = scoreInput;
        highScores.scoreDisplay = scoreDisplay;
        highScores.scoreText = scoreText;
        highScores.yourScoreText = yourScoreText;
        highScores.ScoreResetButton = resetButton;

        var scenes = managers.AddComponent<SceneManagerWrapper>();
        MakeButton("Menu", null, () => scenes.LoadScene(0));
    }

    private static TextMeshProUGUI MakeLabel(string name, string text, Transform parent = null)
    {
        var label = new GameObject(name);
        label.transform.parent = parent;
        var tmp = label.AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    /// <summary>
    /// Listeners are added in the given order, which is the order onClick.Invoke runs them.
    /// </summary>
    private static Button MakeButton(string name, Transform parent, params UnityAction[] onClick)
    {
        var button = new GameObject(name);
        button.transform.parent = parent;
        var ui = button.AddComponent<Button>();
        foreach (var call in onClick)
        {
            ui.onClick.AddListener(call);
        }
        return ui;
    }
}
