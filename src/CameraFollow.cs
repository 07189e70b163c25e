using UnityEngine;

/// <summary>
/// Keeps the camera at its starting Z distance behind the player, with its own X and Y, until
/// told to stop.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    [SerializeField]
    Transform leftTransform;

    float followDistance;
    public bool isFollowing = true;

    void Awake()
    {
        followDistance = transform.position.z - leftTransform.position.z;
    }

    void FixedUpdate()
    {
        if (isFollowing)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, leftTransform.position.z + followDistance);
        }
    }

    public void stopFollowing()
    {
        // From here the camera keeps its place.
        isFollowing = false;
    }

    public void levelEnd()
    {
        // The player runs on out of view under the next-level menu.
        stopFollowing();
    }
}
