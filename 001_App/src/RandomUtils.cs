/*
 * Wraps UnityEngine.Random for weighted index picks, coin flips, fractions, percentage rolls,
 * inclusive integer ranges, unit vectors and colours.
 */
using UnityEngine;

public static class RandomUtils
{
    /// <summary>
    /// Picks an index with chance proportional to its weight: for {1, 3} the total is 4, a draw of
    /// 0.6 gives 2.4, which is not below 1 at index 0 but is below 4, so index 1.
    /// </summary>
    public static int Select(float[] probability)
    {
        float total = 0.0f;
        foreach (float elem in probability)
        {
            total += elem;
        }

        float randomPoint = Random.value * total;

        randomPoint -= float.Epsilon;

        total = 0.0f;

        for (int i = 0, n = probability.Length; i < n; i++)
        {
            total += probability[i];
            if (randomPoint < total)
            {
                return i;
            }
        }
        
        // insurance
        return probability.Length - 1;
    }
    
    public static bool RandomBool()
    {
        return Random.value > 0.5f;
    }

    // return [0..1]
    public static float RandomT()
    {
        return Random.value;
    }

    // return [-1..1]
    public static float RandomOneToMinusOne()
    {
        return RandomBool() ? Random.value : -Random.value;
    }

    public static Vector3 RandomNormalizedVector3()
    {
        return new Vector3(RandomOneToMinusOne(), RandomOneToMinusOne(), RandomOneToMinusOne()).normalized;
    }

    public static bool PercentageChance(float _fComparatorPercentage)
    {
        // True when the roll is at most the argument, so 30 gives about a 30% chance and 100 or
        // more always succeeds.
        return (Random.value * 100f > _fComparatorPercentage) == false;
    }

    public static int PercentageInt()
    {
        return Mathf.RoundToInt(Random.value * 100f);
    }

    // -> Include _nMin and _nMax
    public static int RangeInclusive(int _nMin, int _nMax)
    {
        return Random.Range(_nMin, _nMax + 1);
    }

    public static Color RandomColor()
    {
        return new Color(RandomT(), RandomT(), RandomT(), RandomT());
    }
}
