/*
 * Holds the game's audio clips and plays them as one-shots through this object's AudioSource,
 * starting the source's own clip as ambient sound in Start.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{

    public static SoundManager _instance;
    public AudioClip playerMotor;
    public AudioClip buttonAudioClip;
    public AudioClip energyAudioClip;
    public AudioClip newLevel;
    public AudioClip winLevel;
    public AudioClip playerDiaClip;
    public AudioClip playerPowerUp;
    public AudioClip ambiente;

    private AudioSource audioSource;


    private void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // audioSource is assigned here, so PlayAudio or PlayButtonAudio calls made before this
        // Start runs find it null.
        audioSource = GetComponent<AudioSource>();
        PlayAmbientSound();
    }

    public void PlayAudio(AudioClip audioClip, float vol)
    {
        audioSource.PlayOneShot(audioClip, vol);
    }

    public void PlayButtonAudio()
    {
        audioSource.PlayOneShot(buttonAudioClip);
    }

    void PlayAmbientSound()
    {
        audioSource.Play();
    }
}
