/*
 * Launches the body once in a random direction with an impulse between minSpeed and maxSpeed,
 * sometimes with a random spin. After that, it caps the body's speed at maxSpeed each physics
 * step.
 */
using UnityEngine;

public class SaltShaker : MonoBehaviour
{
    public float minSpeed = 1f;
    public float maxSpeed = 5f;

    Rigidbody2D rb;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // Improves collision stability
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        rb.interpolation = RigidbodyInterpolation2D.Interpolate;

        // Random direction
        Vector2 randomDir = Random.insideUnitCircle.normalized;

        // Random speed
        float randomSpeed = Random.Range(minSpeed, maxSpeed);

        // An impulse changes velocity by its size divided by mass, so with mass 2 a roll of 4
        // starts the body at 2 units per second.
        rb.AddForce(randomDir * randomSpeed, ForceMode2D.Impulse);

        // Optional random spin
        if (Random.value > 0.5f)
        {
            rb.AddTorque(Random.Range(-10f, 10f), ForceMode2D.Impulse);
        }
    }

    void FixedUpdate()
    {
        // Clamp max speed
        if (rb.velocity.magnitude > maxSpeed)
        {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
    }
}
