// A stand-in for the Unity engine, which cannot run here: game objects, their components and
// transforms, with only the members that the game's scripts and the example's scene call.
using System.Collections.Generic;

namespace UnityEngine;

public class GameObject
{
    public string name;
    public Transform transform;
    private List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public bool activeSelf { get; private set; } = true;

    public void SetActive(bool value)
    {
        activeSelf = value;
    }

    /// <summary>
    /// Calls the component's Awake at once; its Start runs before the next frame.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour)
        {
            EngineLoop.Awake(component as MonoBehaviour);
        }
        return component;
    }

    public T GetComponent<T>()
    {
        foreach (Component component in components)
        {
            if (component is T)
            {
                return (T)(object)component;
            }
        }
        return default(T);
    }
}

public class Component
{
    public GameObject gameObject;

    public Transform transform
    {
        get { return gameObject.transform; }
    }

    public T GetComponent<T>()
    {
        return gameObject.GetComponent<T>();
    }
}

/// <summary>
/// World positions only: a child does not follow its parent.
/// </summary>
public class Transform : Component
{
    public Vector3 position;
    public Vector3 eulerAngles;
    private List<Transform> children = new List<Transform>();

    public int childCount
    {
        get { return children.Count; }
    }

    public Transform GetChild(int index)
    {
        return children[index];
    }

    public void SetParent(Transform parent)
    {
        parent.children.Add(this);
    }
}

public class AudioClip
{
    public string name;

    public AudioClip(string name)
    {
        this.name = name;
    }
}

/// <summary>
/// No sound device is here: the source keeps the clips it played, in order.
/// </summary>
public class AudioSource : Component
{
    public AudioClip clip;
    public List<AudioClip> played = new List<AudioClip>();

    public void Play()
    {
        played.Add(clip);
    }

    public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
    {
        played.Add(clip);
    }
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
    }
}
