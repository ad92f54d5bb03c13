using UnityEngine;

/// <summary>
/// The colours chosen on the edit screen, kept in PlayerPrefs (0 when none is saved), and the texture
/// for each colour.
/// </summary>
public class Edit_scr : MonoBehaviour
{
    private static string charactercolor_prefs = "CharacterColor";
    private static string haircolor_prefs = "HairColor";

    public static int ReturnCharacterColor()
    {
        return PlayerPrefs.GetInt(charactercolor_prefs);
    }

    public static int ReturnHairColor()
    {
        return PlayerPrefs.GetInt(haircolor_prefs);
    }

    public static Texture ReturnCharacterTex(int color)
    {
        return Resources.Load<Texture>("CharacterTex" + color);
    }

    public static Texture ReturnHairTex(int color)
    {
        return Resources.Load<Texture>("HairTex" + color);
    }
}
