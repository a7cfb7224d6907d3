/*
 * Moves a runner along a PathCreator path and switches it between following the path, falling as a
 * ragdoll and dancing. Each physics step eases currentSpeed toward the requested speed, advances
 * distanceTravelled and places the runner at that distance plus its offset, facing the way it
 * moved last frame. Move and Stop set the requested speed, Fall hands the body to its child
 * rigidbodies, and Revive returns it to the distance reached before the fall. OnGameOver from
 * GameManager stops the runner, and in bonus levels also makes it dance.
 */
using UnityEngine;
using PathCreation;

public class CharacterController : MonoBehaviour
{
    public Transform hips;

    /// <summary>
    /// x shifts the runner sideways along transform.right and z shifts the distance sampled on the
    /// path.
    /// </summary>
    [HideInInspector]
    public Vector3 offset;

    public float maxSpeed = 5.0f;
    public float acceleration = 0.05f;

    private float speed = 0;
    private float currentSpeed = 0;
    private float distanceTravelled = 0.0f;

    private MovementType movementType;

    private bool canBeControlled = true;
    /// <summary>
    /// Multiplies the distance covered each step: 1 is full speed and 0 freezes the runner on the
    /// path.
    /// </summary>
    private float speedLimit = 1.0f;

    /// <summary>
    /// Records a Stop that came while control was off, so CheckIfHadToStop can apply it once it is
    /// called.
    /// </summary>
    private bool triedToStop = false;

    private Vector3 currentPos;
    private Vector3 lastPos;
    private Vector3 dir;

    private Rigidbody[] myRBs;
    [HideInInspector]
    public Animator anim;

    CharacterSkin mySkinController;

    private PathCreator pathCreator;
    private EndOfPathInstruction endOfPathInstruction;

    AudioSource audioSource;

    void OnEnable()
    {
        Debug.Log("kkkkk" + gameObject.name);

        GameManager.OnGameOver += Stop;
        if(GameManager.instance.levelType == GameManager.LevelType.Bonus)
        {
            GameManager.OnGameOver += Dance;
        }
    }

    void OnDisable()
    {
        GameManager.OnGameOver -= Stop;
        GameManager.OnGameOver -= Dance;
    }

    private void Awake()
    {
        myRBs = GetComponentsInChildren<Rigidbody>();
        anim = GetComponentInChildren<Animator>();

        mySkinController = GetComponent<CharacterSkin>();

        audioSource = GetComponent<AudioSource>();

        float maxSpeedRandomness = 1;
        speedLimit = 1;
        canBeControlled = true;

        if (gameObject.tag == "Player")
        {
            // This factor is only passed to the UI tracker; the player's own maxSpeed is not
            // scaled here.
            maxSpeedRandomness = 1.3f;
        }

        mySkinController.Init();

        if (GameManager.instance.levelType == GameManager.LevelType.Race)
        {
            UIManager.instance.InitTracker(this, mySkinController.skin, maxSpeedRandomness);
        }
    }

    void Start()
    {
        pathCreator = GameManager.instance.GetAPath();

        if (pathCreator != null)
        {
            endOfPathInstruction = EndOfPathInstruction.Stop;
            pathCreator.pathUpdated += OnPathChanged;
        }
    }

    void Update()
    {
        currentPos = transform.position;
        // dir is this frame's displacement, which FixedUpdate uses as the facing direction.
        dir = currentPos - lastPos;
        lastPos = transform.position;
    }

    void FixedUpdate()
    {
        if (movementType == MovementType.OnTrack && pathCreator != null)
        {
            // Moves a fraction of the remaining gap each step: with acceleration 0.05 and speed 5
            // from rest, currentSpeed goes to 0.25, then about 0.49, approaching 5.
            currentSpeed = Mathf.Lerp(currentSpeed, speed, acceleration);
            distanceTravelled += (currentSpeed * speedLimit * Time.fixedDeltaTime);

            transform.localPosition = pathCreator.path.GetPointAtDistance(distanceTravelled + offset.z, endOfPathInstruction) + transform.right * offset.x;


            dir.y = 0;

            transform.forward = Vector3.Lerp(transform.forward, dir.normalized, 0.2f);

            // Animation speed is normalised by maxSpeed; after Dance sets maxSpeed to 0 it is 0.
            anim.SetFloat("Speed", maxSpeed > 0 ? currentSpeed/maxSpeed : 0);
        }
    }

    void OnPathChanged()
    {
        // Resyncs to the nearest point on the edited path, so the runner does not jump to its old
        // distance on the new shape.
        distanceTravelled = pathCreator.path.GetClosestDistanceAlongPath(transform.position);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Finish")
        {
            Dance();
        }
    }

    public void Fall()
    {
        audioSource.Play();

        // Leaving OnTrack stops FixedUpdate from placing the body, so the non-kinematic
        // rigidbodies fall under gravity.
        movementType = MovementType.FreeFall;

        foreach (Rigidbody rb in myRBs)
        {
            rb.useGravity = true;
            rb.isKinematic = false;
        }

        anim.enabled = false;
        currentSpeed = 0;
        speed = 0;
    }

    public void Revive()
    {
        movementType = MovementType.OnTrack;

        foreach (Rigidbody rb in myRBs)
        {
            rb.useGravity = false;
            rb.isKinematic = true;
        }

        // distanceTravelled does not grow during a fall, so the runner reappears where it fell;
        // the hips are reset because the ragdoll moved them.
        transform.position = pathCreator.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
        transform.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);

        anim.enabled = true;
        hips.localPosition = Vector3.zero;
    }

    public void Move()
    {
        //if character can be controlled, which means player is controlling them
        if (canBeControlled)
        {
            speed = maxSpeed;
        }
    }

    public void Stop()
    {
        //if character can be controlled, which means player is controlling them
        if (canBeControlled)
        {
            speed = 0;
        }
        else
        {
            triedToStop = true;
        }
    }

    public void Dance()
    {
        anim.SetBool("isDancing", true);
        currentSpeed = 0;
        speed = 0;
        // Zeroing maxSpeed makes later Move calls request speed 0, so a dancing runner stays where
        // it is.
        maxSpeed = 0;
    }

    public void SpeedLimit(float value)
    {
        speedLimit = value;
    }

    public void SwitchControll(int value)
    {
        if (value == 1)
        {
            canBeControlled = true;
        }
        else
        {
            canBeControlled = false;
        }
    }

    public void CheckIfHadToStop()
    {
        if (triedToStop)
        {
            triedToStop = false;
            Stop();
        }
    }

    public float GetCurrentPosNormilized()
    {
        // Fraction of the path covered; 30 of a 120-unit path gives 0.25.
        return distanceTravelled / pathCreator.path.length;
    }

    public enum MovementType
    {
        OnTrack,
        SpecialMoves,
        FreeFall
    }
}
