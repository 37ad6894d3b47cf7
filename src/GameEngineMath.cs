using UnityEngine;

public static class GameEngineMath
{
    /// <summary>
    /// True with a chance of percent in 100.
    /// </summary>
    public static bool GetRandomBool(int percent)
    {
        return Random.Range(0, 100) < percent;
    }
}
