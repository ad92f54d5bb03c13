/*
 * Puts the camera on the local team's side at start, then each frame follows the player at half
 * its motion.
 */
using UnityEngine;

public class Camera_scr : MonoBehaviour
{
    public GameObject player;
    private Vector3 Pos;
    private int myteam = MatchingManager_scr.returnmyteam();

    private void Start()
    {
        Pos = this.gameObject.transform.position;
        // Team 0 gives z = -52.83 and team 1 gives z = 52.83.
        Pos.z = -52.83f + myteam * 52.83f * 2;
        transform.rotation = Quaternion.Euler(new Vector3(0, myteam * 180, 0));
    }

    // Update is called once per frame
    void Update()
    {
        if(player == null)                                                  // null
        {
            return;                                                         // processing break
        }

        Pos.x = player.transform.position.x * 0.5f;
        // Player y of 10 gives camera y of 8.
        Pos.y = 6f + (player.transform.position.y - 6) * 0.5f;
        transform.position = Pos;
    }
}
