using UnityEngine;
using GarbeLor;

public class EnvironmentSoundManager : MonoBehaviour
{
    public static EnvironmentSoundManager Instance;

    public AudioClip[] environmentSounds;

    private void Awake()
    {
        Instance = this;
    }

    public void Play()
    {
        foreach (AudioClip clip in environmentSounds)
            AudioManager.Play(clip, new AudioManager.AudioPlayOptions { loop = true });
    }
}
