// Stand-in for the Photon PUN client and the Photon server, in process: rooms by name, players with IDs in
// join order (the lowest is the master), RPCs and callbacks. No other client runs here, so an RPC to All or
// AllViaServer runs at once on this client; the host adds and removes the other players (Room.Join, Leave).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum PhotonTargets { All, AllViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonStream { }

public class PhotonMessageInfo { }

public class PhotonPlayer
{
    public int ID = -1;
    public string NickName = "";
    internal Room room;
    public bool IsMasterClient => room != null && room.players.All(p => p.ID >= ID);
}

public class Room
{
    public static List<Room> rooms = new List<Room>();
    public string Name;
    public int MaxPlayers;
    public Hashtable CustomProperties = new Hashtable();
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    int lastID;

    // The server side: another player makes the room and joins it first.
    public Room(string name, int maxPlayers, int gameMode, string creator)
    {
        Name = name;
        MaxPlayers = maxPlayers;
        CustomProperties["GameMode"] = gameMode;
        CustomProperties["RoomCreator"] = creator;
        rooms.Add(this);
        Join(new PhotonPlayer { NickName = creator });
    }

    public int PlayerCount => players.Count;

    public PhotonPlayer Join(PhotonPlayer p)
    {
        p.ID = ++lastID;
        p.room = this;
        players.Add(p);
        if (PhotonNetwork.room == this && p != PhotonNetwork.player) Engine.Broadcast("OnPhotonPlayerConnected", p);
        return p;
    }

    public void Leave(PhotonPlayer p)
    {
        players.Remove(p);
        p.room = null;
        if (PhotonNetwork.room == this && p != PhotonNetwork.player) Engine.Broadcast("OnPhotonPlayerDisconnected", p);
    }
}

public static class PhotonNetwork
{
    public static PhotonPlayer player = new PhotonPlayer();
    public static Room room;

    public static string playerName { get => player.NickName; set => player.NickName = value; }
    public static PhotonPlayer[] playerList => room?.players.ToArray() ?? new PhotonPlayer[0];

    // Makes the prefab from Resources, owned by the local player.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.isMine = true;
        view.instantiationData = data;
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo());
        return go;
    }

    public static void Destroy(GameObject go) => UnityEngine.Object.Destroy(go);

    public static bool JoinRoom(string roomName)
    {
        room = Room.rooms.Find(r => r.Name == roomName);
        room.Join(player);
        Engine.Broadcast("OnJoinedRoom");
        return true;
    }

    // Leaving removes the player's networked objects, then OnLeftRoom.
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        room.Leave(player);
        room = null;
        foreach (GameObject go in Engine.objects.Where(g => g.GetComponent<PhotonView>()?.isMine == true).ToList()) UnityEngine.Object.Destroy(go);
        Engine.Broadcast("OnLeftRoom");
        return true;
    }

    public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);
}

public class PhotonView : Behaviour
{
    public bool isMine { get; internal set; }
    public object[] instantiationData { get; internal set; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
            if (b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.IsDefined(typeof(PunRPC), false) == true)
                Engine.Call(b, methodName, parameters);
    }
}

public class PhotonTransformView : Behaviour
{
    // Sends the motion to the other clients; none runs here.
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed) { }
}

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour { }
}
