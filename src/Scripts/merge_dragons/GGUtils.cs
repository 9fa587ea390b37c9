/*
 * Static game helpers: a frame-rate readout backed by one scene object, version comparison that
 * defaults to the running app version, opening the store page, random player names built from a
 * localized dragon name plus a short suffix, and a gem-credit popup whose button may open the
 * daily gems modal. The frame-rate object and its created flag are the only shared state, so
 * GetFramesPerSecond returns text only after CreateFPSCounter has run.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using UnityEngine;
using BrataRen.Framework.Services.Analytics;
using BrataRen.MergeDragons.UI;
using System;

namespace BrataRen.MergeDragons
{
    public static class GGUtils
    {
        static GameObject fpsCounterGO = null;
        static bool fpsCounterCreated = false;

        const string k_dragonNameBaseLocKey = "DragonName/Name_";
        const int k_maxDragonNameIndex = 277;

        public static void CreateFPSCounter()
        {
            // Print FPS purpose
            fpsCounterGO = new GameObject("_gram_fps_counter");
            fpsCounterGO.AddComponent<FPSCounterMB>();
            fpsCounterCreated = true;
        }

        public static string GetFramesPerSecond()
        {
            string fps = string.Empty;
            // Unity's overloaded null check also treats an object destroyed after creation as
            // missing, so that case returns an empty string too.
            if (fpsCounterCreated && fpsCounterGO != null)
            {
                fps = fpsCounterGO.GetComponent<FPSCounterMB>().FramePerSecond;
            }
            return fps;
        }

        /// <summary>
        /// Compares the app versions.
        /// An empty or null value is evaluated to the current app version.
        /// </summary>
        /// <returns>0 - both are equal.<br>-1 - A is less than B.<br>1 - A is greater than B.</returns> 
        public static int CompareAppVersions(string versionNumberA, string versionNumberB)
        {
            // new Version throws on malformed text. Parts compare numerically: "1.2" vs "1.10"
            // gives a negative result, and so does "1.2" vs "1.2.0", because an unset build part
            // ranks below 0.
            Version aVersion = String.IsNullOrEmpty(versionNumberA) ? new Version(AppSettings.version) : new Version(versionNumberA);
            Version bVersion = String.IsNullOrEmpty(versionNumberB) ? new Version(AppSettings.version) : new Version(versionNumberB);
            return aVersion.CompareTo(bVersion);
        }

        public static void OpenMergeDragonsStorePage()
        {
            Debug.Log("Opening app store page.");
            Application.OpenURL("market://details?id=com.brataren.mergedragons");
        }

        static public string GenerateRandomPlayerName()
        {
            // Yields a key such as "DragonName/Name_42". Double quotes are stripped from the
            // localized text.
            string name = k_dragonNameBaseLocKey + Globals.RandomInt(0, k_maxDragonNameIndex);
            string result = I2.Loc.ScriptLocalization.Get(name).Replace("\"", string.Empty);

            // Appends the first group of 8 hex digits from a default-format GUID, so "Ember"
            // becomes something like "Ember3f9a0c21" (13 characters).
            result += Guid.NewGuid().ToString().Substring(0, 8);

            // A 15-character name plus 8 digits (23 characters) is cut to 20, which keeps only 5
            // suffix digits. A name of 20 or more characters loses the suffix entirely.
            if (result.Length > 20)
            {
                string newResult = result.Substring(0, 20);

                return newResult;
            }
            else
            {
                return result;
            }
        }

        public static void ShowGemsAwardedPopup(int gemAmount, int coinAmount, int stoneAmount, bool is30DayOffer)
        {
            // The 30-day flag changes only the body text. Header and body each take gemAmount as
            // their single format argument.
            string text = is30DayOffer ? I2.Loc.ScriptLocalization.Script.GemCredit_Friends_Body : I2.Loc.ScriptLocalization.Script.GemCredit_Body;
                
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                string.Format(I2.Loc.ScriptLocalization.Script.GemCredit_Header, gemAmount),
                string.Format(text, gemAmount),
                I2.Loc.ScriptLocalization.Script.Button_Okay, true,
                ()=> 
                {
                    // The button does more only for the 30-day offer when a DailyPass instance
                    // exists. The collect-gems modal then opens on the UI handler for the current
                    // scene, or nowhere if neither scene check holds.
                    if (is30DayOffer && DailyPass.Instance != null)
                    {
                        if (Game.InWorld)
                            Singleton<WorldMap_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
                        else if (Game.InLevelOrHome)
                            Singleton<InLevel_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
                    }
                }
            , null), PopupAdditionMode.STACK);
        }
    }
}
