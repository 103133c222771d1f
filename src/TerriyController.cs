/*
 * Drives the player car. Update turns held keys into steer and drive values, and FixedUpdate then
 * turns the car, pushes it and damps its sideways slide, in that order. Acceleration, top speed
 * and turn speed are copied from GameSettings in Awake, and the sprite takes the ColorBears player
 * colour. CheckPoint writes lastCheckpoint and lastRotation, and LapCounter reads them to put the
 * car back.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class TerriyController : MonoBehaviour
{

    [Header("Input Keys")]
    public KeyCode moveForwardKey = KeyCode.UpArrow;
    public KeyCode moveForwardKeyAlt = KeyCode.W;

    public KeyCode moveBackKey = KeyCode.DownArrow;
    public KeyCode moveBackKeyAlt = KeyCode.S;

    public KeyCode leftKey = KeyCode.LeftArrow;
    public KeyCode leftKeyAlt = KeyCode.A;

    public KeyCode rightKey = KeyCode.RightArrow;
    public KeyCode rightKeyAlt = KeyCode.D;

    [Header("Movement Settings")]
    public float acceleration = 20f;
    public float maxSpeed = 10f;
    public float startSpeed;
    public float steeringSpeed = 200f;
    public float grip = 0.95f;
    public float brakeGrip = 0.75f;

    public Rigidbody2D rb;
    float steerInput;
    float driveInput;
    Animator _anim;
    public Vector3 startPosition;

    public Vector3 lastCheckpoint;
    public Quaternion lastRotation;

    public bool isImmune = false;
    public bool controlsInverted = false;

    ColorBears colorBears;
    Color thisBearsColor;

    GameSettings gameSettings;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        _anim = GetComponent<Animator>();
        gameSettings = FindAnyObjectByType<GameSettings>();

        acceleration = gameSettings.playerAcceleration;
        maxSpeed = gameSettings.maxPlayerSpeed;
        steeringSpeed = gameSettings.playerTurnSpeed;

        startSpeed = acceleration;
        startPosition = transform.position;
        colorBears = FindObjectOfType<ColorBears>();
        thisBearsColor = colorBears.playerColor;
        gameObject.GetComponent<SpriteRenderer>().material.color = thisBearsColor;
    }

    private void Update()
    {
        steerInput = 0f;

        bool left = Input.GetKey(leftKey) || Input.GetKey(leftKeyAlt);
        bool right = Input.GetKey(rightKey) || Input.GetKey(rightKeyAlt);
        bool forward = Input.GetKey(moveForwardKey) || Input.GetKey(moveForwardKeyAlt);
        bool backward = Input.GetKey(moveBackKey) || Input.GetKey(moveBackKeyAlt);

        // Inverted controls flip both the steering sign and the drive direction.
        if (controlsInverted)
        {
            // Holding left and right together steers right, because the right check runs last.
            if (left) steerInput = -1f;
            if (right) steerInput = 1f;

            if (forward) driveInput = -1f;
            else if (backward) driveInput = 1f;
            else driveInput = 0f;
        }
        else
        {
            if (left) steerInput = 1f;
            if (right) steerInput = -1f;

            if (forward) driveInput = 1f;
            else if (backward) driveInput = -1f;
            else driveInput = 0f;
        }
        //Plays the driving animation while there is any drive input and stops it when there is none.
        _anim?.SetBool("driving", driveInput != 0);
    }

    private void FixedUpdate()
    {
        ApplySteering();
        ApplyDrive();
        KillSidewaysVelocity();
    }

    void ApplyDrive()
    {
        Vector2 force = transform.up * driveInput * acceleration;
        rb.AddForce(force);

        // AddForce takes effect only in the physics step, so this clamp checks the velocity from
        // before this step's push.
        if (rb.velocity.magnitude > maxSpeed)
        {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
    }

    void ApplySteering()
    {
        // Turning scales with speed as a fraction of maxSpeed, so a stopped car cannot turn. At
        // half of maxSpeed, with steeringSpeed 120 and a 0.02 s step, one step turns 1.2 degrees.
        float speed = rb.velocity.magnitude / maxSpeed;
        float steer = steerInput * steeringSpeed * Time.fixedDeltaTime * speed;

        rb.MoveRotation(rb.rotation + steer);
    }

    void KillSidewaysVelocity()
    {
        // Velocity is split along the facing (up) and side (right) axes so that only the side part
        // is damped.
        Vector2 forwardVelocity = transform.up * Vector2.Dot(rb.velocity, transform.up);
        Vector2 rightVelocity = transform.right * Vector2.Dot(rb.velocity, transform.right);

        // Grip 0.95 keeps 95% of sideways velocity each step. Either back key selects brakeGrip.
        float gripFactor = Input.GetKey(moveBackKey) || Input.GetKey(moveBackKeyAlt) ? brakeGrip : grip;

        // A sideways speed of 2 with brakeGrip 0.75 becomes 1.5 this step, so braking cancels
        // slide faster than grip 0.95 does.
        rb.velocity = forwardVelocity + rightVelocity * gripFactor;
    }
}
