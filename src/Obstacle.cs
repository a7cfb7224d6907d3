/*
 * Disables the listed behaviours when GameManager raises OnGameOver, listening only while this
 * component is enabled.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public MonoBehaviour[] monoBehaviours;

    void OnEnable()
    {
        GameManager.OnGameOver += StopWorking;
    }

    void OnDisable()
    {
        GameManager.OnGameOver -= StopWorking;
    }

    void StopWorking()
    {
        foreach (MonoBehaviour mb in monoBehaviours)
        {
            mb.enabled = false;
        }
    }
}
