/*
 * Moves an AI car from the input vector passed to SetInputVector. Each physics step it pushes
 * along its facing, damps sideways velocity by driftFactor, then turns. Acceleration and top speed
 * are copied from GameSettings when it wakes. CheckPoint stores lastCheckpoint and lastRotation,
 * and LapCounter reads them to put the car back.
 */
using UnityEngine;

public class TopDownCarController : MonoBehaviour
{
    public float startSpeed;

    private float acceleratorInput = 0f;
    private float steeringInput = 0f;
    private float rotationAngle = 0f;
    private float velocityVsUp = 0f;


    public float driftFactor = 0.95f;
    public float accelerationFactor = 30f;
    public float turnFactor = 3.5f;
    public float maxSpeed = 20f;
    public Vector3 startPosition;

    public Vector3 lastCheckpoint;
    public Quaternion lastRotation;

    public bool isImmune = false;
    public bool controlsInverted = false;

    private Rigidbody2D carRigidbody2D;

    GameSettings gameSettings;

    private void Awake()
    {
        carRigidbody2D = GetComponent<Rigidbody2D>();
        gameSettings = FindAnyObjectByType<GameSettings>();

        accelerationFactor = gameSettings.aiAcceleration;
        maxSpeed = gameSettings.maxAISpeed;

        startSpeed = accelerationFactor;
        startPosition = transform.position;
    }

    private void FixedUpdate()
    {
        ApplyEngineForce();
        KillOrthogonalVelocity();
        ApplySteering();
    }

    private void ApplyEngineForce()
    {
        velocityVsUp = Vector2.Dot(transform.up, carRigidbody2D.velocity);
        // No force is added when forward speed is above maxSpeed, reverse speed is above half of
        // it, or total speed is above maxSpeed while accelerating; in those cases drag is left
        // unchanged.
        if (velocityVsUp > maxSpeed && acceleratorInput > 0) return;
        if (velocityVsUp < -maxSpeed * 0.5f && acceleratorInput < 0) return;
        if (carRigidbody2D.velocity.sqrMagnitude > maxSpeed * maxSpeed && acceleratorInput > 0) return;

        // With no throttle, drag moves 6% of the way toward 3 on each 0.02 s step, so the car
        // coasts to a stop; any throttle sets drag to 0.
        if (acceleratorInput == 0)
            carRigidbody2D.drag = Mathf.Lerp(carRigidbody2D.drag, 3f, Time.fixedDeltaTime * 3);
        else carRigidbody2D.drag = 0;   

        Vector2 engineForceVector = transform.up * acceleratorInput * accelerationFactor;
        carRigidbody2D.AddForce(engineForceVector, ForceMode2D.Force);
    }

    private void ApplySteering()
    {
        // Turning grows with speed and is full from 8 units per second up. At 4, steering 1 with
        // turnFactor 3.5 turns 1.75 degrees, subtracted so positive input turns clockwise.
        float minSpeedBeforeAllowTurningFactor = (carRigidbody2D.velocity.magnitude / 8);
        minSpeedBeforeAllowTurningFactor = Mathf.Clamp01(minSpeedBeforeAllowTurningFactor);

        rotationAngle -= steeringInput * turnFactor * minSpeedBeforeAllowTurningFactor;

        carRigidbody2D.MoveRotation(rotationAngle);
    }

    private void KillOrthogonalVelocity()
    {
        Vector2 forwardVelocity = transform.up * Vector2.Dot(carRigidbody2D.velocity, transform.up);
        Vector2 rightVelocity = transform.right * Vector2.Dot(carRigidbody2D.velocity, transform.right);

        // Forward velocity is kept, and sideways velocity is scaled by driftFactor each step.
        carRigidbody2D.velocity = forwardVelocity + rightVelocity * driftFactor;
    }

    public void SetInputVector(Vector2 inputVector)
    {
        steeringInput = inputVector.x;
        acceleratorInput = inputVector.y;
    }
}
