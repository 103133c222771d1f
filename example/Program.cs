// The start: plays the Unity player's part. Its build settings hold scene 0, the main menu, and
// scene 1, the race, laid out in code as the scene files would hold them; it runs them from typed
// commands, one a line, and prints the screen after each (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main hands Run the console; Run takes any TextReader, so a prepared script of commands can be
/// replayed the same way.
/// </summary>
public static class Program
{
    /// <summary>
    /// Radius of the round track in world units. OnTrack places the start, the gates and the
    /// waypoints on this circle, except the infield waypoint, which sits 8 units inside it.
    /// </summary>
    const float TrackRadius = 20;

    // The menu's sliders, each wired to the GameSettings method it calls when moved.
    static readonly Dictionary<string, string> sliderCallbacks = new Dictionary<string, string>
    {
        ["playerAccelSlider"] = "ChangePlayerAccel",
        ["playerMaxSpeedSlider"] = "ChangePlayerMaxSpeed",
        ["playerTurnSpeedSlider"] = "ChangePlayerTurnSpeed",
        ["aiAccelSlider"] = "ChangeAIAccel",
        ["aiMaxSpeedSlider"] = "ChangeAIMaxSpeed",
    };

    public static void Main() => Run(Console.In);

    /// <summary>
    /// Boot lays out scene 0 and prints it. After that, each line goes to Command, and the screen
    /// is printed again only if the line was understood.
    /// </summary>
    public static void Run(TextReader input)
    {
        Host.Boot(MainMenuScene, RaceScene);
        Host.PrintScreen();
        // quitRequested is checked before the next line is read, so once the game asks to quit, no
        // further input is consumed.
        for (string line; !Host.quitRequested && (line = input.ReadLine()) != null;)
        {
            // RemoveEmptyEntries ignores repeated spaces. A blank line yields no words, which
            // Command rejects, so the usage hint is printed.
            if (Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                Host.PrintScreen();
            else
                Console.WriteLine($"? {line}: type N [Key...], click Method [int], slide Slider value or gizmos");
        }
    }

    /// <summary>
    /// The first word picks the command; any shape not matched below returns false.
    /// </summary>
    static bool Command(string[] words)
    {
        if (words.Length == 0) return false;
        // A leading integer means that many frames. For example, "30 UpArrow LeftArrow" holds both
        // keys for 30 frames. "0" only reprints the screen, and a negative count also runs no
        // frames.
        if (int.TryParse(words[0], out int frames))
        {
            KeyCode[] keys = new KeyCode[words.Length - 1];
            // Enum.TryParse is case-sensitive and also accepts plain numbers. A single unknown key
            // word rejects the whole line before any frame runs.
            for (int i = 1; i < words.Length; i++)
                if (!Enum.TryParse(words[i], out keys[i - 1])) return false;
            Host.Run(frames, keys);
            return true;
        }
        if (words[0] == "gizmos" && words.Length == 1)
        {
            Host.DrawGizmos();
            return true;
        }
        // Two or three words give "click Method" or "click Method 3". Skip(2) passes the optional
        // argument, or nothing.
        if (words[0] == "click" && words.Length is 2 or 3) return Click(words[1], words.Skip(2).ToArray());
        if (words[0] == "slide" && words.Length == 3) return Slide(words[1], words[2]);
        return false;
    }

    /// <summary>Presses the button wired to a public method of a script in the loaded scene.</summary>
    static bool Click(string method, string[] args)
    {
        // Every argument must parse as an int, or no script is searched at all.
        if (!args.All(a => int.TryParse(a, out _))) return false;
        // Scripts are tried in the scene's object order. The first one with a matching method is
        // the only one called.
        foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            // DeclaredOnly limits the search to the script class's own public methods. Inherited
            // ones such as StartCoroutine or Invoke can't be clicked.
            MethodInfo pressed = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            // A match needs the same number of parameters as arguments given, all of them int.
            if (pressed == null || pressed.GetParameters().Length != args.Length ||
                pressed.GetParameters().Any(p => p.ParameterType != typeof(int))) continue;
            // An exception thrown inside the method is printed as its type and message. The click
            // still counts as done, so the screen is reprinted.
            try { pressed.Invoke(script, args.Select(a => (object)int.Parse(a)).ToArray()); }
            catch (TargetInvocationException e) { Console.WriteLine($"{e.InnerException.GetType().Name}: {e.InnerException.Message}"); }
            return true;
        }
        return false;
    }

