/*
 * Passes any runner tagged Player or Enemy that enters the finish trigger to
 * GameManager.PlayerArrived and ignores everything else.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            Debug.Log("OnTriggerEnter5555");
            GameManager.instance.PlayerArrived(other.gameObject);
        }
        else if(other.tag == "Enemy")
        {
            Debug.Log("OnTriggerEnter66666");
            GameManager.instance.PlayerArrived(other.gameObject);
        }
    }
}
