/*
 * Tints this car's sprite with the player colour from the scene's ColorBears when it wakes. Each
 * frame it sets the Animator's driving flag from whether either of its two keys is held.
 */
using UnityEngine;

public class CarInputHandler : MonoBehaviour
{
    public KeyCode moveForwardKey = KeyCode.UpArrow;
    public KeyCode moveBackKey = KeyCode.DownArrow;

     TerriyController carController;
     ColorBears colorBears;
     Animator _anim;

    private void Awake()
    {
        carController = GetComponent<TerriyController>();
        colorBears = FindObjectOfType<ColorBears>();
        gameObject.GetComponent<SpriteRenderer>().color = colorBears.playerColor;
        _anim = GetComponent<Animator>();
    }

    private void Update()
    {
        Vector2 inputVector = new Vector2();
        inputVector.x = Input.GetAxis("Horizontal");
        inputVector.y = Input.GetAxis("Vertical");

        // Only these two key fields drive the flag, and holding both still counts as driving.
        if (Input.GetKey(moveForwardKey) || Input.GetKey(moveBackKey))
        {
            _anim.SetBool("driving", true);
        }
        else
        {
            _anim.SetBool("driving", false);
        }
    }
}
