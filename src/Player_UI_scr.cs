/*
 * Floating name label that moves itself under the scene's Canvas and shows the name set by its
 * spawner. It tracks its target on screen and destroys itself once the target is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class Player_UI_scr : MonoBehaviour
{
    public Text PlayerNameText;
    public string _name;
    public Transform target;
    Vector3 offset = new Vector3(0f, 10f, 0f);
    Vector3 targetheight = new Vector3(0f, 1.8f, 0f);

    // Start is called before the first frame update
    void Start()
    {
        transform.SetParent(GameObject.Find("Canvas").transform);
        PlayerNameText.text = _name;
    }

    // Update is called once per frame
    void Update()
    {
        if (target == null)
        {
            Destroy(this.gameObject);
        }
    }

    void LateUpdate()
    {
        if(target != null)
        {
            // Projects a point 1.8 units above the target and lifts the label 10 pixels.
            transform.position = Camera.main.WorldToScreenPoint(target.position+targetheight) + offset;
        }
    }

}
