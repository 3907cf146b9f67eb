/*
 * Creates, stores and loads price series for the plot. GeneratePoints builds a random walk of two
 * values and stores them with their ratio as triplets. GenerateAndSavePoints writes such a series
 * as text named by id under the data path's Resources folder. GetPointsFromFile loads it back
 * through Resources by the same id for PlotScript to split.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class PlotPointArrayManager
{
    public static void GenerateAndSavePoints(int count, int id)
    {
        File.WriteAllText(Application.dataPath + "/Resources/" + id + ".txt", ArrayToString(GeneratePoints(count)));
    }

    /// <summary>
    /// The file holds space-separated floats in the invariant culture, in triplets of ratio,
    /// EUR and USD. A missing resource makes the cast's result null.
    /// </summary>
    public static float[] GetPointsFromFile(int id)
    {
        string textFileContents = ((TextAsset)(Resources.Load(id.ToString()))).text;
        char[] delimiters = new char[] { ' ' };
        return Array.ConvertAll(textFileContents.Split(delimiters), value => float.Parse(value, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The trailing space is trimmed because Split would otherwise yield an empty last item, which
    /// float.Parse cannot read.
    /// </summary>
    static string ArrayToString(float[] input)
    {
        string result = string.Empty;
        foreach (float floatVal in input)
        {
            result += (floatVal.ToString(CultureInfo.InvariantCulture) + " ");
        }
        return result.TrimEnd(' ');
    }

    /// <summary>
    /// Walks two values from 4.2 and 3.1, storing after each step the triplet ratio, first value,
    /// last value, so the array length is three times the step count.
    /// </summary>
    public static float[] GeneratePoints(int length)
    {
        float[] simpleFibonacciSequence = { 1, 2, 3, 5, 8, 13 };
        float firstVal = 4.2f;
        float lastVal = 3.1f;
        float[] result = new float[length * 3];
        for (int j = 0; j < length; j++)
        {
            // The integer overload returns 0 to 999, held as a float.
            float probabilityNumber1 = UnityEngine.Random.Range(0, 1000);
            float probabilityNumber2 = UnityEngine.Random.Range(0, 1000);
            float changeValue1 = simpleFibonacciSequence[5];
            float changeValue2 = simpleFibonacciSequence[5];
            // Thresholds for i from 1 to 5 are 500, 750, 875, 937.5 and 968.75, so steps of 1, 2,
            // 3, 5 and 8 have chances of 1/2, 1/4, 1/8, 1/16 and 1/32, and 13 takes the rest; for
            // example a draw of 800 gives 3.
            for (int i = 1; i < 6; i++)
            {
                if (probabilityNumber1 < 1000f - 1000f / Mathf.Pow(2, i))
                {
                    changeValue1 = simpleFibonacciSequence[i - 1];
                    break;
                }
            }

            for (int i = 1; i < 6; i++)
            {
                if (probabilityNumber2 < 1000f - 1000f / Mathf.Pow(2, i))
                {
                    changeValue2 = simpleFibonacciSequence[i - 1];
                    break;
                }
            }
            // The two values take their signs from opposite ends of the draw, each negative about
            // half the time.
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                changeValue1 *= -1;
            if (UnityEngine.Random.Range(0f, 1f) > 0.5f)
                changeValue2 *= -1;
            // A step of 3 moves the value by 0.00369.
            firstVal += changeValue1 * 0.00123f;
            lastVal += changeValue2 * 0.00123f;
            result[j * 3] = firstVal / lastVal;
            result[j * 3 + 1] = firstVal;
            result[j * 3 + 2] = lastVal;
        }
        return result;
    }
}
