/*
 * Integration tests that start the game through Program.Run, feeding it one text command per line:
 * clicks on named buttons, slider settings and bare numbers such as 300. They then advance it with
 * Host.Run, which takes a frame count and the keys held for those frames. Each test finds live
 * objects by type and checks their fields, and some read what the game printed to Console. Play
 * comes first in every test, because the Find helpers search the scene it sets up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start from scene 0, played on typed commands, then frames and held keys.</summary>
public class RaceTests
{
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test, so output holds only what that test printed.
    /// </summary>
    public RaceTests() => Console.SetOut(output);

    static void Play(params string[] commands) => Program.Run(new StringReader(string.Join("\n", commands)));
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    static T[] FindAll<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    static TopDownCarController[] ComputerBears() => FindAll<TopDownCarController>();

    // With these, holding UpArrow and LeftArrow drives the player bear round the track.
    static readonly string[] roundTheTrack =
        { "slide playerMaxSpeedSlider 10", "slide playerAccelSlider 10", "slide playerTurnSpeedSlider 29" };

    [Fact]
    public void MainMenuOpensOptionsStartsTheRaceAndQuits()
    {
        Play("click OpenOptions");
        Assert.True(Find<MainMenu>().optionsCanvas.enabled);
        // Each Play starts again from scene 0, so the options are opened again in this run before
        // closing them is checked.
        Play("click OpenOptions", "click CloseOptions");
        Assert.False(Find<MainMenu>().optionsCanvas.enabled);

        Play("click StartGame 1");
        Assert.Null(Find<MainMenu>());
        Assert.NotNull(Find<GameManager>());
        // Exactly one GameSettings must exist once the race scene is up.
        Assert.Single(FindAll<GameSettings>());

        // Nothing after QuitGame may reach the output, and Application.Quit must have set the quit
        // flag.
        Play("click QuitGame", "not read");
        Assert.True(Host.quitRequested);
        Assert.DoesNotContain("not read", output.ToString());
    }

    [Fact]
    public void OptionsSlidersReachTheBearsInTheRace()
    {
        // Player accel, max speed and turn speed land on TerriyController's acceleration, maxSpeed
        // and steeringSpeed. Ai accel and max speed land on each computer bear's
        // accelerationFactor and maxSpeed.
        Play("slide playerAccelSlider 4", "slide playerMaxSpeedSlider 6", "slide playerTurnSpeedSlider 90",
             "slide aiAccelSlider 10", "slide aiMaxSpeedSlider 12", "click StartGame 1");
        TerriyController player = Find<TerriyController>();
        Assert.Equal((4f, 6f, 90f), (player.acceleration, player.maxSpeed, player.steeringSpeed));
        Assert.All(ComputerBears(), bear => Assert.Equal((10f, 12f), (bear.accelerationFactor, bear.maxSpeed)));

        // Two seconds after Go! the computer bears run at their max speed.
        Host.Run(420);
        // The 11.5 to 12.5 window brackets the ai max speed of 12, so the bears have reached their
        // cap without passing it.
        Assert.All(ComputerBears(), bear => Assert.InRange(bear.GetComponent<Rigidbody2D>().velocity.magnitude, 11.5f, 12.5f));
    }

    [Fact]
    public void CountdownHoldsTheBearsThenStartsTheRace()
    {
        Play("click StartGame 1");
        GameManager manager = Find<GameManager>();
        LapCounter[] bears = FindAll<LapCounter>();
        Vector3[] start = bears.Select(b => b.transform.position).ToArray();
        List<string> texts = new List<string>();
        // Steps one frame at a time with UpArrow held, so any movement during the countdown fails
        // the position check. Each new countdown text is recorded only when it changes.
        do
        {
            Host.Run(1, KeyCode.UpArrow);
            if (texts.LastOrDefault() != manager.countdownText.text) texts.Add(manager.countdownText.text);
            if (manager.countdownCanvas.enabled) Assert.Equal(start, bears.Select(b => b.transform.position));
        } while (manager.countdownCanvas.enabled);
        Assert.Equal(new[] { "3", "2", "1", "0", "Go!" }, texts);
        string[] sounds = output.ToString().Split('\n').Where(line => line.StartsWith("sound")).ToArray();
        Assert.Equal(new[] { "sound: Beep", "sound: Beep", "sound: Beep", "sound: Last beep", "sound: Music (loop)" }, sounds);
        Assert.True(manager.HUDCanvas.enabled && manager.minimapCanvas.enabled);

        Host.Run(30, KeyCode.UpArrow);
        // Thirty frames after the countdown ends, every bear must have left its start.
        Assert.All(bears, b => Assert.NotEqual(start[Array.IndexOf(bears, b)], b.transform.position));
    }

    [Fact]
    public void CheckpointsInOrderCountALapAndOutOfOrderPutsTheBearBack()
    {
        Play(roundTheTrack.Append("click StartGame 1").Append("300").ToArray());
        TerriyController player = Find<TerriyController>();
        LapCounter laps = player.GetComponent<LapCounter>();
        CheckPoint[] gates = Find<GameManager>().checkpoints.ToArray();

        // After 900 frames the player has lap 1 and its next checkpoint is back at 0, with
        // CheckPointer showing the first gate.
        Host.Run(900, KeyCode.UpArrow, KeyCode.LeftArrow);
        Assert.Equal((1, 0), (laps.lapCount, laps.currentCheckpoint));
        Assert.Same(gates[0].transform, Find<CheckPointer>().checkPOS);

        Vector3 saved = player.lastCheckpoint;
        // Gate 2 is out of order while gate 0 is next. After two frames the bear must be back at
        // lastCheckpoint with its counts unchanged.
        player.transform.position = gates[2].transform.position;
        Host.Run(2);
        Assert.Equal(saved, player.transform.position);
        Assert.Equal((1, 0), (laps.lapCount, laps.currentCheckpoint));
    }

    [Fact]
    public void FirstBearToTotalLapsEndsTheRaceWithThePlayersPlace()
    {
        Play("click StartGame 1", "300");
        // Bears destroyed and made again are placed once.
        UnityEngine.Object.Destroy(Find<TerriyController>().gameObject);
        UnityEngine.Object.Destroy(ComputerBears()[0].gameObject);
        GameManager manager = Find<GameManager>();
        // Runs at most 3000 single frames, stopping as soon as any bear reaches totalLaps.
        for (int i = 0; i < 3000 && FindAll<LapCounter>().All(c => c.lapCount < manager.totalLaps); i++)
            Host.Run(1);
        // The game-over screen must appear between 170 and 190 frames after that first finish.
        Host.Run(170);
        Assert.False(manager.gameOverCanvas.enabled);
        Host.Run(20);
        Assert.True(manager.gameOverCanvas.enabled);
        // The player held no keys throughout, and #4 places it behind the three computer bears.
        Assert.Equal("You finished in place #4", manager.gameOverText.text);
    }

    /// <summary>
    /// Parks the bear at (40, 40) for two frames. It then sets the bear on the first track object
    /// of the given kind for two more, so each touch begins away from the object.
    /// </summary>
    static void Touch(Component bear, TrackObject.ObjectType kind)
    {
        bear.transform.position = new Vector3(40, 40, 0);
        Host.Run(2);
        bear.transform.position = FindAll<TrackObject>().First(t => t.objectType == kind).transform.position;
        Host.Run(2);
    }

    [Fact]
    public void HazardsChangeTheBearOneEffectAtATime()
    {
        Play("click StartGame 1", "300");
        TerriyController player = Find<TerriyController>();
        Material material = player.GetComponent<SpriteRenderer>().material;
        Color colour = material.color;

        // ChangeSpeed halves the player's 2.5 and 3 to 1.25 and 1.5. A Freeze touched meanwhile
        // leaves the colour untouched, so only one effect runs at a time.
        Touch(player, TrackObject.ObjectType.ChangeSpeed);
        Assert.Equal((1.25f, 1.5f), (player.acceleration, player.maxSpeed));
        Touch(player, TrackObject.ObjectType.Freeze);
        Assert.Equal(colour, material.color);
        Host.Run(90);
        Assert.Equal((2.5f, 3f, false), (player.acceleration, player.maxSpeed, player.isImmune));

        Touch(player, TrackObject.ObjectType.Freeze);
        // A Freeze on its own stops the bear and tints it blue at alpha 0.6. Acceleration returns
        // within 100 frames, but immunity and the tint last up to 100 more.
        Assert.Equal((0f, 0f), (player.acceleration, player.rb.velocity.magnitude));
        Assert.Equal(new Color(0, 0, 1, 0.6f), material.color);
        Host.Run(100);
        Assert.Equal((2.5f, true), (player.acceleration, player.isImmune));
        Host.Run(100);
        Assert.Equal((colour, false), (material.color, player.isImmune));

        Touch(player, TrackObject.ObjectType.InvertControls);
        Assert.True(player.controlsInverted);
        Host.Run(100);
        Assert.False(player.controlsInverted);

        Touch(player, TrackObject.ObjectType.Immunity);
        // Immunity makes the sprite fully transparent until it ends, within 120 frames.
        Assert.Equal((0f, true), (material.color.a, player.isImmune));
        Host.Run(120);
        Assert.Equal((1f, false), (material.color.a, player.isImmune));

        Touch(player, TrackObject.ObjectType.ReturnToCheckpoint);
        Assert.Equal(player.lastCheckpoint, player.transform.position);
        Host.Run(70);
        // The checkpoint index is set to 2 first, so that ReturnToStart resetting it to 0 can be
        // seen.
        player.GetComponent<LapCounter>().currentCheckpoint = 2;
        Touch(player, TrackObject.ObjectType.ReturnToStart);
        Assert.Equal((player.startPosition, 0), (player.transform.position, player.GetComponent<LapCounter>().currentCheckpoint));
        Host.Run(70);

        // Destroy zeroes acceleration at once, and a new TerriyController replaces the bear within
        // 100 frames.
        Touch(player, TrackObject.ObjectType.Destroy);
        Assert.Equal(0f, player.acceleration);
        Host.Run(100);
        Assert.NotSame(player, Find<TerriyController>());

        TopDownCarController bear = ComputerBears()[0];
        Touch(bear, TrackObject.ObjectType.ChangeSpeed);
        // For a computer bear, ChangeSpeed halves accelerationFactor from 15 to 7.5 and makes it
        // immune. Once that ends, a Freeze sets the factor to 0.
        Assert.Equal((7.5f, true), (bear.accelerationFactor, bear.isImmune));
        Host.Run(100);
        Assert.Equal((15f, false), (bear.accelerationFactor, bear.isImmune));
        Touch(bear, TrackObject.ObjectType.Freeze);
        Assert.Equal(0f, bear.accelerationFactor);
    }

    [Fact]
    public void DestroyedBearsAreMadeAgain()
    {
        Play("click StartGame 1", "300");
        TerriyController player = Find<TerriyController>();
        // The player is moved away first, so the check below shows the new bear appears at
        // startPosition rather than where the old one was.
        player.transform.position = new Vector3(40, 40, 0);
        UnityEngine.Object.Destroy(player.gameObject);
        UnityEngine.Object.Destroy(ComputerBears()[0].gameObject);
        Host.Run(2);
        TerriyController again = Find<TerriyController>();
        Assert.NotSame(player, again);
        Assert.Equal(player.startPosition, again.transform.position);
        Assert.Equal(3, ComputerBears().Length);

        // The camera and the HUD follow the new player bear.
        Host.Run(1);
        Vector3 camera = Find<CameraFollow>().transform.position;
        Assert.Equal((again.transform.position.x, again.transform.position.y), (camera.x, camera.y));
        // Camera and HUD must pick up the new player without any exception text reaching the
        // output.
        Assert.StartsWith("Time: 00:00.", Find<RaceHUD>().timeText.text);
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Fact]
    public void ComputerBearsRaceTheRouteInTheirOwnColours()
    {
        Play("click StartGame 1", "300");
        TopDownCarController[] bears = ComputerBears();
        Color[] colours = Find<ColorBears>().colorsForOtherBears;
        Assert.All(bears, bear => Assert.Contains(bear.GetComponent<SpriteRenderer>().color, colours));

        WaypointNode[] nodes = FindAll<WaypointNode>();
        List<WaypointNode>[] passed = bears.Select(_ => new List<WaypointNode>()).ToArray();
        // For 700 frames, logs for each bear the waypoint it is within reach of, adding a node
        // only when it differs from the last one logged.
        for (int frame = 0; frame < 700; frame++)
        {
            Host.Run(1);
            for (int i = 0; i < bears.Length; i++)
            {
                WaypointNode near = nodes.FirstOrDefault(n =>
                    ((Vector2)(n.transform.position - bears[i].transform.position)).magnitude <= n.minDistanceToReachWaypoint);
                if (near != null && passed[i].LastOrDefault() != near) passed[i].Add(near);
            }
        }
        foreach (List<WaypointNode> route in passed)
        {
            // At least 8 nodes, each listed in the previous node's nextWaypointNode, means the
            // bears follow the waypoint graph.
            Assert.True(route.Count >= 8);
            for (int i = 1; i < route.Count; i++)
                Assert.Contains(route[i], route[i - 1].nextWaypointNode);
        }
        Assert.True(bears[0].GetComponent<LapCounter>().lapCount >= 1);
    }

    [Fact]
    public void HudShowsTimeLapAndThePlayersPlace()
    {
        Play(roundTheTrack.Append("slide aiAccelSlider 0").Append("click StartGame 1").Append("300").ToArray());
        RaceHUD hud = Find<RaceHUD>();
        // With computer acceleration at 0, giving one computer bear lap 1 by hand puts the player
        // 2nd. The lap text shows 3 laps in all.
        ComputerBears()[0].GetComponent<LapCounter>().lapCount = 1;
        Host.Run(1);
        Assert.Equal("Place: 2nd", hud.placeText.text);
        Assert.Equal("Lap: 0/3", hud.lapText.text);
        Assert.StartsWith("Time: 00:05.", hud.timeText.text);

        Host.Run(900, KeyCode.UpArrow, KeyCode.LeftArrow);
        Assert.Equal(("Place: 1st", "Lap: 1/3"), (hud.placeText.text, hud.lapText.text));
    }
}