    static bool Slide(string sliderName, string text)
    {
        // A GameSettings exists only while one is loaded, as in the menu scene. Without one the
        // command is rejected.
        GameSettings settings = UnityEngine.Object.FindObjectOfType<GameSettings>();
        // The invariant culture means "2.5" parses the same in any locale. The slider name must be
        // one of the keys in sliderCallbacks.
        if (settings == null || !sliderCallbacks.TryGetValue(sliderName, out string callback) ||
            !float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) return false;
        ((Slider)typeof(GameSettings).GetField(sliderName).GetValue(settings)).value = value;
        // The wired method runs only after the new value is in the slider field, so it sees that
        // value. It takes no arguments.
        typeof(GameSettings).GetMethod(callback).Invoke(settings, null);
        return true;
    }

    // ---- Scene 0: the main menu ----

    static void MainMenuScene()
    {
        // The menu's buttons exist only as labels here. Pressing one means clicking the public
        // method it would call.
        GameObject menu = Canvas("Menu").gameObject;
        Text(menu, "Bear Race");
        Text(menu, "Start");
        Text(menu, "Options");
        Text(menu, "Quit");

        Canvas options = Canvas("Options");
        // A disabled canvas is left out of the printed screen until something enables it. MainMenu
        // holds this one as optionsCanvas.
        options.enabled = false;
        // Components added while a scene is being laid out get Awake only once the whole scene is
        // built. The values set below are therefore in place by then.
        GameSettings settings = new GameObject("GameSettings").AddComponent<GameSettings>();
        // The scene's values for the computer bears: up to speed 15 they keep to the round track.
        settings.aiAcceleration = 15;
        settings.maxAISpeed = 15;
        // Each slider starts at its field's current value. The computer values are set to 15 just
        // above, before their sliders are made, so those sliders show 15.
        settings.playerAccelSlider = Slider(options, "Player acceleration", settings.playerAcceleration);
        settings.playerMaxSpeedSlider = Slider(options, "Player max speed", settings.maxPlayerSpeed);
        settings.playerTurnSpeedSlider = Slider(options, "Player turn speed", settings.playerTurnSpeed);
        settings.aiAccelSlider = Slider(options, "Computer acceleration", settings.aiAcceleration);
        settings.aiMaxSpeedSlider = Slider(options, "Computer max speed", settings.maxAISpeed);
        Text(options.gameObject, "Close");

        // Added last, holding the hidden options canvas.
        new GameObject("MainMenu").AddComponent<MainMenu>().optionsCanvas = options;
    }

    // ---- Scene 1: the race, anticlockwise round a circle from the start line at (TrackRadius, 0) ----

