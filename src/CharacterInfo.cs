using UnityEngine;

/// <summary>
/// A runner skin, loaded by CharacterSkin from Resources/Skins.
/// </summary>
public class CharacterInfo : ScriptableObject
{
    public Material skinMaterial;
}
