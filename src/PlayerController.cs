/*
 * Turns keyboard, mouse and touch-area input into player moves and extra actions through per-frame
 * UniRx streams, each gated by the game's pause flag and the Player's own permission flags. A
 * mouse press is dropped if it lands on a UI Button; otherwise it is tested against the left and
 * right touch colliders. The Action button, its count label and its cooldown overlay are wired up
 * only when the Player has an extra action, and are hidden otherwise.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UniRx.Triggers;
using System;

[RequireComponent(typeof(Player))]
public class PlayerController : MonoBehaviour {
    Player player;
    KeyCode leftKey = KeyCode.LeftArrow;
    KeyCode rightKey = KeyCode.RightArrow;
    KeyCode actionKey = KeyCode.Space;
    Collider2D leftCol;
    Collider2D rightCol;
    Button actionButton;

    void Start ()
    {
        player = GetComponent<Player>();
        var btnArea = GameObject.Find("Canvas/TouchArea").transform;

        leftCol = btnArea.Find("Left").GetComponent<Collider2D>();
        rightCol = btnArea.Find("Right").GetComponent<Collider2D>();

        // キーボード操作ストリーム
        IObservable<Unit> moveLeftKeyStream = this.UpdateAsObservable()
                                                  .Where(_ => Input.GetKey(leftKey));
        IObservable<Unit> moveRightKeyStream = this.UpdateAsObservable()
                                                   .Where(_ => Input.GetKey(rightKey));
        // GetKeyDown fires only on the frame the key goes down, so holding Space gives one action,
        // while the move keys use GetKey and move on every held frame.
        IObservable<Unit> actionKeyStream = this.UpdateAsObservable()
                                                .Where(_ => Input.GetKeyDown(actionKey));

        // マウス操作ストリーム
        IObservable<Vector3> mouseDownPosStream = this.UpdateAsObservable()
                                                      .Where(_ => Input.GetMouseButton(0))
                                                      .Select(_ => Input.mousePosition)
                                                      .Where(pos => {
            // Raycasts all UI under the pointer and drops the press if any hit object has a
            // Button, so pressing the Action button does not also count as a move.
            var pointerData = new PointerEventData(EventSystem.current)
            {
                position = pos,
            };
            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerData, results);
            foreach (var result in results) {
                if (result.gameObject.GetComponent<Button>() != null) {
                    return false;
                }
            }
            return true;
        }).Publish().RefCount();

        // Publish().RefCount() lets this and the right-hand stream share one upstream
        // subscription, so the raycast runs once per frame rather than once per subscriber.
        IObservable<Unit> moveLeftButtonStream = mouseDownPosStream.Where(pos => leftCol.OverlapPoint(pos))
                                                                   .AsUnitObservable();
        IObservable<Unit> moveRightButtonStream = mouseDownPosStream.Where(pos => rightCol.OverlapPoint(pos))
                                                    .AsUnitObservable();

        // Merged key and touch input can both fire in one frame, in which case MoveLeft is called
        // twice.
        moveLeftKeyStream.Merge(moveLeftButtonStream)
                         .Where(_ => !GameManager.instance.isPaused && player.canMove)
                         .Subscribe(_ => player.MoveLeft());
        moveRightKeyStream.Merge(moveRightButtonStream)
                          .Where(_ => !GameManager.instance.isPaused && player.canMove)
                          .Subscribe(_ => player.MoveRight());

        actionButton = btnArea.Find("Action").GetComponent<Button>();

        btnArea.Find("Action/Player").GetComponent<Image>().sprite = Player.GetIconSprite(SaveData.currentPlayerId);
        var actionCountText = btnArea.Find("Action/Count").GetComponent<Text>();
        player.ExtraActionCountStream.SubscribeToText(actionCountText);

        var actionOverlay = btnArea.Find("ActionOverlay").GetComponent<Image>();
        actionOverlay.enabled = false;
        actionOverlay.fillAmount = 0;

        btnArea.Find("Action").gameObject.SetActive(player.HasExtraAction());
        actionOverlay.gameObject.SetActive(player.HasExtraAction());
        if (player.HasExtraAction())
        {
            var actionButtonStream = actionButton.OnClickAsObservable();
            actionKeyStream.Merge(actionButtonStream)
                           .Where(_ => !GameManager.instance.isPaused && player.canExtraAction)
                           .Subscribe(_ => player.ExtraAction());
            // The overlay shows the remaining cooldown: x = 0.25 fills 0.75 of it, and at exactly
            // 1.0 it is hidden.
            player.extraActionCooldownStream.Subscribe(x => {
                actionOverlay.enabled = x != 1.0f;
                actionOverlay.fillAmount = 1.0f - x;
            });
        }
    }
}