    static void RaceScene()
    {
        // CarAIHandler.Awake looks this object up. The computer bears instantiated below wait for
        // Awake until layout ends, so the lookup finds it.
        ColorBears colorBears = new GameObject("ColorBears").AddComponent<ColorBears>();
        colorBears.playerColor = new Color(1f, 0.6f, 0.2f, 1f);
        // Three colours; each computer bear picks one at random, so two bears can share a colour.
        colorBears.colorsForOtherBears = new[] { new Color(0.3f, 0.8f, 0.3f, 1f), new Color(0.4f, 0.5f, 1f, 1f), new Color(0.9f, 0.3f, 0.6f, 1f) };

        GameObject managerObject = new GameObject("GameManager");
        managerObject.AddComponent<AudioSource>();
        GameManager manager = managerObject.AddComponent<GameManager>();
        // The clips carry only a name, which is what shows when one is played.
        manager.countdownSound = new AudioClip { name = "Beep" };
        manager.lastCountdown = new AudioClip { name = "Last beep" };
        manager.bkgMusic = new AudioClip { name = "Music" };
        manager.countdownCanvas = Canvas("Countdown");
        // The countdown label starts at "3".
        manager.countdownText = Text(manager.countdownCanvas.gameObject, "3");
        manager.gameOverCanvas = Canvas("GameOver");
        manager.gameOverText = Text(manager.gameOverCanvas.gameObject, "Race over");
        manager.minimapCanvas = Canvas("Minimap");
        Text(manager.minimapCanvas.gameObject, "Minimap");
        manager.HUDCanvas = Canvas("HUD");
        RaceHUD hud = manager.HUDCanvas.gameObject.AddComponent<RaceHUD>();
        // RaceHUD's texts start empty. An empty string is not null, so it still prints as an empty
        // slot between the separators.
        hud.timeText = Text(manager.HUDCanvas.gameObject, "");
        hud.lapText = Text(manager.HUDCanvas.gameObject, "");
        hud.placeText = Text(manager.HUDCanvas.gameObject, "");

        PauseMenu pause = new GameObject("PauseMenu").AddComponent<PauseMenu>();
        // Typed as "Escape" in a frame command.
        pause.pauseKey = KeyCode.Escape;
        pause.pauseCanvas = Canvas("Pause");
        pause.pauseCanvas.enabled = false;
        Text(pause.pauseCanvas.gameObject, "Paused");
        Text(pause.pauseCanvas.gameObject, "Main menu");
        new GameObject("Main Camera").AddComponent<CameraFollow>();

        Transform start = new GameObject("Start").transform;
        // OnTrack(0, 20) puts the start line at (20, 0, 0).
        start.position = OnTrack(0, TrackRadius);
        CheckPointer checkPointer = new GameObject("CheckPointer").AddComponent<CheckPointer>();
        checkPointer.startPOS = start;
        checkPointer.Dad = new GameObject("Dad").transform;
        // Built as a prefab, the player bear is held by CheckPointer but is not in the scene.
        // Until something copies it with Instantiate, it gets no Awake, Start or physics.
        checkPointer.tardigradePrefab = Bear("PlayerBear", "Player");
        // Adding components to a prefab wakes nothing.
        checkPointer.tardigradePrefab.AddComponent<Animator>();
        checkPointer.tardigradePrefab.AddComponent<TerriyController>();
        checkPointer.tardigradePrefab.AddComponent<CarInputHandler>();
        // Bear has already added the LapCounter; only this prefab is marked as the player.
        checkPointer.tardigradePrefab.GetComponent<LapCounter>().isPlayer = true;

        // Gates across the track at the four compass points, 0 on the start line.
        for (int i = 0; i < 4; i++)
        {
            GameObject gate = new GameObject("CheckPoint " + i);
            // Gate i sits at 90*i degrees: (20,0), (0,20), (-20,0) and (0,-20).
            gate.transform.position = OnTrack(90 * i, TrackRadius);
            // Each gate is long across the track and thin along it. At 0 and 180 degrees the bears
            // run along y, so the gate is 8 wide in x and 0.5 in y. At 90 and 270 degrees it is
            // the other way round.
            gate.AddComponent<Collider2D>().size = i % 2 == 0 ? new Vector2(8, 0.5f) : new Vector2(0.5f, 8);
            CheckPoint checkPoint = gate.AddComponent<CheckPoint>();
            checkPoint.checkPointer = checkPointer;
            checkPoint.checkPointIndex = i;
            // Only gate 0, on the start line, is the finish line.
            checkPoint.isFinnishLine = i == 0;
        }

        MissingBearSpawner spawner = new GameObject("MissingBearSpawner").AddComponent<MissingBearSpawner>();
        // The computer bear prefab is tagged AICar and, like the player's, stays out of the scene.
        spawner.bearPrebab = Bear("Bear", "AICar");
        spawner.bearPrebab.AddComponent<TopDownCarController>();
        spawner.bearPrebab.AddComponent<CarAIHandler>();
        spawner.placeToSpawn = start;
        spawner.numberOfBears = 3;
        // Three copies are placed now, at (18,-2), (20,-2) and (22,-2). Reparenting them under the
        // spawner keeps their world positions.
        for (int i = 0; i < spawner.numberOfBears; i++)
            UnityEngine.Object.Instantiate(spawner.bearPrebab, start.position + new Vector3(2 * i - 2, -2, 0), Quaternion.identity)
                .transform.parent = spawner.transform;

        // The route: eight nodes round the track, with a branch through the infield after the
        // fifth.
        WaypointGizmos route = new GameObject("Route").AddComponent<WaypointGizmos>();
        route.loop = true;
        List<WaypointNode> nodes = new List<WaypointNode>();
        // The 205-degree node is the infield branch. Its list index is 5, which the links below
        // rely on.
        foreach (float angle in new[] { 0f, 45, 90, 135, 180, 205, 225, 270, 315 })
        {
            WaypointNode node = Child<WaypointNode>(route.transform, "Waypoint " + angle);
            // At radius 12, 205 degrees gives about (-10.88, -5.07).
            node.transform.position = OnTrack(angle, angle == 205 ? TrackRadius - 8 : TrackRadius);
            nodes.Add(node);
        }
        // Each node links to the one after it in the list; the 315-degree node wraps back to 0,
        // closing the loop.
        for (int i = 0; i < nodes.Count; i++)
            nodes[i].nextWaypointNode = new[] { nodes[(i + 1) % nodes.Count] };
        // At 180 degrees the route splits. One way runs through the infield node (index 5), the
        // other along the outer 225-degree node (index 6).
        nodes[4].nextWaypointNode = new[] { nodes[5], nodes[6] };
        // The infield node rejoins at 270 degrees, skipping 225.
        nodes[5].nextWaypointNode = new[] { nodes[7] };

        // One hazard or pick-up of each kind beside the start, off the racing line.
        TrackObject.ObjectType[] kinds = (TrackObject.ObjectType[])Enum.GetValues(typeof(TrackObject.ObjectType));
        // One object per enum value, in enum order, at start plus (6, 2i-6). The first sits at
        // (26, -6, 0), each next one 2 units higher.
        for (int i = 0; i < kinds.Length; i++)
        {
            TrackObject trackObject = Sprite(kinds[i].ToString(), start.position + new Vector3(6, 2 * i - 6, 0)).AddComponent<TrackObject>();
            // A default 1 by 1 box.
            trackObject.gameObject.AddComponent<Collider2D>();
            trackObject.objectType = kinds[i];
            // ChangeSpeed gets 0.5, Immunity 0.25, and every other kind 1.
            trackObject.changeFactor = kinds[i] == TrackObject.ObjectType.ChangeSpeed ? 0.5f
                : kinds[i] == TrackObject.ObjectType.Immunity ? 0.25f : 1f;
        }

        for (int i = 0; i < 2; i++)
        {
            // Two shakers at (-2,0,0) and (2,0,0), in the middle of the track's circle. Each has a
            // body but no collider.
            GameObject shaker = Sprite("SaltShaker", new Vector3(4 * i - 2, 0, 0));
            shaker.AddComponent<Rigidbody2D>();
            shaker.AddComponent<SaltShaker>();
        }
    }

