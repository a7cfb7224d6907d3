/*
 * Passes the human player's run and stop commands to the CharacterController, which act only
 * during Gameplay and otherwise stop the runner. On an obstacle the player falls and every camera
 * is deactivated; three seconds later the runner returns to its path, the cameras resume, and
 * obstacle hits are ignored for three more seconds. Awake names the object from the skin index in
 * GameData_MINEDEX.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerInput : MonoBehaviour
{
    private CharacterController characterController;

    private bool invulnerability = false;

    private Coroutine returnToTrack;

    private SkinnedMeshRenderer meshRenderer;

    private void Awake()
    {
        characterController = GetComponent<CharacterController>();
        meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        gameObject.name = GetPlayerName();
    }

    string GetPlayerName()
    {
        string newName = "蓝精灵";

        // Indexes 0 to 4 each map to a fixed name; any other value keeps the default set above.
        switch (GameData_MINEDEX.skinSelectInRank)
        {
            //蓝精灵
            case 0:
                newName = "蓝精灵";
                break;
            //绿帽子
            case 1:
                newName = "绿帽子";
                break;
            //小紫人
            case 2:
                newName = "小紫人";
                break;
            //小红帽
            case 3:
                newName = "小红帽";
                break;
            //小黄人
            case 4:
                newName = "小黄人";
                break;
        }

        return newName;
    }

    public void Move(bool value)
    {
        if (GameManager.instance.gameState == GameManager.GameState.Gameplay)
        {
            if(value)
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
            Debug.Log("OnTriggerEnter3333");
            characterController.Fall();
            CameraController.instance.StopTracking();

            // A new fall cancels the pending revive, so only the latest fall's three-second timer
            // brings the player back.
            if (returnToTrack != null)
            {
                StopCoroutine(returnToTrack);
            }
            returnToTrack = StartCoroutine(ReturnToTrack());
        }
    }

    IEnumerator ReturnToTrack()
    {
        yield return new WaitForSeconds(3);
        StartCoroutine(InvulnerabilityEffect());

        characterController.Revive();
        CameraController.instance.StartTracking();
    }

    IEnumerator InvulnerabilityEffect()
    {
        invulnerability = true;
        yield return new WaitForSeconds(3);
        invulnerability = false;
    }
}
