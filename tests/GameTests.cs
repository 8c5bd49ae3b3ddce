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
    static bool Bleeds(ulong id) => Body(id).Find("Blood").GetComponent<ParticleSystem>().isPlaying;
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.2f, $"{actual}");

    [Theory]
    [InlineData("name Ann", "host", 0ul, "player 0 \"Ann\"")]
    [InlineData("name ", "client", 1ul, "player 1 \"Bob\"")]
    public void HostOrJoinAGame(string name, string button, ulong id, string shown)
    {
        Assert.Contains(shown, Do(name, "address localhost", button, "frames 1"));
        var network = NetworkManager.Singleton;
        var address = network.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Address;
        Assert.Equal(("localhost", id == 0, true), (address, network.IsServer, network.IsClient));
        Assert.Null(GameObject.Find("HostButton") ?? GameObject.Find("ClientButton") ?? GameObject.Find("AddressInput") ?? GameObject.Find("NameInput"));
        var offset = Body(id).position - GameObject.Find("PlayerSpawn").transform.position;
        Assert.True(offset.x * offset.x <= 25 && offset.z * offset.z <= 25);
    }

    [Fact]
    public void HealthBarAndNameTag()
    {
        Do("host", "join");
        var player = Body(0).GetComponent<PlayerUI>();
        player.addHealth(20);
        player.damageHealth(30);
        Assert.Contains("health 70 bar 0.70", Do("frames 1"));
        player.damageHealth(90);
        Assert.True(Program.quit);
        var canvas = Body(1).Find("Canvas");
        Near((Body(0).position - canvas.position).normalized, canvas.forward);
    }

    [Fact]
    public void WalkAndJump()
    {
        Do("host", "join", "frames 1");
        var (start, other) = (Body(0).position, Body(1).position);
        Do("axis Vertical 1", "frames 10", "axis Vertical 0", "axis Horizontal 1", "key Space down", "frames 10");
        Assert.True(Body(0).position.y > 0.5f);
        Do("axis Horizontal 0", "key Space up", "frames 50");
        Near(start + new Vector3(1, 0, 1), Body(0).position);
        Assert.Equal(other, Body(1).position);
        Assert.NotEqual(Body(0).GetComponent<Renderer>().material.color, Body(1).GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void LookAround()
    {
        Do("host", "join", "axis Mouse Y 100", "axis Mouse X 45", "frames 1", "axis Mouse X 0", "axis Vertical 1");
        var start = Body(0).position;
        Assert.Contains("looking (0.00, 1.00, 0.00)", Do("frames 10"));
        Near(start + Vector3.right, Body(0).position);
        Assert.False(Body(0).Find("Eye1").gameObject.activeSelf || Body(0).Find("Eye2").gameObject.activeSelf);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Null(Body(1).Find("Main Camera").GetComponent<Camera>() ?? (object)Body(1).Find("Main Camera").GetComponent<AudioListener>());
    }

    [Fact]
    public void SpawnerSpawnsEnemiesOnTheServerOnly()
    {
        Assert.Contains("Enemy at (20.00, 0.00, 20.00)", Do("host", "frames 1"));
        var enemy = Object.FindObjectsOfType<EnemyAI>().Single();
        Assert.Contains(enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().areaMask, new[] { 23, 15 });
        Assert.True(enemy.GetComponent<NetworkObject>().IsSpawned);
        Assert.Equal(3, Do("frames 260").Split("Enemy").Length);
        Program.Build();
        Assert.DoesNotContain("Enemy", Do("client", "frames 300"));
    }

    [Fact]
    public void EnemiesWalkToTheNexusAndChaseAndHitPlayers()
    {
        Assert.Contains("Enemy at (20.00, 0.00, 16.57)", Do("host", "join", "frames 50"));
        var enemy = Object.FindObjectsOfType<EnemyAI>().Single().transform;
        Body(0).position = enemy.position + Vector3.right * 1.5f;
        Assert.Contains("health 80 bar 0.80", Do("frames 30"));
        Assert.Contains("health 80", Do("frames 20"));
        Assert.Contains("health 60", Do("frames 20"));
        Assert.True(enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().speed > 2);
        Body(0).position = enemy.position + Vector3.right * 20;
        Body(1).position = enemy.position + Vector3.right * 1.5f;
        Assert.Contains("health 60", Do("frames 60"));
        Assert.True(Bleeds(1));
    }
}
