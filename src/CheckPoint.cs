/*
 * Trigger volume that reports an arriving car to its LapCounter, then stores the car's position
 * and rotation on its controller as the point LapCounter sends it back to.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    public CheckPointer checkPointer;
    public int checkPointIndex;
    public bool isFinnishLine;

    private void OnTriggerEnter2D(Collider2D other)
    {
        LapCounter lapCounter = other.GetComponent<LapCounter>();
        if (lapCounter != null)
        {
            // ReachedCheckpoint runs first, so a car moved back for skipping a checkpoint stores
            // the spot it was moved to.
            lapCounter.ReachedCheckpoint(checkPointIndex);
            // Any non-player car with a LapCounter must carry a TopDownCarController, because that
            // component is used without a null check.
            if (lapCounter.isPlayer)
            {
                checkPointer.checkPOS = transform;

                other.GetComponent<TerriyController>().lastCheckpoint = other.transform.position;
                other.GetComponent<TerriyController>().lastRotation = other.transform.localRotation;
            }
            else
            {
                other.GetComponent<TopDownCarController>().lastCheckpoint = other.transform.position;
                other.GetComponent<TopDownCarController>().lastRotation = other.transform.localRotation;
            }
        }
    }
}
