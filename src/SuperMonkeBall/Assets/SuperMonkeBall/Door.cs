/*
 * Door opened by a Switch: once activated, it slides along world +x, 5 units from its start
 * position, at speed units per second, then stays put.
 */
using UnityEngine;

public class Door : ConnectedObject
{
    Vector3 startPoint;
    Vector3 endPoint;

    [SerializeField] float speed;

    bool activated;
    bool open;

    void Start()
    {
        startPoint = transform.position;
        endPoint = startPoint + 5 * Vector3.right;
    }    

    public override void Activate()
    {
        activated = true;
    }

    private void FixedUpdate()
    {
        if (!activated) return;
        if (open) return;

        
        // open is set once the door is within one step of endPoint, and that frame's step is still
        // applied, so the door stops at most one step beyond it.
        if(Vector3.Distance(transform.position, endPoint) <= speed * Time.fixedDeltaTime)
        {
            open = true;
        }

        Vector3 direction = (endPoint - startPoint).normalized;
        transform.position += speed * Time.fixedDeltaTime * direction;
    }
}
