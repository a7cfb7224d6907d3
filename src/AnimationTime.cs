/*
 * Starts the child Animator's Action state at startTime, a normalized point from 0 to 1, in Awake.
 */
using UnityEngine;

public class AnimationTime : MonoBehaviour
{
    [Range(0, 1)]
    public float startTime;

    private Animator anim;

    void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        anim.Play("Action", 0 , startTime);
    }
}
