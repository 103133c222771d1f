/*
 * Holds scene colours; the player controllers read playerColor from it when they wake.
 */
using UnityEngine;

public class ColorBears : MonoBehaviour
{
    public Color playerColor;
    public Color[] colorsForOtherBears;
}
