using UnityEngine;

/// <summary>
/// Saved game data; the selected skin is the one CharacterSkin gives the player.
/// </summary>
public static class GameData_MINEDEX
{
    public static int skinSelectInRank
    {
        get { return PlayerPrefs.GetInt("selectedSkin", 0); }
    }
}
