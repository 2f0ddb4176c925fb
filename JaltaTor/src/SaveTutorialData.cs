/*
 * Saved tutorial progress for four flows (battle, menu, battle UI and menu UI), each with a step
 * counter and a done flag.
 */
using System;

[Serializable]
public class SaveTutorialData
{
    private int _battleStep;
    private int _menuStep;
    private int _battleUIStep;
    private int _menuUIStep;

    private bool _battleDone;
    private bool _menuDone;
    private bool _battleUIDone;
    private bool _menuUIDone;

    /// <summary>
    /// Fields default to 0 and false, so a new instance reads as no tutorial step taken.
    /// </summary>
    public int BattleStep { get { return _battleStep; } set { _battleStep = value; } }
    public int MenuStep { get { return _menuStep; } set { _menuStep = value; } }
    public int BattleUiStep { get { return _battleUIStep; } set { _battleUIStep = value; } }
    public int MenuUiStep { get { return _menuUIStep; } set { _menuUIStep = value; } }

    /// <summary>
    /// Done flags are separate from steps; nothing here sets one from the other.
    /// </summary>
    public bool BattleDone { get { return _battleDone; } set { _battleDone = value; } }
    public bool MenuDone { get { return _menuDone; } set { _menuDone = value; } }
    public bool BattleUiDone { get { return _battleUIDone; } set { _battleUIDone = value; } }
    public bool MenuUiDone { get { return _menuUIDone; } set { _menuUIDone = value; } }
}
