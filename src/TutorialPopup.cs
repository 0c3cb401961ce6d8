/*
 * Popup base with four RunCommand overloads taking zero to three string arguments. None of them
 * does anything here, and subclasses may override them.
 */
using UnityEngine;
using UnityEngine.UI;
using LoopFramework;

public class TutorialPopup : UIElement {

    public virtual void RunCommand(string command)
    {
    }

    public virtual void RunCommand(string command, string param)
    {
    }

    public virtual void RunCommand(string command, string param1, string param2)
    {
    }

    public virtual void RunCommand(string command, string param1, string param2, string param3)
    {
    }
}
