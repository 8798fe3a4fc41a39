using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController _instance;
    /// <summary>
    /// The score of the current spin, which the car that moves reads.
    /// </summary>
    public int score;

    private void Awake()
    {
        _instance = this;
    }
}
