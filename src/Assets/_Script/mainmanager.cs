/*
 * Static scene flags and a main score that setMainScore overwrites, shared across objects.
 */
using UnityEngine;

public class mainmanager : MonoBehaviour
{
    public static bool newSceneLoaded;
    public static bool scene3Loaded;
    public static int mainScore;

    public static void setMainScore(int score)
    {
        mainScore = score;
    }
}