    /// <summary>
    /// Builds a bear as a prefab tree: a body with a sprite, rigidbody, box and LapCounter, plus a
    /// Legs child. Callers add the controlling scripts.
    /// </summary>
    static GameObject Bear(string name, string tag)
    {
        // Both the bear and its legs are prefabs, so neither enters the scene; Instantiate copies
        // the whole tree.
        GameObject bear = new GameObject(name, prefab: true) { tag = tag };
        bear.AddComponent<SpriteRenderer>();
        bear.AddComponent<Rigidbody2D>();
        bear.AddComponent<Collider2D>();
        bear.AddComponent<LapCounter>();
        GameObject legs = new GameObject("Legs", prefab: true);
        // The parent is set first, so the position below is converted into an offset in the bear's
        // frame. A copy's legs stay 0.4 below it and turn with it.
        legs.transform.parent = bear.transform;
        legs.transform.position = new Vector3(0, -0.4f, 0);
        legs.AddComponent<SpriteRenderer>();
        legs.AddComponent<ParentColor>();
        return bear;
    }

    static GameObject Sprite(string name, Vector3 position)
    {
        GameObject o = new GameObject(name);
        o.transform.position = position;
        o.AddComponent<SpriteRenderer>();
        return o;
    }

    /// <summary>
    /// Angles count anticlockwise from +x. OnTrack(90, 20) gives about (0, 20, 0); float rounding
    /// leaves a tiny x.
    /// </summary>
    static Vector3 OnTrack(float degrees, float radius) =>
        new Vector3(radius * MathF.Cos(degrees * MathF.PI / 180), radius * MathF.Sin(degrees * MathF.PI / 180), 0);

    /// <summary>
    /// A new canvas is enabled, so it prints unless disabled afterwards.
    /// </summary>
    static Canvas Canvas(string name) => new GameObject(name).AddComponent<Canvas>();

    /// <summary>
    /// The object is in the scene, so the new component is awakened like any other.
    /// </summary>
    static T Child<T>(Transform parent, string name) where T : Component, new()
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        return o.AddComponent<T>();
    }

    /// <summary>
    /// Every label object is named "Text". The printed screen lists labels in the order they were
    /// made, because it walks the canvas's children in order.
    /// </summary>
    static TextMeshProUGUI Text(GameObject canvas, string text)
    {
        TextMeshProUGUI label = Child<TextMeshProUGUI>(canvas.transform, "Text");
        label.text = text;
        return label;
    }

    /// <summary>
    /// The label and the slider are siblings, so a slider prints as "label | value".
    /// </summary>
    static Slider Slider(Canvas options, string label, float value)
    {
        Text(options.gameObject, label);
        Slider slider = Child<Slider>(options.transform, label + " slider");
        slider.value = value;
        return slider;
    }
}
