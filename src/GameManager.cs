/*
 * Holds state that outlives scene loads as static fields: the name stored for the scene to follow
 * the Loading scene, the input device driving the Cthulhu player, the devices assigned to ship
 * slots and the scores. The main menu fills the devices during player selection and sets NextScene
 * before loading the Loading scene. The gameplay scene reads ShipDevices and writes CthulhuScore.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

public static class GameManager
{
    /// <summary>
    /// Stays at the main menu until a caller sets NextScene.
    /// </summary>
    private static string nextScene = "MainMenu";
    private static InputDevice cthulhuDevice;
    /// <summary>
    /// One entry per ship slot; a null entry marks a slot nobody controls, and one device can fill
    /// two entries.
    /// </summary>
    private static List<InputDevice> shipDevices;
    private static int cthulhuScore;
    private static List<int> shipScores;

    /// <summary>
    /// Called when a new join round starts, since join code only appends to ShipDevices.
    /// </summary>
    public static void Reset()
    {
        shipDevices = new List<InputDevice>();
        shipScores = new List<int>();
        cthulhuDevice = null;
        cthulhuScore = 0;
    }

    public static string NextScene
    {
        get
        {
            return nextScene;
        }
        set
        {
            nextScene = value;
        }
    }
    public static List<InputDevice> ShipDevices
    {
        get
        {
            // Created lazily so ShipDevices works before any Reset call; the same list is returned
            // until Reset replaces it.
            if (shipDevices == null)
            {
                shipDevices = new List<InputDevice>();
            }
            return shipDevices;
        }
    }
    public static InputDevice CthulhuDevice
    {
        get
        {
            return cthulhuDevice;
        }
        set
        {
            cthulhuDevice = value;
        }
    }

    public static int CthulhuScore
    {
        get
        {
            return cthulhuScore;
        }
        set
        {
            cthulhuScore = value;
        }
    }

    public static List<int> ShipScores
    {
        get
        {
            if (shipScores == null) { shipScores = new List<int>(); }
            return shipScores;
        }
        set
        {
            shipScores = value;
        }
    }
}
