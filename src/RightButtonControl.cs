/*
 * A touch area that sets the player's horizontal axis to +1 when a pointer enters and back to 0
 * when the pointer is lifted or leaves. Two entries within 0.3 s of each other also press the roll
 * button. It mirrors LeftButtonControl, and each of the two resets the other's timestamp so that
 * switching sides is never read as a double tap.
 */
using UnityEngine;
using ZendaRa.StrategyGameKit;
using UnityEngine.EventSystems;
public class RightButtonControl :BaseInput, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
    bool isDown = false;
    float delay = 0.1f;
    float lastIsDownTime = 0;

    PlayerInput pi;
    public float pushTimeStamp = 0;

    LeftButtonControl leftButtonControl;
    Player player;


    // Use this for initialization
    void Start()
    {
        player = GunBloodGameData.Instance.MainPlayer;
        pi = GunBloodGameData.Instance.MainPlayer.GetComponent<PlayerInput>();
        leftButtonControl = FindObjectOfType<LeftButtonControl>();
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        AudioManager.Instance.PlayTone("UI_Click");
       // If one touch or fewer is active while the action button is held or just pressed, the
       // entry is ignored; a second finger lets movement through.
       if (Input.touchCount <= 1 &&
                (player.Input.ActionButton == ButtonState.HELD ||
                player.Input.ActionButton == ButtonState.DOWN))
        {
            return;
        }
        // Setting the timestamp to -0.3 makes the left button's next time gap at least 0.3 s, so
        // that entry cannot trigger a roll.
        leftButtonControl.pushTimeStamp = -0.3f;
        pi.HorizontalAxis = 1f;
        // Example: entries at 8.10 s and 8.35 s are 0.25 s apart, which is under 0.3, so the
        // second entry rolls.
        if (Time.realtimeSinceStartup - pushTimeStamp < 0.3f)
        {
            pi.RollButton = ButtonState.DOWN;
        }
        pushTimeStamp = Time.realtimeSinceStartup;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        pi.HorizontalAxis = 0f;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        isDown = false;
        pi.HorizontalAxis = 0f;
    }
    void NewLine()
    {
    }
}
