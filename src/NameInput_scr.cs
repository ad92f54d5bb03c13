/*
 * Keeps the player's nickname. Start fills the attached InputField from a PlayerPrefs key, and
 * SetPlayerName sets the Photon player name and saves the value back.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameInput_scr : MonoBehaviour
{

    private static string pname_prefs = "DefaultName";
    // Start is called before the first frame update
    void Start()
    {
        InputField inputfield = GetComponent<InputField>();

        if(inputfield != null && PlayerPrefs.HasKey(pname_prefs))
        {
            inputfield.text = PlayerPrefs.GetString(pname_prefs);
        }
    }


    public void SetPlayerName(string value)
    {
        // The network name comes from the field's text, while the saved copy comes from the passed
        // value.
        PhotonNetwork.playerName = GetComponent<InputField>().text;
        PlayerPrefs.SetString(pname_prefs, value);
    }
}
