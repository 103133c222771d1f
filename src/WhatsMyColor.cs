/*
 * Logs the SpriteRenderer's red, green, blue and alpha values every frame, one log line per
 * channel, each with its own component lookup.
 */
using UnityEngine;

public class WhatsMyColor : MonoBehaviour
{


    // Update is called once per frame
    void Update()
    {
        Debug.Log("My Red: " + gameObject.GetComponent<SpriteRenderer>().color.r);
        Debug.Log("My Green: " + gameObject.GetComponent<SpriteRenderer>().color.g);
        Debug.Log("My Blue: " + gameObject.GetComponent<SpriteRenderer>().color.b);
        Debug.Log("My Alpha: " + gameObject.GetComponent<SpriteRenderer>().color.a);
    }
}
