/*
 * One member of a bonus level's crowd. It passes run and stop commands to its CharacterController,
 * allowing movement only during Gameplay. When it touches an obstacle it falls and is removed from
 * the BonusCharacterController list and from the camera target group, and the game over starts
 * once that list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusCharacter : MonoBehaviour
{
    private CharacterController characterController;

    private bool invulnerability = false;

    private SkinnedMeshRenderer meshRenderer;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
    }

    public void Move(bool value)
    {
        // Outside Gameplay every command becomes Stop, so input before the start or after game
        // over holds the runner still.
        if (GameManager.instance.gameState == GameManager.GameState.Gameplay)
        {
            if (value)
            {
                characterController.Move();
            }
            else
            {
                characterController.Stop();
            }
        }
        else
        {
            characterController.Stop();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Obstacle" && !invulnerability)
        {
            Debug.Log("OnTriggerEnter222");
            characterController.Fall();
            BonusCharacterController.instance.bonusCharacters.Remove(this);
            BonusCharacterController.instance.targetGroup.RemoveMember(transform);

            if(BonusCharacterController.instance.bonusCharacters.Count <= 0)
            {
                GameManager.instance.StartGameOver();
            }
        }
    }
}
