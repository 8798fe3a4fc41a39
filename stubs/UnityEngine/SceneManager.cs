// A stand-in for the Unity engine, which cannot run here: scene loading keeps the names of the
// loaded scenes; no scene files are read.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode
{
    Single,
    Additive
}

public struct Scene
{
    public bool isLoaded;
}

public static class SceneManager
{
    public static readonly List<string> loadedScenes = new List<string>();

    /// <summary>
    /// Single mode closes every loaded scene first; Additive loads one more copy beside them.
    /// </summary>
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        if (mode == LoadSceneMode.Single)
        {
            loadedScenes.Clear();
        }
        loadedScenes.Add(sceneName);
    }

    public static Scene GetSceneByName(string name)
    {
        return new Scene { isLoaded = loadedScenes.Contains(name) };
    }

    public static bool UnloadScene(string sceneName)
    {
        if (!loadedScenes.Remove(sceneName))
        {
            throw new ArgumentException("Scene to unload is not loaded: " + sceneName);
        }
        return true;
    }
}
