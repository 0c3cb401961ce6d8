/*
 * Animates a gold label toward the inventory's TotalGold. The constructor shows TotalGold at once,
 * and Restart snaps to it again. Each Update moves the shown value by a step that grows on every
 * call, clamps at the target, and while gold rises drives the Animator's StartAnim, BeginGain and
 * EndGain.
 */
using UnityEngine;
using UnityEngine.UI;


public class InventoryGoldCounter : ICounter
{
    private Text txtField;
    private int currentGold;
    private int baseGoldUpdateSpeed = 5;
    private Animator textChangeAnim;
    private float incSpeed = 1;
    private const float incSpeedRatio = 0.2f;

    public InventoryGoldCounter(Text text)
    {
        ApplyTextField(text);
        Init();
    }

    void Init()
    {
        currentGold = ProfileMgr.Instance.Inventory.TotalGold;
        txtField.text = currentGold.ToString();
    }

    public void ApplyTextField(Text text)
    {
        txtField = text;
        txtField.text = "0";

        textChangeAnim = txtField.GetComponent<Animator>();
        // This replaces the Animator found on the label with one searched upward from the label's
        // grandparent; if none is found, textChangeAnim stays null and every animation step is
        // skipped.
        textChangeAnim = text.transform.parent.parent.GetComponentInParent<Animator>();
    }

    public void Restart()
    {
        Init();
    }

    public void Update(float dt)
    {
        if (currentGold != ProfileMgr.Instance.Inventory.TotalGold)
        {


            // decrease
            if (currentGold > ProfileMgr.Instance.Inventory.TotalGold)
            {
                // Both directions share incSpeed, which starts at 1 and gains 0.2 on every update
                // that moves the value, so the first step is (int)(5 * 1.2) = 6 and later steps
                // grow by about one each. The step ignores dt, so the speed is per call. Only a
                // decrease never animates.
                incSpeed += incSpeedRatio;
         
                currentGold -= (int)(baseGoldUpdateSpeed * incSpeed);
                

                // clamp
                if (currentGold < ProfileMgr.Instance.Inventory.TotalGold)
                {
                    currentGold = ProfileMgr.Instance.Inventory.TotalGold;
                }
            }
           
            // increase
            if (currentGold < ProfileMgr.Instance.Inventory.TotalGold)
            {
               
                incSpeed += incSpeedRatio;
                currentGold += (int)(baseGoldUpdateSpeed * incSpeed);

                if (textChangeAnim != null)
                {
                    if (textChangeAnim.GetBool("StartAnim") == false)
                    {
                        textChangeAnim.SetBool("StartAnim", true);
                        textChangeAnim.SetTrigger("BeginGain");
                    }
                }

                  // clamp
                if (currentGold > ProfileMgr.Instance.Inventory.TotalGold)
                {
                    currentGold = ProfileMgr.Instance.Inventory.TotalGold;
                }
            }

            // When the value reaches the target after a gain has started, EndGain fires once and
            // StartAnim clears, so the next gain can trigger BeginGain again.
            if (currentGold == ProfileMgr.Instance.Inventory.TotalGold && textChangeAnim != null && textChangeAnim.GetBool("StartAnim") == true)
            {                
                textChangeAnim.SetTrigger("EndGain");
                textChangeAnim.SetBool("StartAnim", false);              
            }            
            
            // update text
            txtField.text = currentGold.ToString();
            
        }
        else
        {
            // Once the values match, the step size returns to its base, so the next change starts
            // slow again.
            incSpeed = 1;
        }
    }
}
