using UnityEngine;
using Mirror;

/**
 * This class spawns the characters in different spots.
 */
public class RandomSpawn : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
       
        // Offsets from the placed spawn point: x in -7 to 7, z in -6 to 5.
        this.transform.position += new Vector3(Random.Range(-7f, 7f), 0f, Random.Range(-6f, 5f));
    }

   
}
