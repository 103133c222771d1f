/*
 * One second after Start, copies the parent's sprite colour onto this object's sprite.
 */
using UnityEngine;

public class ParentColor : MonoBehaviour
{
    private void Start()
    {
        Invoke(nameof(BeLikeMomma), 1f);
    }
    void BeLikeMomma()
    {
       Color pColor = this.transform.parent.GetComponent<SpriteRenderer>().color;
        this.gameObject.GetComponent<SpriteRenderer>().color = pColor;
    }
}
