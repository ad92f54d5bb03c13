using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Stage1 match: fills both teams' HP, spawns the local character on its team's side, and returns to
/// the matching room once a team's HP is gone (the other team wins) or a player is lost.
/// </summary>
public class GameManager_scr : MonoBehaviour
{
    public int MaxHP = 5;
    // 0 while the match runs, 1 once it is over.
    public int GameState;
    public static int Team1HP, Team2HP;

    void Start()
    {
        Team1HP = MaxHP;
        Team2HP = MaxHP;
        GameState = 0;

        // Team 0 starts at x -15 and team 1 at +15, each facing the other.
        int myteam = MatchingManager_scr.returnmyteam();
        PhotonNetwork.Instantiate("SDRain", new Vector3(-15f + myteam * 30f, 0f, 0f), Quaternion.Euler(0, 90 - myteam * 180, 0), 0);
    }

    void Update()
    {
        if (GameState == 0 && (Team1HP <= 0 || Team2HP <= 0))
        {
            GameState = 1;
            // Team 0 loses with Team1HP, team 1 with Team2HP; the other team's players count the win.
            int winteam = Team1HP <= 0 ? 1 : 0;
            if (MatchingManager_scr.returnmyteam() == winteam)
            {
                MatchingManager_scr.wincount_local++;
            }
            StartCoroutine(ReturnMatching());
        }
    }

    public static void decreaseHP(int team)
    {
        if (team == 0)
        {
            Team1HP--;
        }
        if (team == 1)
        {
            Team2HP--;
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherplayer)
    {
        if (GameState == 0)
        {
            GameState = 1;
            MatchingManager_scr.OnSomeoneDisconnectedInGame();
            StartCoroutine(ReturnMatching());
        }
    }

    IEnumerator ReturnMatching()
    {
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("Matching");
    }
}
