/*
 * Gives a character its material from the CharacterInfo assets in the Resources Skins folder. Init
 * loads that list once, then applies a random entry or the one stored under the selectedSkin
 * preference. SetUp keeps the current skin when it is given null.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterSkin : MonoBehaviour
{
    [HideInInspector]
    public CharacterInfo skin;

    private SkinnedMeshRenderer skinnedMesh;
    private List<CharacterInfo> skinList = new List<CharacterInfo>();

    CharacterSkin character;

    public bool randomSkin = true;

    int selected;

    public void Init()
    {
        skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();

        if (skinList.Count < 1)
        {
            InitSkinList();
        }

        if (randomSkin)
        {
            RandomSkin();
        }
        else
        {
            // selected defaults to 0 and is not range-checked, so it must be lower than the number
            // of loaded skins.
            SetUp(skinList[selected]);
        }
    }

    private void InitSkinList()
    {
        character = FindObjectOfType<CharacterSkin>();

        Object[] loadedSkins = Resources.LoadAll("Skins");

        for (int i = 0; i < loadedSkins.Length; i++)
        {
            // Each loaded asset is cast to CharacterInfo, so an asset of another type in the
            // folder throws.
            skinList.Add((CharacterInfo)loadedSkins[i]);
        }

        selected = PlayerPrefs.GetInt("selectedSkin", 0);
    }

    public void SetUp(CharacterInfo newSkin)
    {
        if (newSkin != null)
            skin = newSkin;

        if (skin == null)
            return;

        if (skinnedMesh == null)
            skinnedMesh = GetComponentInChildren<SkinnedMeshRenderer>();

        skinnedMesh.material = skin.skinMaterial;
    }

    public void RandomSkin()
    {
        if (skinList.Count < 1)
        {
            InitSkinList();
        }

        int rnd = Random.Range(0, skinList.Count);
        SetUp(skinList[rnd]);
    }
}
