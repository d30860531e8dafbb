// Stand-in for Unity's objects, frame loop and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public enum FindObjectsInactive { Exclude, Include }

public enum FindObjectsSortMode { None }

public class SerializeField : Attribute { }

public class HideInInspector : Attribute { }

public class Object
{
    internal bool destroyed;
    public string name;

    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).FirstOrDefault();

    public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
    {
        return GameObject.all.Where(g => findObjectsInactive == FindObjectsInactive.Include || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

    public static void DestroyImmediate(Object obj)
    {
        // Only a GameObject can be passed, and a Component fails the cast, unlike Unity, which
        // destroys just that component.
        var gameObject = (GameObject)obj;
        gameObject.transform.children.ToList().ForEach(c => DestroyImmediate(c.gameObject));
        gameObject.components.ForEach(c => c.destroyed = true);
        gameObject.destroyed = true;
        GameObject.all.Remove(gameObject);
    }
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    internal bool kept;
    public string tag = "Untagged";
    public readonly Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);

    /// <summary>
    /// Only the flag changes and no OnEnable or OnDisable is called, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public bool CompareTag(string tag) => this.tag == tag;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public void SendMessage(string methodName, object value = null)
    {
        // Behaviours on inactive objects still receive the message, and a message nobody handles
        // is ignored. Unity skips inactive objects and by default logs an error when no receiver
        // exists.
        components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(methodName, value));
    }
}

public class Component : Object
{
    public bool enabled = true;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>()
    {
        return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    private Vector3 localPosition;
    public Vector3 eulerAngles;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get; private set; }

    public Vector3 position
    {
        // Parent rotation and scale are ignored, unlike Unity, where they shape the world
        // position.
        get => (parent?.position ?? Vector3.zero) + localPosition;
        set => localPosition = value - (parent?.position ?? Vector3.zero);
    }

    public void SetParent(Transform newParent)
    {
        var world = position;
        parent?.children.Remove(this);
        parent = newParent;
        parent?.children.Add(this);
        position = world;
    }

    public void Rotate(Vector3 axis, float angle) => eulerAngles += angle * axis;
}

public class MonoBehaviour : Component
{
    internal static readonly List<Coroutine> coroutines = new();
    internal bool awoken, started;

    internal void Call(string methodName, object value = null)
    {
        var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine { owner = this, routine = routine };
        coroutine.Step();
        coroutines.Add(coroutine);
        return coroutine;
    }
}

public class YieldInstruction
{
    internal virtual bool Done() => true;
}

public class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    private bool done;

    internal override bool Done() => done;

    internal void Step()
    {
        done = done || owner.destroyed;
        if (done || routine.Current is YieldInstruction wait && !wait.Done()) return;
        done = !routine.MoveNext();
    }
}

public class WaitForSeconds(float seconds) : YieldInstruction
{
    private readonly float end = Time.time + seconds;

    internal override bool Done() => Time.time >= end;
}

public class WaitWhile(Func<bool> predicate) : YieldInstruction
{
    internal override bool Done() => !predicate();
}

public static class Engine
{
    public static void Reset()
    {
        GameObject.all.ToList().ForEach(Object.DestroyImmediate);
        MonoBehaviour.coroutines.Clear();
        SceneManager.Reset();
        PlayerPrefs.DeleteAll();
        Time.frameCount = 0;
    }

    public static void Frame(int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            Each(b => !b.awoken && (b.awoken = true), "Awake");
            Each(b => !b.started && (b.started = true), "Start");
            Time.frameCount++;
            Each(b => true, "FixedUpdate");
            Object.FindObjectsByType<Rigidbody>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).ToList().ForEach(b => b.Step());
            Each(b => true, "Update");
            MonoBehaviour.coroutines.ToList().ForEach(c => c.Step());
            MonoBehaviour.coroutines.RemoveAll(c => c.Done());
            Each(b => true, "LateUpdate");
            SceneManager.LoadPending();
        }
    }

    private static void Each(Func<MonoBehaviour, bool> due, string methodName)
    {
        foreach (var behaviour in Object.FindObjectsByType<MonoBehaviour>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
        {
            // enabled is not checked, so disabled behaviours still get Update and the other calls,
            // unlike Unity.
            if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy && due(behaviour)) behaviour.Call(methodName);
        }
    }
}
