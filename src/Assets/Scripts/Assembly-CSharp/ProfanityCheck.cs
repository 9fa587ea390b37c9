using BrataRen.MergeDragons.UI;
using I2.Loc;

// Refuses names with rude words in them (dragon names, camp names).
public static class ProfanityCheck
{
    private static readonly string[] s_words = { "fuck", "shit", "cunt", "bitch", "bastard", "asshole", "dick", "cock", "pussy", "slut", "whore" };

    public static bool IsProfane(string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;
        string lower = text.ToLowerInvariant();
        foreach (string word in s_words)
        {
            if (lower.Contains(word))
                return true;
        }
        return false;
    }

    public static void ShowNameNotAllowedModal(string name)
    {
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_ProfaneName_Header, ScriptLocalization.Script.Dialog_ProfaneName_Body, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
    }
}
