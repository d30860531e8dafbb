/*
 * At start, widens the child collider tagged Coyote by coyoteTime and narrows the one tagged
 * Ground by groundShrink on x and z only.
 */
using System.Linq;
using UnityEngine;

public class Coyote : MonoBehaviour
{
    [SerializeField] public float coyoteTime;
    [SerializeField] public float groundShrink;

    void Start()
    {
        BoxCollider[] boxes = GetComponentsInChildren<BoxCollider>();
        // First throws if no child BoxCollider carries the matching tag.
        BoxCollider coyoteCollider = boxes.First(x => x.CompareTag("Coyote"));
        BoxCollider floorCollider = boxes.First(x => x.CompareTag("Ground"));

        // Compensate for scale to avoid messing up coyote time precision with non-uniform scales.
        Vector3 scale = transform.localScale;
        coyoteCollider.size += new Vector3(coyoteTime / scale.x, 0, coyoteTime / scale.z);
        floorCollider.size -= new Vector3(groundShrink / scale.x, 0, groundShrink / scale.z);
    }
}
