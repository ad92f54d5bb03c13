// What the game does, then the rules it rests on; through the scripts as the example joins them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// The constructor points the console here, so Played can count the sound lines the game
    /// writes. xUnit makes a new instance for each test, so each test starts with an empty log.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Matching sets this, and tests use it to add or remove players while a scene is loaded.
    /// </summary>
    Room room;

    /// <summary>
    /// Host.Setup and the three MatchingManager_scr statics are reset before every test, since
    /// statics outlive a test. The assembly attribute turns off parallel runs because these statics
    /// and Console.Out are shared by the whole process.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(log);
        Host.Setup();
        MatchingManager_scr.myteam = -1;
        MatchingManager_scr._disconnected = false;
        MatchingManager_scr.wincount_local = 0;
    }

    // Joins Alice's room, where the others are already, and stays until the avatar is out.
    MatchingManager_scr Matching(int gameMode, params string[] others)
    {
        // Capacity is gameMode * 2 + 2, so mode 0 gives a two-player room and mode 1 gives a
        // four-player room. Alice creates the room, so she is first in the player list.
        room = new Room("r", gameMode * 2 + 2, gameMode, "Alice");
        // The others join before Me, so they come ahead of Me in ID order.
        foreach (string n in others) room.Join(new PhotonPlayer { NickName = n });
        PhotonNetwork.playerName = "Me";
        PhotonNetwork.JoinRoom("r");
        SceneManager.LoadScene("Matching");
        Host.Run(1.1f);
        return Find<MatchingManager_scr>("MatchingManager");
    }

    // In a full two-player room as ID 2, so on team 1.
    GameObject Stage()
    {
        // Mode 0 with no others: Alice and Me fill the two-seat room.
        Matching(0);
        SceneManager.LoadScene("Stage1");
        Host.Run(0.1f);
        return GameObject.Find("SDRain(Clone)");
    }

    /// <summary>
    /// GameObject.Find returns null for an unknown name, so a missing object fails the test here
    /// with a NullReferenceException.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Played compares whole trimmed lines, so Played(1) never counts a "PlayOneShot SE10" line:
    /// "PlayOneShot SE10" is not equal to "PlayOneShot SE1".
    /// </summary>
    int Played(int se) => log.ToString().Split('\n').Count(l => l.Trim() == "PlayOneShot SE" + se);
    /// <summary>
    /// Slots are read in P1 to P4 order, the ID order the list tests expect.
    /// </summary>
    static string[] Names(MatchingManager_scr mm) => new[] { mm.P1name.text, mm.P2name.text, mm.P3name.text, mm.P4name.text };

    [Fact]
    public void NameIsRestoredAndTypedNameSaved()
    {
        PlayerPrefs.SetString("DefaultName", "Saved");
        // One 0.02 s frame is enough for scene 0 to put the saved name into the field before the
        // check.
        SceneManager.LoadScene(0);
        Host.Run(0.02f);
        var field = Find<InputField>("InputField");
        Assert.Equal("Saved", field.text);
        field.text = "Taro";
        field.GetComponent<NameInput_scr>().SetPlayerName("Taro");
        Assert.Equal("Taro", PhotonNetwork.playerName);
        Assert.Equal("Taro", PlayerPrefs.GetString("DefaultName"));
    }

    [Fact]
    public void RoomEntryShowsTheRoomAndJoinsIt()
    {
        // The room is created before the lobby loads, so the lobby lists it with Alice alone out
        // of 4.
        new Room("r", 4, 1, "Alice");
        // The win count is set to a non-zero value so the test can see that joining resets it to
        // 0.
        MatchingManager_scr.wincount_local = 3;
        SceneManager.LoadScene(1);
        var entry = Find<RoomElement_scr>("RoomElement");
        Assert.Equal("人数 : 1/4", entry.PlayerNumber.text);
        Assert.Equal("作成者 : Alice", entry.RoomCreator.text);
        entry.OnJoinRoomButton();
        Assert.Equal(1, Played(1));
        Assert.Equal("r", PhotonNetwork.room.Name);
        Assert.Equal(0, MatchingManager_scr.wincount_local);
    }

    [Theory]
    [InlineData(0, -200f, 200f, 1f, 0.2452f, 0f)]
    [InlineData(1, -230f, -80f, 0.6f, 0.5607f, 0.5607f)]
    public void MatchingLayoutFollowsGameMode(int gameMode, float x0, float x1, float scale, float red0, float blue3)
    {
        // Mode 0 puts two panels at x -200 and 200 at scale 1. Mode 1 shrinks them to 0.6 and
        // starts them at -230 and -80. The fourth panel is shown only in mode 1. Colours are
        // compared exactly.
        var mm = Matching(gameMode);
        Assert.Equal(x0, mm.PlayerInfo[0].GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(x1, mm.PlayerInfo[1].GetComponent<RectTransform>().anchoredPosition.x);
        Assert.Equal(scale, mm.PlayerInfo[1].transform.localScale.x);
        Assert.Equal(red0, mm.PlayerInfoImage[0].GetComponent<Image>().color.r);
        Assert.Equal(gameMode == 1, mm.PlayerInfo[3].activeSelf);
        Assert.Equal(blue3, mm.PlayerInfoImage[3].GetComponent<Image>().color.b);
    }

    [Fact]
    public void MatchingListFillsInIdOrderAndSplitsTeamsWhenFull()
    {
        var mm = Matching(1);
        // With two of four seats taken, the empty slots show the placeholder text and have no
        // star. The team stays -1 while the room is not full.
        Assert.Equal(new[] { "Alice", "Me", "対戦相手募集中", "対戦相手募集中" }, Names(mm));
        Assert.Equal(new[] { true, true, false, false }, mm.Star.Select(s => s.enabled));
        Assert.Equal(-1, MatchingManager_scr.myteam);
        Assert.Equal("", mm.Infotext_2.text);
        // Slot 1 of four stands at z offset 1.
        Assert.Equal(44.1f, GameObject.Find("SDrain_Matching(Clone)").transform.position.z, 3);
        // Filling the room is what assigns teams: Me, second by ID in a four-seat room, lands on
        // team 0.
        room.Join(new PhotonPlayer { NickName = "Bob" });
        room.Join(new PhotonPlayer { NickName = "Carol" });
        Assert.Equal(new[] { "Alice", "Me", "Bob", "Carol" }, Names(mm));
        Assert.Equal(0, MatchingManager_scr.myteam);
        // Me is not the master, so the start button stays hidden, and the waiting text is shown
        // instead.
        Assert.False(mm.StartButton.activeSelf);
        Assert.Equal("ゲームの開始を待っています", mm.Infotext_2.text);
    }

    [Fact]
    public void OnlyTheMasterOfAFullRoomCanStart()
    {
        var mm = Matching(0);
        // In a full two-seat room Me, as second by ID, is on team 1.
        Assert.Equal(1, MatchingManager_scr.myteam);
        Assert.False(mm.StartButton.activeSelf);
        // Once Alice leaves, Me moves to slot 1, but the button still waits for a full room.
        room.Leave(PhotonNetwork.playerList[0]);
        Assert.Equal(new[] { "Me", "対戦相手募集中" }, Names(mm).Take(2));
        Assert.False(mm.StartButton.activeSelf);
        room.Join(new PhotonPlayer { NickName = "Bob" });
        Assert.True(mm.StartButton.activeSelf);
        Assert.Equal("", mm.Infotext_2.text);
        // The team is worked out again when the room refills: Me is now first by ID and switches
        // from team 1 to team 0.
        Assert.Equal(0, MatchingManager_scr.myteam);
        // Start plays SE1 once, and Stage1 is active right after the call returns.
        mm.OnStartButtonPressed();
        Assert.Equal(1, Played(1));
        Assert.Equal("Stage1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WinCountWidensTheStar()
    {
        var mm = Matching(0);
        // After a click and one frame, star 1 is 128 wide for 2 wins, which is 64 per win as the
        // match-end test also checks. Star 0 stays at 0.
        MatchingManager_scr.wincount_local = 2;
        Input.Press("Mouse0");
        Host.Run(0.02f);
        Assert.Equal(0f, mm.Star[0].rectTransform.sizeDelta.x);
        Assert.Equal(128f, mm.Star[1].rectTransform.sizeDelta.x);
    }

    [Fact]
    public void LostPlayerInAMatchIsReportedInTheMatchingRoom()
    {
        GameObject me = Stage();
        // When Alice leaves mid-match, Me's character is gone at once. After 3.1 s the Matching
        // scene shows the disconnect text, and a click clears it.
        room.Leave(PhotonNetwork.playerList[0]);
        Assert.True(me == null);
        Host.Run(3.1f);
        var mm = Find<MatchingManager_scr>("MatchingManager");
        Assert.Equal("通信が切断されました", mm.Infotext.text);
        Input.Press("Mouse0");
        Host.Run(0.02f);
        Assert.Equal("", mm.Infotext.text);
    }

    [Fact]
    public void LeavingTheRoomReturnsToTheLobby()
    {
        // Leaving drops the room reference and removes the matching avatar. The lobby then lists
        // the room with only Alice, as 1/2.
        Matching(0).ReturnToLobby();
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        Assert.Null(PhotonNetwork.room);
        Assert.Null(GameObject.Find("SDrain_Matching(Clone)"));
        Assert.Equal("人数 : 1/2", Find<RoomElement_scr>("RoomElement").PlayerNumber.text);
    }

    [Fact]
    public void MatchingAvatarWalksShowsItselfAndGoesInStage1()
    {
        Matching(1);
        GameObject avatar = GameObject.Find("SDrain_Matching(Clone)");
        var skin = avatar.GetComponent<SDRain_MatchingConrol>().Character.GetComponent<SkinnedMeshRenderer>();
        // Material 1 carries CharacterTex0. Clearing it and then having Bob join shows the texture
        // is applied again when the player list changes.
        Assert.Same(Resources.Load<Texture>("CharacterTex0"), skin.materials[1].mainTexture);
        skin.materials[1].mainTexture = null;
        room.Join(new PhotonPlayer { NickName = "Bob" });
        Assert.Same(Resources.Load<Texture>("CharacterTex0"), skin.materials[1].mainTexture);

        // Starting at y 2 with Vertical at 1 for 0.5 s, x goes from -7.62 to -4.62, a 3-unit move
        // along +x, and y ends at 0. Speed reads 1 and the avatar faces +x.
        avatar.transform.position = new Vector3(-7.62f, 2f, 44.1f);
        Input.SetAxis("Vertical", 1f);
        Host.Run(0.5f);
        Assert.Equal(new Vector3(-4.62f, 0f, 44.1f).ToString(), avatar.transform.position.ToString());
        Assert.Equal(1f, avatar.GetComponent<Animator>().values["Speed"]);
        Assert.True(avatar.transform.forward.x > 0.9f);

        // The avatar is still there right after the load call and is gone one frame later.
        SceneManager.LoadScene("Stage1");
        Assert.False(avatar == null);
        Host.Run(0.02f);
        Assert.True(avatar == null);
    }

    [Fact]
    public void NameLabelFollowsItsCharacterOnScreenAndGoesWithIt()
    {
        Matching(0);
        GameObject avatar = GameObject.Find("SDrain_Matching(Clone)"), label = GameObject.Find("PlayerUI(Clone)");
        Assert.Same(GameObject.Find("Canvas").transform, label.transform.parent);
        Assert.Equal("Me", label.GetComponent<Text>().text);
        // The label sits at the screen point 1.8 units above the avatar, raised 10 pixels, under
        // Canvas. It is removed one frame after the avatar is destroyed.
        Vector3 screen = Camera.main.WorldToScreenPoint(avatar.transform.position + new Vector3(0f, 1.8f, 0f));
        Assert.Equal(screen.x, label.transform.position.x, 3);
        Assert.Equal(screen.y + 10f, label.transform.position.y, 3);
        UnityEngine.Object.Destroy(avatar);
        Host.Run(0.02f);
        Assert.True(label == null);
    }

    [Fact]
    public void CameraSitsOnItsTeamsSideAndFollowsAtHalfTheOffsets()
    {
        GameObject me = Stage();
        Transform cam = Camera.main.transform;
        // On team 1 the camera stands at z 52.83 facing -z. With the character moved to (10, 10,
        // 0), the camera's x becomes 5, half of 10, and its y becomes 8 while z stays at 52.83.
        Assert.Equal(52.83f, cam.position.z, 3);
        Assert.Equal(-1f, cam.forward.z, 3);
        me.transform.position = new Vector3(10f, 10f, 0f);
        Host.Run(0.02f);
        Assert.Equal(new Vector3(5f, 8f, 52.83f).ToString(), cam.position.ToString());
    }

    [Fact]
    public void GameManagerSpawnsTheCharacterOnItsTeamsSide()
    {
        GameObject me = Stage();
        var rain = me.GetComponent<SDRain_contol_scr>();
        // Team 1 spawns at x 15, each team starts with 5 HP, and the LN2 ring starts empty.
        Assert.Equal(1, rain.team);
        Assert.Equal(15f, me.transform.position.x);
        Assert.Equal(5, GameManager_scr.Team1HP);
        Assert.Same(me, Camera.main.GetComponent<Camera_scr>().player);
        Assert.Equal("Me", Find<Text>("PlayerUI(Clone)").text);
        Assert.Same(Resources.Load<Texture>("HairTex0"), rain.Hair.GetComponent<SkinnedMeshRenderer>().material.mainTexture);
        Assert.Equal(0f, Find<Image>("Ring_ln2").fillAmount);
    }

    [Fact]
    public void CharacterWalksByTeamDirectionAndJumps()
    {
        GameObject me = Stage();
        var anim = me.GetComponent<Animator>();
        // For team 1, positive Horizontal moves toward -x: over 0.5 s, x goes from 15 to 12.
        Input.SetAxis("Horizontal", 1f);
        Host.Run(0.5f);
        Input.SetAxis("Horizontal", 0f);
        Assert.Equal(12f, me.transform.position.x, 3);
        Assert.Equal(1f, anim.values["Speed"]);
        Input.SetButton("Jump", true);
        Host.Run(0.3f);
        float held = me.transform.position.y;
        // Jump reads 2 while the button is held, -2 after release while still above ground, and 0
        // once y is back at 0.
        Assert.Equal(2, anim.values["Jump"]);
        Input.SetButton("Jump", false);
        Host.Run(0.5f);
        Assert.Equal(-2, anim.values["Jump"]);
        Host.Run(1f);
        Assert.Equal(0f, me.transform.position.y);
        Assert.Equal(0, anim.values["Jump"]);
        // A tap rises less than a held jump.
        Input.SetButton("Jump", true);
        Host.Run(0.02f);
        Input.SetButton("Jump", false);
        Host.Run(0.28f);
        // A 0.02 s tap followed by 0.28 s reaches over 0.5 lower than 0.3 s of holding.
        Assert.True(held > me.transform.position.y + 0.5f);
    }

    [Theory]
    [InlineData("Block", 3f)]
    [InlineData("Slime", 3.5f)]
    public void ABlockOverheadStopsTheRise(string tag, float above)
    {
        GameObject me = Stage();
        Input.SetButton("Jump", true);
        Host.Run(0.1f);
        Vector3 top = me.transform.position + new Vector3(0f, above, 0f);
        // A Block is a plain tagged object 3 above the character. The slime is instantiated 3.5
        // above it with data {1, top}.
        GameObject block = tag == "Block" ? new GameObject("Block") { tag = tag } : PhotonNetwork.Instantiate("slime_2_e1", top, Quaternion.identity, 0, new object[] { 1, top });
        block.transform.position = top;
        Host.Run(0.02f);
        // The hit is sent by hand. The next two frames must show y going down, which means the
        // rise has stopped.
        me.SendMessage("OnControllerColliderHit", new ControllerColliderHit { gameObject = block });
        Host.Run(0.02f);
        float y = me.transform.position.y;
        Host.Run(0.02f);
        Assert.True(me.transform.position.y < y);
    }

    [Fact]
    public void SlimeShotLocksFliesToTheCursorBecomesABlockAndReloads()
    {
        GameObject me = Stage();
        // The cursor at x 7 is behind a team-1 character at x 15, so the shot turns it to face -x
        // even though Horizontal is held.
        GameObject.Find("Cursor").transform.position = new Vector3(7f, 2f, 0f);
        Input.Press("Fire1");
        Input.SetAxis("Horizontal", 1f);
        Host.Run(0.2f);
        Assert.Equal(-1f, me.transform.forward.x, 3);
        Assert.Equal(0, Played(0));
        // SE0 has not played at 0.2 s and has played once by 0.4 s, along with the Explode
        // particles.
        Host.Run(0.2f);
        Assert.Equal(1, Played(0));
        Assert.True(Find<ParticleSystem>("Explode").isPlaying);
        Host.Run(0.5f);
        // At 0.9 s the slime is in block mode at exactly the cursor point. The character is still
        // at x 15, so the shot held it in place. It moves again by 1.1 s.
        var slime = Find<Slime_scr>("slime_2_e1(Clone)");
        Assert.True(slime.blockmode);
        Assert.Equal("(7.00, 2.00, 0.00)", slime.transform.position.ToString());
        Assert.Equal(15f, me.transform.position.x);
        Assert.Equal(0.6f, Find<Image>("Ring_slime").fillAmount, 1);
        Host.Run(0.2f);
        Assert.True(me.transform.position.x < 15f);
        // A press at 1.1 s gives no new SE0 within 0.3 s. A press at 1.4 s gives one within 0.4 s.
        Input.Press("Fire1");
        Host.Run(0.3f);
        Assert.Equal(1, Played(0));
        Input.Press("Fire1");
        Host.Run(0.4f);
        Assert.Equal(2, Played(0));
    }

    [Fact]
    public void FlaskIsHeldThenThrownSplashesAndReloads()
    {
        GameObject me = Stage();
        GameObject.Find("Cursor").transform.position = new Vector3(9f, 0f, 0f);
        Input.Press("Fire2");
        // At 1.3 s the flask hangs from Hand and SE4 has played once, with no SE6 yet.
        Host.Run(1.3f);
        GameObject flask = GameObject.Find("Frasco(Clone)");
        Assert.Same(me.GetComponent<SDRain_contol_scr>().Hand.transform, flask.transform.parent);
        Assert.Equal((1, 0), (Played(4), Played(6)));
        // By 2.8 s SE6 has played once, the flask is gone, and an hitln2-tagged splash lies
        // between the cursor at x 9 and the character at x 15.
        Host.Run(1.5f);
        Assert.Equal(1, Played(6));
        Assert.True(flask == null);
        GameObject splash = GameObject.Find("LN2(Clone)");
        Assert.Equal("hitln2", splash.tag);
        Assert.InRange(splash.transform.position.x, 9f, 14f);
        Assert.Equal(0.28f, Find<Image>("Ring_ln2").fillAmount, 2);
        // A press at 2.8 s gives no new SE4 by 6.5 s. A press at 6.5 s gives one within 0.1 s.
        Input.Press("Fire2");
        Host.Run(3.7f);
        Assert.Equal(1, Played(4));
        Input.Press("Fire2");
        Host.Run(0.1f);
        Assert.Equal(2, Played(4));
    }

    [Fact]
    public void LN2HitTakesTeamHPThenInvincibleAndTheDeadStopAttacking()
    {
        GameObject me = Stage();
        var splash = new GameObject("LN2") { tag = "hitln2" }.AddComponent<Collider>();
        // Me is on team 1, and its hit lowers Team2HP from 5 to 4 and plays SE9. The second hit
        // sent straight after changes nothing.
        me.SendMessage("OnTriggerEnter", splash);
        me.SendMessage("OnTriggerEnter", splash);
        Assert.Equal((5, 4, 1), (GameManager_scr.Team1HP, GameManager_scr.Team2HP, Played(9)));
        // After 1.02 s hits count again, and Team2HP goes from 1 to 0. From then on Fire1 plays no
        // SE0.
        Host.Run(1.02f);
        GameManager_scr.Team2HP = 1;
        me.SendMessage("OnTriggerEnter", splash);
        Assert.Equal(0, GameManager_scr.Team2HP);
        Input.Press("Fire1");
        Host.Run(0.5f);
        Assert.Equal(0, Played(0));
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 0)]
    public void MatchEndsWhenATeamsHPIsGoneAndTheOtherTeamWins(int loser, int wins)
    {
        Stage();
        // Five decreaseHP calls empty one team's 5 HP. Me on team 1 wins when team 0 loses, so
        // wincount_local becomes 1 there and stays 0 otherwise.
        for (int i = 0; i < 5; i++) GameManager_scr.decreaseHP(loser);
        Host.Run(0.02f);
        Assert.Equal(1, Find<GameManager_scr>("GameManager").GameState);
        Assert.Equal(wins, MatchingManager_scr.wincount_local);
        Input.Press("Fire1");
        // GameState is 1 and Fire1 plays nothing. After 3.1 s the Matching scene shows star 1 at
        // 64 × wins.
        Host.Run(3.1f);
        Assert.Equal(0, Played(0));
        Assert.Equal(64f * wins, Find<MatchingManager_scr>("MatchingManager").Star[1].rectTransform.sizeDelta.x);
    }

    [Fact]
    public void CharacterIsRemovedByItsDestroy()
    {
        GameObject me = Stage();
        // Unlike the scene-load test, destroy removes the character without waiting for a frame.
        me.GetComponent<SDRain_contol_scr>().destroy();
        Assert.True(me == null);
    }
}
