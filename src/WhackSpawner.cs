/*
 * A spawn point that holds at most one target at a time. It instantiates toSpawn as its child
 * unless the game is over or its flag is set, and the target clears the flag when it dies.
 */
using UnityEngine;

public class WhackSpawner : MonoBehaviour
{
    public GameObject toSpawn;
    bool alreadySpawned;

    public void SpawnDied()
    {
        alreadySpawned = false;
    }

    public void SpawnEnemy()
    {
        if (!WhackManager.instance.isOver && !alreadySpawned)
        {
            Instantiate(toSpawn, this.transform, false);
            alreadySpawned = true;
        }
    }
}
