/*
 * Controls an in-stage fighter avatar; remote copies only execute the RPCs. The owning client
 * links the camera and cursor UI and broadcasts its team, name label and textures. Each frame the
 * owner runs side-scrolling movement with jumps, gravity and ceiling stops, two cooldown-gated
 * attacks and the reload rings. An attack locks movement and further attacks until its coroutine
 * releases them: left click fires a networked slime projectile and right click throws a flask. A
 * trigger hit during GameState 0 broadcasts an HP loss for the team, then opens a one-second
 * invincibility window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using UnityEngine.UI;

public class SDRain_contol_scr : MonoBehaviour
{
    Vector3 d = Vector3.zero;

    //photon
    public PhotonView myPV;
    public PhotonTransformView myPTV;

    //カメラ
    Camera maincam;

    //基本コンポーネント
    public Animator _animator;
    public CharacterController _controller;

    //基本パラメータ
    public float speed, jumpspeed, rotspeed, gravity;
    /// <summary>
    /// Set when rising into a block above the head; move_control zeroes vertical speed and clears
    /// it.
    /// </summary>
    bool isCollisionToCeil;

    //攻撃用オブジェクト
    public GameObject burner;
    public GameObject Hand;
    GameObject Frasco;
    public GameObject Frasco_prefab;
    public int team = -1;
    /// <summary>
    /// Read once when the component is created, from the team chosen on the matching screen; Start
    /// sends it to every copy through SetTeam.
    /// </summary>
    int myteam = MatchingManager_scr.returnmyteam();
    /// <summary>
    /// +1 for team 0 and -1 otherwise; horizontal input is multiplied by it, so left and right are
    /// mirrored between teams.
    /// </summary>
    float team_direction;
    /// <summary>
    /// True from a jump's start until the falling animation is sent, so Jump -2 goes out once per
    /// jump.
    /// </summary>
    bool jumpdown;

    /// <summary>
    /// Cursor position captured when a throw begins and sent with FrascoInst2.
    /// </summary>
    Vector3 cursortmp;

    //スライム噴射用オブジェクト
    public GameObject burner_end;
    Vector3 balldirection;

    //その他
    public GameObject PlayerUI;
    public GameObject Explode;
    public GameObject SlimePrefab;

    //フラグ
    bool MoveLock;
    /// <summary>
    /// MoveLock and AttackLock are set together when an attack starts and cleared by its coroutine.
    /// Deadflag blocks attacks once the team's HP is 0 or below, and invincible blocks repeat hits.
    /// </summary>
    bool AttackLock;
    bool invincible;
    bool Deadflag;

    //リロード時間
    float reload_slime;
    /// <summary>
    /// Cooldowns start at 1 on firing and count down to 0. Slime drains at 1 per second and ln2 at
    /// 0.2 per second, so the waits are one second versus five.
    /// </summary>
    float reload_ln2;
    Transform Cursor;
    Image ring_slime;
    Image ring_ln2;

    //GMコンポーネント
    GameObject GameManager;
    GameManager_scr gameManager_Scr;

    //装備
    int _characterTex;
    int _hairTex;
    public GameObject Character, Hair;

    private void Start()
    {

        // Camera, cursor, rings and the game manager are bound only on the owner; remote copies
        // never use them.
        if (myPV.isMine)
        {
            //カメラの設定
            maincam = Camera.main;
            maincam.GetComponent<Camera_scr>().player = this.gameObject;
            Cursor = GameObject.Find("Cursor").transform;
            ring_slime = GameObject.Find("Ring_slime").GetComponent<Image>();
            ring_ln2 = GameObject.Find("Ring_ln2").GetComponent<Image>();

            //チームの設定
            myPV.RPC("SetTeam", PhotonTargets.All, myteam);

            //team_direction
            if (team == 0)
            {
                team_direction = 1f;
            }
            else
            {
                team_direction = -1f;
            }

            //名前の設定
            myPV.RPC("SetPlayerUI", PhotonTargets.All, PhotonNetwork.player.NickName);

            GameManager = GameObject.Find("GameManager");
            gameManager_Scr = GameManager.GetComponent<GameManager_scr>();

            // Rings start empty, which ReloadControl treats as ready.
            ring_slime.fillAmount = 0f;
            ring_ln2.fillAmount = 0f;

            _characterTex = Edit_scr.ReturnCharacterColor();
            _hairTex = Edit_scr.ReturnHairColor();
            myPV.RPC("SetColors", PhotonTargets.All, _characterTex, _hairTex);
        }
    }

    [PunRPC]
    void SetTeam(int _myteam)
    {
        team = _myteam;
    }

    [PunRPC]
    void SetPlayerUI(string PlayerName)
    {
        GameObject _PlayerUI = Instantiate(PlayerUI, this.transform.position, this.transform.rotation);
        _PlayerUI.GetComponent<Player_UI_scr>().target = this.transform;
        _PlayerUI.GetComponent<Player_UI_scr>()._name = PlayerName;
    }

    [PunRPC]
    void SetColors(int Character_tex, int Hair_tex)
    {
        Character.GetComponent<SkinnedMeshRenderer>().materials[1].mainTexture = Edit_scr.ReturnCharacterTex(Character_tex);
        Hair.GetComponent<SkinnedMeshRenderer>().material.mainTexture = Edit_scr.ReturnHairTex(Hair_tex);
    }


    private void Update()
    {
        if (!myPV.isMine)
        {
            return;
        }

        if (!MoveLock)
        {
            move_control();
            rot_control();
        }

        gravity_control();

        // Attacks are read only when unlocked, not dead and while GameState is 0.
        if(!AttackLock && !Deadflag && gameManager_Scr.GameState == 0)
        {
            AttackControl();
            AttackControl2();
        }
        
        
        ReloadControl();

        // The accumulated velocity is applied once, after movement, gravity and attacks have all
        // adjusted d.
        _controller.Move(d * Time.deltaTime);
        myPTV.SetSynchronizedValues(_controller.velocity, 0);
    }

    //移動関数
    void move_control()
    {
        // The Jump integer 0 is sent to all clients every grounded frame.
        float x = Input.GetAxisRaw("Horizontal") * team_direction;

        if (_controller.isGrounded)
        {
            jumpdown = false;
            myPV.RPC("ChangeAnimInt", PhotonTargets.All, "Jump" ,0);

            // Holding y at -0.1 on the ground keeps isGrounded reporting true.
            d.y = -0.1f;
            d.x = x * speed;
            if (Input.GetButton("Jump"))
            {
                d.y = jumpspeed;
                myPV.RPC("ChangeAnimInt", PhotonTargets.All, "Jump", 2);
                jumpdown = true;
            }
        }
        else
        {
            d.x = x * speed;
            // Holding jump while still rising at 30% or more of jumpspeed cancels 70% of gravity,
            // so the net pull is 0.3 * gravity. With jumpspeed 10, the boost lasts while d.y >= 3.
            if (Input.GetButton("Jump") && d.y >= jumpspeed * 0.3f)
            {
                d.y += 0.7f * gravity * Time.deltaTime;
            }
            if (isCollisionToCeil)
            {
                d.y = 0f;
                isCollisionToCeil = false;
            }

            // The falling animation is sent once vertical speed drops below -0.1 after a jump.
            if (d.y < -0.1 && jumpdown)
            {
                myPV.RPC("ChangeAnimInt", PhotonTargets.All, "Jump", -2);
                jumpdown = false;
            }
        }

        if(x > 0.1 || x < -0.1)
        {
            _animator.SetFloat("Speed", 1f);
        }
        else
        {
            _animator.SetFloat("Speed", 0.0f);
        }
    }
    /// <summary>
    /// Grounded frames are left to move_control, which pins y to -0.1 or sets the jump speed.
    /// </summary>
    void gravity_control()
    {
        if (!_controller.isGrounded)
        {
            d.y -= gravity * Time.deltaTime;
        }
    }
    void rot_control()
    {
        Vector3 d_xz = d;
        d_xz.y = 0;

        if (d_xz.sqrMagnitude > 0.01)
        {
            // z is replaced by a fixed -0.05 * speed, so the avatar faces mostly along x with a
            // slight turn toward -z; with speed 5, x is ±5 and z is -0.25.
            d_xz.z = -0.05f * speed;
            float step = rotspeed * Time.deltaTime;
            Vector3 newDir = Vector3.Slerp(transform.forward, d_xz, step);
            transform.rotation = Quaternion.LookRotation(newDir);
        }
    }

    //左クリック攻撃
    void AttackControl()
    {
        // Fires only on the ground with the slime cooldown at 0. The avatar turns to the cursor at
        // its own height and stops dead.
        if (Input.GetButtonDown("Fire1") && _controller.isGrounded && reload_slime <= 0)
        {
            transform.LookAt(new Vector3(Cursor.position.x,transform.position.y,Cursor.position.z));
            AttackLock = true;
            MoveLock = true;
            d = Vector3.zero;
            _animator.SetFloat("Speed", 0);
            myPV.RPC("ChangeAnim", PhotonTargets.All, "Attack");
            balldirection = Cursor.position - burner_end.transform.position;
            myPV.RPC("ChangeAnimBurner",PhotonTargets.All, "burner_shot");
            StartCoroutine(_ballattack(0.3f, 0.7f));
        }
    }
    /// <summary>
    /// Waits time_ready for the animation, then network-spawns the projectile with team and the
    /// cursor position captured before the wait as instantiation data. It plays effects on all
    /// clients and starts the cooldown, then clears the locks after time_end; 0.3 plus 0.7 locks
    /// the player for one second.
    /// </summary>
    IEnumerator _ballattack(float time_ready, float time_end)
    {
        Vector3 Cursortemp = Cursor.position;
        yield return new WaitForSeconds(time_ready);

        GameObject Slime = PhotonNetwork.Instantiate("slime_2_e1", burner_end.transform.position, Quaternion.LookRotation(balldirection), 0, new object[]{ team, Cursortemp });
        myPV.RPC("SlimeInst",PhotonTargets.AllViaServer);
        reload_slime = 1f;
        yield return new WaitForSeconds(time_end);

        // Clears any vertical speed built up while locked before control returns.
        d.y = 0;
        AttackLock = false;
        MoveLock = false;
    }
    /// <summary>
    /// Sent AllViaServer, so every client, including the sender, plays the sound and explosion in
    /// the server's order.
    /// </summary>
    [PunRPC]
    void SlimeInst()
    {
        SoundManager_scr.PlaySE(0);
        Explode.GetComponent<Explode_scr>().PlayExplode();

    }

    //右クリック攻撃
    void AttackControl2()
    {
        if (Input.GetButtonDown("Fire2") && _controller.isGrounded && reload_ln2 <= 0)
        {
            transform.LookAt(new Vector3(Cursor.position.x, transform.position.y, Cursor.position.z));
            AttackLock = true;
            MoveLock = true;
            d = Vector3.zero;
            _animator.SetFloat("Speed", 0);
            myPV.RPC("ChangeAnim", PhotonTargets.All, "Throw1");
            StartCoroutine(_ln2attack(1.4f, 0.7f));
        }
    }
    /// <summary>
    /// The throw animations and flask creation run at once. After time_ready (1.4 s) the flask is
    /// released toward the cursor captured at the start, starting the five-second cooldown; the
    /// locks clear 0.7 s later, 2.1 s in all.
    /// </summary>
    IEnumerator _ln2attack(float time_ready, float time_end)
    {

        myPV.RPC("ChangeAnim", PhotonTargets.All, "Throw2");
        myPV.RPC("FrascoInst1",PhotonTargets.AllViaServer, Hand.transform.position, Hand.transform.rotation);

        cursortmp = Cursor.transform.position;

        yield return new WaitForSeconds(time_ready);
        myPV.RPC("FrascoInst2",PhotonTargets.AllViaServer, cursortmp);

        reload_ln2 = 1f;
       
        yield return new WaitForSeconds(time_end);
        d.y = 0;
        AttackLock = false;
        MoveLock = false;
    }
    /// <summary>
    /// Each client builds its own local flask, replacing any earlier one. It is parented to the
    /// hand, rotated 270 degrees about z and given this avatar's team.
    /// </summary>
    [PunRPC]
    void FrascoInst1(Vector3 Handpos, Quaternion Handrot)
    {
        SoundManager_scr.PlaySE(4);

        if (Frasco != null)
        {
            Destroy(Frasco);
        }
        Frasco = Instantiate(Frasco_prefab, Handpos, Handrot);
        Frasco.transform.parent = Hand.transform;
        Frasco.transform.rotation = Hand.transform.rotation * Quaternion.Euler(0, 0, 270);
        Frasco.GetComponent<Frasco_scr>().team = team;
    }
    /// <summary>
    /// Aims from the flask's inner frasco object toward the captured cursor and releases it; it
    /// needs FrascoInst1 to have created Frasco on this client first.
    /// </summary>
    [PunRPC]
    void FrascoInst2(Vector3 _cursortmp)
    {
        SoundManager_scr.PlaySE(6);

        Frasco.GetComponent<Frasco_scr>().direction = Vector3.Normalize(_cursortmp - Frasco.GetComponent<Frasco_scr>().frasco.transform.position);
        Frasco.GetComponent<Frasco_scr>().thrown();
    }

    //リロード処理
    void ReloadControl()
    {
        // The ring fills as the cooldown drains, since fillAmount is 1 - remaining: slime with
        // 0.25 left shows 0.75. Reaching 0 snaps the ring back to empty.
        if (reload_slime > 0)
        {
            reload_slime -= 1f * Time.deltaTime;
            ring_slime.fillAmount = 1f - reload_slime;
        }
        else
        {
            reload_slime = 0f;
            ring_slime.fillAmount = 0f;
        }

        if (reload_ln2 > 0)
        {
            reload_ln2 -= 0.2f * Time.deltaTime;
            ring_ln2.fillAmount = 1f - reload_ln2;
        }
        else
        {
            reload_ln2 = 0f;
            ring_ln2.fillAmount = 0f;
        }
    }

    /// <summary>
    /// A ceiling hit counts only while moving up and when the block's position is above the
    /// controller's height over the avatar's origin. Slime in block mode also counts, with its
    /// position lowered by 0.5 first.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit collision)
    {
        if (collision.gameObject.tag == "Block")
        {
            if (collision.gameObject.transform.position.y > this.gameObject.transform.position.y + _controller.height && d.y > 0)
            {
                isCollisionToCeil = true;
            }
        }
        if(collision.gameObject.tag == "Slime" && collision.gameObject.GetComponent<Slime_scr>().blockmode == true)
        {
            if(collision.gameObject.transform.position.y -0.5f> this.gameObject.transform.position.y + _controller.height && d.y > 0)
            {
                isCollisionToCeil = true;
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        // Only the owner reacts, during GameState 0 and outside invincibility. The hit is
        // broadcast, then Deadflag is set if this team's HP, read afterward, is 0 or below.
        if (other.gameObject.tag == "hitln2" && myPV.isMine && gameManager_Scr.GameState == 0 && !invincible)
        {
            myPV.RPC("HitLN2", PhotonTargets.All, team);
            if (team == 0 && GameManager_scr.Team1HP <= 0)
            {
                Deadflag = true;
            }
            if (team == 1 && GameManager_scr.Team2HP <= 0)
            {
                Deadflag = true;
            }
            
            StartCoroutine(invincible_method());
        }
    }

    /// <summary>
    /// Runs on every client, playing the hit sound and calling decreaseHP with this copy's team
    /// field.
    /// </summary>
    [PunRPC]
    void HitLN2(int _Team)
    {
        SoundManager_scr.PlaySE(9);
        GameManager_scr.decreaseHP(team);

    }

    /// <summary>
    /// Blocks further trigger hits for one second.
    /// </summary>
    IEnumerator invincible_method()
    {
        invincible = true;
        yield return new WaitForSeconds(1f);
        invincible = false;
        
    }

    /// <summary>
    /// When another player leaves, the owner network-destroys its own avatar.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherplayer)
    {
        if (myPV.isMine)
        {
            PhotonNetwork.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Only the owner's call removes the avatar network-wide; on remote copies it does nothing.
    /// </summary>
    public void destroy()
    {
        if (myPV.isMine)
        {
            PhotonNetwork.Destroy(this.gameObject);
        }

    }

    //アニメーションメソッド
    [PunRPC]
    void ChangeAnim(string trigger)
    {
        // Animation RPCs are broadcast so remote copies play the same triggers and integers as the
        // owner.
        _animator.SetTrigger(trigger);
    }
    [PunRPC]
    void ChangeAnimBurner(string trigger)
    {
        // Drives the separate burner animator for the slime shot.
        burner.GetComponent<Animator>().SetTrigger(trigger);
    }
    [PunRPC]
    void ChangeAnimInt(string integer,int value)
    {
        // Used for the Jump state: 0 on the ground, 2 on take-off and -2 when falling.
        _animator.SetInteger(integer,value);
    }

}
