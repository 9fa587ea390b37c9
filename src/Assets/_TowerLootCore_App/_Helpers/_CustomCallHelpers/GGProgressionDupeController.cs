/*
 * Runs the timed duplicate case that may appear next to a newly created board object. CreateCase
 * rolls the object's dupe chance and swoops in a case sized to its tiles, passing the object's
 * prefab name as loot. On creation, the case starts or resumes a timer service timer whose ID is
 * the prefab name plus the GUID. It shows the loot icon inside the jar and attaches a countdown
 * bar. A listener refreshes the bar and destroys the case once the timer expires. An integer
 * stored under the same ID is set to 1 when the timer starts and to 3 when the case expires.
 * Tapping a purchased case plays a shatter sequence and replaces the case with its loot.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

public class GGProgressionDupeController : Singleton<GGProgressionDupeController>
{
    public GGProgressionDupeController()
    {
    }

    /// <summary>
    /// The prefab name is joined directly to the GUID string. This ID keys the timer, the stored
    /// state and the purchase check, so a restored case finds its timer again only if both parts
    /// are unchanged.
    /// </summary>
    public string GetDupeId(DrawnObject drawnObject)
    {
        return drawnObject.Definition.PrefabName + drawnObject.GUID_String;
    }

    public void StartTimer(DrawnObject drawnObject)
    {
        var id = GetDupeId(drawnObject);
        LorraVex.GetDB().SetInt(id, 1);
        // The length depends on whether the player is in a home area when the timer starts.
        var duration = Game.InAHomeArea ? MergeDragonsAppConfig.PROGRESSION_HOME_DUPE_DURATION : MergeDragonsAppConfig.PROGRESSION_EVENT_DUPE_DURATION;
        LorraVex.GetTimerService().AddTimer(new BrataRen.MergeDragons.TimerData(id, System.DateTime.UtcNow, duration));
        AddListener(drawnObject);
    }

    public void StopTimer(string timerId)
    {
        if( !string.IsNullOrEmpty(timerId))
        {
            LorraVex.GetTimerService().StopTimer(timerId);
        }
    }

    public void AddListener(DrawnObject obj)
    {
        var timerId = GetDupeId(obj);
        
        // The bar is filled from the current timer before the first callback arrives.
        UpdateObjectTimerBar(obj, LorraVex.GetTimerService().GetTimer(timerId));
        LorraVex.GetTimerService().AddListener(timerId, (i_timerID, i_duration, i_remaining, i_timerStatus) => { 
            
            // The callback re-reads the stored timer by ID instead of trusting its arguments, and
            // it captures obj for the expiry check.
            var timerData = LorraVex.GetTimerService().GetTimer(timerId);

            UpdateObjectTimerBar(obj, timerData);

            // Expiry is acted on only while the object still exists; DestroyDupeCase checks this
            // again.
            if (timerData.Status == EnumTimerStatus.EXPIRED && 
                obj != null &&
                obj.gameObject != null)
            {
                DestroyDupeCase(obj, i_timerID, timerData);
            }
        });
    }

    /// <summary>
    /// Copies the duration and remaining seconds onto the ProgressMeter_TimeDown of the object's
    /// progress bar slider. A missing bar, slider or meter makes this a no-op, and a null timer
    /// shows zero for both values.
    /// </summary>
    private void UpdateObjectTimerBar(DrawnObject obj, TimerData timerData)
    {
        if (obj.GetProgressBar() == null)
        {
            return;
        }

        if(obj.GetProgressBar().ProgressBarSlider == null)
        {
            return;
        }

        var progMeter = obj.GetProgressBar().ProgressBarSlider.GetComponent<ProgressMeter_TimeDown>();

        if(progMeter == null)
        {
            return;
        }

        progMeter.m_duration = timerData == null ? 0 : (float) timerData.Duration;
        progMeter.m_secondsLeft = timerData == null ? 0 : (float) timerData.RemainingTime;
    }

    private void DestroyDupeCase(DrawnObject obj, string id, TimerData timerData)
    {
        // Double-check that the object is still valid, as there can sometimes be a circumstance where the matched
        // object is destroyed before the timer expires, but the timer was not stopped in that case.
        if (obj == null || obj.gameObject == null)
        {
            return;
        }
        
        // Reports the expiry with the loot's definition and the remaining time.
        GGAnalyticsHelper.SendProgressionDupeEvent(
            "expire",
            MatchObjectDefinition.Definitions[GetLoot(obj)],
            0,
            timerData.RemainingTime,
            -1
        );
        // The impact particle spawns at the case's x and y, with z set 0.5 below the object's
        // proper depth.
        Globals.CreateFromPrefabAt("ParticleRoot_EarthImpact", new Vector3(obj.transform.position.x, obj.transform.position.y, obj.GetProperZDepth() - 0.5f));
        obj.DestroyDrawnObject();
        // The state is set to 3 before the timer is stopped.
        LorraVex.GetDB().SetInt(id, 3);
        StopTimer(id);
    }

    /// <summary>
    /// Entry point when a case is created or restored. With a running timer, it adds a listener
    /// only if none is registered, so restoring a case doesn't double the callbacks, and then shows
    /// the icon and the bar. With an expired timer, it destroys the case unless the ID is recorded
    /// as purchased. With no timer, it treats the case as new. Any other timer status only plays
    /// the sound.
    /// </summary>
    public void OnProgressionDupeCaseCreation(DrawnObject obj)
    {
        var dupeId = GetDupeId(obj);
        var timerData = LorraVex.GetTimerService().GetTimer(dupeId);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeAppears);
        if (timerData != null)
        {
            if (timerData.Status == EnumTimerStatus.STARTED)
            {                
                if (!LorraVex.GetTimerService().HasListener(dupeId))
                {
                    AddListener(obj);
                }
                CreateDupeIcon(obj);
                AttachProgressMeterTimer(obj, timerData);                
            }
            else if (timerData.Status == EnumTimerStatus.EXPIRED)
            {
                if (!ShopSaveManager.HasPurchasedProgressionDupe(dupeId))
                {
                    DestroyDupeCase(obj, dupeId, timerData);
                }
            }
        }
        else
        {
            StartTimer(obj);
            CreateDupeIcon(obj);
            // The timer is re-read after StartTimer so that the bar and the "visible" analytics
            // use the timer just added.
            timerData = LorraVex.GetTimerService().GetTimer(dupeId);
            AttachProgressMeterTimer(obj, timerData);
            GGAnalyticsHelper.SendProgressionDupeEvent("visible", MatchObjectDefinition.Definitions[GetLoot(obj)], 0,timerData.RemainingTime,-1);
        }        
    }

    private void CreateDupeIcon(DrawnObject jar)
    {
        var loot = GetLoot(jar);
        var dupeIcon = DrawnObject.Create(loot);
        dupeIcon.InitAsDrawOnly();
        dupeIcon.SetRootPosition(jar.DrawnCenter.x, jar.DrawnCenter.y);

        // make sure the dupe icon fits entirely inside the dupe case jar
        var myJarRenderer = jar.GetComponent<Renderer>();
        var dupeIconRenderer = dupeIcon.GetComponent<Renderer>();
        // The limit is 85% of the jar's height. For a jar 2.0 tall, the limit is 1.7: an icon 2.4
        // tall is scaled to 1.7, while an icon 1.5 tall is left alone.
        var myJarSize = myJarRenderer.bounds.size.y * 0.85f;
        var dupeIconSize = dupeIconRenderer.bounds.size.y;
        
        if (dupeIconSize > myJarSize)
        {
            Globals.SetLocalScaleToXOnLargestSide(dupeIcon.gameObject, myJarSize);
        }

        // The icon is parented to the jar so that it moves with the case, and the positions below
        // are local to the jar.
        dupeIcon.Root.transform.parent = jar.transform;

        // The skull prefab is placed 0.35 to the side; every other icon is centred horizontally.
        if (dupeIcon.Definition.PrefabName == "Hero_DragonSkull")
        {
            dupeIcon.SetLocalRootPosition(0.35f, 0f, 0.01f);
        }
        else
        {
            dupeIcon.SetLocalRootPosition(0.0f, 0f, 0.01f);
        }

        // The gap is measured after parenting and local placement. If the icon's bottom sits 0.4
        // above the jar's bottom, the root moves down by 0.3.
        var bugFixDeltaToPerfectVerticalCentering = dupeIconRenderer.bounds.min.y - myJarRenderer.bounds.min.y;
        dupeIcon.SetRootPosition(dupeIcon.X, dupeIcon.Y - (bugFixDeltaToPerfectVerticalCentering * .75f), dupeIcon.Z);
        
        // custom setup to prevent object over child renderers from interfering with input events
        var dupeIconColliders = dupeIcon.GetComponents<Collider2D>();
        foreach(var collider in dupeIconColliders)
        {
            collider.enabled = false;
        }
    }

    /// <summary>
    /// Setup for a case that was already purchased. The cracks are moved to local z 0 and the
    /// countdown bar is removed. The loot icon is drawn, a confirmation popup is shown, and both
    /// crack sounds play.
    /// </summary>
    public void OnProgressionDupeCasePurchasedCreation(DrawnObject obj)
    {
        obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition = new Vector3(obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition.x, obj.GetComponent<ProgressionDupe>().cracks.transform.localPosition.y, 0f);

        obj.DetachProgressBar();
        CreateDupeIcon(obj);
        obj.ShowConfirmationPopup();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassCracks_1);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassCracks_2);

    }

    /// <summary>
    /// Attaches the dupe countdown bar prefab; its values come from the listener's calls to
    /// UpdateObjectTimerBar.
    /// </summary>
    private static void AttachProgressMeterTimer(DrawnObject obj, TimerData timerData)
    {
        obj.AttachProgressBar("NGUI_InWorld_TimedownMeter_Dupe", false);
    }

    /// <summary>
    /// A 2x1 definition gives "ProgressionDupe_Case_2x1", or "ProgressionDupe_Case_Purchased_2x1"
    /// when purchased; the width comes first.
    /// </summary>
    public string GetPrefabForWidthAndHeight(MatchObjectDefinition definition, bool purchased = false)
    {
        return $"ProgressionDupe_Case_{(purchased ? "Purchased_" : string.Empty)}{definition.WidthInTiles}x{definition.HeightInTiles}";
    }

    public void CreateCase(DrawnObject mainNewObject)
    {
        // The test console flag bypasses the chance roll but not the board-space check for the new
        // object's prefab.
        if (ConsoleCommands.TEST_ALWAYS_PROGRESSION_DUPE || ShouldDupe(mainNewObject))
        {
            if (!Singleton<Board>.Instance.BoardTooFullFor(mainNewObject.Definition.PrefabName))
            {
                var newProgDupeCase = DrawnObject.CreateAndSwoopAndSetCustomLootBundle(GetPrefabForWidthAndHeight(mainNewObject.Definition), mainNewObject.DrawnCenter, mainNewObject.Definition.PrefabName, null, false, -0.5f);
            }
        }
    }

    /// <summary>
    /// Both conditions must hold: a dupe chance configured for the current area type (event or
    /// not), and a successful roll at that chance.
    /// </summary>
    private static bool ShouldDupe(DrawnObject mainNewObject)
    {
        return mainNewObject.Definition.HasDupeChance(Game.InAnEventArea) &&
               Globals.Chance(mainNewObject.Definition.GetDupeChance(Game.InAnEventArea));
    }


    /// <summary>
    /// The first prefab in the case's loot bundle is the loot. A missing or empty bundle shows an
    /// error message and yields null.
    /// </summary>
    private static string GetLoot(DrawnObject obj)
    {
        if (obj.CustomLootBundle == null || !obj.CustomLootBundle.HasPrefabLoot)
        {
            GuiManager.ErrorMessage("Tried to obtain prefab from loot bundle but it was empty.");
            return null;
        }

        return obj.CustomLootBundle.PrefabLoot[0];
    }

    /// <summary>
    /// Opens the purchase offer only for an unpurchased case whose timer exists and hasn't expired,
    /// and reports the click with the remaining time.
    /// </summary>
    public void CustomCall_ProgressionDupeDialogOpen(DrawnObject drawnObject)
    {
        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>> CustomCall_ProgressionDupeDialogOpen : " + drawnObject.Definition.PrefabName + " -- " + drawnObject.CustomLootBundle.HasLoot);
        var dupeId = GetDupeId(drawnObject);
        var isPurchased = ShopSaveManager.HasPurchasedProgressionDupe(dupeId);
        if( !isPurchased )
        {
            var timerData = LorraVex.GetTimerService().GetTimer(dupeId);
            if (timerData != null && timerData.Status != EnumTimerStatus.EXPIRED)
            {
                Singleton<InLevel_UIEventHandler>.Instance.ShowProgressionDupeOffer(drawnObject, GetLoot(drawnObject));
                GGAnalyticsHelper.SendProgressionDupeEvent("click", MatchObjectDefinition.Definitions[GetLoot(drawnObject)], 0, timerData.RemainingTime, -1);
            }
        }
    }

    public void CustomCall_ProgressionDupePurchasedTap(DrawnObject obj)
    {
        // Runs the shatter sequence as a coroutine on this singleton so that it spans several
        // frames.
        StartCoroutine(AwardDupe(obj));
    }

    /// <summary>
    /// Plays the particles and waits 0.8 s, plays the shatter sound and waits 0.2 s, then frees the
    /// particles and hides the glass and cracks. After another 0.75 s, it replaces the case with
    /// its loot and flashes the loot white. After each wait, it stops if the level changed or the
    /// object was destroyed; Unity's overloaded == makes a destroyed obj compare equal to null.
    /// </summary>
    IEnumerator AwardDupe(DrawnObject obj)
    {
        var particleSystems = obj.GetComponentsInChildren<ParticleSystem>();
        for (var i = 0; i < particleSystems.Length; ++i)   // reset the local scale for each particle system to the proper size
        {
            var ps = particleSystems[i];
            ps.transform.localScale = Vector3.one;
            ps.Play();
        }
        obj.GetComponent<ProgressionDupe>().explosionParent.transform.localScale = Vector3.one;   // the parent needs to be set back to 1 so that the large v2 explosion is at normal size

        var level = Game.Instance.CurrentLevel;

        yield return new WaitForSeconds(.8f);
        if (level != Game.Instance.CurrentLevel || obj == null)
        {
            //level has changed in the middle of the UI
            yield break;
        }

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_DupeGlassShatters);
        yield return new WaitForSeconds(.2f);
        if (level != Game.Instance.CurrentLevel || obj == null)
        {
            //level has changed in the middle of the UI
            yield break;
        }

        // The particles are unparented so that they outlive the case, each with its own auto-kill
        // timer of 3.
        particleSystems = obj.GetComponentsInChildren<ParticleSystem>();
        for (var i = 0; i < particleSystems.Length; ++i)
        {
            var ps = particleSystems[i];
            ps.transform.parent = null;
            var kill = ps.gameObject.AddComponent<Component_AutoKillTimer>();
            kill.Init(3f);
            ps.transform.localScale = Vector3.one;
        }
        obj.GetComponent<ProgressionDupe>().glass.enabled = false;
        obj.GetComponent<ProgressionDupe>().cracks.enabled = false;

        yield return new WaitForSeconds(.75f);
        if (level != Game.Instance.CurrentLevel || obj == null)
        {
            //level has changed in the middle of the UI
            yield break;
        }

        // The replacement uses the loot's definition, and the flash is applied to the new object.
        var repl = obj.DestroyAndReplaceWith(MatchObjectDefinition.Definitions[GetLoot(obj)]);
        Flasher.FlashWhite(repl); 
    }
}
