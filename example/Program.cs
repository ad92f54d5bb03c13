// The start: does the host's part that Unity would (scenes, prefabs, input, the other players), then
// plays once as a user would and prints what the screens show.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    // The scenes in build order, the prefabs and blank textures in Resources, and a SoundManager.
    public static void Setup()
    {
        Engine.Reset();
        SceneManager.AddScene("Title", () =>
        {
            GameObject field = Child("InputField", new GameObject("Canvas"));
            field.AddComponent<InputField>();
            field.AddComponent<NameInput_scr>();
        });
        SceneManager.AddScene("Lobby", () =>
        {
            // The room list: one entry per room on the server.
            GameObject canvas = new GameObject("Canvas");
            foreach (Room r in Room.rooms)
            {
                var entry = Child("RoomElement", canvas).AddComponent<RoomElement_scr>();
                entry.PlayerNumber = UI<Text>("PlayerNumber", entry.gameObject);
                entry.RoomCreator = UI<Text>("RoomCreator", entry.gameObject);
                entry.SetRoomInfo(r.Name, r.PlayerCount, r.MaxPlayers, (string)r.CustomProperties["RoomCreator"]);
            }
        });
        SceneManager.AddScene("Matching", () =>
        {
            MainCamera(new Vector3(-20f, 3f, 43.1f), 90);
            GameObject canvas = new GameObject("Canvas");
            GameObject go = new GameObject("MatchingManager");
            var mm = go.AddComponent<MatchingManager_scr>();
            mm.myPV = go.AddComponent<PhotonView>();
            mm.PlayerID = UI<Text>("PlayerID", canvas);
            mm.Infotext = UI<Text>("Infotext", canvas);
            mm.Infotext_2 = UI<Text>("Infotext_2", canvas);
            mm.StartButton = UI<Image>("StartButton", canvas).gameObject;
            mm.PlayerInfo = new GameObject[4];
            mm.PlayerInfoImage = new GameObject[4];
            mm.Star = new Image[4];
            var names = new Text[4];
            for (int i = 0; i < 4; i++)
            {
                mm.PlayerInfo[i] = UI<RectTransform>("PlayerInfo" + i, canvas).gameObject;
                mm.PlayerInfoImage[i] = UI<Image>("PlayerInfoImage" + i, mm.PlayerInfo[i]).gameObject;
                mm.Star[i] = UI<Image>("Star" + i, mm.PlayerInfo[i]);
                names[i] = UI<Text>("P" + (i + 1) + "name", mm.PlayerInfo[i]);
            }
            (mm.P1name, mm.P2name, mm.P3name, mm.P4name) = (names[0], names[1], names[2], names[3]);
        });
        SceneManager.AddScene("Stage1", () =>
        {
            MainCamera(new Vector3(0f, 6f, 0f), 0).AddComponent<Camera_scr>();
            GameObject canvas = new GameObject("Canvas");
            new GameObject("Cursor");
            UI<Image>("Ring_slime", canvas);
            UI<Image>("Ring_ln2", canvas);
            new GameObject("GameManager").AddComponent<GameManager_scr>();
        });

        GameObject label = new GameObject("PlayerUI");
        label.AddComponent<Player_UI_scr>().PlayerNameText = label.AddComponent<Text>();
        Resources.Add("PlayerUI", label);

        GameObject avatar = new GameObject("SDrain_Matching");
        Body(avatar, avatar.AddComponent<SDRain_MatchingConrol>(), label);
        Resources.Add("SDrain_Matching", avatar);

        GameObject slime = new GameObject("slime_2_e1") { tag = "Slime" };
        slime.AddComponent<PhotonView>();
        slime.AddComponent<Slime_scr>().speed = 20f;
        Resources.Add("slime_2_e1", slime);

        GameObject ln2 = new GameObject("LN2") { tag = "hitln2" };
        ln2.AddComponent<Collider>();
        Resources.Add("LN2", ln2);
        GameObject flask = new GameObject("Frasco");
        var f = flask.AddComponent<Frasco_scr>();
        (f.frasco, f.LN2, f.speed, f.gravity) = (Child("frasco", flask), ln2, 12f, 9.8f);
        Resources.Add("Frasco", flask);

        GameObject rain = new GameObject("SDRain");
        var c = rain.AddComponent<SDRain_contol_scr>();
        Body(rain, c, label);
        c.jumpspeed = 10f;
        c.burner = Child("burner", rain, new Vector3(0.4f, 1f, 0.5f));
        c.burner.AddComponent<Animator>();
        c.burner_end = Child("burner_end", c.burner, new Vector3(0.4f, 1f, 1.5f));
        c.Explode = Child("Explode", c.burner_end, new Vector3(0.4f, 1f, 1.5f));
        c.Explode.AddComponent<ParticleSystem>();
        c.Explode.AddComponent<Explode_scr>();
        c.Hand = Child("Hand", rain, new Vector3(-0.4f, 1.2f, 0.3f));
        (c.SlimePrefab, c.Frasco_prefab) = (slime, flask);
        Resources.Add("SDRain", rain);

        // Blank placeholder art for colour 0.
        Resources.Add("CharacterTex0", new Texture { name = "CharacterTex0" });
        Resources.Add("HairTex0", new Texture { name = "HairTex0" });

        GameObject sound = new GameObject("SoundManager");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundManager_scr>().SE = Enumerable.Range(0, 10).Select(i => new AudioClip { name = "SE" + i }).ToArray();
        Run(0.02f);
    }

    // Frames of 20 ms.
    public static void Run(float seconds)
    {
        for (int i = 0; i < (int)Math.Round(seconds / 0.02f); i++) Engine.Frame(0.02f);
    }

    // What both characters share, as their inspectors wire it.
    static void Body(GameObject go, dynamic s, GameObject label)
    {
        s.myPV = go.AddComponent<PhotonView>();
        s.myPTV = go.AddComponent<PhotonTransformView>();
        s._animator = go.AddComponent<Animator>();
        s._controller = go.AddComponent<CharacterController>();
        (s.speed, s.rotspeed, s.gravity, s.PlayerUI) = (6f, 10f, 30f, label);
        GameObject body = Child("Character", go), hair = Child("Hair", go);
        body.AddComponent<SkinnedMeshRenderer>();
        hair.AddComponent<SkinnedMeshRenderer>();
        (s.Character, s.Hair) = (body, hair);
    }

    static GameObject MainCamera(Vector3 position, float yaw)
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.transform.position = position;
        cam.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return cam;
    }

    static GameObject Child(string name, GameObject parent, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.position = position;
        return go;
    }

    static T UI<T>(string name, GameObject parent) where T : Component, new()
    {
        GameObject go = Child(name, parent);
        go.AddComponent<RectTransform>();
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static void Show(string screen) => Console.WriteLine(screen);

    static void ShowMatching(MatchingManager_scr mm) =>
        Show($"[Matching] {mm.PlayerID.text}: {mm.P1name.text} / {mm.P2name.text}, star widths {mm.Star[0].rectTransform.sizeDelta.x} / {mm.Star[1].rectTransform.sizeDelta.x}, start button {(mm.StartButton.activeSelf ? "shown" : "hidden")}, info \"{mm.Infotext.text}{mm.Infotext_2.text}\"");

    static void Main()
    {
        Setup();
        SceneManager.LoadScene(0);
        Run(0.1f);
        var field = GameObject.Find("InputField").GetComponent<InputField>();
        Show($"[Title] name field \"{field.text}\"");
        field.text = "Taro";
        field.GetComponent<NameInput_scr>().SetPlayerName(field.text);
        Show($"[Title] typed Taro: network name {PhotonNetwork.playerName}");

        new Room("room1", 2, 0, "Alice");
        SceneManager.LoadScene(1);
        Run(0.1f);
        var entry = GameObject.Find("RoomElement").GetComponent<RoomElement_scr>();
        Show($"[Lobby] {entry.PlayerNumber.text}, {entry.RoomCreator.text}: join");
        entry.OnJoinRoomButton();
        // Joined, the lobby goes on to the matching room.
        SceneManager.LoadScene("Matching");
        Run(2.2f);
        ShowMatching(GameObject.Find("MatchingManager").GetComponent<MatchingManager_scr>());
        GameObject avatar = GameObject.Find("SDrain_Matching(Clone)");
        Show($"[Matching] avatar at {avatar.transform.position}, label \"{GameObject.Find("PlayerUI(Clone)").GetComponent<Text>().text}\"");
        Input.SetAxis("Vertical", 1f);
        Run(0.5f);
        Input.SetAxis("Vertical", 0f);
        Show($"[Matching] walked to {avatar.transform.position}");

        Show("[Matching] Alice, the master, starts the match");
        SceneManager.LoadScene("Stage1");
        Run(0.1f);
        GameObject me = GameObject.Find("SDRain(Clone)");
        Show($"[Stage1] team {me.GetComponent<SDRain_contol_scr>().team} at {me.transform.position}, camera at {Camera.main.transform.position}, HP {GameManager_scr.Team1HP} : {GameManager_scr.Team2HP}");
        Input.SetAxis("Horizontal", 1f);
        Run(0.5f);
        Input.SetAxis("Horizontal", 0f);
        Show($"[Stage1] walked right to {me.transform.position}, camera at {Camera.main.transform.position}");
        Input.SetButton("Jump", true);
        Run(0.3f);
        Input.SetButton("Jump", false);
        Show($"[Stage1] jumping, at height {me.transform.position.y:F2}");
        Run(1f);
        Show($"[Stage1] landed at {me.transform.position}");

        Transform cursor = GameObject.Find("Cursor").transform;
        cursor.position = me.transform.position + new Vector3(-8f, 2f, 0f);
        Input.Press("Fire1");
        Run(1.2f);
        Slime_scr slime = GameObject.Find("slime_2_e1(Clone)").GetComponent<Slime_scr>();
        Show($"[Stage1] slime at {slime.transform.position}, block {slime.blockmode}, slime ring {GameObject.Find("Ring_slime").GetComponent<Image>().fillAmount:F2}");
        cursor.position = me.transform.position + new Vector3(-6f, 0f, 0f);
        Input.Press("Fire2");
        Run(0.5f);
        Show($"[Stage1] flask in hand at {GameObject.Find("Frasco(Clone)").transform.position}");
        Run(2.5f);
        GameObject splash = GameObject.Find("LN2(Clone)");
        Show($"[Stage1] LN2 splash at {splash.transform.position}, ln2 ring {GameObject.Find("Ring_ln2").GetComponent<Image>().fillAmount:F2}");
        // No physics here: the host tells the character that the splash touched it.
        me.SendMessage("OnTriggerEnter", splash.GetComponent<Collider>());
        Show($"[Stage1] hit by LN2: HP {GameManager_scr.Team1HP} : {GameManager_scr.Team2HP}");

        // Alice is hit on her side until her team's HP is gone; her HitLN2 RPCs arrive here.
        while (GameManager_scr.Team1HP > 0) GameManager_scr.decreaseHP(0);
        Run(0.1f);
        Show($"[Stage1] HP {GameManager_scr.Team1HP} : {GameManager_scr.Team2HP}, game state {GameObject.Find("GameManager").GetComponent<GameManager_scr>().GameState}, wins {MatchingManager_scr.wincount_local}");
        Run(3f);
        Run(2.2f);
        var mm = GameObject.Find("MatchingManager").GetComponent<MatchingManager_scr>();
        ShowMatching(mm);
        mm.ReturnToLobby();
        Run(0.1f);
        entry = GameObject.Find("RoomElement").GetComponent<RoomElement_scr>();
        Show($"[{SceneManager.GetActiveScene().name}] {entry.PlayerNumber.text}, {entry.RoomCreator.text}");
    }
}
