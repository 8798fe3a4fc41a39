/*
 * Loads the "GameStart" scene additively on Awake and offers a static _instance for loading and
 * unloading scenes by name; additive loads and unloads are skipped when the scene's isLoaded state
 * already matches.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneManagerScript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one used.
    /// </summary>
    public static SceneManagerScript _instance { get; set; }

    private void Awake()
    {
        _instance = this;
        LoadSceneAditive("GameStart");
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void LoadSceneAditive(string sceneName)
    {
        if (!SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
        }
    }


    public void Unload(string sceneName)
    {
        if (SceneManager.GetSceneByName(sceneName).isLoaded)
        {
            SceneManager.UnloadScene(sceneName);
        }
    }


}
