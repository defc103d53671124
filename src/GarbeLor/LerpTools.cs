/*
 * Extension methods that sample an array of evenly spaced keyframes (colors, vectors, rotations or
 * floats) at a fractional index t, blending the two neighbouring entries. Each returns a neutral
 * value (black, zero or identity) when the VerificationManager check fails.
 */
using UnityEngine;

namespace GarbeLor
{
    public static class LerpTools
    {
        /// <summary>
        /// t is measured in array indices: on three colors, t = 1.25 blends colors[1] and colors[2]
        /// by 0.25. The array needs at least two entries.
        /// </summary>
        public static Color ColorLerpArray(this Color[] colorsArray, float t)
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return Color.black;

            // The upper bound sits just below the last index so (int)t + 1 stays in range: t = 2
            // on three entries becomes 1.999999, giving almost exactly the last entry, and
            // negative t yields the first.
            t = Mathf.Clamp(t, 0, colorsArray.Length - 1 - 1e-06f);
            return Color.Lerp(colorsArray[(int)t], colorsArray[(int)t + 1], t % 1);
        }

        public static Vector3 Vector3LerpArray(this Vector3[] vectorArray, float t)
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return Vector3.zero;

            t = Mathf.Clamp(t, 0, vectorArray.Length - 1 - 1e-06f);
            return Vector3.Lerp(vectorArray[(int)t], vectorArray[(int)t + 1], t % 1);
        }

        public static Vector2 Vector2LerpArray(this Vector2[] vectorArray, float t)
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return Vector2.zero;

            t = Mathf.Clamp(t, 0, vectorArray.Length - 1 - 1e-06f);
            return Vector2.Lerp(vectorArray[(int)t], vectorArray[(int)t + 1], t % 1);
        }

        public static Quaternion RotationLerpArray(this Quaternion[] rotationArray, float t)
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return Quaternion.identity;

            t = Mathf.Clamp(t, 0, rotationArray.Length - 1 - 1e-06f);
            return Quaternion.Lerp(rotationArray[(int)t], rotationArray[(int)t + 1], t % 1);
        }

        public static float FloatLerpArray(this float[] floatArray, float t)
        {
            if (!VerificationManager.isChecked)
                if (!VerificationManager.CheckVerification())
                    return 0;

            t = Mathf.Clamp(t, 0, floatArray.Length - 1 - 1e-06f);
            return Mathf.Lerp(floatArray[(int)t], floatArray[(int)t + 1], t % 1);
        }
    }
}
