using System.Collections;
using UnityEngine;

public class ResolutionManager : MonoBehaviour
{
    // Kept across scene loads, so a restart goes on from the resolution already reached.
    static float scale = 1;
    static int width, height;
    int iterations = 10;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1F);

        // The size before any step; each step scales it, not the already lowered one.
        if (scale == 1)
        {
            width = Screen.width;
            height = Screen.height;
        }

        // Every 15 frames, a frame under 30 fps shrinks the resolution by 1% of its first size, down
        // to half of it. Ten checks at 30 fps or more end the loop.
        while (iterations > 0 && scale > .5f)
        {
            if (1f / Time.deltaTime < 30)
            {
                scale -= 0.01F;
                Screen.SetResolution((int) (width * scale), (int) (height * scale), true, 30);
            }
            else
                iterations -= 1;

            for (int i = 0; i < 15; i++)
                yield return null;
        }
    }
}
