/*
 * Drives the example game end to end through Program.Execute. xUnit makes a new instance for each
 * test, so the constructor's call to Program.Build gives each test a fresh scene. Do runs commands
 * in order and keeps only the last one's output, usually a frames report, which the tests search
 * as text. Body reaches a player's transform through NetworkManager.Singleton, and Near compares
 * positions within 0.2.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using Xunit;

// Each test plays the start's scene through its commands.
public class GameTests
{
    public GameTests() => Program.Build();

    static string Do(params string[] commands) => commands.Aggregate("", (_, command) => Program.Execute(command));
    static Transform Body(ulong id) => NetworkManager.Singleton.ConnectedClients[id].PlayerObject.transform;
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.2f, $"{actual}");

    [Theory]
    [InlineData("name Ann", "host", "player 0 \"Ann\"")]
    [InlineData("name ", "client", "player 1 \"Bob\"")]
    public void HostOrJoinAGame(string name, string button, string shown)
    {
        Assert.Contains(shown, Do(name, "address localhost", button, "frames 1"));
        Assert.Equal("localhost", NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Address);
    }

    [Fact]
    public void WalkJumpAndLookAround()
    {
        Do("host", "join", "frames 1");
        var (start, other) = (Body(0).position, Body(1).position);
        // The Vertical axis stays at 1 through the next steps; Space is held for all ten frames.
        Do("axis Vertical 1", "key Space down", "frames 10", "key Space up");
        Assert.True(Body(0).position.y > 0.5f);
        // Mouse X turns for one frame only, while Mouse Y stays at 100 from here on, since nothing
        // resets it.
        Assert.Contains("looking (0.00, 1.00, 0.00)", Do("axis Mouse Y 100", "axis Mouse X 45", "frames 1", "axis Mouse X 0", "frames 10"));
        Assert.Contains("looking (0.00, 0.00, 1.00)", Do("axis Vertical 0", "frames 50"));
        Near(start + new Vector3(1, 0, 1.1f), Body(0).position);
        Assert.Equal(other, Body(1).position);
    }

    [Fact]
    public void EnemiesSpawnOnTheServerMarchOnTheNexusAndHitPlayers()
    {
        Assert.Contains("Enemy at (20.00, 0.00, 16.57)", Do("host", "join", "frames 50"));
        var enemy = Object.FindObjectsOfType<EnemyAI>().Single().transform;
        Body(0).position = enemy.position + Vector3.right * 1.5f;
        Assert.Contains("health 60 bar 0.60", Do("frames 70"));
        Body(0).position = enemy.position + Vector3.right * 20;
        Body(1).position = enemy.position + Vector3.right * 1.5f;
        // Split gives one more piece than there are matches, so 3 means two enemies in the report.
        Assert.Equal(3, Do("frames 140").Split("Enemy").Length);
        Assert.True(Body(1).Find("Blood").GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains("health 60", Do("frames 1"));
        // A fresh scene played as a plain client, with no host, must show no enemy.
        Program.Build();
        Assert.DoesNotContain("Enemy", Do("client", "frames 300"));
    }

    [Fact]
    public void PickUpCarryAndDrop()
    {
        Do("host", "frames 1");
        Body(0).position = new Vector3(0, 0, 5);
        Assert.Contains("Box at (0.00, 0.00, 8.00)", Do("mouse 0 down", "frames 10"));
        Body(0).position = new Vector3(0, 0, 6.5f);
        // The release frame clears the held mouse button, so the next press counts as down again;
        // without it GetMouseButtonDown would stay false.
        Do("mouse 0 up", "frames 1", "mouse 0 down", "frames 50");
        var box = GameObject.Find("Box").transform;
        Near(new Vector3(0, 0.5f, 8.5f), box.position);
        Do("axis Mouse X 45", "axis Mouse Y 22.5", "frames 1", "axis Mouse X 0", "axis Mouse Y 0", "frames 50");
        Near(new Vector3(1.41f, 1.91f, 6.5f), box.position);
        Do("mouse 0 up", "frames 50");
        // After release, the test expects the box on the ground plane y = 0 at the same x and z.
        Near(new Vector3(1.41f, 0, 6.5f), box.position);
    }

    [Fact]
    public void CastFireballs()
    {
        Do("host", "frames 1");
        Body(0).position = new Vector3(-10, 0, 0);
        // Four pieces means three fireballs in the report.
        Assert.Equal(4, Do("mouse 1 down", "frames 110").Split("Fireball").Length);
        var fireballs = Object.FindObjectsOfType<FireballBehaviour>().Select(f => f.transform).ToArray();
        GameObject.Find("Box").transform.position = fireballs[2].position + Vector3.forward * 1.5f;
        Do("mouse 1 up", "frames 10");
        Assert.True(fireballs[2].forward.z < 0);
        Body(0).position = fireballs[2].position;
        // Either a health in the eighties or exactly 90 passes, with the bar to match.
        Assert.Matches("health (8.|90) bar 0.(8.|90)", Do("frames 1"));
        Object.FindObjectsOfType<EnemyAI>().Single().transform.position = fireballs[1].position;
        Assert.DoesNotContain("Enemy", Do("frames 1"));
        Assert.Contains("Fireball", Do("frames 370"));
        Assert.DoesNotContain("Fireball", Do("frames 20"));
    }
}
