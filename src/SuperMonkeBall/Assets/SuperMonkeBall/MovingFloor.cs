/*
 * Platform that shuttles between two world points at constant speed, swapping its endpoints once
 * it comes within one physics step of the current target. The Player rides along by being parented
 * to it on contact, except in god mode, and is unparented when contact ends.
 */
using UnityEngine;

public class MovingFloor : MonoBehaviour
{
    [SerializeField] Vector3 startPoint;
    [SerializeField] Vector3 endPoint;

    [SerializeField] float speed;

    private void Start()
    {
        // Snaps the platform onto the segment first, so it starts on its path.
        transform.position = FindClosestPointOnLine(startPoint, endPoint, transform.position);
    }

    private void FixedUpdate()
    {
        if (Vector3.Distance(transform.position, endPoint) <= speed * Time.fixedDeltaTime)
        {
            (endPoint, startPoint) = (startPoint, endPoint);
        }

        Vector3 direction = (endPoint - startPoint).normalized;
        transform.position += speed * Time.fixedDeltaTime * direction;
    }

    private void OnCollisionEnter(Collision other)
    {
        if (!other.gameObject.CompareTag("Player")) return;
        if (other.gameObject.GetComponent<BallController>().godMode) return;
        other.transform.SetParent(transform);
    }

    private void OnCollisionExit(Collision other)
    {
        if (!other.gameObject.CompareTag("Player")) return;
        other.transform.SetParent(null);
    }

    private Vector3 FindClosestPointOnLine(Vector3 A, Vector3 B, Vector3 P)
    {
        Vector3 AB = B - A;
        // Projects P onto AB and clamps t to [0,1]: with A=(0,0,0), B=(10,0,0) and P=(12,3,0), t
        // is 1.2, clamped to 1, which gives (10,0,0).
        float t = Vector3.Dot(P - A, AB) / Vector3.Dot(AB, AB);
        t = Mathf.Clamp01(t);

        return A + t * AB;
    }
}
