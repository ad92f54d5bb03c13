/*
 * Runs the room waiting screen. On start it reads the room's GameMode property, lays out two or
 * four player panels, starts the avatar spawn coroutine and refreshes the roster.
 * PlayerStateUpdate is the central routine, rerun on clicks, joins, leaves and a flagged in-game
 * disconnect. It orders players by ID, fills name slots and stars, decides whether the master
 * client may start, and sets the static team number and the avatar's z offset. It then broadcasts
 * this client's win count, which each SendWinCount stores by roster slot before resizing the
 * stars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MatchingManager_scr : Photon.PunBehaviour
{
    public Text PlayerID;
    public Text P1name, P2name, P3name, P4name;
    /// <summary>
    /// One star image per roster slot; it is enabled only while that slot is filled, and its width
    /// grows by 64 per recorded win.
    /// </summary>
    public Image[] Star;
    public GameObject[] PlayerInfo;
    public GameObject[] PlayerInfoImage;
    public Text Infotext;
    public Text Infotext_2;
    public GameObject StartButton;
    PhotonPlayer[] _player;
    /// <summary>
    /// Players in ascending ID order, rebuilt on every refresh; its index is the roster slot shared
    /// by names, stars, teams, spawn offsets and win counts.
    /// </summary>
    List<PhotonPlayer> _plist = new List<PhotonPlayer>();
    /// <summary>
    /// Set through the static OnSomeoneDisconnectedInGame; Update consumes it with one refresh,
    /// which shows the disconnect notice, then clears it so the next refresh clears the notice.
    /// </summary>
    public static bool _disconnected = false;
    /// <summary>
    /// Player count everywhere is GameMode * 2 + 2, so mode 0 gives 2 slots and mode 1 gives 4.
    /// </summary>
    public int GameMode;
    /// <summary>
    /// rain_pos is the local player's roster slot and rain_z the z offset added to the avatar spawn
    /// point for that slot.
    /// </summary>
    float rain_z;
    int rain_pos;
    /// <summary>
    /// Stays -1 until a full roster assigns 0 or 1; static, so it outlives this scene and is read
    /// through returnmyteam.
    /// </summary>
    public static int myteam = -1;
    public PhotonView myPV;
    /// <summary>
    /// This client's own win count, sent to everyone on each refresh; joining a room from the lobby
    /// list resets it to 0.
    /// </summary>
    public static int wincount_local = 0;
    /// <summary>
    /// Win counts by roster slot, filled only by SendWinCount.
    /// </summary>
    int[] wincount = new int[4];

    // Start is called before the first frame update
    void Start()
    {     
        PlayerID.text = "Player ID :" + PhotonNetwork.player.ID;

        // Expects the room to carry an int GameMode custom property.
        GameMode = (int)PhotonNetwork.room.CustomProperties["GameMode"];
        SetUI(GameMode);
        // The coroutine waits a second before spawning, so the PlayerStateUpdate call below has
        // already set rain_z when the avatar is placed.
        StartCoroutine(createSDRain());
        PlayerStateUpdate();
    }

    /// <summary>
    /// Mode 0 shows two full-size grey panels at x -200 and 200. Any other mode shows four panels
    /// at 0.6 scale at -230, -80, 80 and 230. The first pair is in one tint and the second pair in
    /// another, matching the team split in PlayerStateUpdate.
    /// </summary>
    void SetUI(int gm)
    {
        float alpha = 0.5f;
        Color I = new Color(0.2452f, 0.2452f, 0.2452f, alpha);
        Color P = new Color(0.5607f, 0.2452f, 0.2452f, alpha);
        Color W = new Color(0.2452f, 0.2452f, 0.5607f, alpha);
        if (gm == 0)
        {
            PlayerInfo[0].SetActive(true);
            PlayerInfo[1].SetActive(true);
            PlayerInfo[2].SetActive(false);
            PlayerInfo[3].SetActive(false);
            PlayerInfo[0].GetComponent<RectTransform>().anchoredPosition = new Vector3(-200, 0, 0);
            PlayerInfo[0].transform.localScale = new Vector3(1f, 1f, 1);
            PlayerInfo[1].GetComponent<RectTransform>().anchoredPosition = new Vector3(200, 0, 0);
            PlayerInfo[1].transform.localScale = new Vector3(1f, 1f, 1);
            PlayerInfoImage[0].GetComponent<Image>().color = I;
            PlayerInfoImage[1].GetComponent<Image>().color = I;
        }
        else
        {
            PlayerInfo[0].SetActive(true);
            PlayerInfo[1].SetActive(true);
            PlayerInfo[2].SetActive(true);
            PlayerInfo[3].SetActive(true);
            PlayerInfo[0].GetComponent<RectTransform>().anchoredPosition = new Vector3(-230, 0, 0);
            PlayerInfo[1].GetComponent<RectTransform>().anchoredPosition = new Vector3(-80, 0, 0);
            PlayerInfo[2].GetComponent<RectTransform>().anchoredPosition = new Vector3(80, 0, 0);
            PlayerInfo[3].GetComponent<RectTransform>().anchoredPosition = new Vector3(230, 0, 0);
            PlayerInfo[0].transform.localScale = new Vector3(0.6f, 0.6f, 1);
            PlayerInfo[1].transform.localScale = new Vector3(0.6f, 0.6f, 1);
            PlayerInfo[2].transform.localScale = new Vector3(0.6f, 0.6f, 1);
            PlayerInfo[3].transform.localScale = new Vector3(0.6f, 0.6f, 1);
            PlayerInfoImage[0].GetComponent<Image>().color = P;
            PlayerInfoImage[1].GetComponent<Image>().color = P;
            PlayerInfoImage[2].GetComponent<Image>().color = W;
            PlayerInfoImage[3].GetComponent<Image>().color = W;
        }
    }

    /// <summary>
    /// A left click forces a roster refresh.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            PlayerStateUpdate();
        }
        if (_disconnected)
        {
            PlayerStateUpdate();
            _disconnected = false;
        }

    }


    private void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        PlayerStateUpdate();
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        PlayerStateUpdate();
    }

    void OnJoinedRoom()
    {
        PlayerStateUpdate();
    }

    /// <summary>
    /// Rebuilds the roster and every derived value from PhotonNetwork.playerList. It can be called
    /// any number of times; each call ends by rebroadcasting the win count.
    /// </summary>
    void PlayerStateUpdate()
    {
        // For example, mode 1 gives 1 * 2 + 2 = 4 players.
        int playernum = GameMode * 2 + 2;
        _player = PhotonNetwork.playerList;
        _plist.Clear();
        // Sorts by scanning IDs 1 to 100 and appending matches, so IDs 3, 1, 2 become 1, 2, 3; a
        // player with an ID above 100 is not listed.
        for(int i = 1; i <= 100; i++)
        {
            foreach (PhotonPlayer p in _player)
            {
                if(p.ID == i)
                {
                    _plist.Add(p);
                }
            }
        }

        // Unfilled slots show the placeholder text and hide their star.
        if (_plist.Count >= 1)
        {
            P1name.text = _plist[0].NickName;
            Star[0].enabled = true;
        }
        else
        {
            P1name.text = "対戦相手募集中";
            Star[0].enabled = false;
        }
        if (_plist.Count >= 2) 
        {
            P2name.text = _plist[1].NickName;
            Star[1].enabled = true;
        }
        else
        {
            P2name.text = "対戦相手募集中";
            Star[1].enabled = false;
        }
        if (_plist.Count >= 3) 
        {
            P3name.text = _plist[2].NickName;
            Star[2].enabled = true;
        }
        else
        {
            P3name.text = "対戦相手募集中";
            Star[2].enabled = false;
        }
        if (_plist.Count >= 4) 
        {
            P4name.text = _plist[3].NickName;
            Star[3].enabled = true;
        }
        else
        {
            P4name.text = "対戦相手募集中";
            Star[3].enabled = false;
        }

        // The start button appears only for the master client and only when the roster exactly
        // matches the mode's size, e.g. 4 players in mode 1.
        if (PhotonNetwork.player.IsMasterClient && _plist.Count == playernum)
        {
            StartButton.SetActive(true);
        }
        else
        {
            StartButton.SetActive(false);
        }

        // If the local player is not in the list, rain_pos keeps its previous value.
        for(int i=0; i < _plist.Count; i++)
        {
            if(_plist[i] == PhotonNetwork.player)
            {
                rain_pos = i;
            }
        }

        // In mode 0 the lower ID is team 0 and the higher is team 1. This is set only when exactly
        // two players are present; otherwise myteam keeps its prior value.
        if (GameMode == 0)
        {
            if (_plist.Count == 2)
            {
                if (_plist[0] == PhotonNetwork.player)
                {
                    myteam = 0;
                }

                if (_plist[1] == PhotonNetwork.player)
                {
                    myteam = 1;
                }
            }

            // Two-player spawn offsets: slot 0 gets +1.7 and slot 1 gets -1.7, so slot 1 spawns at
            // z 43.1 - 1.7 = 41.4.
            if (rain_pos == 0)
            {
                rain_z = 1.7f;
            }
            if (rain_pos == 1)
            {
                rain_z = -1.7f;
            }

        }

        // In mode 1, slots 0 and 1 form team 0 and slots 2 and 3 form team 1. This is assigned
        // only on a full roster.
        if (GameMode == 1)
        {
            if (_plist.Count == playernum)
            {
                if (_plist[0] == PhotonNetwork.player)
                {
                    myteam = 0;
                }

                if (_plist[1] == PhotonNetwork.player)
                {
                    myteam = 0;
                }

                if (_plist[2] == PhotonNetwork.player)
                {
                    myteam = 1;
                }

                if (_plist[3] == PhotonNetwork.player)
                {
                    myteam = 1;
                }
            }

            // Four-player spawn offsets 2, 1, -1 and -2 space the avatars one unit apart along z.
            if (rain_pos == 0)
            {
                rain_z = 2f;
            }
            if (rain_pos == 1)
            {
                rain_z = 1f;
            }
            if (rain_pos == 2)
            {
                rain_z = -1f;
            }
            if (rain_pos == 3)
            {
                rain_z = -2f;
            }
        }

        if (_disconnected)
        {
            Infotext.text = "通信が切断されました";
        }
        else
        {
            Infotext.text = string.Empty;
        }

        // Non-master clients see the waiting message once the roster is full.
        if(!PhotonNetwork.player.IsMasterClient && _plist.Count == playernum)
        {
            Infotext_2.text = "ゲームの開始を待っています";
        }
        else
        {
            Infotext_2.text = string.Empty;
        }

        // Sent to all clients, including this one, so every client refills its wincount array
        // after joins and leaves.
        myPV.RPC("SendWinCount", PhotonTargets.All,wincount_local,PhotonNetwork.player);
    }

    /// <summary>
    /// Stores the count at the sender's slot in this client's own roster. A sender not yet listed
    /// is ignored, but the stars are still resized.
    /// </summary>
    [PunRPC]
    void SendWinCount(int count,PhotonPlayer sender)
    {
        for (int i = 0; i < _plist.Count; i++)
        {
            if(_plist[i] == sender)
            {
                wincount[i] = count;
            }
        }
        wincount_update();
    }

    /// <summary>
    /// Each star strip is 64 wide per win, e.g. 3 wins gives 192 by 64. Every slot up to the mode's
    /// player count is resized, filled or not.
    /// </summary>
    public void wincount_update()
    {
        int playernum = GameMode * 2 + 2;
        for (int i = 0; i < playernum; i++)
        {
            Star[i].rectTransform.sizeDelta = new Vector2(64*wincount[i], 64);
        }
    }

    /// <summary>
    /// Loads Stage1 on this client through SceneManager.
    /// </summary>
    public void OnStartButtonPressed()
    {
        SoundManager_scr.PlaySE(1);
        SceneManager.LoadScene("Stage1");
    }
    /// <summary>
    /// Waits one second, network-instantiates the avatar at a base point shifted along z by rain_z,
    /// then refreshes the roster again one second later.
    /// </summary>
    IEnumerator createSDRain()
    {
        yield return new WaitForSeconds(1.0f);
        PhotonNetwork.Instantiate("SDrain_Matching", new Vector3(-7.62f, 0f, 43.1f + rain_z), Quaternion.Euler(0, 270, 0), 0);

        yield return new WaitForSeconds(1.0f);

        PlayerStateUpdate();
    }

    public static int returnmyteam()
    {
        return myteam;
    }

    /// <summary>
    /// Static, so in-game code can raise the flag without a reference to this component.
    /// </summary>
    public static void OnSomeoneDisconnectedInGame()
    {
        _disconnected = true;
    }

    public void OnReturnMatchingScene()
    {
        PlayerStateUpdate();
    }
    /// <summary>
    /// The outcome of leaving arrives through OnLeftRoom, which loads scene index 1.
    /// </summary>
    public void ReturnToLobby()
    {
        PhotonNetwork.LeaveRoom(true);
    }
    void OnLeftRoom()
    {
        PhotonNetwork.LoadLevel(1);
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {

    }
}
