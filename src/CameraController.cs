/*
 * Singleton that selects among virtual cameras by Cinemachine priority: the camera whose name
 * matches a CameraAngle gets 1 and the rest get 0. SetTarget points the first three cameras at one
 * transform, and in bonus levels Start points them at the target group instead. StopTracking and
 * StartTracking deactivate and reactivate every camera.
 */
using UnityEngine;
using Cinemachine;

public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    [SerializeField]
    private CinemachineVirtualCamera[] cameras;

    [SerializeField]
    private CameraAngle cameraAngle;

    private Transform currentTarget;

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else if(instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        SwitchCamera(cameraAngle);

        if(GameManager.instance.levelType == GameManager.LevelType.Bonus)
        {
            CinemachineTargetGroup bonusTargetGroup = FindObjectOfType<CinemachineTargetGroup>();

            // Only the first three cameras are retargeted, so the array must hold at least three;
            // any later ones keep their own targets.
            for(int i = 0; i < 3; i++)
            {
                cameras[i].m_LookAt = bonusTargetGroup.transform;
                cameras[i].m_Follow = bonusTargetGroup.transform;
            }
        }
    }

    public void SwitchCamera(CameraAngle angle)
    {
        for (int i = 0; i < cameras.Length; i++)
        {
            //switch with angle
            if (cameras[i].name == angle.ToString())
            {
                cameras[i].Priority = 1;
            }
            else
            {
                cameras[i].Priority = 0;
            }
        }
    }

    [System.Serializable]
    public enum CameraAngle
    {
        Back,
        Side,
        Top,
        Win
    }

    public void StopTracking()
    {
        for(int i = 0; i < cameras.Length; i++)
        {
            cameras[i].gameObject.SetActive(false);
        }
    }

    public void StartTracking()
    {
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].gameObject.SetActive(true);
        }
    }

    public void SetTarget(Transform target)
    {
        for(int i = 0; i < 3; i++)
        {
            cameras[i].m_LookAt = target;
            cameras[i].m_Follow = target;
        }

        currentTarget = target;
    }

    public Transform GetTarget()
    {
        return currentTarget;
    }
}
