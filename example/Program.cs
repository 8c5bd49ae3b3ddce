// The start: builds the scene and prefabs, reads commands as the player's input, runs frames, prints what a player sees.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Build lays out a fresh scene; Execute turns one text command into an input change, a click or a
/// run of frames and returns that run's report.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set by the quitting handler that Build installs; it stops both Main's read loop and Frames.
    /// </summary>
    public static bool quit;

    public static void Main()
    {
        Build();
        // Execute's text ends in a newline or is empty, so Write adds none.
        for (string line; !quit && (line = Console.ReadLine()) != null;) Console.Write(Execute(line));
        if (quit) Console.WriteLine("The game has quit.");
    }

    public static void Build()
    {
        Engine.Reset();
        quit = false;
        Application.quitting = () => quit = true;
        // Prefabs are built as roots so that Make and Find can reach into them by path until the
        // clear below.
        var fireball = Make("Fireball", typeof(NetworkObject), typeof(Collider), typeof(Rigidbody), typeof(FireballBehaviour));
        fireball.GetComponent<Rigidbody>().useGravity = false;
        var enemy = Make("Enemy", typeof(NetworkObject), typeof(Collider), typeof(NavMeshAgent), typeof(EnemyAI));
        var player = Make("Player", typeof(NetworkObject), typeof(CharacterController), typeof(Renderer), typeof(PlayerMovement), typeof(PlayerBehaviour), typeof(PlayerUI));
        (enemy.tag, player.tag) = ("Enemy", "Player");
        Set(Make("Player/Main Camera", typeof(Camera), typeof(AudioListener), typeof(CameraBehavior)), "playerBody", player.transform, "cameraSensitivity", 2f);
        Make("Player/Eye1");
        Make("Player/Eye2");
        Make("Player/Canvas").transform.localPosition = Vector3.up * 2;
        Make("Canvas/HealthBar", typeof(Slider)).GetComponent<Slider>().value = 1;
        // Each name is tried on every player script; references into the player's own tree are
        // remapped to each clone by Instantiate, while fireballObject keeps the prefab.
        Set(player, "speed", 5f, "jumpPower", 6f, "bloodParticles", Make("Player/Blood", typeof(ParticleSystem)).GetComponent<ParticleSystem>(),
            "fireballObject", fireball, "canvas", GameObject.Find("Canvas"), "healthBar", GameObject.Find("HealthBar"), "nameDisplay", Make("Canvas/Name", typeof(TextMeshProUGUI)));
        Engine.roots.Clear(); // the prefabs leave the scene

        // Made after the clear, so this and everything below stay in the scene.
        Make("NetworkManager", typeof(NetworkManager), typeof(UnityTransport)).GetComponent<NetworkManager>().playerPrefab = player;
        Set(Make("MainCanvas/NetworkUI", typeof(NetworkUI)), "clientButton", Make("NetworkUI/ClientButton", typeof(Button)).GetComponent<Button>(),
            "hostButton", Make("NetworkUI/HostButton", typeof(Button)).GetComponent<Button>(),
            "addressInput", Make("NetworkUI/AddressInput/Text Area/Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        Make("NetworkUI/NameInput/Text Area/Text", typeof(TextMeshProUGUI));
        Make("PlayerSpawn");
        Make("Nexus/NexusDest");
        // Moving Nexus carries NexusDest, at local zero, to (20, 0, -20).
        GameObject.Find("Nexus").transform.position = new Vector3(20, 0, -20);
        Set(Make("Spawner", typeof(NetworkObject), typeof(SpawnerScript)), "spawnObject", enemy).transform.position = new Vector3(20, 0, 20);
        var box = Make("Box", typeof(Collider), typeof(Rigidbody), typeof(NetworkObject), typeof(PickUpBehaviour));
        (box.tag, box.transform.position) = ("Pickable", new Vector3(0, 0, 8));
        // Only scene objects get Awake here, which sets NetworkManager.Singleton; the prefabs get
        // none.
        Engine.Awake();
    }

    public static string Execute(string line)
    {
        var words = line.Split(' ');
        var pressed = words[^1] == "down";
        switch (words[0]) {
            // All text after the first space, spaces included: "name Ann" gives "Ann", and "name "
            // gives an empty name.
            case "name": case "address": GameObject.Find((words[0] == "name" ? "Name" : "Address") + "Input/Text Area/Text").GetComponent<TextMeshProUGUI>().text = line[(words[0].Length + 1)..]; break;
            case "host": case "client": GameObject.Find(words[0] == "host" ? "HostButton" : "ClientButton").GetComponent<Button>().onClick.Invoke(); break;
            case "join": NetworkManager.Singleton.ConnectClient(1); break;
            // The axis name is every middle word: "axis Mouse Y 100" sets "Mouse Y" to 100 until
            // it is set again.
            case "axis": Input.SetAxis(string.Join(' ', words[1..^1]), float.Parse(words[^1])); break;
            case "key": Input.SetKey(Enum.Parse<KeyCode>(words[1]), pressed); break;
            // Button numbers count from Mouse0: "mouse 1 down" presses KeyCode.Mouse1.
            case "mouse": Input.SetKey(KeyCode.Mouse0 + int.Parse(words[1]), pressed); break;
            case "frames": return Frames(int.Parse(words[1]));
            default: return "unknown command\n";
        }
        return "";
    }

    static string Frames(int count)
    {
        for (; count > 0 && !quit; count--) Engine.Run(1);
        // One line per active Transform in scene order: players give owner, name, position, camera
        // direction, health and bar; enemies, pickables and fireballs give name and position;
        // others give nothing.
        return string.Concat(UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.GetComponent<PlayerUI>() is PlayerUI player
            ? $"player {t.GetComponent<NetworkObject>().OwnerClientId} \"{t.Find("Canvas/Name").GetComponent<TextMeshProUGUI>().text}\" at {t.position}"
                + $" looking {t.Find("Main Camera").forward} health {player.getHealth()} bar {t.Find("Canvas/HealthBar").GetComponent<Slider>().value:0.00}\n"
            : t.tag is "Enemy" or "Pickable" || t.GetComponent<FireballBehaviour>() != null ? $"{t.gameObject.name} at {t.position}\n" : ""));
    }

    // Makes the object at the end of a path, under the object found at the rest, or made for it.
    static GameObject Make(string path, params Type[] components)
    {
        int slash = path.LastIndexOf('/');
        var made = new GameObject(path[(slash + 1)..], components);
        // Parents are found by path suffix anywhere in the scene, or made bare recursively:
        // "NetworkUI/AddressInput/Text Area/Text" also makes AddressInput and Text Area.
        if (slash > 0) made.transform.parent = (GameObject.Find(path[..slash]) ?? Make(path[..slash])).transform;
        return made;
    }

    // Sets scripts' serialized fields as Unity's inspector would: name, value, name, value...
    static GameObject Set(GameObject gameObject, params object[] fields)
    {
        // Pairs run from index 0; a script lacking the name is skipped, so one name can set the
        // field on several scripts.
        for (int i = 0; i < fields.Length; i += 2)
            foreach (var script in gameObject.GetComponents<MonoBehaviour>())
                script.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.SetValue(script, fields[i + 1]);
        return gameObject;
    }
}
