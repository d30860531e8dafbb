/*
 * Multiplies coyoteTime by 4 and groundShrink by 5 on every Coyote, inactive ones included, in
 * Awake, so the scaled values are in place before Coyote.Start applies them.
 */
using UnityEngine;

public class FixCoyote : MonoBehaviour
{
    void Awake()
    {
        foreach (var coyote in FindObjectsByType<Coyote>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            coyote.coyoteTime *= 4;
            coyote.groundShrink *= 5;
        }
    }
}
