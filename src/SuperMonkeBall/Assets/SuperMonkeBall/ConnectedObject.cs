/*
 * Base class for objects a Switch triggers; Switch calls Activate on those that are already
 * active.
 */
using UnityEngine;

public abstract class ConnectedObject : MonoBehaviour
{
    public abstract void Activate();
}
