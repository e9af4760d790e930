using UnityEngine;

public static class MovementHelper
{

    public static Vector3 GetSquareBezierPosition(Vector3 startingPosition, Vector3 bendPosition, Vector3 endPosition, float t)
    {
        // t = 0 gives the start and t = 1 the end; t = 0.5 gives a quarter of each end plus half
        // the bend point.
        return (1f - t) * (1f - t) * startingPosition + 2f * (1f - t) * t * bendPosition + t * t * endPosition;
    }

    public static float EaseOutElastic(float t)
    {
        if (t == 0)
        {
            return 0;
        }
        if (t == 1)
        {
            return 1;
        }

        float p = 0.4f;
        // Swings around 1 with a period of 0.4, damped by (10t + 1) to the power -2.5.
        return Mathf.Pow(1 / (10 * t + 1), 2.5f) * Mathf.Sin((t - p / 4) * (2 * Mathf.PI) / p) + 1;
    }

    public static float InEase(float t, float power = 2)
    {
        return Mathf.Pow(t, power);
    }

    public static float OutEase(float t)
    {
        float c = 1;
        float b = t - 1;
        t = b;
        // Returns 1 minus (t - 1) to the fourth, e.g. t = 0.5 gives 0.9375.
        return c - (b * t * t * t);
    }

}
