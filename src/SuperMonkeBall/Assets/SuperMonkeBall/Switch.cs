/*
 * One-shot switch: the first Player to enter its trigger turns it from red to green, plays its
 * sound and sinks it by 0.099 units. Each connected object then has Activate called if it is
 * already active, or is simply enabled if it is inactive.
 */
using UnityEngine;

public class Switch : MonoBehaviour
{
    bool pressed;

    [SerializeField] GameObject[] connectedObjects;
    AudioSource audioSource;
    MeshRenderer mr;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        mr = GetComponent<MeshRenderer>();
        mr.material.color = Color.red;
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag("Player")) return;
        if (pressed) return;
        pressed = true;
        audioSource.Play();
        mr.material.color = Color.green;
        transform.position += 0.099f * Vector3.down;
        foreach(var obj in connectedObjects)
        {
            // Active targets must carry a ConnectedObject component; inactive ones are enabled
            // without any Activate call.
            if (obj.activeSelf)
            {
                obj.GetComponent<ConnectedObject>().Activate();
            }
            else
            {
                obj.SetActive(true);
            }
        }
    }
}
