/*
 * Keeps a pool of effect instances under a child root. Awake creates poolSize inactive copies.
 * ShowVFX pops one, or creates one when the stack is empty, then places, tints and activates it.
 * After aliveTime seconds the instance is deactivated and pushed back. Nothing here destroys
 * instances, so the pool only grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VFXPool : MonoBehaviour
{
    [SerializeField]
    GameObject prefab;

    [SerializeField]
    int poolSize = 100;

    [SerializeField]
    float aliveTime = 3;

    Transform root;

    Stack<GameObject> availableVFX = new Stack<GameObject>();

    private void Awake()
    {
        root = new GameObject("VFXPool").transform;
        root.parent = transform;

        for (int i = 0; i < poolSize; i++)
        {
            CreateVFX();
        }
    }
    void CreateVFX()
    {
        GameObject vfx = Instantiate(prefab, root);
        vfx.SetActive(false);
        availableVFX.Push(vfx);
    }

    public void ShowVFX(Vector3 position, Quaternion rotation, Color color)
    {
        // An empty stack grows the pool by one instead of skipping the effect, so more than
        // poolSize effects can play at once.
        if (availableVFX.Count == 0)
        {
            CreateVFX();
        }
        var vfx = availableVFX.Pop();
        vfx.transform.position = position;
        vfx.transform.rotation = rotation;

        // The prefab needs a ParticleSystem in its children. The tint is set before activation, so
        // the effect starts with that color; the search includes the still inactive instance.
        var ps = vfx.GetComponentInChildren<ParticleSystem>(true);
        var main = ps.main;
        main.startColor = color;

        vfx.SetActive(true);

        StartCoroutine(ReleaseAfterTime(vfx, aliveTime));
    }
    IEnumerator ReleaseAfterTime(GameObject vfx, float time)
    {
        yield return new WaitForSeconds(time);
        // Deactivating before the push keeps every stacked instance inactive, as ShowVFX expects
        // when it tints before activating.
        vfx.SetActive(false);
        availableVFX.Push(vfx);
    }
}
