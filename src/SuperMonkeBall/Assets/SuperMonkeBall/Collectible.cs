/*
 * Spins a banana about its local forward axis; when the Player enters its trigger it hides the
 * mesh and disables its collider so it cannot be collected again, then plays its sound and
 * particles.
 */
using UnityEngine;

public class Collectible : MonoBehaviour
{
    private MeshRenderer mr;
    private Collider col;
    private ParticleSystem ps;
    private AudioSource audioSource;

    [SerializeField] private float rotationSpeed;

    private void Awake()
    {
        mr = GetComponent<MeshRenderer>();
        col = GetComponent<Collider>();
        ps = GetComponent<ParticleSystem>();
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        transform.Rotate(Vector3.forward, rotationSpeed * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;
        mr.enabled = false;
        col.enabled = false;
        audioSource.Play();
        ps.Play();
    }
}
