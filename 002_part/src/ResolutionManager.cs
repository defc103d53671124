using System.Collections;
using UnityEngine;

public class ResolutionManager : MonoBehaviour
{
    float scale = 1;
    int iterations = 10;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1F);

        // Every 15 frames, a frame under 30 fps shrinks the resolution by 1% of its current size.
        // Ten checks at 30 fps or more end the loop.
        while (iterations > 0)
        {
            if (1f / Time.deltaTime < 30)
            {
                scale -= 0.01F;
                Screen.SetResolution((int) (Screen.width * scale), (int) (Screen.height * scale), true, 30);
            }
            else
                iterations -= 1;

            for (int i = 0; i < 15; i++)
                yield return null;
        }
    }
}
