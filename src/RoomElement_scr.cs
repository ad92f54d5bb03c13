/*
 * One lobby room entry. SetRoomInfo stores the room name and fills the count and creator labels;
 * the join button plays a sound, joins that room by name and resets the local win count.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomElement_scr : MonoBehaviour
{
    public Text PlayerNumber;
    public Text RoomCreator;
    string roomname;

    public void SetRoomInfo(string _roomname,int _playernumber, int _playernumbermax,string _roomcreator)
    {
        roomname = _roomname;
        PlayerNumber.text = "人数 : " + _playernumber +"/"+ _playernumbermax;
        RoomCreator.text = "作成者 : " + _roomcreator;
        Debug.Log(_roomcreator);
    }

    public void OnJoinRoomButton()
    {
        SoundManager_scr.PlaySE(1);
        PhotonNetwork.JoinRoom(roomname);
        MatchingManager_scr.wincount_local = 0;
    }
}
