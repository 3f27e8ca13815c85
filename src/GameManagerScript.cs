using System.Collections.Generic;
using UnityEngine;
using Mirror;

/**
 * This class checks is used for spawn points and players .
 */
public class GameManagerScript : NetworkBehaviour
{

    /// <summary>
    /// A SyncList so every client sees the same ids; BallMover takes the next id from its Count.
    /// </summary>
    public SyncListInt players = new SyncListInt();

   
    public bool gameOver;

    public int[] dataOne;

    public int count;

    public void AddPlayers(int id)
    {


        players.Add(id);

        Debug.Log("There are now " + players.Count + " Players present.");

    }

    public void RemovePlayer(int playerID)
    {
        // Removes only the first match of an id; ids are assigned uniquely, one per player.
        foreach(var id in players)
        {
            if(id == playerID)
            {
                players.Remove(id);
                break;
            }
        }
    }

    private void OnExitGame()
    {
        Debug.Log("Quit Application.");
        Application.Quit();// this has no effect inside the editor.

    }

}
