/*
 * Turns this object toward the main camera every frame, caching the camera transform once in
 * Awake.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    private Transform cameraTransform;

    void Awake()
    {
        cameraTransform = Camera.main.transform;
    }

    void Update()
    {
        transform.LookAt(cameraTransform);
    }
}
