/*
 * Drives the in-match canvas: the pre-game countdown number, the end-of-match result text and a
 * retry or main-menu prompt steered by controller input. GameplayManager calls StartCountDown,
 * StartGame and PlayerWins. After PlayerWins, or whenever time is paused, Update waits
 * endGameDelay seconds, scales the two buttons in, and then runs up/down navigation and submit
 * through MenuInput. ChangeScene restores the time scale, stores the target scene in GameManager
 * and loads the Loading scene once the screen has faded to black.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using InControl;

public class IngameUIManager : MonoBehaviour
{
	/// <summary>
	/// Serves both as the stick deflection threshold and as the seconds between navigation steps.
	/// </summary>
	private const float MOV_DELAY = 0.2f;

	public AudioClip countdownBip;
    public Image fadeImage;
    public TextMeshProUGUI countDownText;
    public TextMeshProUGUI playerWinsText;
    public Button retry;
    public Button mainMenu;
    private bool endgame;
	private float endGameDelay = 2.0f;
	private float seconds = 3.0f;
    private bool countDown;
    private int prevSeconds;
    private float delayTimer = MOV_DELAY;
    private MenuInput menuInput;
    private Canvas rootCanvas;

    void Awake()
    {
        rootCanvas = GetComponent<Canvas>();
        rootCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        rootCanvas.worldCamera = Camera.main;
        rootCanvas.sortingLayerName = "UI";
        // The result and countdown texts start at zero scale and are tweened up to show them.
        playerWinsText.transform.localScale = Vector3.zero;
        countDownText.transform.localScale = Vector3.zero;
        fadeImage.color = Color.black;
        // SetUpdate(true) runs the tween on unscaled time, so the fade-in plays even when
        // timeScale is 0.
        fadeImage.DOFade(0, 1).SetUpdate(true);
        menuInput = new MenuInput();
        AudioListener.volume = 1;
    }

    void Update()
    {
        // The end prompt also runs while time is paused, but not while the countdown is active.
        if (endgame || Time.timeScale == 0)
        {
            if (!countDown)
            {
				// Unscaled time, so the delay also runs out while paused.
				endGameDelay -= Time.unscaledDeltaTime;
				if (endGameDelay > 0)
				{
					return;
				}

                // Reached every frame once the delay is over; both buttons end at full scale.
                retry.transform.DOScale(Vector3.one, 0.5f).SetUpdate(true);
                mainMenu.transform.DOScale(Vector3.one, 0.5f).SetUpdate(true);
				
				//Check if UI element is selected
				if (EventSystem.current.currentSelectedGameObject == null)
				{
					EventSystem.current.SetSelectedGameObject(retry.gameObject);
				}

				//Manual Navigation
				delayTimer -= Time.unscaledDeltaTime;

				// The stick's y must pass ±0.2 and the timer must have run out; each step resets
				// the timer, so holding the stick moves one item every 0.2 s.
				if (menuInput.move.Value.y < -MOV_DELAY && delayTimer <= 0)
				{
					delayTimer = MOV_DELAY;
					var next = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();

					if (next != null)
					{
						EventSystem.current.SetSelectedGameObject(next.gameObject);
					}
				}
				else if (menuInput.move.Value.y > MOV_DELAY && delayTimer <= 0)
				{
					delayTimer = MOV_DELAY;
					var next = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnUp();

					if (next != null)
					{
						EventSystem.current.SetSelectedGameObject(next.gameObject);
					}
				}
				else if (menuInput.submit.WasPressed)
				{
					// Submit clicks the selected object's Button through its onClick event, and
					// only if it has one.
					var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();

					if (button != null)
					{
						button.onClick.Invoke();
					}
				}
				}

        }

        if (countDown)
        {
            // seconds starts at s + 1, so with s = 3 the first number shown is 4, and rounding
            // moves to each next number at the half second.
            int currentSeconds = Mathf.RoundToInt(seconds);
            if(prevSeconds != currentSeconds)
            {
                prevSeconds = currentSeconds;
            }
            countDownText.text = currentSeconds.ToString();
            // Scaled time, so the countdown stops while timeScale is 0.
            seconds -= Time.deltaTime;
        }
    }

    #region Player Win
    public void PlayerWins(int player)
    {
        // Only the first call has an effect; once endgame is set, later calls do nothing.
        if (!endgame)
        {
            string playerWins = string.Empty;
            endgame = true;
            // Code 1 gets the sailors' message and any other value the Cuteulhu message;
            // GameplayManager passes 1 when Cthulhu's life runs out and 0 when all ships are dead.
            if (player == 1)
            {
                playerWins = "The sailors defeated the beast!";
            }
            else
            {
                playerWins = "Cuteulhu subdued the sailors!";
            }
            // Tweens the text from its current string to the message over one second;
            // SetOptions(false) turns off rich-text parsing.
            DOTween.To(() => playerWinsText.text, x => playerWinsText.text = x, playerWins, 1).SetOptions(false);
            // Not set to unscaled time, so this scale-in holds while timeScale is 0.
            playerWinsText.rectTransform.DOScale(Vector3.one, 0.6f);
        }
    }

    public void StartCountDown(float s)
    {
        if (!countDown)
        {
            countDownText.transform.DOScale(1, 0.5f).SetUpdate(true).SetDelay(0.5f);
            countDown = true;
            seconds = s + 1;
            prevSeconds = Mathf.RoundToInt(seconds);
        }
    }

    public void StartGame()
    {
        countDown = false;
        countDownText.transform.DOScale(0, 0.5f).SetUpdate(true);
    }

    public void ChangeScene(bool again)
    {
        // The time scale is reset before leaving so the next scene does not start paused.
        Time.timeScale = 1;
        if (again)
        {

            GameManager.NextScene = "Gameplay";
        }
        else
        {
            GameManager.NextScene = "MainMenu";
        }

        // The Loading scene is loaded only after a one-second fade to black, which runs on
        // unscaled time.
        fadeImage.DOFade(1, 1).SetUpdate(true).OnComplete(() =>
        {
            SceneManager.LoadScene("Loading");

        });
    }
    #endregion
}
