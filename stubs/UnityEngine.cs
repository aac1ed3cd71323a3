// Stand-in for the Unity engine (not Unity): the members that the scripts and the host call, and Engine's frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public static class Engine {
    internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static List<BoxCollider> colliders = new List<BoxCollider>();
    private static int joined;

    public static void RunFrame() {
        Time.time += Time.deltaTime;
        Input.NextFrame();
        var frame = behaviours.ToArray();
        // Awake and Start reach a behaviour only on the next frame, not during AddComponent as in
        // Unity.
        for (var i = joined; i < frame.Length; i++) Send(frame[i], "Awake");
        for (var i = joined; i < frame.Length; i++) Send(frame[i], "Start");
        joined = frame.Length;
        foreach (var behaviour in frame) Send(behaviour, "Update");
    }

    public static void EndScene() {
        foreach (var behaviour in behaviours) Send(behaviour, "OnDestroy");
        behaviours.Clear();
        colliders.Clear();
        joined = 0;
    }

    private static void Send(MonoBehaviour behaviour, string message) {
        behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(behaviour, null);
    }
}

public class GameObject {
    public string name;
    public int layer;
    public Transform transform;
    private List<Component> components = new List<Component>();

    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new() {
        var component = new T { gameObject = this };
        components.Add(component);
        if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
        if (component is BoxCollider collider) Engine.colliders.Add(collider);
        return component;
    }

    public T GetComponent<T>() => (T)(object)components.Find(component => component is T);
}

public class Component {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component {
}

public class Transform : Component {
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    private List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public Vector3 up => rotation * new Vector3(0, 1, 0);

    public Vector3 position {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition =
            parent == null ? value : Quaternion.Inverse(parent.rotation) * (value + parent.position * -1);
    }

    public Quaternion rotation {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 localEulerAngles {
        get => localRotation.eulerAngles;
        set => localRotation = Quaternion.Euler(value);
    }

    // Keeps the world pose, as the engine's default does.
    public void SetParent(Transform newParent) {
        var worldPosition = position;
        var worldRotation = rotation;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        position = worldPosition;
        rotation = worldRotation;
    }
}

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a * (1 - t) + b * t;

    public static float Distance(Vector3 a, Vector3 b) {
        var d = a + b * -1;
        return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
    }

    public override string ToString() =>
        string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

public struct Vector3Int {
    public int x, y, z;

    public Vector3Int(int x, int y, int z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

public struct Quaternion {
    private N.Quaternion value;
    public static Quaternion identity => new Quaternion { value = N.Quaternion.Identity };
    public static Quaternion Inverse(Quaternion q) => new Quaternion { value = N.Quaternion.Inverse(q.value) };
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { value = a.value * b.value };

    // Degrees, applied z, then x, then y, as the engine does.
    public Vector3 eulerAngles {
        get {
            Vector3 forward = this * new Vector3(0, 0, 1), up = this * new Vector3(0, 1, 0),
                right = this * new Vector3(1, 0, 0);
            // Angles come out signed, with x between -90 and 90, where Unity gives 0 to 360: a -10
            // degree tilt reads -10 here, not 350.
            return new Vector3(MathF.Asin(Math.Clamp(-forward.y, -1, 1)), MathF.Atan2(forward.x, forward.z),
                MathF.Atan2(right.y, up.y)) * (180 / MathF.PI);
        }
    }

    public static Quaternion Euler(Vector3 degrees) {
        var radians = degrees * (MathF.PI / 180);
        return new Quaternion { value = N.Quaternion.CreateFromYawPitchRoll(radians.y, radians.x, radians.z) };
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        var rotated = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), q.value);
        return new Vector3(rotated.X, rotated.Y, rotated.Z);
    }
}

public struct Ray {
    public Vector3 origin, direction;
}

public struct RaycastHit {
    public Collider collider;
    public Vector3 point;
}

public struct LayerMask {
    private int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public class Camera : Component {
    public static Camera main;

    /// <summary>
    /// Camera.main here is simply the last camera constructed, not the enabled camera tagged
    /// MainCamera as in Unity.
    /// </summary>
    public Camera() {
        main = this;
    }

    // Orthographic, one screen unit a world unit, centred on the camera.
    public Ray ScreenPointToRay(Vector3 point) => new Ray {
        origin = transform.position + transform.rotation * new Vector3(point.x, point.y, 0),
        direction = transform.rotation * new Vector3(0, 0, 1)
    };
}

public class Collider : Component {
}

// World-aligned: the stand-in leaves the transform's rotation out.
public class BoxCollider : Collider {
    public Vector3 center, size;
    internal Vector3 min => transform.position + center + size * -0.5f;
    internal Vector3 max => transform.position + center + size * 0.5f;
}

public static class Physics {
    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
        hit = new RaycastHit();
        foreach (var collider in Engine.colliders) {
            if ((layerMask & 1 << collider.gameObject.layer) == 0) continue;
            // Since near starts at 0, a ray that starts inside a box hits it at distance 0, unlike
            // Unity, which ignores such colliders.
            float near = 0, far = maxDistance;
            for (var axis = 0; axis < 3; axis++) {
                float first = (collider.min[axis] - ray.origin[axis]) / ray.direction[axis],
                    second = (collider.max[axis] - ray.origin[axis]) / ray.direction[axis];
                near = Math.Max(near, Math.Min(first, second));
                far = Math.Min(far, Math.Max(first, second));
            }

            if (!(near <= far)) continue;
            maxDistance = near;
            hit.collider = collider;
            hit.point = ray.origin + ray.direction * near;
        }

        return hit.collider != null;
    }

    /// <summary>
    /// The orientation argument is ignored here and there is no layer mask, whereas Unity rotates
    /// the box by the orientation.
    /// </summary>
    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation) {
        Vector3 min = center + halfExtents * -1, max = center + halfExtents;
        return Engine.colliders.FindAll(collider => {
            for (var axis = 0; axis < 3; axis++)
                if (collider.min[axis] >= max[axis] || min[axis] >= collider.max[axis]) return false;
            return true;
        }).ToArray();
    }
}

public static class Input {
    public static Vector3 mousePosition;
    public static bool buttonHeld;
    private static bool wasHeld, pressedThisFrame;
    /// <summary>
    /// The button index is ignored, so every button reads as the one held.
    /// </summary>
    public static bool GetMouseButton(int button) => buttonHeld;
    public static bool GetMouseButtonDown(int button) => pressedThisFrame;

    internal static void NextFrame() {
        pressedThisFrame = buttonHeld && !wasHeld;
        wasHeld = buttonHeld;
    }
}

public static class Time {
    /// <summary>
    /// deltaTime is fixed at 0.02 here, while Unity's varies from frame to frame.
    /// </summary>
    public static float time, deltaTime = 0.02f;
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Random {
    private static System.Random random = new System.Random();
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public static class Mathf {
    public const float PI = MathF.PI;
    public static float Sin(float f) => MathF.Sin(f);
}

public class Material {
    public string name;
}

public class MeshRenderer : Component {
    public Material[] materials;
}

public struct Color {
    /// <summary>
    /// green here is the default all-zero colour, not Unity's opaque green.
    /// </summary>
    public static Color green => new Color();
}

// The editor's renderer: draws nothing here.
public static class Gizmos {
    public static Color color;

    public static void DrawWireCube(Vector3 center, Vector3 size) { }
}

public class HeaderAttribute : Attribute {
    public HeaderAttribute(string header) { }
}

public class SerializeField : Attribute {
}
