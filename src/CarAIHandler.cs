using UnityEngine;

public class CarAIHandler : MonoBehaviour
{
    TopDownCarController carController;
    WaypointNode currentWaypoint;

    private void Awake()
    {
        carController = GetComponent<TopDownCarController>();
        ColorBears colorBears = FindObjectOfType<ColorBears>();
        // Tints this bear with one of the computer bears' colours; ParentColor passes it on to the
        // parts.
        Color[] colors = colorBears.colorsForOtherBears;
        gameObject.GetComponent<SpriteRenderer>().color = colors[Random.Range(0, colors.Length)];
    }

    private void FixedUpdate()
    {
        if (currentWaypoint == null)
            currentWaypoint = FindClosestWaypoint();

        // Once within reach, make for one of the next nodes, picked at random where the route
        // branches.
        Vector2 vectorToTarget = currentWaypoint.transform.position - transform.position;
        if (vectorToTarget.magnitude <= currentWaypoint.minDistanceToReachWaypoint)
        {
            WaypointNode[] next = currentWaypoint.nextWaypointNode;
            currentWaypoint = next[Random.Range(0, next.Length)];
            vectorToTarget = currentWaypoint.transform.position - transform.position;
        }

        // Positive x turns clockwise, so a node to the right (a negative angle) steers positive;
        // 45 degrees or more off steers fully.
        float steer = Mathf.Clamp(-Vector2.SignedAngle(transform.up, vectorToTarget) / 45f, -1f, 1f);
        carController.SetInputVector(new Vector2(steer, 1f));
    }

    WaypointNode FindClosestWaypoint()
    {
        WaypointNode closest = null;
        float closestDistance = float.MaxValue;
        foreach (WaypointNode node in FindObjectsOfType<WaypointNode>())
        {
            float distance = ((Vector2)(node.transform.position - transform.position)).magnitude;
            if (distance < closestDistance)
            {
                closest = node;
                closestDistance = distance;
            }
        }
        return closest;
    }
}
