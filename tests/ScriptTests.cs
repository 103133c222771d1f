/*
 * Unit tests that build small sets of scripts by hand inside Host.Boot instead of from a scene.
 * They advance them with Host.Run frames and held keys, then check positions, colours and printed
 * output. Host, Input and Console are static and shared, and each constructor redirects Console,
 * so the assembly attribute turns off parallel runs to keep tests from seeing one another's state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Scripts joined as a scene joins them and run by the host's frames and held keys.</summary>
public class ScriptTests
{
    readonly StringWriter output = new StringWriter();

    public ScriptTests() => Console.SetOut(output);

    static TerriyController PlayerBear()
    {
        // GameSettings and ColorBears are made before the bear, and the first test checks that the
        // bear's sprite takes playerColor.
        new GameObject("GameSettings").AddComponent<GameSettings>();
        new GameObject("ColorBears").AddComponent<ColorBears>().playerColor = new Color(1, 0.5f, 0, 1);
        GameObject bear = new GameObject("Bear");
        bear.AddComponent<SpriteRenderer>();
        bear.AddComponent<Animator>();
        bear.AddComponent<Rigidbody2D>();
        bear.AddComponent<CarInputHandler>();
        return bear.AddComponent<TerriyController>();
    }

    [Fact]
    public void PlayerBearDrivesOnTheKeys()
    {
        TerriyController bear = null;
        Host.Boot(() => bear = PlayerBear());
        Assert.Equal(new Color(1, 0.5f, 0, 1), bear.GetComponent<SpriteRenderer>().color);

        // Steering at rest leaves rotation at 0. UpArrow alone then drives straight up y at
        // maxSpeed, and the last printed line ends in driving.
        Host.Run(30, KeyCode.LeftArrow);
        Assert.Equal(0, bear.rb.rotation);
        Host.Run(120, KeyCode.UpArrow);
        Host.PrintScreen();
        Assert.Equal(0, bear.transform.position.x, 4);
        Assert.True(bear.transform.position.y > 3);
        Assert.InRange(bear.rb.velocity.magnitude, bear.maxSpeed - 0.01f, bear.maxSpeed + 1e-4f);
        Assert.EndsWith(" driving", output.ToString().Trim());

        // Turning takes effect once moving, and one frame with no keys stops the screen reporting
        // driving.
        Host.Run(30, KeyCode.UpArrow, KeyCode.LeftArrow);
        Assert.True(bear.rb.rotation > 10);
        Host.Run(1);
        output.GetStringBuilder().Clear();
        Host.PrintScreen();
        Assert.DoesNotContain("driving", output.ToString());
    }

    /// <summary>
    /// Gives a fresh bear a sideways push of (2, 0). It then holds the back key with LeftArrow for
    /// 6 frames and returns the speed left along transform.right.
    /// </summary>
    static float SidewaysSpeedBackingOn(KeyCode backKey)
    {
        TerriyController bear = null;
        Host.Boot(() => bear = PlayerBear());
        Host.Run(1);
        bear.rb.velocity = new Vector2(2, 0);
        Host.Run(6, backKey, KeyCode.LeftArrow);
        return Vector2.Dot(bear.rb.velocity, bear.transform.right);
    }

    [Fact]
    public void BackingOnSGripsAsTheDownArrowDoes()
    {
        Assert.Equal(SidewaysSpeedBackingOn(KeyCode.DownArrow), SidewaysSpeedBackingOn(KeyCode.S), 5);
    }

    [Fact]
    public void PauseKeyStopsFixedStepsAndTimers()
    {
        PauseMenu pause = null;
        Rigidbody2D body = null;
        SpriteRenderer part = null;
        Host.Boot(() =>
        {
            pause = new GameObject("PauseMenu").AddComponent<PauseMenu>();
            pause.pauseKey = KeyCode.Escape;
            pause.pauseCanvas = new GameObject("Pause").AddComponent<Canvas>();
            body = new GameObject("Bear").AddComponent<Rigidbody2D>();
            body.gameObject.AddComponent<SpriteRenderer>().color = new Color(0, 0, 0, 1);
            part = Part(body.gameObject);
        });
        Host.Run(1);
        body.velocity = new Vector2(1, 0);
        // While paused for 120 frames the body keeps its x, and the part has not yet copied the
        // parent's black, so red stays 1.
        Host.Run(1, KeyCode.Escape);
        Assert.True(pause.pauseCanvas.enabled);
        float x = body.transform.position.x;

        Host.Run(120);
        Assert.Equal(x, body.transform.position.x);
        Assert.Equal(1, part.color.r);

        // After unpausing, 60 frames at speed 1 move the body more than 0.9, and the part's colour
        // wait completes.
        Host.Run(1, KeyCode.Escape);
        Assert.False(pause.pauseCanvas.enabled);
        Host.Run(60);
        Assert.True(body.transform.position.x > x + 0.9f);
        Assert.Equal(0, part.color.r);
    }

    [Fact]
    public void CameraFollowsThePlayerInXAndY()
    {
        GameObject player = null;
        CameraFollow camera = null;
        Host.Boot(() =>
        {
            player = new GameObject("Bear") { tag = "Player" };
            camera = new GameObject("Camera").AddComponent<CameraFollow>();
        });
        Host.Run(1);
        player.transform.position = new Vector3(3, -4, 0);
        Host.Run(1);
        // The camera copies the Player-tagged object's x and y and keeps z at -10.
        Assert.Equal("(3.00, -4.00, -10.00)", camera.transform.position.ToString());
    }

    [Fact]
    public void SaltShakerDriftsOffNeverPastMaxSpeed()
    {
        SaltShaker shaker = null;
        Host.Boot(() =>
        {
            shaker = new GameObject("SaltShaker").AddComponent<SaltShaker>();
            shaker.gameObject.AddComponent<Rigidbody2D>();
            // Even with minSpeed raised to 10, the speed after 30 frames must lie between 0.1 and
            // maxSpeed.
            shaker.minSpeed = 10;
        });
        Host.Run(30);
        Assert.InRange(shaker.GetComponent<Rigidbody2D>().velocity.magnitude, 0.1f, shaker.maxSpeed + 1e-4f);
        Assert.True(((Vector2)shaker.transform.position).magnitude > 1);
    }

    /// <summary>
    /// Adds a child with ParentColor and a SpriteRenderer under the parent and returns the
    /// renderer, whose red reads 1 before the copy.
    /// </summary>
    static SpriteRenderer Part(GameObject parent)
    {
        GameObject part = new GameObject("Legs");
        part.transform.parent = parent.transform;
        part.AddComponent<ParentColor>();
        return part.AddComponent<SpriteRenderer>();
    }

    [Fact]
    public void PartTakesItsParentsColourAfterOneSecond()
    {
        SpriteRenderer part = null;
        Host.Boot(() =>
        {
            GameObject bear = new GameObject("Bear");
            bear.AddComponent<SpriteRenderer>().color = new Color(0.2f, 0.4f, 0.6f, 1);
            part = Part(bear);
        });
        // At 55 frames the part keeps its own colour, and by 65 it has the parent's, which puts
        // the one-second wait between them.
        Host.Run(55);
        Assert.Equal(1, part.color.r);
        Host.Run(10);
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1), part.color);
    }

    /// <summary>
    /// Builds a route of three child nodes and counts the gizmo lines from one DrawGizmos pass: 3
    /// with loop, 2 without.
    /// </summary>
    int GizmoLines(bool loop)
    {
        Host.Boot(() =>
        {
            WaypointGizmos route = new GameObject("Route").AddComponent<WaypointGizmos>();
            route.loop = loop;
            for (int i = 0; i < 3; i++)
                new GameObject("Node").transform.parent = route.transform;
        });
        output.GetStringBuilder().Clear();
        Host.DrawGizmos();
        return output.ToString().Split('\n').Count(line => line.StartsWith("gizmo line"));
    }

    [Fact]
    public void RouteGizmosCloseTheLoopOnlyWhenAsked()
    {
        Assert.Equal(3, GizmoLines(true));
        Assert.Equal(2, GizmoLines(false));
    }

    [Fact]
    public void ColourLogPrintsFourChannelsAFrame()
    {
        Host.Boot(() =>
        {
            GameObject bear = new GameObject("Bear");
            bear.AddComponent<SpriteRenderer>().color = new Color(0.25f, 0.5f, 0.75f, 1);
            bear.AddComponent<WhatsMyColor>();
        });
        Host.Run(1);
        Assert.Equal(new[] { "My Red: 0.25", "My Green: 0.5", "My Blue: 0.75", "My Alpha: 1" },
            output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()));
    }
}
