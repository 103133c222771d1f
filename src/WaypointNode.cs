/*
 * Holds a waypoint's successor nodes and reach radius as plain inspector data.
 */
using UnityEngine;

public class WaypointNode : MonoBehaviour
{
    public WaypointNode[] nextWaypointNode;
    public float minDistanceToReachWaypoint = 5f;
}
