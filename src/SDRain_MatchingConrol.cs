/*
 * Controls an avatar in the matching scene. The owning client reads its chosen textures in Start
 * and broadcasts its name label and colours to all clients. It repeats this whenever a player
 * connects, so late joiners also receive them. Only the owner reads input: the avatar moves on the
 * ground plane under gravity and turns toward its motion. The owner feeds its velocity to the
 * transform view and network-destroys the avatar once the active scene is Stage1.
 */
using UnityEngine;
using Photon;
using UnityEngine.SceneManagement;

public class SDRain_MatchingConrol : MonoBehaviour
{
    /// <summary>
    /// Per-frame velocity: horizontal input drives -z, vertical input drives x, and y carries
    /// gravity.
    /// </summary>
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
    public float speed, rotspeed, gravity;

    //その他
    public GameObject PlayerUI;
    GameObject _PlayerUI;

    //装備
    int _characterTex;
    int _hairTex;
    public GameObject Character, Hair;

    private void Start()
    {

        if (myPV.isMine)
        {
            //カメラの設定
            maincam = Camera.main;


            _characterTex = Edit_scr.ReturnCharacterColor();
            _hairTex = Edit_scr.ReturnHairColor();

            SendInfo();
        }
    }

    /// <summary>
    /// The null check means repeated SendInfo broadcasts create only one label per avatar on each
    /// client.
    /// </summary>
    [PunRPC]
    void SetPlayerUI(string PlayerName)
    {
        if(_PlayerUI == null)
        {
            _PlayerUI = Instantiate(PlayerUI, this.transform.position, Quaternion.identity);
            _PlayerUI.GetComponent<Player_UI_scr>().target = this.transform;
            _PlayerUI.GetComponent<Player_UI_scr>()._name = PlayerName;
        }
    }

    [PunRPC]
    void SetColors(int Character_tex, int Hair_tex)
    {
        Character.GetComponent<SkinnedMeshRenderer>().materials[1].mainTexture = Edit_scr.ReturnCharacterTex(Character_tex);
        Hair.GetComponent<SkinnedMeshRenderer>().material.mainTexture = Edit_scr.ReturnHairTex(Hair_tex);
    }
    private void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (myPV.isMine)
        {
            SendInfo();
        }

    }

    public void SendInfo()
    {
        // Runs on every copy before the ownership check, keeping the avatar across scene loads
        // until Update removes it in Stage1.
        DontDestroyOnLoad(this);
        if (!myPV.isMine)
        {
            return;
        }
        myPV.RPC("SetPlayerUI", PhotonTargets.All, PhotonNetwork.player.NickName);
        myPV.RPC("SetColors", PhotonTargets.All, _characterTex, _hairTex);
    }

    private void Update()
    {
        if (!myPV.isMine)
        {
            return;
        }

        float x = Input.GetAxisRaw("Horizontal");
        float z = Input.GetAxisRaw("Vertical");
        d.z = -x * speed;
        d.x = z * speed;

        // A dead zone of 0.1 on either axis switches the animator between walk and idle.
        if(x > 0.1 || x < -0.1 || z > 0.1 || z < -0.1)
        {
            _animator.SetFloat("Speed", 1f);
        }
        else
        {
            _animator.SetFloat("Speed", 0f);
        }


        rot_control();
        gravity_control();

        _controller.Move(d * Time.deltaTime);
        myPTV.SetSynchronizedValues(_controller.velocity, 0);

        if(SceneManager.GetActiveScene().name == "Stage1")
        {
            PhotonNetwork.Destroy(this.gameObject);
        }
    }

    void rot_control()
    {
        Vector3 d_xz = d;
        d_xz.y = 0;

        // Skipped below a horizontal speed of 0.1, so LookRotation never gets a near-zero
        // direction; otherwise the avatar turns by rotspeed * deltaTime of the way each frame.
        if (d_xz.sqrMagnitude > 0.01)
        {
            float step = rotspeed * Time.deltaTime;
            Vector3 newDir = Vector3.Slerp(transform.forward, d_xz, step);
            transform.rotation = Quaternion.LookRotation(newDir);
        }
    }

    void gravity_control()
    {
        if (!_controller.isGrounded)
        {
            d.y -= gravity * Time.deltaTime;
        }
        else
        {
            // On the ground y is held at -0.1, so the controller keeps pressing into the floor.
            d.y = -0.1f;
        }
    }

    /// <summary>
    /// Runs on each client when the network copy appears, so every copy calls DontDestroyOnLoad;
    /// only the owner gets past the check to send the RPCs.
    /// </summary>
    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        SendInfo();
    }
}
