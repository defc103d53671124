using System;
using System.Collections;
using UnityEngine;

namespace GarbeLor
{
    public class IEnumeratorTools : MonoBehaviour
    {
        public class TimerOptions
        {
            public Action onFinishCall;
        }

        static IEnumeratorTools instance;

        static IEnumeratorTools Instance
        {
            get
            {
                if (instance)
                    return instance;
                else
                {
                    // Created on first use, hidden and kept across scene loads, so the coroutines
                    // outlive the objects that start them.
                    IEnumeratorTools tools = new GameObject("").AddComponent<IEnumeratorTools>();
                    tools.gameObject.hideFlags = HideFlags.HideInHierarchy;
                    instance = tools;
                    DontDestroyOnLoad(instance.gameObject);
                    return instance;
                }
            }
        }

        public static void DelayedCall(Action action, YieldInstruction wait)
        {
            Instance.StartCoroutine(Instance.InvokeDelayedCall(action, wait));
        }

        public static void Timer(float duration, Action<float> onUpdate, TimerOptions options = null)
        {
            Instance.StartCoroutine(Instance.InvokeTimer(duration, onUpdate, options));
        }

        IEnumerator InvokeDelayedCall(Action action, YieldInstruction wait)
        {
            yield return wait;

            action();
        }

        IEnumerator InvokeTimer(float duration, Action<float> onUpdate, TimerOptions options)
        {
            // StartCoroutine runs up to the first yield at once, so onUpdate(0) comes in the
            // calling frame and the last call is exactly 1.
            float elapsed = 0;
            while (elapsed < duration)
            {
                onUpdate(elapsed / duration);
                yield return null;
                elapsed += Time.deltaTime;
            }
            onUpdate(1);

            options?.onFinishCall?.Invoke();
        }
    }
}
