/*
 * Keeps numberOfBears children under this object by spawning one bear prefab per frame at
 * placeToSpawn while the count is short.
 */
using UnityEngine;

public class MissingBearSpawner : MonoBehaviour
{
    public GameObject bearPrebab;
    public int numberOfBears;
    public Transform placeToSpawn;

    private void Update()
    {
        if (this.transform.childCount < numberOfBears)
        {
            GameObject bear = Instantiate(bearPrebab, placeToSpawn.position, Quaternion.identity);
            bear.transform.parent = this.transform;
        }
    }
}
