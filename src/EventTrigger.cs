/*
 * When an object tagged Player enters this trigger, switches the camera to the set angle and
 * disables this component.
 */
using UnityEngine;

public class EventTrigger : MonoBehaviour
{
    public CameraController.CameraAngle cameraAngle;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            Debug.Log("OnTriggerEnter4444444");
            CameraController.instance.SwitchCamera(cameraAngle);

            enabled = false;
        }
    }
}
