/*
 * Defines the controller actions the menus read, as an InControl PlayerActionSet with default
 * bindings. Four direction actions combine into one two-axis move value whose y the menu scripts
 * compare against a threshold. submit and cancel map to Action1 and Action2, and start maps to the
 * Menu, Options and Start controls. The menu managers each create their own instance in Awake.
 */
using UnityEngine;
using InControl;

public class MenuInput : PlayerActionSet
{
    public PlayerAction submit;
    public PlayerAction cancel, submitCthulhu, submitShipLeft, submitShipRight;
    public PlayerTwoAxisAction move;
    public PlayerAction start;
    /// <summary>
    /// Kept private; callers read them only through move.
    /// </summary>
    PlayerAction up, down, left, right;    

    public MenuInput()
    {
        submit = CreatePlayerAction("submit");
        submitCthulhu = CreatePlayerAction("submitCthulhu");
        submitShipLeft = CreatePlayerAction("submitShipL");
        submitShipRight = CreatePlayerAction("submitShipR");
        cancel = CreatePlayerAction("cancel");
        up = CreatePlayerAction("up");
        down = CreatePlayerAction("down");
        left = CreatePlayerAction("left");
        right = CreatePlayerAction("right");
        start = CreatePlayerAction("start");

        // Argument order is negative x, positive x, negative y, positive y, so up gives
        // move.Value.y > 0 and down gives a negative y.
        move = CreateTwoAxisPlayerAction(left, right, down, up);

        //Xbox
        up.AddDefaultBinding(InputControlType.LeftStickUp);
        up.AddDefaultBinding(InputControlType.DPadUp);
        down.AddDefaultBinding(InputControlType.LeftStickDown);
        down.AddDefaultBinding(InputControlType.DPadDown);
        left.AddDefaultBinding(InputControlType.LeftStickLeft);
        left.AddDefaultBinding(InputControlType.DPadLeft);
        right.AddDefaultBinding(InputControlType.LeftStickRight);
        right.AddDefaultBinding(InputControlType.DPadRight);
        submit.AddDefaultBinding(InputControlType.Action1);
        cancel.AddDefaultBinding(InputControlType.Action2);
        start.AddDefaultBinding(InputControlType.Menu);
        start.AddDefaultBinding(InputControlType.Options);
        start.AddDefaultBinding(InputControlType.Start);
        // submitCthulhu shares Action1 with submit, and the ship actions use the bumpers, the same
        // controls MainMenuManager reads directly from devices.
        submitCthulhu.AddDefaultBinding(InputControlType.Action1);
        submitShipLeft.AddDefaultBinding(InputControlType.LeftBumper);
        submitShipRight.AddDefaultBinding(InputControlType.RightBumper);
    }
}
