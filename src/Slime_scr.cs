using UnityEngine;

/// <summary>
/// Slime ball: flies from the burner to the target in its instantiation data, then stands as a block.
/// </summary>
public class Slime_scr : MonoBehaviour
{
    public bool blockmode;
    public float speed;
    Vector3 target;

    void Start()
    {
        // instantiationData: 0 is the team, 1 the target.
        target = (Vector3)GetComponent<PhotonView>().instantiationData[1];
    }

    void Update()
    {
        if (blockmode)
        {
            return;
        }

        Vector3 rest = target - transform.position;
        float step = speed * Time.deltaTime;
        if (rest.sqrMagnitude <= step * step)
        {
            transform.position = target;
            blockmode = true;
        }
        else
        {
            transform.position += Vector3.Normalize(rest) * step;
        }
    }
}
