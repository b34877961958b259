// Stand-in for InControl: gamepads that the host attaches and sets, and the action sets that read them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl {
	public enum InputControlType {
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		RightStickUp, RightStickDown, RightStickLeft, RightStickRight, RightStickButton,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		Action1, Action2, LeftBumper, RightBumper, LeftTrigger, RightTrigger,
		Start, Menu, Options
	}

	/// <summary>One button, trigger or stick direction, from 0 to 1.</summary>
	public class InputControl {
		readonly InputDevice device;
		float raw;
		bool wasOn;
		public float LowerDeadZone;

		internal InputControl(InputDevice device) { this.device = device; }

		/// <summary>The host sets it; the device it belongs to becomes the active one.</summary>
		public float Value {
			// In this stub a reading below LowerDeadZone becomes 0 and any other passes through
			// unchanged, whereas InControl also rescales what lies past the dead zone so the range
			// still runs from 0 to 1.
			get { return raw < LowerDeadZone ? 0 : raw; }
			set {
				raw = value;
				if (value != 0) InputManager.ActiveDevice = device;
			}
		}

		public bool IsPressed => Value > 0;
		/// <summary>Pressed in this frame and not at the end of the last one.</summary>
		public bool WasPressed => IsPressed && !wasOn;
		public static implicit operator bool(InputControl control) => control.IsPressed;
		internal void EndFrame() => wasOn = IsPressed;
	}

	public class InputDevice {
		public static readonly InputDevice Null = new InputDevice();
		internal readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

		public Guid GUID { get; } = Guid.NewGuid();
		public bool IsKnown => this != Null;

		public InputControl GetControl(InputControlType type) {
			if (!controls.TryGetValue(type, out var control))
				controls[type] = control = new InputControl(this);
			return control;
		}

		public InputControl Action1 => GetControl(InputControlType.Action1);
		public InputControl Action2 => GetControl(InputControlType.Action2);
		public InputControl LeftBumper => GetControl(InputControlType.LeftBumper);
		public InputControl RightBumper => GetControl(InputControlType.RightBumper);
		public InputControl LeftTrigger => GetControl(InputControlType.LeftTrigger);
		public InputControl RightTrigger => GetControl(InputControlType.RightTrigger);
		public bool CommandWasPressed => new[] { InputControlType.Start, InputControlType.Menu, InputControlType.Options }.Any(c => GetControl(c).WasPressed);
	}

	public static class InputManager {
		public static readonly List<InputDevice> Devices = new List<InputDevice>();
		/// <summary>The last device used.</summary>
		public static InputDevice ActiveDevice = InputDevice.Null;

		public static void AttachDevice(InputDevice device) => Devices.Add(device);

		/// <summary>Called by the engine at the end of each frame: what is held now was pressed before.</summary>
		internal static void EndFrame() {
			foreach (var control in Devices.Append(InputDevice.Null).SelectMany(d => d.controls.Values))
				control.EndFrame();
		}
	}

	/// <summary>Reads its bindings on Device, or on the active device when Device is null.</summary>
	public abstract class PlayerActionSet {
		public InputDevice Device { get; set; }
		internal InputDevice Source => Device ?? InputManager.ActiveDevice;

		/// <summary>
		/// The name argument is ignored in this stub, unlike InControl, where it becomes the
		/// action's Name.
		/// </summary>
		protected PlayerAction CreatePlayerAction(string name) => new PlayerAction(this);
		protected PlayerOneAxisAction CreateOneAxisPlayerAction(PlayerAction negative, PlayerAction positive) => new PlayerOneAxisAction(negative, positive);
		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY) =>
			new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
	}

	public class PlayerAction {
		readonly PlayerActionSet owner;
		readonly List<InputControlType> bindings = new List<InputControlType>();

		internal PlayerAction(PlayerActionSet owner) { this.owner = owner; }

		public void AddDefaultBinding(InputControlType control) => bindings.Add(control);
		IEnumerable<InputControl> Controls => bindings.Select(b => owner.Source.GetControl(b));
		public float Value => Controls.Select(c => c.Value).DefaultIfEmpty().Max();
		public bool WasPressed => Controls.Any(c => c.WasPressed);
	}

	public class PlayerOneAxisAction {
		readonly PlayerAction negative, positive;
		internal PlayerOneAxisAction(PlayerAction negative, PlayerAction positive) { this.negative = negative; this.positive = positive; }
		public float Value => positive.Value - negative.Value;
	}

	public class PlayerTwoAxisAction {
		readonly PlayerOneAxisAction x, y;
		internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY) {
			x = new PlayerOneAxisAction(negativeX, positiveX);
			y = new PlayerOneAxisAction(negativeY, positiveY);
		}
		public Vector2 Value => new Vector2(x.Value, y.Value);
	}
}
