using UnityEngine;

public class DragonBookPip : MonoBehaviour
{
    /// <summary>
    /// True only in the home camp area and when total dragon power is at least 5; 4 returns false.
    /// </summary>
    public static bool ShouldDragonBookButtonBeVisible
    {
        get
        {
            if (Game.InHomeCampArea == false) return false;
            if (DrawnObject.TotalDragonPower >= 5)
            {
                return true;
            }
            else return false;
        }
    }

    /// <summary>
    /// Creations and destructions of types that can't be merged from the dragon book are ignored.
    /// This method can show the button but never hides it.
    /// </summary>
    public static void TryUpdateDragonBookPIP(DrawnObject thingCreatedOrDestroyed)
    {
        if (!DrawnObject.IsTypeMergeableFromDragonBook(thingCreatedOrDestroyed.Definition))
        {
            return;
        }

        // If the Button is hidden, see if it should show, otherwise return because visibility is not toggled and is not important
        if (!InLevel_UIEventHandler.Instance.Obj_DragonBookButton.gameObject.activeSelf)
        {
            if(DragonBookPip.ShouldDragonBookButtonBeVisible) InLevel_UIEventHandler.Instance.Obj_DragonBookButton.SetActive(true);
            else return;
        }
           
        // Create or Destroy count were relevant, so update the PIP number
        ForceUpdatePIPCount();


    }
    
    /// <summary>
    /// A count of zero or less hides the pip, but its label is still updated.
    /// </summary>
    public static void ForceUpdatePIPCount()
    {
        int count = DrawnObject.CountMergesForDragonBookPIP();
        InLevel_UIEventHandler.Instance.Label_DragonBook_PipCount.text = count.ToString();

        if (count <= 0)
        {
            InLevel_UIEventHandler.Instance.DragonBook_Pip.gameObject.SetActive(false);
        }
        else
        {
            InLevel_UIEventHandler.Instance.DragonBook_Pip.gameObject.SetActive(true);
        }
    }
}
