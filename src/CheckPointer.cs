/*
 * Sets checkPOS to startPOS and spawns the player car prefab at startPOS under Dad when waking,
 * then spawns another there whenever Dad has no children left, so a destroyed car is replaced at
 * the start.
 */
using UnityEngine;

public class CheckPointer : MonoBehaviour
{
    GameObject curCar;
    public GameObject tardigradePrefab;
    public Transform Dad;
    public Transform checkPOS;
    public Transform startPOS;

    private void Awake()
    {
        checkPOS = startPOS;
        curCar = Instantiate(tardigradePrefab, startPOS.position, Quaternion.identity);
        curCar.transform.parent = Dad;
    }
    private void Update()
    {
        if (Dad.childCount <= 0)
        {
            curCar = Instantiate(tardigradePrefab, startPOS.position, Quaternion.identity);
            curCar.transform.parent = Dad;
        }
    }
}
