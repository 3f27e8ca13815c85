using UnityEngine;

/**
 * This class sets only the local players camera to use the audio listener.
 */
public class CameraController : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Runs every frame because Mirror sets local-player status after spawning; the camera is
        // assumed to be the child of a player.
        if(transform.parent.GetComponent<BallMover>().isLocalPlayer == false)
        {
            gameObject.GetComponent<Camera>().enabled = false;
            gameObject.GetComponent<AudioListener>().enabled = false;
        }
    }
}
