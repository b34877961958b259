// Stand-in for the sprite animation plug-in's SpriteAnimator: records the clip it is told to play.
using UnityEngine;

public class SpriteAnimator : MonoBehaviour {
	public string playing;

	public void Play(string name, bool oneShot, bool backwards) {
		playing = name;
	}
}
