using UnityEngine;

public class WallCutOffScript : MonoBehaviour
{
    float initVolume;
    Ray r;
    RaycastHit[] walls;
    public float distance, volumeMinus = 0.15f;
    AudioListener player; // from the player cam
    AudioSource source; // this object
	// Start is called before the first frame update
	void Start()
    {
        source = this.gameObject.GetComponent<AudioSource>();
        initVolume = source.volume;
	}

    // Update is called once per frame
    void Update()
    {
        // Looked up each frame, since the active listener can change.
        player = GameObject.FindObjectOfType<AudioListener>();
        distance = Vector3.Distance(player.transform.position, this.transform.position); // also distance from player cam to the object
        
        if (distance < source.maxDistance)
        {
            r = new Ray(this.transform.position, player.transform.position - this.transform.position);
            // Every collider between the source and the listener counts, and one hit is not
            // treated as a wall.
            walls = Physics.RaycastAll(r, distance);
            // With volume 1 and three hits, volume becomes 0.7 and pitch becomes 0.998.
            source.volume = initVolume - volumeMinus * (walls.Length - 1);
            source.pitch = 1f - 0.001f * (walls.Length - 1);
        }

    }
}
