/*
 * Holds the panel at x 0 and y 13.2, 55 units ahead of leftTransform in z, on each physics step.
 * Once it enters the trigger named PlaneAStop, it keeps its own z and stops following.
 */
using UnityEngine;

public class Panel : MonoBehaviour
{
    [SerializeField]
    Rigidbody panelRb;
    [SerializeField]
    Transform leftTransform;

    float panelMovementSpeed;
    bool isPanelStopped = false;

    void Awake()
    {
    }

    void FixedUpdate()
    {
        if (isPanelStopped)
        {
            transform.position = new Vector3(0f, 13.2f, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(0f, 13.2f, leftTransform.position.z + 55f);
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.name == "PlaneAStop")
        {
            isPanelStopped = true;
        }
    }
}
