/*
 * Runs a match through three phases each frame: a countdown, a running phase that watches for an
 * end condition, and a game-over phase that does nothing further. During the countdown it asks the
 * UI to show the count and, after countDown seconds of scaled time, tells it to start. While
 * running it ends the match when Cthulhu's life reaches zero or when every ship slot that has a
 * device has no health left. It then stores the result in GameManager.CthulhuScore and passes a
 * result code to the UI.
 */
using UnityEngine;

public class GameplayManager : MonoBehaviour
{
    public Ship[] ships;
    public CthulhuController cthulhu;
    
    private bool gameStarted;
    private bool gameOver;
    private float countDown = 3;
    private IngameUIManager ui;

    public int pointsHarpoonHit = 5;

    void Awake()
    {
        ui = FindObjectOfType<IngameUIManager>();
        for (int i = 0; i < ships.Length; i++)
        {
            // Every ship receives the same harpoon-hit score from the inspector value.
            ships[i].HarpoonHitScore = pointsHarpoonHit;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!gameStarted)
        {
            // Called every countdown frame; StartCountDown ignores repeat calls while its
            // countdown runs, so it only starts once.
            ui.StartCountDown(3);
            countDown -= Time.deltaTime;
            if (countDown < 0)
            {
                ui.StartGame();
                gameStarted = true;
            }
        }
        else if (!gameOver)
        {
            //Check Cthulu Life
            if (cthulhu.cthulhuLifePoints <= 0)
            {
                CthulhuWin();
            }
            else 
            {
                //Check Player Life
                bool shipsAreDead = true;

                // Indexes ships by position in GameManager.ShipDevices, so device slot i pairs
                // with ships[i].
                for (int i = 0; i < GameManager.ShipDevices.Count; i++)
                {
                    // Slots left null during selection are skipped, so an unmanned ship's health
                    // never keeps the match going.
                    if (GameManager.ShipDevices[i] == null) { continue; }
                    if (shipsAreDead && ships[i].health > 0)
                    {
                        shipsAreDead = false;
                        break;
                    }
                }

                // With no ship devices at all the loop leaves shipsAreDead true, and the count
                // check stops an empty slot list from ending the match.
                if (shipsAreDead && GameManager.ShipDevices.Count > 0)
                {
                    ShipsWin();
                }
            }
        }
    }

    void CthulhuWin()
    {
        gameOver = true;
        // CthulhuScore records the outcome: 1 here, 0 in ShipsWin.
        GameManager.CthulhuScore = 1;
        //Calculate Score
        ui.PlayerWins(1);
    }

    void ShipsWin()
    {
        gameOver = true;
        GameManager.CthulhuScore = 0;
        //Calculate Score
        ui.PlayerWins(0);
    }

    public bool IsGameOver
    {
        get
        {
            return gameOver;
        }
    }

    public bool IsGameStarted
    {
        get
        {
            return gameStarted;
        }
    }
}
