using Mirror;
using UnityEngine;

/**
 * This class handles the playing of sound effects localy and networked
 */
[RequireComponent(typeof(AudioSource))]
public class AudioController : NetworkBehaviour
{
    
    /// <summary>
    /// Two-player audio: each clip plays on the player's own object, so others hear it positioned
    /// at that player.
    /// </summary>
    public AudioSource general;
    public AudioSource source;
    public AudioSource sourceSteps;
    public AudioSource sourceBreathing;
    public AudioSource waterSource;
    public AudioSource sourceBomb;
    public AudioSource sourceExplosion;

    public AudioClip[] clips;

    void Update()
    {
        UpPriority();
        
    }

    /**
     * This method ensures that if the audio section of the object in question is less than 256, and it's not the local players, it'll be heard
     * It'll also raise the volume a little bit.
     */
    public void UpPriority()
    {

        // Only the local instance adjusts the others, so each client raises the priority and
        // volume of the other player's steps, never its own.
        if (isLocalPlayer)
        {
            foreach (var player in GameObject.FindGameObjectsWithTag("Player"))
            {
                if (player != this.gameObject)
                {
                    // Unity priority runs 0 (highest) to 256 (lowest); 230 keeps the steps low
                    // priority but above the 256 ceiling.
                    player.GetComponent<AudioController>().sourceSteps.priority = 230;
                    player.GetComponent<AudioController>().sourceSteps.volume = 0.72f;
                }
            }
        }
        
    }

    /**
     * This method passes in an id into the Command method that'll synch up all players.
     * @param: id is passed in from a player detecting an action. To minimise the amount of methods, I chose to do it 
     * like this instead.
     */
    public void PlayAudio(int id)
    {
        // Negative ids pass this check, so the stop codes (-1, -2, -5) reach the server while ids
        // at or past the clip count are dropped.
        if (id < clips.Length)
        {
            CmdSendIdServer(id);
        }
    }

    /**
     * This command syncs up the synchronisationof the player audio.
     * @param id: The id of the audio clip in question.
     */
    [Command]
    void CmdSendIdServer(int id)
    {
        RpcSendSoundId(id);
    }

    /**
     * This RPC plays the audio of the player in question for the other players.
     * @param id: The id of the audio clip in question.
     */
    [ClientRpc]
    void RpcSendSoundId(int id)
    {
        // Every branch below uses a separate source, but all of them stop here if the main one is
        // unassigned.
        if (source == null)
        {
            Debug.Log("is null");
            return;
        }
        // Ids 0, -1, 3, 7, 1, -2 and -5 are control codes; only the final branch indexes clips
        // with the id itself.
        if (id == 0)
        {
            Debug.Log("walking");
            sourceBreathing.Stop();
            sourceSteps.Play();
           
        }
        else if (id == -1)
        {
            Debug.Log("stopped walking");
            sourceSteps.Stop(); // stopped
            sourceBreathing.Stop();

        }
        else if (id == 3)
        {
            sourceSteps.Stop();
            sourceBreathing.Play();
        }
        else if (id == 7)
        {
            sourceBreathing.Stop();
            source.Stop();
            sourceSteps.Stop();
        }
        else if (id == 1)
        {
            Debug.Log("edge of map");
            general.Play();
        }
        else if (id == -2)
        {
            general.Stop();
        }
        else if (id == -5)
        {
            // Player 1 uses clip 0 and player 2 clip 6 as their bump sound, so each player is told
            // apart by ear.
            if (gameObject.GetComponent<BallMover>().playerID == 1)
            {
                source.PlayOneShot(clips[0]);
            }else if(gameObject.GetComponent<BallMover>().playerID == 2)
            {
                source.PlayOneShot(clips[6]);
            }
        }
        else
        {
            Debug.Log("obstacle");
            // Ids 2, 4, 5 and 6 land here; an id of 8 or more would fail the length check earlier
            // only if clips holds no more.
            source.PlayOneShot(clips[id]);
        }
    }

    /**
     * This method syncs the Player object when it's in water.
     * @param id: The id of the water audio to be played.
     */
    public void PlayWaterAudio(int id)
    {
        // Only the owning client may call a Command, so remote copies skip the call.
        if (isLocalPlayer)
        {
            CmdPlayWater(id);
            Debug.Log("We're in water.");
        }
    }

    /**
     * This Cmd syncs up the synchronisationof the player water audio.
     * @param id: The id of the audio clip in question.
     */
    [Command]
    void CmdPlayWater(int id)
    {
        RpcPlayWater(id);
    }

    /**
     * This RPC plays the audio of the player in question for the other players
     * @param id: The id of the audio clip in question.
     */
    [ClientRpc]
    void RpcPlayWater(int id)
    {
        if (id == 0)
        {
            waterSource.Play();
        }else if(id == -1)
        {
            waterSource.Stop();
        }
    }

    /**
     * This method plays the sound of the bomb.
     * It first checks if it needs to stop any other noise being made by the bomb or play the explosion noises
     * @param id: id is passed in from the RpcBomb method.
     */
    public void PlayBombAudio(int id)
    {

        // The explosion is played locally at once and not sent over the network, since every
        // client runs the bomb's own timer check.
        if(id == -1)
        {
            sourceBomb.Stop();
            sourceExplosion.PlayOneShot(clips[1]);
        }
        else if (isClientOnly)// this checks if we're a client that is not the host.
        {
            CmdBombSound(id);
        }
        else
        {
            RpcBombSound(id);
        }   
        
    }

    /**
     * This Cmd syncs up the Bomb object.
     * @param id: The id of the audio clip in question.
     */
    [Command]
    public void CmdBombSound(int id)
    {
        RpcBombSound(id);
    }

    /**
     * This RPC plays the audio of the player in question for the other players.
     * @param id: The id of the audio clip in question.
     */
    [ClientRpc]
    public void RpcBombSound(int id)
    {
        if(id == 0)// is playing the bomb sound. 
        {
            sourceBomb.Play();
        }else if(id == 2)// is playing 3-second warning sound
        {

            // PlayOneShot layers the warning over the looping tick instead of replacing it.
            sourceBomb.PlayOneShot(clips[2]);

        }else if(id == -1)// has exploded
        {
            sourceBomb.Stop();
            sourceExplosion.PlayOneShot(clips[1]);
        }else if(id == -2)// if two bombs collide in the air
        {
            Debug.Log("yes");
            sourceExplosion.PlayOneShot(clips[3]);
        }
    }
}
