/*
 * Plays audio clips by spawning one GameObject with an AudioSource per call, configured from an
 * AudioPlayOptions bag, and keeps every spawned source in a shared static list. A hidden
 * AudioManager that survives scene loads is created lazily and runs the end-of-sound callback
 * coroutines. Its Update pushes any Time.timeScale change onto the pitch of all live sources. Two
 * filtered getters read the list back. Every entry point first runs the VerificationManager check
 * and returns a neutral value if it fails.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

namespace GarbeLor
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Options for Play: destroyTime 0 means the lifetime is derived from clip length and
        /// pitch, and blend is written to spatialBlend.
        /// </summary>
        public class AudioPlayOptions
        {
            public Vector3 position = Vector3.zero;
            public int priority = 128;
            public float destroyTime = 0f;
            public float startTime = 0f;
            public float volume = 1f;
            public float pitch = 1f;
            public float blend = 0f;
            public bool loop = false;
            public Transform parent = null;
            public Action callback = null;
        }

        static AudioManager instance;
        /// <summary>
        /// Starts at 1, so the first Update rewrites pitches only once timeScale moves away from 1.
        /// </summary>
        float lastTimeScale = 1f;
        static List<AudioSource> audioSources = new List<AudioSource>();

        void Update()
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return;

            // This replaces each source's own pitch option: a clip played at pitch 2 runs at 0.5
            // after timeScale drops to 0.5.
            if (Time.timeScale != lastTimeScale)
            {
                lastTimeScale = Time.timeScale;
                int count = audioSources.Count;
                for (int i = 0; i < count; i++)
                    if (audioSources[i])
                        audioSources[i].pitch = lastTimeScale;
            }
        }

        /// <summary>
        /// Returns null when verification fails; otherwise it builds the hidden manager on first
        /// use and keeps it across scene loads.
        /// </summary>
        static AudioManager Instance
        {
            get
            {
                if (!VerificationManager.isChecked)
                    if (!VerificationManager.CheckVerification())
                        return null;

                if (instance)
                    return instance;
                else
                {
                    AudioManager manager = new GameObject("").AddComponent<AudioManager>();
                    manager.gameObject.hideFlags = HideFlags.HideInHierarchy;
                    instance = manager;
                    DontDestroyOnLoad(instance.gameObject);
                    return instance;
                }
            }
        }

        public static AudioSource Play(AudioClip clip, AudioPlayOptions audioOptions = null)
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return null;

            if (clip == null)
            {
                Debug.LogError("No Audio Clip Given");
                return null;
            }

            if (audioOptions == null)
                audioOptions = new AudioPlayOptions();

            // TrimExcess only releases spare capacity; entries whose GameObjects were destroyed
            // remain in the list.
            audioSources.TrimExcess();

            AudioSource audioSource = new GameObject(clip.name).AddComponent<AudioSource>();
            audioSource.clip = clip;

            audioSources.Add(audioSource);

            if (audioOptions.parent)
                audioSource.transform.SetParent(audioOptions.parent);

            if (audioOptions.callback != null)
                Instance.StartCoroutine(Instance.InvokeSoundEndCallback(audioSource, audioOptions.callback));

            // With no destroy time and no looping, the source is removed once the clip has played
            // at its pitch. A looping source with destroyTime 0 is never removed automatically.
            if (audioOptions.destroyTime == 0 && !audioOptions.loop)
                audioOptions.destroyTime = clip.length / audioOptions.pitch;

            audioSource.transform.position = audioOptions.position;
            audioSource.spatialBlend = audioOptions.blend;
            audioSource.volume = audioOptions.volume;
            audioSource.pitch = audioOptions.pitch;
            audioSource.loop = audioOptions.loop;
            audioSource.priority = audioOptions.priority;

            // A 3 s clip at pitch 1.5 with no destroyTime and no looping is destroyed after 3 /
            // 1.5 = 2 s.
            if (audioOptions.destroyTime != 0)
                Destroy(audioSource.gameObject, audioOptions.destroyTime);

            // PlayScheduled takes an absolute time on the audio DSP clock, so the default
            // startTime of 0 lies in the past and the clip starts at once.
            audioSource.PlayScheduled(audioOptions.startTime);
            return audioSource;
        }

        IEnumerator InvokeSoundEndCallback(AudioSource sound, Action callback)
        {
            // Polling begins only after the end of the current frame, after Play has returned and
            // scheduled the source.
            yield return new WaitForEndOfFrame();

            // A destroyed source compares equal to null, so the callback also fires when the timed
            // Destroy removes the object; a looping source fires only once it is stopped or
            // destroyed.
            yield return new WaitUntil(() => sound == null || !sound.isPlaying);

            // Only sources with a callback leave the list here. Other entries stay until they are
            // destroyed, and the null checks in Update and the getters skip them.
            if (audioSources.Contains(sound))
                audioSources.Remove(sound);

            callback();
        }

        public static List<AudioSource> GetLoopAudioSources
        {
            get
            {
                // Each call builds a new list and leaves out destroyed sources.
                return audioSources.FindAll(s => s && s.loop);
            }
        }

        public static List<AudioSource> GetNoneLoopAudioSources
        {
            get
            {
                return audioSources.FindAll(s => s && !s.loop);
            }
        }
    }
}
