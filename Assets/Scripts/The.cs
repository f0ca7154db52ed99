/*
 * Holds static references to the current game's logic, networking, graphs, players, unit
 * containers, UI and camera so any code can reach them. Set must run at game start to fill most of
 * them and register prefabs. CreatePlayers or CreateCustomPlayers fills Players separately.
 * OnGameEnd flushes statistics and clears them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class The
{
    /// <summary>
    /// This is a public field rather than a property, and neither Set nor OnGameEnd touches it.
    /// </summary>
    public static Multiplayer Multiplayer;

    public static GameLogic gameLogic
    {
        get;
        private set;
    }
    public static NetworkLogic networkLogic
    {
        get;
        private set;
    }
    public static Graph Graph
    {
        get;
        private set;
    }
    public static PlayerGraph AllGraph
    {
        get;
        private set;
    }
    public static Players Players
    {
        get;
        private set;
    }
    public static UnitContainer Cells
    {
        get;
        private set;
    }
    public static UnitContainer DeadCells
    {
        get;
        private set;
    }
    public static UI ui
    {
        get;
        private set;
    }
    public static Camera camera
    {
        get;
        private set;
    }

    public static void Set(GameLogic gl,
                           NetworkLogic nl,
                           PrefabConfigList plist,
                           List<PrefabConfig> pc,
                           Graph g,
                           PlayerGraph ag,
                           UI ui1)
    {
        gameLogic = gl;
        networkLogic = nl;
        PrefabLibrary.Add(plist, pc);
        Graph        = g;
        AllGraph     = ag;
        // New empty containers are made on every Set, so units from an earlier game are not
        // carried over.
        Cells        = new UnitContainer();
        DeadCells    = new UnitContainer();
        ui           = ui1;
        // Camera.main is read only here, so a later change of main camera is not seen, and
        // OnGameEnd leaves this reference in place.
        camera       = Camera.main;
    }

    public static void OnGameEnd()
    {
        StatisticCollector.Flush();
        gameLogic = null;
        networkLogic = null;
        Graph        = null;
        Cells        = null;
        DeadCells    = null;
        Players      = null;
        AllGraph     = null;
        ui           = null;
    }

    public static void CreatePlayers()
    {
        Players = new Players();
        // This call is the only difference from CreateCustomPlayers, which leaves the game type
        // undetected.
        Players.DetectGameType();
    }
    
    public static void CreateCustomPlayers()
    {
        Players = new Players();
    }

}
