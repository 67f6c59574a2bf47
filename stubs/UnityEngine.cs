// A stand-in for the Unity engine, not Unity: only the members that src/ and the example call, and
// Engine.Step, one fixed step of the player loop that the engine would run.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Imitates a small part of the Unity engine: objects and components register with Engine as they
/// are attached, and Instantiate copies an object tree and points copied references at the copy's
/// own parts. Engine.Step runs one fixed step, calling Start, FixedUpdate and Update through
/// reflection, then advances time, animators and audio.
/// </summary>
public class Object
{
    /// <summary>
    /// Copies the object with its children and components under parent; in the copy, every field
    /// that pointed at a part of the original points at the copy's own part.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
    {
        Dictionary<object, object> parts = new Dictionary<object, object>();
        GameObject copy = Copy(original, parts);

        foreach (object part in parts.Values)
        {
            if (part is Component component && !(part is Transform))
            {
                Repoint(component, parts);
            }
        }

        copy.transform.parent = parent;
        // Unity places the copy at position in world space, but this stub stores position as the
        // local position under parent.
        copy.transform.localPosition = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    static GameObject Copy(GameObject original, Dictionary<object, object> parts)
    {
        GameObject copy = new GameObject(original.name);
        copy.activeSelf = original.activeSelf;
        copy.transform.localPosition = original.transform.localPosition;
        copy.transform.rotation = original.transform.rotation;
        parts[original] = copy;
        parts[original.transform] = copy.transform;

        foreach (Component component in original.components)
        {
            if (!(component is Transform))
            {
                parts[component] = copy.Attach(component.Clone());
            }
        }

        foreach (Transform child in original.transform.children)
        {
            Copy(child.gameObject, parts).transform.parent = copy.transform;
        }

        return copy;
    }

    static void Repoint(Component component, Dictionary<object, object> parts)
    {
        for (System.Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                object value = field.GetValue(component);

                if (value != null && parts.ContainsKey(value))
                {
                    field.SetValue(component, parts[value]);
                }

                else if (value is IList list && typeof(Object).IsAssignableFrom(field.FieldType.GetGenericArguments()[0]))
                {
                    IList own = (IList)System.Activator.CreateInstance(field.FieldType);

                    foreach (object item in list)
                    {
                        own.Add(item != null && parts.ContainsKey(item) ? parts[item] : item);
                    }

                    field.SetValue(component, own);
                }
            }
        }
    }

    /// <summary>
    /// The object and its children get no more calls.
    /// </summary>
    public static void Destroy(GameObject gameObject)
    {
        // Unity removes the object at the end of the frame, and references to it then compare
        // equal to null. This stub only sets a flag, so the object and its components stay
        // registered with Engine and keep their field values.
        gameObject.destroyed = true;
    }
}

