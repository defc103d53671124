/*
 * A single ResourcesTools in the scene holds a list of Unity objects and survives scene loads.
 * Static Load and LoadAll search that list by exact object name and cast the matches to the
 * requested type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GarbeLor
{
    public class ResourcesTools : MonoBehaviour
    {
        public List<Object> resources = new List<Object>();
        static ResourcesTools instance;

        public static ResourcesTools Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<ResourcesTools>();

                if (!instance)
                    Debug.LogError("No ResourcesTools was setup in scene and it's being called.");
                return instance;
            }
        }

        public void Awake()
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return;

            // DontDestroyOnLoad applies only to root GameObjects, so the object is detached first;
            // a second instance destroys itself instead.
            transform.SetParent(null);

            if (instance && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public static T Load<T>(string objectName) where T : Object
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return null;

            var list = LoadAll<T>(objectName);
            return list.Count > 0 ? list[0] : null;
        }

        public static List<T> LoadAll<T>(string objectsName) where T : Object
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return null;

            // An entry with a matching name but another type makes the cast throw
            // InvalidCastException; Load returns the first match in list order, or null if none.
            return Instance.resources.FindAll(x => x.name == objectsName).ConvertAll(x => (T)x);
        }
    }
}
