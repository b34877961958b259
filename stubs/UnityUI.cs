// Stand-in for Unity's UI package (UnityEngine.UI, UnityEngine.EventSystems): component state, button
// clicks, and the up/down neighbours that the scene links.
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Image : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Selectable : MonoBehaviour {
		public Selectable selectOnUp, selectOnDown;
		public Selectable FindSelectableOnUp() => selectOnUp;
		public Selectable FindSelectableOnDown() => selectOnDown;
	}

	public class Button : Selectable {
		public UnityEvent onClick = new UnityEvent();
	}

	public class Slider : Selectable {
		public float maxValue = 1, value;
	}

	public class Outline : MonoBehaviour {}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public static EventSystem current;
		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

		void Awake() {
			current = this;
		}
	}
}
