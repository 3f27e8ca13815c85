/*
 * Runs a networked pass-the-bomb round between two objects tagged "Player", told apart by their
 * BallMover playerID. On the server, Update waits until running is set and at least two
 * connections exist. It then picks a random starting holder, spawns the bomb prefab above that
 * player and sets that player's hasBomb. A local player holding the bomb calls OnSwitch, which
 * finds a player without it and, within 5 units, sends a command that moves hasBomb across and
 * respawns the bomb over the new holder.
 */
using System;
using UnityEngine;
using Mirror;

public class Switcher : NetworkBehaviour {
    public int currentOwner;
    GameObject playerOne, playerTwo;
    public GameObject bomb;
    public bool running, exists;
    public int switchesCount;

    void Update() {
        if (isServer) {
            // running is cleared at the end of this block, so setup happens once each time it is
            // set true; with fewer than two tagged players the method returns early without
            // clearing it and tries again next frame.
            if (running && NetworkServer.connections.Count >= 2) {
                Debug.Log("Creating and assigning Bomb.");
                var ballList = GameObject.FindGameObjectsWithTag("Player");
                if (ballList.Length < 2)
                    return;
                foreach(var ball in ballList) {
                    if (ball.GetComponent<BallMover>().playerID == 1) {
                        playerOne = ball;
                        Debug.Log(ball);
                    }
                    else if (ball.GetComponent<BallMover>().playerID == 2) {
                        playerTwo = ball;
                        Debug.Log(ball);
                    }
                    else
                        Debug.Log("Error");
                }

                // Random.Range with int arguments excludes the upper bound, so this gives 1 or 2.
                currentOwner = UnityEngine.Random.Range(1, 3);
                Debug.Log(currentOwner);
                if (currentOwner == 1) {
                    Debug.Log("Player 1 has Bomb.");
                    CmdInstantiateBomb(playerOne);
                    playerOne.GetComponent<BallMover>().hasBomb = true;
                }
                else if (currentOwner == 2) {
                    Debug.Log("Player 2 has Bomb.");
                    CmdInstantiateBomb(playerTwo);
                    playerTwo.GetComponent<BallMover>().hasBomb = true;                
                }
                else {
                    Debug.Log("Something went wrong.");
                }
                // Finds the spawned bomb by the name Unity gives an instantiated copy and calls
                // its PlayBombAudio with 0.
                GameObject.Find("Bombe(Clone)").GetComponent<AudioController>().PlayBombAudio(0);
                running = false;
            }
        }
    }

    [Command]
    void CmdInstantiateBomb(GameObject parent) {
        InstantiateBomb(parent);
    }

    private void InstantiateBomb(GameObject parent) {
        if (!exists) {
            exists = true;
            // Places the bomb 2 units above the holder and passes the holder as the owner player
            // to the spawn call.
            NetworkServer.Spawn(Instantiate(bomb, parent.transform.position + new Vector3(0, 2, 0), bomb.transform.rotation), parent);
        }
    }

    [Command]
    void CmdDestroyBomb() {
        DestroyBomb();
    }

    private void DestroyBomb() {
        exists = false;        
        NetworkServer.Destroy(GameObject.FindGameObjectWithTag("Bombe"));
        Debug.Log("Bomb destroyed.");
    }

    [Command]
    void CmdUpdateOwnership(GameObject oldOwner, GameObject newOwner) {
        // Accepts the request only from the current holder's own object with a different target;
        // the server then checks hasBomb and the 5-unit distance again itself.
        if (oldOwner == null || newOwner == null || oldOwner != gameObject || oldOwner == newOwner)
            return;
        BallMover oldMover = oldOwner.GetComponent<BallMover>();
        BallMover newMover = newOwner.GetComponent<BallMover>();
        if (oldMover == null || newMover == null || !oldMover.hasBomb || newMover.hasBomb)
            return;
        if (Vector3.Distance(oldOwner.transform.position, newOwner.transform.position) > 5)
            return;
        oldMover.hasBomb = false;
        newMover.hasBomb = true;
        // The old bomb must be destroyed first, because DestroyBomb clears exists and
        // InstantiateBomb does nothing while exists is true.
        DestroyBomb();
        InstantiateBomb(newOwner);
    }

    public void SwitchOwner(GameObject oldOwner, GameObject newOwner) {
        CmdUpdateOwnership(oldOwner, newOwner);
    }

    public void OnSwitch() {
        if (isLocalPlayer && gameObject.GetComponent<BallMover>().hasBomb) {
            GameObject holder = null, other = null;
            // holder ends as the player with the bomb, other as one without. With more players, the
            // last match wins.
            foreach(GameObject player in GameObject.FindGameObjectsWithTag("Player")) {
                if(player.gameObject.GetComponent<BallMover>().hasBomb) {
                    holder = player;
                }
                else if(!player.gameObject.GetComponent<BallMover>().hasBomb) {
                    other = player;
                }
            }
            if(holder != null && other != null) {
                float distanceBetweenBalls = Vector3.Distance(holder.transform.position, other.transform.position);
                Debug.Log(distanceBetweenBalls);
                if(distanceBetweenBalls <= 5) {
                    Debug.Log("Handing over the bomb.");
                    SwitchOwner(holder, other);
                    // isLocalPlayer is already required above, so the count increases whenever a
                    // handover is requested, whether or not the server accepts it.
                    if(isLocalPlayer)
                        switchesCount += 1;
                }
                else {
                    Debug.Log("Too far away.");
                }
            }
        }
    }
}
