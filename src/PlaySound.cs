/*
 * Starts the AudioSource on the same object when the object starts.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    void Start ()
    {
        GetComponent<AudioSource>().Play();
    }
}
