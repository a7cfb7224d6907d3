/*
 * Spawns the bonus crowd in Awake and exposes it through a static instance. Each of the characters
 * prefabs is parented here, added to the Cinemachine target group with weight 1 and radius 4, and
 * offset along the path by its spawn point. Move passes one command to every remaining character.
 */
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class BonusCharacterController : MonoBehaviour
{
    public static BonusCharacterController instance;
    public CinemachineTargetGroup targetGroup;

    public int characters = 20;
    public List<BonusCharacter> bonusCharacters = new List<BonusCharacter>();

    [SerializeField]
    private GameObject bonusCharacterPrefab;
    [SerializeField]
    private Transform[] spawnPoints;

    private void Awake()
    {
        instance = this;
        targetGroup = FindObjectOfType<CinemachineTargetGroup>();
        SpawnCharacters();
    }

    private void SpawnCharacters()
    {
        for(int i = 0; i < characters; i++)
        {
            GameObject obj = Instantiate(bonusCharacterPrefab, transform);
            bonusCharacters.Add(obj.GetComponent<BonusCharacter>());
            targetGroup.AddMember(obj.transform, 1, 4);
            // spawnPoints needs at least as many entries as characters, or spawnPoints[i] throws.
            obj.GetComponent<CharacterController>().offset = spawnPoints[i].localPosition;
        }
    }

    public void Move(bool value)
    {
        foreach(BonusCharacter bc in bonusCharacters)
        {
            bc.Move(value);
        }
    }

    public void ChangeCameraTarget()
    {
        if(bonusCharacters.Count <= 0)
        {
            GameManager.instance.StartGameOver();
            return;
        }

        // Targets the middle survivor; with 5 left, 5/2 gives index 2.
        CameraController.instance.SetTarget(bonusCharacters[bonusCharacters.Count/2].transform);
    }
}
