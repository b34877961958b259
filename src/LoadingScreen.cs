/*
 * Fades the image to transparent over 0.5 s. After a random 1.5–2.5 s it fades back to opaque,
 * then loads GameManager.NextScene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour {

	public Image fadeImage;

	// Use this for initialization
	void Awake () {
		fadeImage.DOFade(0, 0.5f).OnComplete(() =>{
			fadeImage.DOFade(1, 0.5f).SetDelay(Random.Range(1.5f,2.5f)).OnComplete((() => {
				SceneManager.LoadScene(GameManager.NextScene);
			}));	
		});
	}
}
