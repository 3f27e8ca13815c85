/*
 * Counts a player's collisions and bomb-holding time, and triggers matching sounds as the local
 * player hits walls, props and other players or moves through sand and water triggers. Hits are
 * relayed through AudioController.PlayAudio, which sends them via the server to all clients, while
 * the prop's own reaction clip plays only on the colliding machine. Trigger handlers retune the
 * step source: a mixer group on sand and a lower pitch in water. PlayerUI reads the counters and
 * held time for the end stats.
 */
using UnityEngine;
using UnityEngine.Audio;
using Mirror;

/**
 * This class controls the collisions between the 2 players and the objects.
 */
[RequireComponent(typeof(AudioController))]
public class CollisionControl : NetworkBehaviour
{
    /// <summary>
    /// These counters only ever grow; they feed the end-screen stats.
    /// </summary>
    public int outerWallsCollisions;
    public int objectCollisions;
    public int gaveBombToOtherPlayer;

    public bool hasBomb;
    /// <summary>
    /// Seconds held, added frame by frame in Update while the bomb is held and the game is not
    /// over.
    /// </summary>
    public float timeHeldBomb;

    /// <summary>
    /// True while the water sound is playing; it keeps OnTriggerStay from sending start or stop
    /// again on every physics step.
    /// </summary>
    private bool moving = true;

    /// <summary>
    /// Indexed by prop tag in OnCollisionEnter: 0 obstacle, 1 cow, 2 chicken, 3 ducks, 4 tractor, 5
    /// radio, 6 anvil, 7 well, 8 house.
    /// </summary>
    public AudioClip[] clips;
    public AudioMixerGroup mixer;
    public AudioSource steps;

    private void Update()
    {
        // Copied each frame from the synced BallMover flag, so it holds the same value on every
        // client.
        hasBomb = gameObject.GetComponent<BallMover>().hasBomb;

        if(hasBomb && gameObject.GetComponent<BallMover>().gameOver == false)
        {
            timeHeldBomb += Time.deltaTime;
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Only the owning client counts and plays hits, so a collision is not reported once per
        // client.
        if(isLocalPlayer)
        {
            if (collision.gameObject.CompareTag("ground"))
            {
                return;// when the player goes in the water, to avoid the plane's collisions playing walking sounds, we'll disable them here.
            }else if (collision.gameObject.CompareTag("wall"))// borders
            {
                outerWallsCollisions += 1;
                // Id 1 starts the edge-of-map sound on all clients; OnCollisionExit sends -2 to
                // stop it.
                gameObject.GetComponent<BallMover>().control.PlayAudio(1);
            }else if(collision.gameObject.CompareTag("obstacle"))// main obstacles on the spawns.
            {
                objectCollisions += 1;
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[0]);
                // Id 4 falls into AudioController's default case, which plays that controller's
                // clips[4] on the player's source for every client, on top of the prop's own clip.
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
            }
            else if (collision.gameObject.CompareTag("cow"))// cow
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[1]);
                objectCollisions += 1;
            }
            else if (collision.gameObject.CompareTag("chicken"))// chicken
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[2]);
                objectCollisions += 1;
            }
            else if (collision.gameObject.CompareTag("tractor"))// tractor
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[4]);
                objectCollisions += 1;
            }
            else if (collision.gameObject.CompareTag("well"))//well
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[7]);
                objectCollisions += 1;
            }
            else if (collision.gameObject.CompareTag("ducks"))// ducks
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[3]);// play audio on the duck after collision
                objectCollisions += 1;// add collision number
            }
            else if (collision.gameObject.CompareTag("radio")) //radio
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[5]);
                objectCollisions += 1;
            }
            else if (collision.gameObject.CompareTag("anvil"))// anvil
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[6]);
                objectCollisions += 1;
            }
            else if (collision.gameObject.CompareTag("house"))// house
            {
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
                collision.gameObject.GetComponent<AudioSource>().PlayOneShot(clips[8]);
                objectCollisions += 1;
            }
            else if (collision.gameObject.CompareTag("Player"))// bumping into another player
            {
                // Id -5 plays a bump clip chosen by this player's ID, which must be 1 or 2.
                gameObject.GetComponent<BallMover>().control.PlayAudio(-5);
            }

            


        }

    }

    /**
     * This method stops the edge-of-map sound after the player leaves the border/wall.
     * @param Collision collision, description
     */
    private void OnCollisionExit(Collision collision)
    {
        // Runs on every copy of the player, not only the local one.
        if (collision.gameObject.CompareTag("wall"))// borders
        {
            gameObject.GetComponent<BallMover>().control.PlayAudio(-2);
        }
    }


    void OnTriggerExit(Collider other)// these are the triggers
    {
        if (isLocalPlayer)
        {
            if (other.gameObject.CompareTag("sand"))
            {
                gameObject.GetComponent<BallMover>().onSand = false;
                // Clearing the group sends the steps back to the source's default output.
                steps.outputAudioMixerGroup = null;
            }if(other.gameObject.CompareTag("water"))
            {
                // Sand and water are checked separately. Leaving water stops its loop and restores
                // the step pitch that matches the current walk or run state.
                gameObject.GetComponent<AudioController>().PlayWaterAudio(-1);
                if (gameObject.GetComponent<BallMover>().isRunning)
                {
                    steps.pitch = 1.2f;// is running
                }
                else
                {
                    steps.pitch = 1;// is walking
                }
                moving = false;
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (isLocalPlayer)
        {
            if (other.gameObject.CompareTag("water"))
            {
                Debug.Log("water");
                // Entering water while standing still plays nothing; OnTriggerStay starts the
                // sound once input passes 0.2.
                if(gameObject.GetComponent<BallMover>().move.magnitude >= 0.2f)
                {
                    moving = true;
                    gameObject.GetComponent<AudioController>().PlayWaterAudio(0);
                    // 0.7 lowers the steps while wading; leaving the water resets the pitch to 1
                    // or 1.2.
                    steps.pitch = 0.7f;
                }
            }
            if (other.gameObject.CompareTag("obstacle"))
            {
                // Props set up as triggers count and sound like solid obstacles, but without the
                // prop's own clip.
                objectCollisions += 1;
                gameObject.GetComponent<BallMover>().control.PlayAudio(4);
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if(isLocalPlayer)
        {
            if(other.gameObject.CompareTag("sand"))
            {
                gameObject.GetComponent<BallMover>().onSand = true;
                // Set on every physics step spent in sand; OnTriggerExit clears it when the player
                // leaves the sand.
                steps.outputAudioMixerGroup = mixer;
            }else if(other.gameObject.CompareTag("water"))
            {
                // Example: with the stick at 0.5 and moving false, the loop starts once and moving
                // is set; it stops only when input drops under 0.2.
                if(gameObject.GetComponent<BallMover>().move.magnitude >= 0.2f && moving == false)
                {
                    moving = true;
                    gameObject.GetComponent<AudioController>().PlayWaterAudio(0);
                    steps.pitch = 0.7f;
                }else if(gameObject.GetComponent<BallMover>().move.magnitude < 0.2f && moving == true)
                {
                    moving = false;
                    gameObject.GetComponent<AudioController>().PlayWaterAudio(-1);
                    steps.pitch = 1;
                }
            }
            else if (!gameObject.GetComponent<BallMover>().onSand)// sand is left in OnTriggerExit
            {
                gameObject.GetComponent<BallMover>().onSand = false;
                steps.outputAudioMixerGroup = null;
            }
        }
    }
}
