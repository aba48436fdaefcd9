/*
 * Paces spawning in the whack minigame. Every computeTime seconds it asks a random child spawner
 * for a target, as long as fewer than maxSpawned objects tagged Virus exist and play has started.
 * Each UpWave raises the cap by one, up to 6. It also cuts the interval by half a second, down to
 * 0.5 s, and the running loop picks this up on its next wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WhackSpawnManager : MonoBehaviour
{
    public int maxSpawned = 2;
    private int spawnLimit = 6;
    public int waveCount = 0;
    private float computeTime = 2f;
    private int spawned = 0;

    List<WhackSpawner> spawners = new List<WhackSpawner>();

    public static WhackSpawnManager instance;

    int waveCounter;
    int currentSpawned;

    public void Awake()
    {
        instance = this;
        StartCoroutine(NormalOperation());
    }

    IEnumerator NormalOperation()
    {
        while (true)
        {
            // The interval is 2 s in wave 0, 1.5 s in wave 1, 1 s in wave 2 and 0.5 s from wave 3
            // on.
            yield return new WaitForSeconds(computeTime);
            if (CanSpawn())
            {
                if (WhackManager.instance.canPlay)
                {
                    PickRandomSpawner();
                }
            }
        }
    }

    public void UpWave()
    {
        waveCount += 1;
        if(maxSpawned < spawnLimit)
        {
            maxSpawned += 1;
        }
        if(computeTime > 0.5f)
        {
            computeTime -= 0.5f;
        }

        Debug.Log(waveCount);
    }

    public void PickRandomSpawner()
    {
        // Child spawners are collected on first use and cached.
        if(spawners.Count == 0)
        {
            spawners.AddRange(GetComponentsInChildren<WhackSpawner>());

        }
        int index = Random.Range(0, spawners.Count);
        // A spawner that already holds a target ignores the call, so nothing spawns on that tick.
        spawners[index].SpawnEnemy();
    }
    
    public bool CanSpawn()
    {
        GameObject[] objs = GameObject.FindGameObjectsWithTag("Virus");
        if (objs.Length >= maxSpawned)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
