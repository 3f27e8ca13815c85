/*
 * Drives the shared HUD for a player object. Start finds the scene's text and image objects by
 * name and hides the exit button. Update writes the player label, countdown and bomb icon for the
 * local player. Once BallMover reports gameOver, the end panel, exit button and result texts are
 * shown, and only the local player fills in the win or loss line and the stats from
 * CollisionControl and Switcher.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

/**
 * This class sets up the reference and disabling of various UI ellements for the game.
 */
public class PlayerUI : NetworkBehaviour
{

    /// <summary>
    /// Assigned in Start from the scene, and also cleared by BallMover when the object is
    /// destroyed.
    /// </summary>
    public Text playerText;// main players character script

    /*
     * A lot of these are referenced within the timer script because they're 
     * all in use at the same time. Would be better in an enum, but for time's sake, 
     * I placed them here
     */
    public Text bombText;
    Text timerText;
    public GameObject bombImage;
    Text winnerLoser;
    Text statsEndScreen;

    public GameObject exit;
    void Start()
    {
        
       // GameObject.Find returns only active objects, so every named UI object must be active when
       // Start runs.
       exit = GameObject.Find("Exit");


        exit.GetComponent<Image>().enabled = false;
        exit.GetComponent<Button>().enabled = false;
        exit.GetComponentInChildren<Text>().enabled = false;
        playerText = GameObject.Find("PlayerText").GetComponent<Text>();
        timerText = GameObject.Find("Timer").GetComponent<Text>();
        winnerLoser = GameObject.Find("WinnerText").GetComponent<Text>();
        statsEndScreen = GameObject.Find("StatsEnd").GetComponent<Text>();
        bombImage = GameObject.Find("bombimage");
         
    }

    // Update is called once per frame
    void Update()
    {
        if(isLocalPlayer)
        {
            playerText.text = "Player " + gameObject.GetComponent<BallMover>().playerID;



            if (gameObject.GetComponent<TimerScript>().threeSeconds == true)
            {
                // Shows the remaining seconds rounded to a whole number; with timeToGo 60 and
                // timer 42.6, it shows "Time left: 17s".
                timerText.text = "Time left: " + Mathf.RoundToInt(gameObject.GetComponent<TimerScript>().timeToGo - gameObject.GetComponent<TimerScript>().timer) + "s";

                if (gameObject.GetComponent<BallMover>().hasBomb == true)
                {

                    // The icon is shown only while this player holds the bomb and the countdown
                    // flag is on.
                    bombImage.GetComponent<RawImage>().enabled = true;
                }
                else if (gameObject.GetComponent<BallMover>().hasBomb == false)
                {
                    bombImage.GetComponent<RawImage>().enabled = false;
                }
            }
            else
            {
                bombImage.GetComponent<RawImage>().enabled = false;
            }

            
            
        }



        // This is not limited to the local player, so any player object that reaches game over
        // shows the shared end panel.
        if (gameObject.GetComponent<BallMover>().gameOver == true)
        {

            

            GameObject.Find("PanelBack").GetComponent<Image>().enabled = true;

            exit.GetComponent<Image>().enabled = true;
            exit.GetComponent<Button>().enabled = true;
            exit.GetComponentInChildren<Text>().enabled = true;

            winnerLoser.gameObject.SetActive(true);
            statsEndScreen.gameObject.SetActive(true);

          

            playerText.text = "";
            timerText.text = "";

            if (isLocalPlayer)
            {
                if (gameObject.GetComponent<BallMover>().hasBomb == false)
                {

                    // A local player without the bomb at game over has won.
                    winnerLoser.text = "Winner!";
                }
                else if (gameObject.GetComponent<BallMover>().hasBomb == true)
                {
                    winnerLoser.text = "Loser!";
                }

                // The stats are, in order: wall hits, object hits, whole seconds holding the bomb,
                // and switch count.
                statsEndScreen.text = "Stats: " + gameObject.GetComponent<CollisionControl>().outerWallsCollisions + "   " + gameObject.GetComponent<CollisionControl>().objectCollisions + "   " + Mathf.RoundToInt(gameObject.GetComponent<CollisionControl>().timeHeldBomb) + "   " + gameObject.GetComponent<Switcher>().switchesCount;
            }




        }
    }
}
