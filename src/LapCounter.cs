/*
 * Tracks one car's progress. Checkpoints must be hit in index order, and reaching index 0 right
 * after the last checkpoint counts a lap and tells the GameManager. A checkpoint hit out of order
 * puts the car back at the position and rotation its controller saved at the last valid
 * checkpoint. Time is counted until the car has totalLaps laps.
 */
using UnityEngine;


public class LapCounter : MonoBehaviour
{
    public string carName = "Bear";
    public bool isPlayer;

    public int currentCheckpoint;
    public int lapCount;

    public float timeElapsed;

    GameManager manager;

    void Start()
    {
        manager = FindObjectOfType<GameManager>();
        manager.RegisterCar(this);
    }

    void Update()
    {
        if (lapCount < manager.totalLaps)
        {
            timeElapsed += Time.deltaTime;
        }
    }

    public void ReachedCheckpoint(int checkpointIndex)
    {
        // With four checkpoints, hitting 0 just after index 3 resets currentCheckpoint to 0 and
        // adds a lap.
        if (checkpointIndex == 0 &&
            currentCheckpoint == manager.checkpoints.Count - 1)
        {
            currentCheckpoint = 0;
            lapCount++;

            manager.OnCarLapComplete(this);
            return;
        }

        // The next index advances the car. Touching 0 again while still at 0, as on the start
        // line, is ignored rather than treated as out of order.
        if (checkpointIndex == currentCheckpoint + 1)
        {
            currentCheckpoint++;
        }
        else if (checkpointIndex == 0 && currentCheckpoint == 0) { }
        else
        {
            // Checkpoint reached out of order: put the car back at its last checkpoint.
            if (gameObject.tag == "AICar")
            {
                TopDownCarController topDownCar = GetComponent<TopDownCarController>();
                Vector3 lastCheckpointPosition = topDownCar.lastCheckpoint;
                Quaternion spawnRotationOnLastCheckpoint = topDownCar.lastRotation;

                topDownCar.transform.position = lastCheckpointPosition;
                topDownCar.transform.rotation = spawnRotationOnLastCheckpoint;
            }
            else if (gameObject.tag == "Player")
            {
                TerriyController terController = GetComponent<TerriyController>();
                Vector3 lastCheckpointPosition = terController.lastCheckpoint;
                Quaternion spawnRotationOnLastCheckpoint = terController.lastRotation;

                terController.transform.position = lastCheckpointPosition;
                terController.transform.rotation = spawnRotationOnLastCheckpoint;
            }
        }
    }
}
