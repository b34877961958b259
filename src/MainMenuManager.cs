/*
 * Runs the title screen: a main menu, How To, Options and Credits canvases, and a player-selection
 * screen where controllers join. ChangeMenu cross-fades canvases and sets currentMenu, and Update
 * sends input to PlayerSelectionUpdate during selection and to MainMenuUpdate otherwise. In
 * selection, a controller holding Action1 becomes Cthulhu; after that a controller claims ship
 * slots with its left and right bumpers, one slot per bumper. Pressing Command once a ship side is
 * claimed or a full ship controller has joined stores the choices in GameManager, fades out and
 * loads the Loading scene.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using InControl;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    private const float MOV_DELAY = 0.2f;
    private const float SELECTION_DELAY = 0.75f;
    private const int MAX_CTHULHU_PLAYERS = 1;
    /// <summary>
    /// Cap on ShipDevices entries; each joining controller adds two entries, so the cap allows two
    /// of them.
    /// </summary>
    private const int MAX_SHIPS = 4;

    [Header("General")]
    public Image fade;

    [Header ("Main Menu")]
    public CanvasGroup mainMenuCanvas;
    public GameObject playButton;
    /// <summary>
    /// The main-menu selection, saved when Options opens and restored on returning to main.
    /// </summary>
    private GameObject prevSelected;

    [Header("Player Selection Menu")]
    public CanvasGroup playerSelectionCanvas;
    public CanvasGroup startGameText;
    public TextMeshProUGUI[] playerStatusText;
    public CanvasGroup[] selectCanvas;
    /// <summary>
    /// left and right mark which bumper slots the controller being set up has claimed;
    /// currentDevice is that controller.
    /// </summary>
    private bool left;
    private bool right;
    /// <summary>
    /// Index into playerStatusText and selectCanvas: 0 is the Cthulhu panel, and ship panels
    /// follow.
    /// </summary>
    private int playerIndex;    
    private InputDevice currentDevice;
    /// <summary>
    /// Controllers already taken in this selection round, Cthulhu's included; a device in this list
    /// cannot join again.
    /// </summary>
    private List<InputDevice> devices;

	[Header("HowTo Menu")]
	public CanvasGroup howToCanvas;

	[Header("Options Menu")]
	public CanvasGroup optionsCanvas;
	public Button resolutionButton;
	public Button fullScreenButton;
	public TextMeshProUGUI resolutionString;
	public TextMeshProUGUI fullScreen;
	private bool fullScreenVal = true;
	private int resolutionIndex;
	private Resolution[] resolutions;

	[Header("Credits")]
	public CanvasGroup creditsCanvas;

    private bool changingMenu;
    private float delayTimer = MOV_DELAY;
    private MenuType currentMenu;    
    private MenuInput menuInput;
    private CanvasGroup currentCanvas;
    /// <summary>
    /// Declaration order defines the ints passed to ChangeMenu: main 0, playerSelection 1, howto 2,
    /// options 3, credits 4.
    /// </summary>
    private enum MenuType
    {
        main,
        playerSelection,
		howto,
		options,
		credits
    }

    void Awake()
    {
        // The cursor is hidden because the menus are driven by controller input through MenuInput.
        Cursor.visible = false;
        fade.color = Color.black;
        fade.DOFade(0, 0.3f);
        menuInput = new MenuInput();
        currentCanvas = mainMenuCanvas;
        devices = new List<InputDevice>();
        mainMenuCanvas.alpha = 1;
        creditsCanvas.alpha = 0;
        howToCanvas.alpha = 0;
        playerSelectionCanvas.alpha = 0;
		optionsCanvas.alpha = 0;
		// Options cycles through this array of supported resolutions; resolutionIndex starts at 0.
		resolutions = Screen.resolutions;
    }

    void Update()
    {
        switch (currentMenu)
        {
            case MenuType.main:
                MainMenuUpdate();
            break;
            case MenuType.playerSelection:
                PlayerSelectionUpdate();
            break;
        }        
    }

    #region Used during menu selection

    /// <summary>
    /// Takes an int so Unity UI button events can call it; the value is cast to MenuType. Each value
    /// fades its canvas in; How To, Options and Credits stay driven by MainMenuUpdate.
    /// </summary>
    public void ChangeMenu(int newMenu)
    {
        // The outgoing canvas fades out at once; the new one fades in after a 0.3 s delay at the
        // end of the method.
        currentCanvas.DOFade(0, 0.5f);
        switch ((MenuType)newMenu)
        {
            case MenuType.main:
                currentMenu = MenuType.main;
                currentCanvas = mainMenuCanvas;
                if (prevSelected != null)
                {
                    EventSystem.current.SetSelectedGameObject(prevSelected);
                    prevSelected = null;
                }
            break;
            case MenuType.playerSelection:
                // A join round starts empty.
                GameManager.Reset();
                // Local join state is cleared as well, so each visit to selection starts again
                // from the Cthulhu panel.
                devices.Clear();
                left = right = false;
                currentDevice = null;
                playerIndex = 0;
                currentMenu = MenuType.playerSelection;
                currentCanvas = playerSelectionCanvas;
                // Shows the Cthulhu panel after the cross-fade.
                selectCanvas[playerIndex].DOFade(1, 0.5f).SetDelay(0.6f);
                // Action1 both clicks menu buttons and, held, picks Cthulhu, so this wait keeps
                // the press that opened the screen from joining someone.
                delayTimer = SELECTION_DELAY;
                startGameText.alpha = 0;
            break;
            case MenuType.howto:
                currentCanvas = howToCanvas;
            break;
            case MenuType.options:
                // Remembers the main-menu selection and moves focus to the resolution button so
                // navigation starts inside Options.
                prevSelected = EventSystem.current.currentSelectedGameObject;
                EventSystem.current.SetSelectedGameObject(resolutionButton.gameObject);
                currentCanvas = optionsCanvas;
            break;
            case MenuType.credits:
                currentCanvas = creditsCanvas;
            break;
        }
        currentCanvas.DOFade(1, 0.5f).SetDelay(0.3f);
    }
    void MainMenuUpdate()
    {
        //Check if UI element is selected
        if (EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(playButton);
        }

        //Manual Navigation
        delayTimer -= Time.deltaTime;

        // The same rule as the in-game menu, but on scaled time: y beyond ±0.2, and one step per
        // 0.2 s while held.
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
            var button = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();

            if (button != null)
            {
                button.onClick.Invoke();
            }
        }
        else if (menuInput.cancel.WasPressed)
        {
            // Cancel always returns to main; on the main menu itself it just fades mainMenuCanvas
            // out and back in.
            ChangeMenu((int)MenuType.main);
        }
    }

    public void ExitButton()
    {
        Application.Quit();
    }

    #endregion

    #region Used during Options
    public void FullScreen()
    {
        // Flips the label between "on" and "off" by checking it for "on", then reads the new state
        // back from the new label.
        fullScreen.text = fullScreen.text.ToLower().Contains("on") ? "off" : "on";
        fullScreenVal = fullScreen.text.ToLower().Contains("on");
        Screen.SetResolution(resolutions[resolutionIndex].width, resolutions[resolutionIndex].height, fullScreenVal);
    }

    public void Resolution(int v)
    {
        // Steps the index by v and wraps at both ends: with 5 resolutions, 0 - 1 becomes 4 and 4 +
        // 1 becomes 0.
        resolutionIndex += v;
        if (resolutionIndex < 0)
        {
            resolutionIndex = resolutions.Length - 1;
        }
        else if (resolutionIndex >= resolutions.Length)
        {
            resolutionIndex = 0;
        }
        resolutionString.text = resolutions[resolutionIndex].width + "*" + resolutions[resolutionIndex].height;
        // Reads the fullscreen flag from the label text, as FullScreen does.
        Screen.SetResolution(resolutions[resolutionIndex].width, resolutions[resolutionIndex].height, fullScreen.text.ToLower().Contains("on"));
    }

    #endregion

    private void Play()
    {
        //Start Game
        fade.DOFade(1, 0.8f).OnComplete(() =>
        {
            // Runs only when the 0.8 s fade to black has finished.
            GameManager.NextScene = "Gameplay";
            SceneManager.LoadScene("Loading");
        });
    }

    #region Player Selection Section
    void PlayerSelectionUpdate()
    {
        //Setup Player Cooldown
        delayTimer -= Time.deltaTime;

        // delayTimer guards both the Cthulhu and ship join steps. The start prompt appears once a
        // ship side is claimed or a full ship controller has joined besides Cthulhu.
        if ((left || right || (devices.Count > 1)))
        {
            //setup game starting text
            if (startGameText.alpha == 0)
            {
                startGameText.DOFade(1, 0.4f);
            }
            for (int i = 0; i < devices.Count; i++)
            {
                // Command on any joined device, or on the half-joined controller, starts the game;
                // Action2 on a joined device instead returns to the main menu.
                if (devices[i].CommandWasPressed || (currentDevice != null && currentDevice.CommandWasPressed))
                {
                    // A controller that claimed only one bumper gets that slot plus a null
                    // partner, which GameplayManager skips; ShipDevices still grows by two
                    // entries.
                    if (!left && right)
                    {
                        GameManager.ShipDevices.Add(null);
                        GameManager.ShipDevices.Add(currentDevice);
                    }
                    else if (!right && left)
                    {
                        GameManager.ShipDevices.Add(currentDevice);
                        GameManager.ShipDevices.Add(null);
                    }
					left = right = false;
                    //start Game
                    Play();
                }
                else if (devices[i].Action2.WasPressed)
                {
                    //change to Main Menu
                    ChangeMenu((int)MenuType.main);
                }
            }
        }

        //If it is Cthulhu's Player Select
        if (playerIndex == 0 && delayTimer <= 0)
        {            
            // Runs only while the Cthulhu panel is active and the join delay has passed.
            for (int i = 0; i < InputManager.Devices.Count; i++)
            {
                // Action1 is read as held, not as just pressed; a known device not yet joined that
                // holds it becomes Cthulhu.
                if (InputManager.Devices[i].IsKnown && !devices.Contains(InputManager.Devices[i]) && InputManager.Devices[i].Action1)
                {
                    playerStatusText[playerIndex].text = "Ready!";
                    devices.Add(InputManager.Devices[i]);
                    GameManager.CthulhuDevice = InputManager.Devices[i];
                    selectCanvas[playerIndex].DOFade(0, 0.5f);
                    // Moves on to ship selection; from here playerIndex and playerIndex + 1 name
                    // the left and right ship status texts.
                    playerIndex++;
                    selectCanvas[playerIndex].DOFade(1, 0.5f);
                    delayTimer = SELECTION_DELAY;
                    left = right = false;
                    currentDevice = null;
                }
            }            
        }
        //If it is Ship
        else if (delayTimer <= 0 && GameManager.ShipDevices.Count < MAX_SHIPS)
        {
            // Ship joins open only after Cthulhu is picked and while fewer than MAX_SHIPS slots
            // are filled.
            for (int i = 0; i < InputManager.Devices.Count; i++)
            {
                if (InputManager.Devices[i].IsKnown && !devices.Contains(InputManager.Devices[i]))
                {
                    // Once one bumper is claimed, only the same controller, matched by GUID, may
                    // claim the other.
                    if (currentDevice == null || InputManager.Devices[i].GUID == currentDevice.GUID)
                    {
                        // Bumpers are read as held, so one controller holding both claims the
                        // whole pair in one frame.
                        if (InputManager.Devices[i].LeftBumper && !left)
                        {
                            currentDevice = InputManager.Devices[i];
                            playerStatusText[playerIndex].text = "Ready!";
                            left = true;
                        }
                        if (InputManager.Devices[i].RightBumper && !right)
                        {
                            currentDevice = InputManager.Devices[i];
                            playerStatusText[playerIndex + 1].text = "Ready!";
                            right = true;
                        }
                    }
                }
                // Checked inside the device loop, so the pair is committed as soon as both sides
                // are claimed.
                if (right && left)
                {
                    // Both slots go to the same controller; ShipDevices grows by two, from 0 to 2
                    // for the first pair.
                    devices.Add(currentDevice);
                    GameManager.ShipDevices.Add(currentDevice);
                    GameManager.ShipDevices.Add(currentDevice);
                    // After the last pair playerIndex stays put; joins stop at MAX_SHIPS.
                    if (playerIndex < (selectCanvas.Length - 1))
                    {
                        selectCanvas[playerIndex].DOFade(0, 0.5f).SetDelay(0.5f);
                        playerIndex++;
                        selectCanvas[playerIndex].DOFade(1, 0.5f).SetDelay(0.5f);
                        playerIndex++;
                    }
                    delayTimer = SELECTION_DELAY;
                    left = right = false;
                    currentDevice = null;
                }
            }
        }
    }
	#endregion
}
