// Stand-in for the Unity engine: a scene of GameObjects, a frame loop, input, sphere colliders, plain maths.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<GameObject> roots = new();

    public static void Reset()
    {
        roots.Clear();
        Input.Reset();
        Cursor.lockState = CursorLockMode.None;
    }

    public static void Awake()
    {
        foreach (var c in All().SelectMany(g => g.components).ToList()) Send(c, "Awake");
    }

    // FixedUpdate, physics, Update, navigation; Start before a script's first message.
    public static void Run(int frames, float deltaTime = 0.02f)
    {
        for (; frames > 0; frames--) {
            // One fixed deltaTime serves FixedUpdate and Update alike, with one FixedUpdate per
            // frame; Unity runs FixedUpdate zero or more times per frame at its own step.
            Time.deltaTime = deltaTime;
            Each("FixedUpdate");
            Rigidbody.Step(deltaTime);
            Each("Update");
            AI.NavMeshAgent.Step(deltaTime);
            Input.EndFrame();
        }
    }

    static void Each(string message)
    {
        foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) {
            if (b.alive && !b.started) {
                b.started = true;
                Send(b, "Start");
            }
            if (b.alive) Send(b, message);
        }
    }

    internal static void Send(Component c, string message, params object[] args) =>
        c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

    internal static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);
    internal static IEnumerable<GameObject> Tree(GameObject g) => g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)).Prepend(g);
}

public class SerializeField : Attribute { }

public class Object
{
    // Copies public and [SerializeField] fields; those into the original point into the clone.
    public static GameObject Instantiate(GameObject original)
    {
        var map = new Dictionary<Object, Object>();
        // The clone gets no Awake; Unity calls Awake on instantiated active objects at once.
        GameObject Copy(GameObject original)
        {
            var clone = new GameObject(original.name) { tag = original.tag };
            (map[original], map[original.transform]) = (clone, clone.transform);
            foreach (var c in original.components.Skip(1)) map[c] = clone.AddComponent(c.GetType());
            foreach (var child in original.transform.children) Copy(child.gameObject).transform.parent = clone.transform;
            return clone;
        }
        var clone = Copy(original);
        foreach (var (from, to) in map.Where(p => p.Key is Component))
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, f.GetValue(from) is Object o && map.TryGetValue(o, out var m) ? m : f.GetValue(from));
        return clone;
    }

    /// <summary>
    /// Takes effect at once; Unity destroys at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is GameObject g) g.transform.parent = null;
        if (obj is Component c) c.gameObject.components.Remove(c);
    }

    public static T[] FindObjectsOfType<T>() => Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public bool activeSelf = true;
    internal readonly List<Component> components = new();

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Engine.roots.Add(this);
        foreach (var t in components.Prepend(typeof(Transform))) AddComponent(t);
    }

    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
    internal bool live => transform.parent?.gameObject.live ?? Engine.roots.Contains(this);
    string path => transform.parent?.gameObject.path + "/" + name;

    /// <summary>
    /// Sends no OnEnable or OnDisable, which Unity does.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public Component AddComponent(Type type)
    {
        // The new component gets no Awake, unlike Unity's AddComponent.
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    // "/Root/Child" from a root object; "A/B" or "Name" anywhere.
    public static GameObject Find(string name) =>
        Engine.All().FirstOrDefault(g => g.activeInHierarchy && (name[0] == '/' ? g.path == name : g.path.EndsWith("/" + name)));
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    internal bool alive => gameObject.live && gameObject.activeInHierarchy;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour { internal bool started; }

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    Transform parentTransform;
    internal readonly List<Transform> children = new();

    // Destroy sets none: the object leaves the scene.
    public Transform parent {
        get => parentTransform;
        // localPosition and localRotation are kept, so the object moves with its new parent;
        // Unity's parent setter keeps the world position and rotation.
        set {
            parentTransform?.children.Remove(this);
            (parentTransform = value)?.children.Add(this);
            Engine.roots.Remove(gameObject);
        }
    }

    public Vector3 position {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;

    public Transform Find(string name) => name.Split('/').Aggregate(this, (t, part) => t?.children.Find(c => c.gameObject.name == part));
    public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    public void LookAt(Transform target) => forward = target.position - position;
}

/// <summary>
/// Equality is exact here; Unity's == also counts vectors closer than about 1e-5 as equal.
/// </summary>
public record struct Vector3(float x, float y, float z)
{
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 forward => new(0, 0, 1);
    public static Vector3 right => new(1, 0, 0);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;

    public void Normalize() => this = normalized;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
    public static Vector3 operator -(Vector3 a) => a * -1;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion
{
    N.Quaternion q;

    Quaternion(N.Quaternion q) => this.q = q;

    public static Quaternion identity => new(N.Quaternion.Identity);

    // Degrees, turning about z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        new(N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180));

    public static Quaternion LookRotation(Vector3 forward)
    {
        var f = forward.normalized;
        return new(N.Quaternion.CreateFromYawPitchRoll(MathF.Atan2(f.x, f.z), -MathF.Asin(f.y), 0));
    }

    public static Quaternion Inverse(Quaternion rotation) => new(N.Quaternion.Inverse(rotation.q));
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        var v = N.Vector3.Transform(new(point.x, point.y, point.z), rotation.q);
        return new(v.X, v.Y, v.Z);
    }
}

public record struct Color(float r, float g, float b);

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity;
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
}

