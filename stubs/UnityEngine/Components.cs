// Stand-in for Unity's math, time, prefs, JSON, physics, rendering and audio types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine;

public record struct Vector2(float x, float y)
{
    public static Vector2 zero => default;
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => default;
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 forward => new(0, 0, 1);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
    public static Vector3 operator -(Vector3 a) => -1 * a;
    public static Vector3 operator *(Vector3 a, float d) => d * a;
    public static Vector3 operator *(float d, Vector3 a) => new(a.x * d, a.y * d, a.z * d);
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 ClampMagnitude(Vector3 vector, float maxLength) => vector.magnitude > maxLength ? vector.normalized * maxLength : vector;
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public record struct Color(float r, float g, float b)
{
    public static Color red => new(1, 0, 0);
    public static Color green => new(0, 1, 0);
}

public static class Mathf
{
    public static int RoundToInt(float f) => (int)MathF.Round(f);
    public static float Log10(float f) => MathF.Log10(f);
    public static float Min(float a, float b) => MathF.Min(a, b);
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
}

public static class Random
{
    private static readonly System.Random random = new();

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    public static Vector3 insideUnitSphere => new Vector3(random.NextSingle() - 0.5f, random.NextSingle() - 0.5f, random.NextSingle() - 0.5f).normalized * random.NextSingle();
}

public static class Time
{
    /// <summary>
    /// deltaTime is fixed at 0.02 here, unlike Unity, where it is each frame's measured duration.
    /// Time.time is therefore frameCount × 0.02, so 50 frames make one second.
    /// </summary>
    public const float deltaTime = 0.02f, fixedDeltaTime = 0.02f;
    public static int frameCount { get; internal set; }
    public static float time => frameCount * deltaTime;
}

public static class PlayerPrefs
{
    private static readonly Dictionary<string, object> prefs = new();

    public static float GetFloat(string key, float defaultValue = 0) => (float)prefs.GetValueOrDefault(key, defaultValue);
    public static void SetFloat(string key, float value) => prefs[key] = value;
    public static string GetString(string key, string defaultValue = "") => (string)prefs.GetValueOrDefault(key, defaultValue);
    public static void SetString(string key, string value) => prefs[key] = value;
    /// <summary>
    /// Save does nothing and prefs live only in memory, unlike Unity, which writes them to disk.
    /// </summary>
    public static void Save() { }
    public static void DeleteAll() => prefs.Clear();
}

public static class JsonUtility
{
    private static readonly JsonSerializerOptions options = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
}

public class AsyncOperation : YieldInstruction
{
    internal Task task;

    /// <summary>
    /// Waiting blocks the frame until the request ends, unlike Unity, where frames keep running
    /// meanwhile.
    /// </summary>
    internal override bool Done()
    {
        task.Wait();
        return true;
    }
}

public class Material : Object
{
    public Color color;
}

public class MeshRenderer : Component
{
    public Material material;
}

public class Camera : Component
{
    public static Camera main => FindFirstObjectByType<Camera>();
}

public class Collider : Component { }

public class BoxCollider : Collider
{
    public Vector3 size = Vector3.one;
}

public class Collision
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

public class Rigidbody : Component
{
    private Vector3 force;
    public Vector3 velocity;
    public bool isKinematic;

    public void AddForce(Vector3 force) => this.force += force;

    /// <summary>
    /// Moves only by added forces, with no gravity, drag or collisions, unlike Unity's physics.
    /// </summary>
    internal void Step()
    {
        if (isKinematic) return;
        velocity += Time.fixedDeltaTime * force;
        force = Vector3.zero;
        transform.position += Time.fixedDeltaTime * velocity;
    }
}

public class ParticleSystem : Component
{
    public readonly List<Vector3> emitted = new();
    public bool isPlaying;

    public struct EmitParams
    {
        public Vector3 position;
    }

    public void Play() => isPlaying = true;
    public void Emit(EmitParams emitParams, int count) => emitted.AddRange(Enumerable.Repeat(emitParams.position, count));
}

public class AudioClip : Object
{
    public float length;
}

public class AudioSource : Component
{
    private bool playing;
    private float playingUntil;
    public AudioClip clip, oneShot;
    public bool loop;
    public float volume = 1;

    public bool isPlaying => playing && (loop || Time.time < playingUntil);

    public void Play()
    {
        playing = true;
        playingUntil = Time.time + clip.length;
    }

    public void Stop() => playing = false;
    /// <summary>
    /// Only records the clip and ignores volumeScale, unlike Unity, which plays the clip.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale) => oneShot = clip;
}