public class GameObject : Object
{
    public string name;
    public bool activeSelf = true;
    public List<Component> components = new List<Component>();
    public Transform transform;
    internal bool destroyed;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    /// <summary>
    /// False while it or a parent is switched off or destroyed.
    /// </summary>
    public bool activeInHierarchy
    {
        get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public T AddComponent<T>() where T : Component, new()
    {
        return Attach(new T());
    }

    internal T Attach<T>(T component) where T : Component
    {
        component.gameObject = this;
        components.Add(component);
        Engine.components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component
    {
        foreach (Component component in components)
        {
            if (component is T found)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Switching the object on again starts its Animator from the default state.
    /// </summary>
    public void SetActive(bool value)
    {
        Animator animator = GetComponent<Animator>();

        if (value && !activeSelf && animator != null)
        {
            animator.Play(Animator.defaultState, 0, 0);
        }

        activeSelf = value;
    }
}

public class Component : Object
{
    public GameObject gameObject;

    public Transform transform
    {
        get { return gameObject.transform; }
    }

    internal virtual Component Clone()
    {
        return (Component)MemberwiseClone();
    }
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion rotation;
    public List<Transform> children = new List<Transform>();
    Transform parentTransform;

    public Transform parent
    {
        get { return parentTransform; }
        set
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }

            parentTransform = value;

            if (value != null)
            {
                value.children.Add(this);
            }
        }
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

public struct Quaternion
{
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t)
    {
        return a + (b - a) * System.Math.Clamp(t, 0, 1);
    }
}

/// <summary>
/// Every state lasts one second; a state's time grows with speed while its object is active.
/// </summary>
public class Animator : Component
{
    internal const string defaultState = "Idle";
    public float speed = 1;
    string state = defaultState;
    float time;
    Dictionary<string, int> integers = new Dictionary<string, int>();

    public void Play(string stateName, int layer, float normalizedTime)
    {
        state = stateName;
        time = normalizedTime;
    }

    public void SetInteger(string name, int value)
    {
        integers[name] = value;
    }

    public int GetInteger(string name)
    {
        // An unknown name gives 0 here without any message, where Unity logs a warning that the
        // parameter does not exist.
        integers.TryGetValue(name, out int value);
        return value;
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
    {
        return new AnimatorStateInfo { name = state, normalizedTime = time };
    }

    internal void Advance(float step)
    {
        time += step * speed;
    }

    /// <summary>
    /// An instantiated copy keeps its own parameters.
    /// </summary>
    internal override Component Clone()
    {
        Animator copy = (Animator)base.Clone();
        copy.integers = new Dictionary<string, int>(integers);
        return copy;
    }
}

public struct AnimatorStateInfo
{
    public string name;
    public float normalizedTime;

    public bool IsName(string name)
    {
        return this.name == name;
    }
}

public class AudioClip : Object
{
    public float length;
}

/// <summary>
/// time grows while playing, never below 0; playing stops at the end of the clip.
/// </summary>
public class AudioSource : Component
{
    public AudioClip clip;
    float position;

    public bool isPlaying { get; private set; }

    public float time
    {
        get { return position; }
        set { position = System.Math.Max(0, value); }
    }

    public void Play()
    {
        isPlaying = true;
        position = 0;
    }

    public void Pause()
    {
        isPlaying = false;
    }

    public void Stop()
    {
        isPlaying = false;
        position = 0;
    }

    internal void Advance(float step)
    {
        position = System.Math.Min(position + step, clip.length);
        isPlaying = position < clip.length;
    }
}

public static class Time
{
    public static float time;
}

/// <summary>
/// The host sets anyKeyDown on a press; it stays true for the one step that follows.
/// </summary>
public static class Input
{
    public static bool anyKeyDown;
}

public static class Random
{
    static System.Random random = new System.Random();

    public static int Range(int min, int max)
    {
        return random.Next(min, max);
    }
}

public static class Application
{
    public static void Quit()
    {
        System.Environment.Exit(0);
    }
}

/// <summary>
/// The player loop: Start once, FixedUpdate and Update for active behaviours, then time,
/// animators and playing audio move on by one fixed step.
/// </summary>
public static class Engine
{
    public const float step = 0.02f;
    internal static List<Component> components = new List<Component>();
    static HashSet<Component> started = new HashSet<Component>();

    /// <summary>
    /// Each step runs FixedUpdate exactly once per Update. Unity runs FixedUpdate zero or more
    /// times per frame, depending on the time that has passed.
    /// </summary>
    public static void Step()
    {
        List<Component> now = new List<Component>(components);
        Call(now, "Start");
        Call(now, "FixedUpdate");
        Call(now, "Update");
        Time.time += step;

        foreach (Component component in now)
        {
            if (component.gameObject.activeInHierarchy)
            {
                if (component is Animator animator)
                {
                    animator.Advance(step);
                }

                if (component is AudioSource audio && audio.isPlaying)
                {
                    audio.Advance(step);
                }
            }
        }

        Input.anyKeyDown = false;
    }

    static void Call(List<Component> now, string name)
    {
        foreach (Component component in now)
        {
            if (component is MonoBehaviour && component.gameObject.activeInHierarchy && (name != "Start" || started.Add(component)))
            {
                MethodInfo method = component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                method?.Invoke(component, null);
            }
        }
    }
}
