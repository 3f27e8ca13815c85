/*
 * Moves and turns the local player's object from Input System messages, and signals its step,
 * breathing and stop sounds through the AudioController on the same object. Awake registers the
 * object with the shared GameManagerScript, and OnDestroy removes it again. Each physics step,
 * FixedUpdate applies the latest stored movement and rotation input until gameOver is set. Speed
 * and step pitch are shared state that both OnRun and OnMove change.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Mirror;

[RequireComponent(typeof(AudioController))]
public class BallMover : NetworkBehaviour
{
    public AudioController control;

    public GameManagerScript manager;

    public Vector2 move;

    Vector2 rotate;

    public bool isRunning;
    public int playerID;

    /// <summary>
    /// Set on the server and copied to every client, so all copies agree on who holds the bomb.
    /// </summary>
    [SyncVar]
    public bool hasBomb;

    public TimerScript timer;

    public bool gameOver;

    public bool onSand;

    public int speed;

    private void Awake()
    {
        control = GetComponent<AudioController>();
        manager = GameObject.Find("NetManager").GetComponent<GameManagerScript>();
        // IDs count up from the list size at creation, so the first object gets 1 and the second
        // gets 2; AudioController picks its bump clip only for IDs 1 and 2.
        playerID = manager.players.Count + 1;
        manager.AddPlayers(playerID);
        // Turns off the scene camera's listener so that only the listener on the local player's
        // camera, which CameraController keeps enabled, stays in use.
        Camera.main.GetComponent<AudioListener>().enabled = false;
    }
    private void OnDestroy()
    {
        manager.RemovePlayer(playerID);
        GetComponent<PlayerUI>().playerText.text = "";
        Debug.Log("Player Removed");
        foreach (var Listener in FindObjectsOfType<AudioListener>())
        {
            Listener.enabled = false;
            Debug.Log("Disabled one.");
            // Runs inside the loop, so once every listener is disabled, the scene camera's
            // listener is on again after a player leaves.
            GameObject.Find("Main Camera").GetComponent<AudioListener>().enabled = true;
        }
    }

    void FixedUpdate()
    {

        if (!gameOver)
        {
            Move();
            Rotation();
        }

        // Timer values -1 and -2 keep the cursor visible; any other value hides it.
        if(this.gameObject.GetComponent<TimerScript>().timer != -1 && this.gameObject.GetComponent<TimerScript>().timer != -2)
        {
            Cursor.visible = false;
        }
        else
        {
            Cursor.visible = true;
        }
        if (gameOver)
        {
            // Id 7 makes every client stop the breathing, step and main effect sources; it is sent
            // on each physics step while gameOver holds, provided clips has more than 7 entries.
            control.PlayAudio(7);
            
        }
        
    }

    //used for all players, not a host specific issue. 
    void Move()
    {
        if (isLocalPlayer)
        {


            // Input x and y map to local x and z; at speed 5 with a 0.02 s step, full forward
            // input moves 0.1 units per step.
            Vector3 moveDirection = new Vector3(move.x, 0, move.y) * Time.deltaTime;

            if (!isRunning)
            {
                transform.Translate(moveDirection * speed);
            }
            else if (isRunning)
            {
                Debug.Log("faster");
                transform.Translate(moveDirection * speed);
            }
        }
        
    }

    private void OnMove(InputValue value)
    {
        if (isLocalPlayer)
        {
            move = value.Get<Vector2>();

            if (!gameOver)
            {
                // 0.2 is the dead zone: smaller stick input counts as standing still, which swaps
                // steps for breathing through id 3.
                if (move.magnitude >= 0.2f)
                {
                    control.PlayAudio(0);// going
                }
                else
                {
                    control.PlayAudio(3);
                    // Stopping also leaves run mode, walk speed and pitch, so the next OnRun
                    // toggle starts running again.
                    isRunning = false;// stopped
                    speed = 5;
                    control.sourceSteps.pitch = 1f;
                }
            }
            else
            {
                control.PlayAudio(-1);
            }


        }
    }

    public void OnRun()
    {
        // Toggles between walking (speed 5, pitch 1) and running (speed 9, pitch 1.2).
        if(isRunning == false)
        {
            isRunning = true;
            speed = 9;
            control.sourceSteps.pitch = 1.2f;
        }
        else if(isRunning == true)
        {
            isRunning = false;
            speed = 5;
            control.sourceSteps.pitch = 1f;
        }
    }

    void OnRotation(InputValue value)
    {
        if (isLocalPlayer)
        {
            rotate = value.Get<Vector2>();
        }        
    }

    void Rotation()
    {

        if (isLocalPlayer)
        {
            // Only yaw is used; a rotate.x of 10 turns the object 2 degrees per physics step.
            transform.Rotate(new Vector3(0, rotate.x, 0) * 0.2f);
        }
    }

}
