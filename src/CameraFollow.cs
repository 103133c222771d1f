using UnityEngine;

/// <summary>
/// Follows the player in x and y only; z of -10 keeps the camera in front of the 2D sprites.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    GameObject _player;

    // Start is called before the first frame update
    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // A destroyed player bear is replaced, so the camera looks for the new one.
        if (_player == null) _player = GameObject.FindGameObjectWithTag("Player");
        if (_player == null) return;
        transform.position = new Vector3(_player.transform.position.x, _player.transform.position.y, -10);
    }
}
