using UnityEngine;
using Mirror;

[RequireComponent(typeof(AudioController))]
public class BombController : NetworkBehaviour
{
    public AudioController control;
    public float playTime;
    public GameObject owner;

    [SyncVar]
    public bool exploded;

    public GameObject[] players;
    // Start is called before the first frame update
    void Start()
    {
       // Gathered once at spawn, so a player joining later is never followed.
       players = GameObject.FindGameObjectsWithTag("Player");
        
       // Only the first player's timer is read; both are expected to agree.
       if(players[0].gameObject.GetComponent<TimerScript>().threeSeconds)
        {
            control.PlayBombAudio(2);// the bomb sound is tied to the timer. When the timer reaches below three seconds (left). It'll play this.
        }

    }

    // Update is called once per frame
    void Update()
    {
        foreach(GameObject player in players)
        {
            if(player != null)
            {
                if (player.GetComponent<BallMover>().hasBomb)
                {
                    // The last player found holding the bomb becomes the owner; with nobody
                    // holding it, the owner stays unchanged.
                    owner = player;
                }
            }
            else
            {
                Debug.Log("Player missing");
            }
        }

        // Floats 2 units above the holder.
        transform.position = owner.transform.position + new Vector3(0, 2, 0);

        // Fires once: the exploded flag stops the sound repeating on later frames.
        if (players[0].GetComponent<TimerScript>().timeToGo - players[0].GetComponent<TimerScript>().timer <= 5 && !exploded)
        {
            exploded = true;
            control.PlayBombAudio(-1);
        }

    }

  
   

}
