/*
 * Drives a computer-controlled runner: every frame it casts rays forward from its origins and
 * tells the CharacterController to stop while any ray hits the obstacle layer and to run
 * otherwise. Nothing moves until GameManager raises OnStart and a random 0.1–0.8 second delay sets
 * canRun. An obstacle trigger makes the runner fall; a coroutine revives it on its path three
 * seconds later, after which obstacle hits are ignored for three more seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class AIInput : MonoBehaviour
{
    private CharacterController characterController;

    [SerializeField]
    private Transform[] rayOrigins;

    [Header("Sight")]
    [SerializeField]
    private float sightDistance = 0.4f;

    [SerializeField]
    private LayerMask obstacleLayer;

    /// <summary>
    /// Stays false until ActivateCanRun fires through Invoke, so Move ignores commands even after
    /// Gameplay has begun.
    /// </summary>
    private bool canRun = false;

    private bool invulnerability = false;

    private Coroutine returnToTrack;

    void OnEnable()
    {
        GameManager.OnStart += StartRunning;
    }

    void OnDisable()
    {
        GameManager.OnStart -= StartRunning;
    }

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();

        //Random Speed
        float randomness = Random.Range(0.8f, 1);
        // Scales the speed cap by a factor from 0.8 to 1, so a cap of 5 becomes something between
        // 4 and 5 and AI runners differ from one another.
        characterController.maxSpeed *= randomness;
    }

    public void Move(bool value)
    {
        if (canRun && GameManager.instance.gameState == GameManager.GameState.Gameplay)
        {
            if (value)
            {
                characterController.Move();
            }
            else
            {
                characterController.Stop();
            }
        }
    }

    /// <summary>
    /// Falling restarts the return timer: the running one is stopped before a new one starts.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Obstacle" && !invulnerability)
        {
            Debug.Log("OnTriggerEnterObstacle");
            characterController.Fall();

            if (returnToTrack != null)
            {
                StopCoroutine(returnToTrack);
            }
            returnToTrack = StartCoroutine(ReturnToTrack());
        }
    }

    IEnumerator ReturnToTrack()
    {
        //Return to track
        yield return new WaitForSeconds(3);
        // This coroutine is not kept in returnToTrack, so a later fall cannot cancel it; the three
        // immune seconds begin as the runner revives.
        StartCoroutine(InvulnerabilityEffect());

        characterController.Revive();
    }

    IEnumerator InvulnerabilityEffect()
    {
        invulnerability = true;
        yield return new WaitForSeconds(3);
        invulnerability = false;
    }

    void WinActions()
    {
        Debug.Log("Winnnnn");
        print(gameObject.name + " won!");

        characterController.Dance();
    }

    /// <summary>
    /// Polled every frame: the runner stops while any sight ray hits an obstacle and runs
    /// otherwise, with Move ignoring both until the runner's random start delay has passed.
    /// </summary>
    void Update()
    {
        if(ObstacleInSight())
        {
            Move(false);
        }
        else
        {
            Move(true);
        }
    }

    void StartRunning()
    {
        //start running with Randomness
        Invoke("ActivateCanRun", Random.Range(0.1f, 0.8f));
    }

    void ActivateCanRun()
    {
        canRun = true;
    }

    bool ObstacleInSight()
    {
        for(int i = 0; i < rayOrigins.Length; i++)
        {
            RaycastHit hit;

            // The first hit ends the search; with no origins the loop never runs and the result is
            // false.
            if (Physics.Raycast(new Ray(rayOrigins[i].position, rayOrigins[i].forward), out hit, sightDistance, obstacleLayer))
            {
                return true;
            }
        }

        return false;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        for (int i = 0; i < rayOrigins.Length; i++)
        {
            Gizmos.DrawRay(rayOrigins[i].position, rayOrigins[i].forward * sightDistance);
        }
    }
}
