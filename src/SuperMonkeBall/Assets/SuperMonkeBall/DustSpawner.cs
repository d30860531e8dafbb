/*
 * Emits ground dust for the ball at most once per 0.15 seconds: each accepted call sets spawnWait
 * and starts a timer coroutine that clears it.
 */
using System.Collections;
using UnityEngine;

public class DustSpawner : MonoBehaviour
{
    private ParticleSystem ps;
    private bool spawnWait;

    private void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void SpawnParticles(Vector3 position)
    {
        if (spawnWait) return;
        spawnWait = true;
        StartCoroutine(SpawnTimer());

        // The upper bound is redrawn on every loop check from 4 to 7, because the int overload
        // excludes 8, so each burst has between 4 and 7 particles.
        for (int i = 0; i < Random.Range(4, 8); ++i) {
            ParticleSystem.EmitParams param = new ParticleSystem.EmitParams();
            Vector3 pos = 0.5f * Random.insideUnitSphere;
            // Zeroing y flattens the random offset into a disc of radius 0.5 around the given
            // position.
            pos.y = 0f;
            param.position = position + pos;
            ps.Emit(param, 1);
        }
    }

    private IEnumerator SpawnTimer()
    {
        yield return new WaitForSeconds(0.15f);
        spawnWait = false;
    }
}
