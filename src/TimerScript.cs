using System;
using UnityEngine;
using Mirror;

/// <summary>
/// Each player has one. The host's copy (master) runs the round clock, and the others copy from it.
/// </summary>
public class TimerScript : NetworkBehaviour {

    [SyncVar]
    public float timeToGo;
    [SyncVar]
    public float timer;
    [SyncVar]
    public int numberOfPlayers;
    [SyncVar]
    public bool master;
    public AudioClip clip;
    public bool threeSeconds, start;
    TimerScript serverTimer;

    // Start is called before the first frame update
    void Start()
    {
        Camera.main.GetComponent<AudioListener>().enabled = false;
        if (isServer)    //Where the server is run
        {
            if (isLocalPlayer)
            {
                // Int overload, so a round lasts 60 to 89 seconds.
                timeToGo = UnityEngine.Random.Range(60, 90);
                serverTimer = this;
                master = true;
            }
        }
        else    //All the players are run here
        {
            if (isLocalPlayer)
            {
                // Finds the host's timer among all player objects. Update retries if it has not
                // appeared yet.
                TimerScript[] timerFinderArray = FindObjectsOfType<TimerScript>();
                for (int i = 0; i < timerFinderArray.Length; i++)
                {
                    if (timerFinderArray[i].master)
                        serverTimer = timerFinderArray[i];
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (master)   //Time is calculated here by the server
        {
            // At -1 the clock waits for enough connections, then counts up from 0. Reaching
            // timeToGo sets -2, which ends the round.
            if (timer >= timeToGo) // return to set bomb explosion time to -2
                timer = -2;
            else if (timer == -1) // return to set time till bomb explosion to 0 (bomb explosion sound should be turned on by now)
            {
                if (NetworkServer.connections.Count >= numberOfPlayers)
                {
                    timer = 0;
                    // Tells Switcher to assign the bomb.
                    this.GetComponent<Switcher>().running = true;
                }
            }
            else if (timer == -2) // set balls to star mode
                this.GetComponent<BallMover>().gameOver = true;
            else
                timer = (timer + Time.deltaTime);
        }
        if (isLocalPlayer)  //Clients update their timer variables here
        {
            if (serverTimer)
            {
                // These SyncVars on the host's object carry the values clients copy.
                timeToGo = serverTimer.timeToGo;
                timer = serverTimer.timer;
                numberOfPlayers = serverTimer.numberOfPlayers;
                if(timer == -2)
                    this.GetComponent<BallMover>().gameOver = true;
            }
            else
            {
                TimerScript[] timerFinderArray = FindObjectsOfType<TimerScript>();
                for (int i = 0; i < timerFinderArray.Length; i++)
                {
                    if (timerFinderArray[i].master)
                        serverTimer = timerFinderArray[i];
                }
            }
            if (timer > 3)
            {
                start = false;
                threeSeconds = true;
            }
        }

    }
}
