using UnityEngine;

public class Rotating : MonoBehaviour
{
    [SerializeField]
    private Rigidbody rotatingPart;
    [SerializeField]
    private float speed = 40;

    private Vector3 rotVector;
    private Quaternion newRotation;

    void FixedUpdate()
    {
        // Adds speed degrees per second around the vertical axis once per physics step, so each
        // step starts from the rotation the last one moved to; going through MoveRotation lets
        // the physics engine push runners it hits.
        rotVector = rotatingPart.rotation.eulerAngles + speed * Vector3.up * Time.deltaTime;
        newRotation = Quaternion.Euler(rotVector);
        rotatingPart.MoveRotation(newRotation);
    }
}
