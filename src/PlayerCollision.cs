using UnityEngine;

/// <summary>
/// Reports obstacle hits and early arrow hits to the GManager.
/// </summary>
public class PlayerCollision : MonoBehaviour
{

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Obstacle")
        {
            FindObjectOfType<GManager>().PlayerHasCrashed(false);
        }
    }

    // This was because I was glitching and clipping through the obstacle, thus not detecting it
    private void OnCollisionStay(Collision collision)
    {
        // Also checks every step of contact, so a touch that skipped the Enter event still causes
        // a crash; GManager ignores repeats.
        if (collision.gameObject.tag == "Obstacle")
        {
            FindObjectOfType<GManager>().PlayerHasCrashed(false);
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "ArrowPreCollider")
        {
            // Entering the area before an arrow counts as an early miss.
            FindObjectOfType<GManager>().displayArrowMissText(true); // Player is early to hit arrows
        }
    }




}
