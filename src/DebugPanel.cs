/*
 * Holds only inspector references for a debug overlay: a control panel, an FPS panel with its
 * toggle and readouts, and labels for water speed and setting name.
 */
using UnityEngine;
 

using UnityEngine.UI;
using LoopFramework;

public class DebugPanel : UIElement
{
 
    public static DebugPanel Instance = null;
    public RectTransform layoutRoot;

    public Text ShowControlButtonText;
    
    public GameObject ControlPanel;


    public GameObject FPSPanel;
    public Toggle FPSToggle;
    public Text FPSTimeText;
    public Text FPSRateText;
    public Text FPSScreenText;

    public Text WaterSpdText;
    public Text SettingNameText;
}