public static class Random
{
    static readonly System.Random random = new();
    public static float value => random.NextSingle();
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Time { public static float deltaTime; }

public enum KeyCode { Space, Mouse0, Mouse1 }

// A button is "down" or "up" only in the first frame after.
public static class Input
{
    static readonly Dictionary<string, float> axes = new();
    static HashSet<KeyCode> held = new(), heldBefore = new();

    /// <summary>
    /// Returns the value as set, held until it is changed; Unity smooths keyboard axes toward their
    /// target.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !heldBefore.Contains(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonUp(int button) => !GetMouseButton(button) && heldBefore.Contains(KeyCode.Mouse0 + button);
    public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    // A new set each time, so that heldBefore keeps the last frame's.
    public static void SetKey(KeyCode key, bool down) => held = down ? held.Append(key).ToHashSet() : held.Where(k => k != key).ToHashSet();
    internal static void EndFrame() => heldBefore = held;

    internal static void Reset()
    {
        axes.Clear();
        held = heldBefore = new();
    }
}

public enum CursorLockMode { None, Locked }

public static class Cursor { public static CursorLockMode lockState; }

public static class Application
{
    public static Action quitting;
    /// <summary>
    /// Only runs the handler; a Unity player also shuts down.
    /// </summary>
    public static void Quit() => quitting?.Invoke();
}

public class Camera : Behaviour { }

public class AudioListener : Behaviour { }

/// <summary>
/// The color is dropped; Unity's material changes how the object draws.
/// </summary>
public class Material { public void SetColor(string name, Color value) { } }

public class Renderer : Component { public Material material { get; } = new(); }

public class ParticleSystem : Component
{
    public bool isPlaying;
    /// <summary>
    /// Keeps playing for good; a Unity system stops after its duration unless it loops.
    /// </summary>
    public void Play() => isPlaying = true;
}

public class Collider : Component { public float radius = 0.5f; }

public class CharacterController : Collider
{
    public bool isGrounded;

    // The ground is the plane y = 0.
    public void Move(Vector3 motion)
    {
        // Other colliders are passed through; Unity's controller is stopped by them.
        var p = transform.position + motion;
        if (isGrounded = p.y < 0) p.y = 0;
        transform.position = p;
    }
}

public class Rigidbody : Component
{
    public bool useGravity = true;
    public float drag;
    public Vector3 velocity;
    List<Collider> touching = new();

    public void AddForce(Vector3 force) => velocity += force * Time.deltaTime;
    public void MovePosition(Vector3 position) => transform.position = position;

    // Mass 1: gravity, drag, velocity, the ground y = 0; OnCollisionEnter to its scripts as a touch starts.
    internal static void Step(float deltaTime)
    {
        foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(b => b.alive)) {
            if (body.useGravity) body.velocity.y -= 9.81f * deltaTime;
            body.velocity *= 1 - body.drag * deltaTime;
            var p = body.transform.position + body.velocity * deltaTime;
            if (p.y < 0) (p.y, body.velocity) = (0, default);
            body.transform.position = p;
            var now = Physics.OverlapSphere(p, body.GetComponent<Collider>().radius).Where(c => c.gameObject != body.gameObject).ToList();
            // Only this body's scripts hear it, and bodies pass through each other; Unity calls
            // OnCollisionEnter on both objects and keeps them apart.
            foreach (var c in now.Except(body.touching))
                foreach (var script in body.gameObject.components) Engine.Send(script, "OnCollisionEnter", new Collision { gameObject = c.gameObject });
            body.touching = now;
        }
    }
}

public class Collision { public GameObject gameObject; }

public struct RaycastHit { public Collider collider; }

public static class Physics
{
    // In steps of 0.1, leaving out colliders that hold the origin.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo.collider = Enumerable.Range(0, (int)(maxDistance * 10) + 1).SelectMany(i => OverlapSphere(origin + direction.normalized * (i / 10f), 0))
            .Except(OverlapSphere(origin, 0)).FirstOrDefault();
        return hitInfo.collider != null;
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius) =>
        Object.FindObjectsOfType<Collider>().Where(c => Vector3.Distance(c.transform.position, position) < radius + c.radius).ToArray();
}
