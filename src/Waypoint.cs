/*
 * Marks a board square or parking box with an occupancy flag, a player name and two offset points
 * that cars use to drive around it.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    public Transform playerOffsetPos1;
    public Transform playerOffsetPos2;
    public int waypointValue;
    public bool isOcupied;
    public string playerName = string.Empty;
    public void SetPlayerName(string playerName)
    {
        this.playerName = playerName;
    } 

    public string GetPlayerName()
    {
        return playerName;
    }

    public void PlayFireworks()
    {
        // The fireworks particle system is expected at child index 4.
        ParticleSystem fireworks = transform.GetChild(4).GetComponent<ParticleSystem>();
        SoundManager._instance.PlayAudio(SoundManager._instance.winLevel, 1f);
        fireworks.Play();
    }
}
