/*
 * Builds the Cthulhu player's InControl action set. Named actions get default gamepad bindings,
 * and the paired left/right actions are combined into two one-axis controls. CthulhuController
 * creates one in Awake and reads it through the read-only properties below.
 */
using InControl;

public class CthulhuInput : PlayerActionSet {

	PlayerOneAxisAction moveCthulhu;
	PlayerOneAxisAction moveTentacle;

	PlayerAction cthulhuLeft;
	PlayerAction cthulhuRight;

	PlayerAction tentacleLeft;
	PlayerAction tentacleRight;

	PlayerAction wave;
	PlayerAction whirlpool;
    PlayerAction wrath;

	PlayerAction nextTentacle;
	PlayerAction prevTentacle;

	public CthulhuInput(InputDevice inputDevice) {
		// With a device, the set is tied to it and both triggers ignore pressure below 0.2, so a
		// lightly resting finger does not fire a wave or whirlpool. With null, no device is
		// assigned.
		if (inputDevice != null) {
			this.Device = inputDevice;
			Device.LeftTrigger.LowerDeadZone = 0.2f;
			Device.RightTrigger.LowerDeadZone = 0.2f;
		}

		cthulhuLeft = CreatePlayerAction("Rotate Cthulhu Left");
		cthulhuRight = CreatePlayerAction("Rotate Cthulhu Right");

		tentacleLeft = CreatePlayerAction("Rotate Tentacle Left");
		tentacleRight = CreatePlayerAction("Rotate Tentacle Right");

		wave = CreatePlayerAction("Shoot Wave");
		whirlpool = CreatePlayerAction("Shoot Whirlpool");
        wrath = CreatePlayerAction("Feel The Wrath");

        nextTentacle = CreatePlayerAction("Next Tentacle");
		prevTentacle = CreatePlayerAction("Previous Tentacle");

		cthulhuLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
		cthulhuRight.AddDefaultBinding(InputControlType.LeftStickRight);

		tentacleLeft.AddDefaultBinding(InputControlType.RightStickLeft);
		tentacleRight.AddDefaultBinding(InputControlType.RightStickRight);

		wave.AddDefaultBinding(InputControlType.RightTrigger);
		whirlpool.AddDefaultBinding(InputControlType.LeftTrigger);
        wrath.AddDefaultBinding(InputControlType.RightStickButton);

        nextTentacle.AddDefaultBinding(InputControlType.RightBumper);
		prevTentacle.AddDefaultBinding(InputControlType.LeftBumper);

		// Each axis runs from -1 with only the left action held to +1 with only the right one.
		// CthulhuController treats a negative tentacle value as raising the tentacle's angle.
		moveCthulhu = CreateOneAxisPlayerAction(cthulhuLeft, cthulhuRight);
		moveTentacle = CreateOneAxisPlayerAction(tentacleLeft, tentacleRight);

	}

	public PlayerOneAxisAction MoveCthulhu { get { return moveCthulhu; } }
	public PlayerOneAxisAction MoveTentacle { get { return moveTentacle; } }
	public PlayerAction Wave { get { return wave; } }
	public PlayerAction Whirlpool { get { return whirlpool; } }
    public PlayerAction Wrath { get { return wrath; } }
    public PlayerAction NextTentacle { get { return nextTentacle; } }
	public PlayerAction PrevTentacle { get { return prevTentacle; } }
}
