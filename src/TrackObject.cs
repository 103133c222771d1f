/*
 * Applies one configured hazard effect to AI cars and the player when they enter this object's 2D
 * trigger. OnTriggerEnter2D filters by tag and by the controller's isImmune flag, records the
 * object in affectedObjects and starts ApplyEffect. ApplyEffect runs the coroutine matching
 * objectType, then removes the object again. Each effect has a near-identical branch per tag:
 * TopDownCarController for AICar, TerriyController for Player. The effects use isImmune as a
 * shared lock, setting it at the start and clearing it at the end, so a car hit by a hazard
 * ignores every TrackObject until that effect finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackObject : MonoBehaviour
{
    /// <summary>
    /// Selects which Effect_ coroutine ApplyEffect runs; set per instance in the inspector.
    /// </summary>
    public enum ObjectType { Destroy, ChangeSpeed, ReturnToCheckpoint, ReturnToStart, Immunity, InvertControls, Freeze }
    public ObjectType objectType;
    /// <summary>
    /// Multiplier for ChangeSpeed (0.5 halves acceleration), and for the Immunity type the flash
    /// interval in seconds.
    /// </summary>
    public float changeFactor = 1.0f;
    /// <summary>
    /// Seconds used by the Destroy fade and by the ChangeSpeed, InvertControls and Freeze effects,
    /// and the total flashing time for the Immunity type.
    /// </summary>
    public float effectDuration = 1.5f;
    /// <summary>
    /// Tint applied to the sprite's material while a Freeze effect holds the car.
    /// </summary>
    public Color freezeColor = new Color(0f, 0f, 1f, 0.6f);

    /// <summary>
    /// Objects this hazard currently has an effect running on; it is per instance, so it only stops
    /// the same hazard from starting twice on one object.
    /// </summary>
    private HashSet<GameObject> affectedObjects = new HashSet<GameObject>();

    private void OnTriggerEnter2D(Collider2D other)
    {
        // AI cars and the player carry different controller components, so each tag has its own
        // branch; objects with neither tag are ignored.
        if (other.CompareTag("AICar"))
        {
            // Every effect sets isImmune itself, so this check is what blocks a second hazard
            // while one is running.
            if (!other.gameObject.GetComponent<TopDownCarController>().isImmune)
            {
                if (!affectedObjects.Contains(other.gameObject))
                {
                    affectedObjects.Add(other.gameObject);
                    // StartCoroutine runs the effect up to its first yield at once, so isImmune is
                    // already true when this call returns.
                    StartCoroutine(ApplyEffect(other));
                }
            }
        }
        if (other.CompareTag("Player"))
        {
            if (!other.gameObject.GetComponent<TerriyController>().isImmune)
            {
                if (!affectedObjects.Contains(other.gameObject))
                {
                    affectedObjects.Add(other.gameObject);
                    StartCoroutine(ApplyEffect(other));
                }
            }
        }
    }

    /// <summary>
    /// Waits for the chosen effect to finish before freeing the object from affectedObjects, so
    /// this hazard can hit the same car again only after the effect ends.
    /// </summary>
    private IEnumerator ApplyEffect(Collider2D target)
    {
        switch (objectType)
        {
            case ObjectType.Destroy:
                yield return StartCoroutine(Effect_Destroy(target));
                break;
            case ObjectType.ChangeSpeed:
                yield return StartCoroutine(Effect_ChangeSpeed(target));
                break;
            case ObjectType.ReturnToCheckpoint:
                yield return StartCoroutine(Effect_ReturnToCheckpoint(target));
                break;
            case ObjectType.ReturnToStart:
                yield return StartCoroutine(Effect_ReturnToStart(target));
                break;
            case ObjectType.Immunity:
                // Reuses effectDuration as total time and changeFactor as flash interval; with the
                // defaults 1.5 and 1.0 the sprite goes off and then on once.
                yield return StartCoroutine(Effect_Immunity(target,effectDuration,changeFactor));
                break;
            case ObjectType.InvertControls:
                yield return StartCoroutine(Effect_InvertControls(target));
                break;
            case ObjectType.Freeze:
                yield return StartCoroutine(Effect_Freeze(target));
                break;
        }
        affectedObjects.Remove(target.gameObject);
    }

    // --- Effects ---

    private IEnumerator Effect_Destroy(Collider2D target)
    {
        // Both branches zero acceleration, reset the LapCounter checkpoint and lap to 0, then fade
        // and destroy; isImmune is never cleared because the object is removed.
        if (target.gameObject.tag == "AICar")
        {
            var controller = target.GetComponent<TopDownCarController>();
            controller.isImmune = true;
            controller.accelerationFactor = 0f;
            controller.gameObject.GetComponent<LapCounter>().currentCheckpoint = 0;
            controller.gameObject.GetComponent<LapCounter>().lapCount = 0;

            // Fade out and destroy
            var sprite = target.GetComponent<SpriteRenderer>();
            // Alpha falls by deltaTime/effectDuration each frame, so the fade lasts about
            // effectDuration seconds; at 60 fps and 1.5 s that is about 0.011 per frame, roughly
            // 90 frames.
            float alpha = 1f;
            while (alpha >= 0f)
            {
                Color col = sprite.material.color;
                col.a = alpha;
                sprite.material.color = col;

                yield return null;
                alpha -= Time.deltaTime / effectDuration;
            }
            Destroy(target.gameObject);
        }
        else if (target.gameObject.tag == "Player")
        {
            var controller = target.GetComponent<TerriyController>();

            controller.isImmune = true;
            controller.acceleration = 0f;
            // The player also keeps only a fifth of its current velocity, so it slows while
            // fading.
            controller.rb.velocity *= 0.2f;
            controller.gameObject.GetComponent<LapCounter>().currentCheckpoint = 0;
            controller.gameObject.GetComponent<LapCounter>().lapCount = 0;

            // Fade out and destroy
            var sprite = target.GetComponent<SpriteRenderer>();
            float alpha = 1f;
            while (alpha >= 0f)
            {
                Color col = sprite.material.color;
                col.a = alpha;
                sprite.material.color = col;

                yield return null;
                alpha -= Time.deltaTime / effectDuration;
            }
            Destroy(target.gameObject);
        }
    }

    private IEnumerator Effect_ChangeSpeed(Collider2D target)
    {
        if (target.gameObject.tag == "AICar")
        {
            var controller = target.GetComponent<TopDownCarController>();
            controller.isImmune = true;
            // Saved so the exact pre-effect value comes back after the wait, whatever changeFactor
            // was.
            float original = controller.accelerationFactor;

            controller.accelerationFactor *= changeFactor;
            yield return new WaitForSeconds(effectDuration);
            controller.accelerationFactor = original;
            controller.isImmune = false;
        }
        else if (target.gameObject.tag == "Player")
        {
            var controller = target.GetComponent<TerriyController>();
            controller.isImmune = true;
            float original = controller.acceleration;
            float origMax = controller.maxSpeed;

            controller.acceleration *= changeFactor;
            controller.maxSpeed *= changeFactor;
            // For the player, the current velocity is scaled once along with the limits, so the
            // change is felt immediately; only acceleration and maxSpeed are put back afterwards.
            controller.rb.velocity *= changeFactor;
            yield return new WaitForSeconds(effectDuration);
            controller.acceleration = original;
            controller.maxSpeed = origMax;
            controller.isImmune = false;
        }
    }

    private IEnumerator Effect_ReturnToCheckpoint(Collider2D target)
    {
        if (target.gameObject.tag == "AICar")
        {
            var controller = target.GetComponent<TopDownCarController>();
            controller.isImmune = true;
            // Position and rotation come from the controller's stored checkpoint; the 1 s immunity
            // after the jump is fixed and ignores effectDuration.
            Vector3 savedPos = controller.lastCheckpoint;
            Quaternion savedRot = controller.lastRotation;

            target.transform.position = savedPos;
            target.transform.rotation = savedRot;
            yield return new WaitForSeconds(1.0f);
            controller.isImmune = false;
        }
        else if (target.gameObject.tag == "Player")
        {
            var controller = target.GetComponent<TerriyController>();
            controller.isImmune = true;
            Vector3 savedPos = controller.lastCheckpoint;
            Quaternion savedRot = controller.lastRotation;

            target.transform.position = savedPos;
            target.transform.rotation = savedRot;
            yield return new WaitForSeconds(1.0f);
            controller.isImmune = false;
        }
    }

    private IEnumerator Effect_ReturnToStart(Collider2D target)
    {
        if (target.gameObject.tag == "AICar")
        {
            var controller = target.GetComponent<TopDownCarController>();
            controller.isImmune = true;
            // Only the checkpoint index is reset, not lapCount, and rotation is left as it was.
            controller.gameObject.GetComponent<LapCounter>().currentCheckpoint = 0;

            target.transform.position = controller.startPosition;
            yield return new WaitForSeconds(1.0f);
            controller.isImmune = false;
        }
        else if (target.gameObject.tag == "Player")
        {
            var controller = target.GetComponent<TerriyController>();
            controller.isImmune = true;
            controller.gameObject.GetComponent<LapCounter>().currentCheckpoint = 0;

            target.transform.position = controller.startPosition;
            yield return new WaitForSeconds(1.0f);
            controller.isImmune = false;
        }
    }
    /// <summary>
    /// Hides the sprite and shows it again every flashInterval seconds while isImmune stays true,
    /// then restores the colour captured at the start and clears isImmune.
    /// </summary>
    private IEnumerator Effect_Immunity(Collider2D target,float _time,float flashInterval)
    {
        if (target.gameObject.tag == "AICar")
        {
            var controller = target.GetComponent<TopDownCarController>();
            var _sprite = target.GetComponent<SpriteRenderer>();
            controller.isImmune = true;

            float elapsed = 0f;
            Color originalColor = _sprite.material.color;
            Color toggleOff = new Color(originalColor.r, originalColor.g, originalColor.b, 0f);
            Color toggleOn = new Color(originalColor.r, originalColor.g, originalColor.b, 1f);
            bool visible = true;

            // elapsed advances in whole intervals, so the loop runs ceil(_time/flashInterval)
            // times; with 1.5 and 0.2 that is 8 toggles, ending visible.
            while (elapsed < _time)
            {
                if (visible)
                {
                    _sprite.material.color = toggleOff;
                    visible = false;
                    yield return new WaitForSeconds(flashInterval);
                    elapsed += flashInterval;
                }
                else
                {
                    _sprite.material.color = toggleOn;
                    visible = true;
                    yield return new WaitForSeconds(flashInterval);
                    elapsed += flashInterval;
                }
            }
            // Always make visible at end
            if (elapsed >= _time)
            {
                visible = true;
                _sprite.material.color = originalColor;
                controller.isImmune = false;
            }
        }
        else if (target.gameObject.tag == "Player")
        {
            var controller = target.GetComponent<TerriyController>();
            var _sprite = target.GetComponent<SpriteRenderer>();
            controller.isImmune = true;

            float elapsed = 0f;
            // In this branch the captured colour is toggleOn and is what gets restored at the end;
            // the on phase shows it at full alpha.
            Color toggleOn = _sprite.material.color;
            Color toggleOff = new Color(toggleOn.r, toggleOn.g, toggleOn.b, 0f);
            Color originalColor = new Color(toggleOn.r, toggleOn.g, toggleOn.b, 1f);
            bool visible = true;

            while (elapsed < _time)
            {
                if (visible)
                {
                    _sprite.material.color = toggleOff;
                    visible = false;
                    yield return new WaitForSeconds(flashInterval);
                    elapsed += flashInterval;
                }
                else
                {
                    _sprite.material.color = originalColor;
                    visible = true;
                    yield return new WaitForSeconds(flashInterval);
                    elapsed += flashInterval;
                }
            }
            // Always make visible at end
            if (elapsed >= _time)
            {
                _sprite.material.color = toggleOn;
                controller.isImmune = false;
            }
        }
    }

    private IEnumerator Effect_InvertControls(Collider2D target)
    {
        if (target.gameObject.tag == "AICar")
        {
            var controller = target.GetComponent<TopDownCarController>();
            controller.isImmune = true;
            controller.controlsInverted = true;

            yield return new WaitForSeconds(effectDuration);
            controller.controlsInverted = false;
            controller.isImmune = false;
        }
        else if (target.gameObject.tag == "Player")
        {
            var controller = target.GetComponent<TerriyController>();
            controller.isImmune = true;
            controller.controlsInverted = true;

            yield return new WaitForSeconds(effectDuration);
            controller.controlsInverted = false;
            controller.isImmune = false;
        }
    }

    /// <summary>
    /// Freeze leaves isImmune true when its wait ends; the Immunity coroutine started at the end
    /// clears it, after ApplyEffect has already released the object.
    /// </summary>
    private IEnumerator Effect_Freeze(Collider2D target)
    {
        if(target.gameObject.tag == "AICar")
        {
            var controller = target.GetComponent<TopDownCarController>();
            controller.isImmune = true;
            
            float oldSpeed = controller.accelerationFactor;
            controller.accelerationFactor = 0;
            Color origColor = target.GetComponent<SpriteRenderer>().material.color;
            target.GetComponent<SpriteRenderer>().material.color = freezeColor;
            yield return new WaitForSeconds(effectDuration);

            //unfreeze them:
            target.GetComponent<SpriteRenderer>().material.color = origColor;
            controller.accelerationFactor = oldSpeed;

            // The colour is restored before this starts because Effect_Immunity captures the
            // current colour as the one to return to; started without waiting, it keeps the car
            // immune and flashing for 1.5 s more.
            StartCoroutine(Effect_Immunity(target, 1.5f, 0.2f));
        }
        else if (target.gameObject.tag == "Player")
        {
            var controller = target.GetComponent<TerriyController>();
            controller.isImmune = true;

            float oldSpeed = controller.acceleration;
            controller.acceleration = 0;
            // The player is also stopped outright, not just denied acceleration.
            controller.rb.velocity = new Vector2(0,0);
            Color origColor = target.GetComponent<SpriteRenderer>().material.color;
            target.GetComponent<SpriteRenderer>().material.color = freezeColor;
            yield return new WaitForSeconds(effectDuration);

            //unfreeze them:
            target.GetComponent<SpriteRenderer>().material.color = origColor;
            controller.acceleration = oldSpeed;

            StartCoroutine(Effect_Immunity(target, 1.5f, 0.2f));
        }
    }
}
