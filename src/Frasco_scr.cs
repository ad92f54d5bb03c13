using UnityEngine;

/// <summary>
/// Liquid-nitrogen flask: held in the hand until thrown, then flies along direction and falls; where it
/// comes down it leaves the LN2 splash (tagged "hitln2") and is removed.
/// </summary>
public class Frasco_scr : MonoBehaviour
{
    public int team;
    public Vector3 direction;
    public GameObject frasco;
    public GameObject LN2;
    public float speed, gravity;
    Vector3 velocity;
    bool isThrown;

    public void thrown()
    {
        transform.SetParent(null);
        velocity = direction * speed;
        isThrown = true;
    }

    void Update()
    {
        if (!isThrown)
        {
            return;
        }

        velocity.y -= gravity * Time.deltaTime;
        transform.position += velocity * Time.deltaTime;

        // The ground is at y 0.
        if (frasco.transform.position.y <= 0f)
        {
            Vector3 pos = frasco.transform.position;
            pos.y = 0f;
            Instantiate(LN2, pos, Quaternion.identity);
            Destroy(this.gameObject);
        }
    }
}
