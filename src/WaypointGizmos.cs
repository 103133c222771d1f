/*
 * Draws editor gizmo lines through this object's children in hierarchy order, from each child to
 * the next.
 */
using UnityEngine;

public class WaypointGizmos : MonoBehaviour
{
    public Color lineColor = Color.yellow;
    public bool loop = false;

    void OnDrawGizmos()
    {
        Gizmos.color = lineColor;
        int count = transform.childCount;
        if (count < 2) return;

        for (int i = 0; i < count - 1; i++)
        {
            Transform start = transform.GetChild(i);
            Transform end = transform.GetChild(i + 1);
            Gizmos.DrawLine(start.position, end.position);
        }

        // The closing segment needs three or more children; with two it would only redraw the
        // single segment.
        if (loop && count > 2)
        {
            Transform last = transform.GetChild(count - 1);
            Transform first = transform.GetChild(0);
            Gizmos.DrawLine(last.position, first.position);
        }
    }
}
