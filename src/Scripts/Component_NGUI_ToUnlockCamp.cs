/*
 * Shows how many more level wins are needed to unlock the camp, counting toward six wins. It stays
 * hidden once the unlocking level has been completed, or while two or fewer levels have been won.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using I2.Loc;

public class Component_NGUI_ToUnlockCamp : MonoBehaviour
{
    public const string k_levelIDThatUnlocksCamp = "Level_Grasslands_2";
    public const int k_numLevelsToUnlockCamp = 6;
    public const int k_numLevelsBeforeWhichDoNotShow = 2;

    public GameObject m_container;
    public UILabel m_label;

    void Start()
    {
        if (LevelDataManager.LevelData.ContainsKey(k_levelIDThatUnlocksCamp) == false)
        {
            GuiManager.ErrorMessage("Component_NGUI_ToUnlockCamp cannot find level that unlocks camp in level data: Level_Grasslands_2");
            // Removes only this component, so the label object keeps whatever state it already
            // had.
            Destroy(this); // sneaky.
            return;
        }

        int numLevelsWon = LevelDataManager.GetNumLevelsWon();
        if (LevelDataManager.LevelData[k_levelIDThatUnlocksCamp].EverCompleted || numLevelsWon <= k_numLevelsBeforeWhichDoNotShow)
        {
            gameObject.SetActive(false);
            return;
        }

        // With 4 wins this gives 2; at 5 wins it gives 1, so the plural level word is swapped for
        // the singular.
        int currentlyTo = k_numLevelsToUnlockCamp - numLevelsWon;

        string labelText = ScriptLocalization.Script.ToUnlockCamp;
        labelText = labelText.Replace("{0}", currentlyTo.ToString());

        if (currentlyTo == 1)
        {
            labelText = labelText.Replace(ScriptLocalization.Script.GameLevel_Plural, ScriptLocalization.Script.GameLevel_Singular);
        }

        m_label.text = labelText;

        m_container.SetActive(true);
    }
}
