/*
 * Sends UI move input to the race player's PlayerInput or, in bonus levels, to the
 * BonusCharacterController, finding each on first use and caching it.
 */
using UnityEngine;

public class PlayerInputUI : MonoBehaviour
{
    PlayerInput playerInput;
    BonusCharacterController bonusController;

    public void Move(bool value)
    {
        if(GameManager.instance.levelType == GameManager.LevelType.Race)
        {
            if (playerInput == null)
            {
                playerInput = FindObjectOfType<PlayerInput>();
            }
            playerInput.Move(value);
        }
        else
        {
            if (bonusController == null)
            {
                bonusController = FindObjectOfType<BonusCharacterController>();
            }
            bonusController.Move(value);
        }
    }
}
