/*
 * Manages the monsters staying inside one home: a queue of sleepers that wake one at a time on a
 * timer, and a list of relaxers that leave at random. Each frame, Update moves the sleeper queue
 * forward, ejects relaxers, switches the Zzz and chimney particles, and keeps the progress meter
 * and sleep control in step. The queue head becomes currentSleeper and gets a sleep appointment of
 * SleepSeconds; when it finishes, SleeperDone sends that dragon out and the next frame starts the
 * next one. Paying premium currency sets m_spedUp, and the next sleeper update wakes everyone with
 * bonus work capacity. Sleep progress that passed while the app was suspended or closed is applied
 * through CheckForAppointmentProgress, and static helpers act across every home on the board.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;

using I2.Loc;


using System;
using System.Collections.Generic;

using UnityEngine;

// a component that should only apply to a Dragh (z) - not any general Monster
public class Component_MonsterHome : MonoBehaviour
{
    /// <summary>
    /// Exiting monsters are placed at this locator's position, and the Zzz particles are spawned at
    /// it and parented to it.
    /// </summary>
    public GameObject m_doorLocator;
    /// <summary>
    /// The chimney smoke shown while relaxers are inside is spawned at this locator and parented to
    /// it.
    /// </summary>
    public GameObject m_chimneyLocator;

    /// <summary>
    /// ExitHome swoops only for SwoopNearby (within a 2-cell radius of the home) and
    /// SwoopToAnywhere (to a free cell); OverlapHome leaves the monster at the door.
    /// </summary>
    public enum ExitHomeMovementTypeID { OverlapHome, SwoopNearby, SwoopToAnywhere }

    /// <summary>
    /// Indexed by m_ellispisCount (0..3), so the "Sleeping" header cycles through zero to three
    /// trailing dots.
    /// </summary>
    private static string[] k_ellipses = new string[] { "", ".", "..", "..." };

    /// <summary>
    /// Shared by all homes; UpdateSleepControl shows a home's sleep control only while that home is
    /// the focused one.
    /// </summary>
    public static Component_MonsterHome FocusedHome = null;

    /// <summary>
    /// Split across every monster on the board when paying to wake, e.g. 100 / 8 monsters gives 12
    /// each, before the per-dragon cap.
    /// </summary>
    private const int k_BONUS_WORK_CAPACITY_WHEN_PAYING_TO_WAKE = 100;
    /// <summary>
    /// New-player bonus pool; it is scaled down linearly as TotalDragonPower rises toward
    /// k_NEW_PLAYER_BONUS_ENDS_AT_DRAGON_POWER.
    /// </summary>
    private const int k_NEW_PLAYER_BONUS_OVERALL_WORK_CAPACITY = 35;
    private const int k_NEW_PLAYER_BONUS_ENDS_AT_DRAGON_POWER = 10;
    /// <summary>
    /// Caps each bonus on its own, and also caps their sum in SpedUp_WakeAllDragons.
    /// </summary>
    private const int k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON = 15;

    [HideInInspector]
    public DrawnObject m_drawnObject = null;
    /// <summary>
    /// Kept in arrival order; index 0 is always the one that TrySetNextSleeper makes the current
    /// sleeper, so dragons wake first-in, first-out.
    /// </summary>
    public List<Monster> Sleepers = new List<Monster>();
    [HideInInspector]
    public Monster currentSleeper = null;

    /// <summary>
    /// Drives only the header's dot animation; each time it completes, the dot count advances by
    /// one.
    /// </summary>
    public Timer m_ellipsisTimer = new Timer(1.4f); //180BPM, 4 beats is 1.4 sec (these funclets are about on a quarter beat (4 beats))
    private int m_ellispisCount = 0;
    [HideInInspector]
    public TimeStamp sleepAppointmentFinishTime = null;

    /// <summary>
    /// Non-null only while a progress bar is attached; UpdateProgressMeterPresence creates and
    /// removes the meter and its rider together.
    /// </summary>
    private Component_ProgressMeter m_progressMeter = null;
    private Component_ProgressMeterRider m_progressMeterRider = null;

    /// <summary>
    /// Set by a confirmed purchase and used in Update_Sleepers, which only runs while Sleepers is
    /// not empty; SpedUp_WakeAllDragons clears it.
    /// </summary>
    private bool m_spedUp = false;

    /// <summary>
    /// Created lazily on the first start and then reused through Stop, Clear and Play.
    /// </summary>
    private ParticleSystem m_zzzParticles = null;
    private ParticleSystem m_chimneySmoke = null;

    /// <summary>
    /// Relaxers do not count toward SoftCapacity; they are ejected from the front of the list.
    /// </summary>
    public List<Monster> Relaxers = new List<Monster>();
    /// <summary>
    /// Allows at most one enter or exit sound per frame when many monsters move at once; Update
    /// resets it at the start of each frame.
    /// </summary>
    private bool m_playedEnterExitSoundThisFrame = false;

    /// <summary>
    /// Premium cost per minute of the current sleeper's remaining time; each other queued sleeper
    /// costs a full SleepSeconds in minutes at a rate of 1.
    /// </summary>
    private float m_speedUpCostPerMinute = 0.50f;
    /// <summary>
    /// Captured when the dialog opens, so the confirmation charges the same amount that was shown.
    /// </summary>
    private int m_agreedUponSpeedUpCost = 1;

    /// <summary>
    /// Exists only when manual wake/sleep is enabled and this object is not an icon.
    /// </summary>
    private GameObject m_sleepControl;

    /// <summary>
    /// Strength is truncated, e.g. 3.9 gives a capacity of 3; HasSleepSpace compares only Sleepers
    /// against it.
    /// </summary>
    public int SoftCapacity
    {
        get
        {
            return (int)m_drawnObject.Strength;
        }
    }

    public Boolean HasSleepSpace
    {
        get
        {
            return Sleepers.Count < SoftCapacity;
        }
    }

    /// <summary>
    /// FloatRegister2 times 60, reduced by the alarm-clock percentage, e.g. 2 with a 25% reduction
    /// gives 120 × 0.75 = 90.
    /// </summary>
    public float SleepSeconds
    {
        get
        {
            float mins = m_drawnObject.Definition.FloatRegister2 * 60.0f;
            float adjustedMins = mins * (1.0f - GGAlarmClockManager.GetSleepReduction() / 100.0f);
            return adjustedMins;
        }
    }

    /// <summary>
    /// Returns null while no meter is attached, so callers must check before writing text.
    /// </summary>
    private UILabel ProgressBar_Header
    {
        get
        {
            if (m_progressMeterRider != null)
            {
                return m_progressMeterRider.OptionalLabel_1;
            }
            else
            {
                return null;
            }
        }
    }

    private UILabel ProgressBar_Time
    {
        get
        {
            if (m_progressMeterRider != null)
            {
                return m_progressMeterRider.OptionalLabel_2;
            }
            else
            {
                return null;
            }
        }
    }

    #region Unity functions
    /// <summary>
    /// Cached in Awake so that Start and the other methods, which dereference m_drawnObject without
    /// checks, find it already set.
    /// </summary>
    void Awake()
    {
        m_drawnObject = GetComponent<DrawnObject>();
    }

    private void Start()
    {
        // Applies sleep cycles that passed while the game was closed; it does nothing unless the
        // appointment has already been restored.
        if (m_drawnObject.LoadedFromSave)
        {
            CheckForAppointmentProgress();
        }

        if (MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED && !m_drawnObject.IsIcon)
        {
            // Instantiated under the in-world UI root, raised by the object's height and attached
            // to this home; UpdateSleepControl then toggles it each frame.
            m_sleepControl = Instantiate(PrefabDB.GetPrefab("NGUI_DragonSleepControl"), Board.InWorldUIRoot.transform) as GameObject;
            Component_DragonSleepControl dragonControl = m_sleepControl.GetComponent<Component_DragonSleepControl>();
            dragonControl.PositionOffset.y = m_drawnObject.m_originalHeightOffsetToTop;
            dragonControl.AttachTo(this);
        }
    }

    /// <summary>
    /// Called every frame while sleepers exist; the first call creates and parents the system, and
    /// later calls only Clear and Play it again when it has stopped, so a running system is left
    /// alone.
    /// </summary>
    private void TryStartSleepParticles()
    {
        if (m_zzzParticles == null)
        {
            m_zzzParticles = Globals.CreateFromPrefabAt("ParticleRoot_Zzz", m_doorLocator.transform.position).GetComponentInChildren<ParticleSystem>();
            m_zzzParticles.transform.parent = m_doorLocator.transform;
        }
        else if (m_zzzParticles.isStopped)
        {
            m_zzzParticles.Clear();
            m_zzzParticles.Play();
        }
    }

    private void TryStopSleepParticles()
    {
        // Unity's bool conversion of the component is false both when it was never created and
        // when it has been destroyed.
        if (m_zzzParticles && m_zzzParticles.isPlaying)
        {
            m_zzzParticles.Stop();
        }
    }

    /// <summary>
    /// Same lazy create-or-restart pattern as the sleep particles, driven by Relaxers instead of
    /// Sleepers.
    /// </summary>
    private void TryStartSmokeParticles()
    {
        if (m_chimneySmoke == null)
        {
            m_chimneySmoke = Globals.CreateFromPrefabAt("ParticleRoot_ChimneySmoke", m_chimneyLocator.transform.position).GetComponentInChildren<ParticleSystem>();
            m_chimneySmoke.transform.parent = m_chimneyLocator.transform;
        }
        else if (m_chimneySmoke.isStopped)
        {
            m_chimneySmoke.Clear();
            m_chimneySmoke.Play();
        }
    }

    private void TryStopSmokeParticles()
    {
        if (m_chimneySmoke && m_chimneySmoke.isPlaying)
        {
            m_chimneySmoke.Stop();
        }
    }

    private void CheckForAppointmentProgress()
    {
        if (sleepAppointmentFinishTime == null)
        {
            return;
        }

        // The appointment reports how many SleepSeconds-long cycles have elapsed; each cycle wakes
        // one sleeper.
        int numWakeups = sleepAppointmentFinishTime.Appointment_GetElapsedCycles((int)SleepSeconds, true);
        // Zero means there is nothing to wake yet; a negative count is reported and otherwise
        // ignored.
        if (numWakeups <= 0)
        {
            if (numWakeups < 0)
            {
                GuiManager.ErrorMessage("Energy Appointment wants to credit the player with negative energy. Something is wrong!");
            }
            return;
        }
        // Asking for more wakeups than there are sleepers simply wakes them all.
        Wake_N_Sleepers(numWakeups);
    }

    private void Update()
    {
        // Reset before anything below can enter or exit a monster, so the first such event this
        // frame still plays its sound.
        m_playedEnterExitSoundThisFrame = false;

        if (Sleepers.Count > 0)
        {
            Update_Sleepers();
        }

        if (Relaxers.Count > 0)
        {
            Update_Relaxers();
        }

        Update_Particles();

        UpdateProgressMeter();

        UpdateSleepControl();
    }

    private void Update_Particles()
    {
        if (Sleepers.Count > 0)
        {
            TryStartSleepParticles();
        }
        else
        {
            TryStopSleepParticles();
        }

        if (Relaxers.Count > 0)
        {
            TryStartSmokeParticles();
        }
        else
        {
            TryStopSmokeParticles();
        }
    }

    private void Update_Relaxers()
    {
        // Relaxers stay inside while one more active monster would overfill the board; otherwise a
        // random 5% roll each frame decides whether one leaves.
        if (Monster.WouldBoardBeTooFullOfActiveMonstersWithNMore(1))
        {
            return;
        }
        if (!Globals.Chance(0.05f))
        {
            return;
        }
        EjectARelaxer(false);
    }

    /// <summary>
    /// Removes the front relaxer, swoops it near the home with wandering on, and has it shout on a
    /// 50% roll.
    /// </summary>
    public void EjectARelaxer(bool tryShout)
    {
        if (Relaxers.Count == 0)
        {
            return;
        }
        Monster m = Relaxers[0];
        Relaxers.RemoveAt(0);
        ExitHome(m, ExitHomeMovementTypeID.SwoopNearby, true);

        if (Globals.Chance(0.5f))
        {
            Shouts.Shout(ShoutCategoryID.Hi, ShoutPrefabID.FloatingTextPro_ShoutYelloPurple, m);
        }
    }

    /// <summary>
    /// Monster Tapped - ejects a relaxing monster.
    /// </summary>
    public void Tapped()
    {
        EjectARelaxer(true);
    }

    private void Update_Sleepers()
    {
        // A purchased speed-up replaces the normal timer flow for this frame; all sleepers wake,
        // and the dot animation is not advanced.
        if (m_spedUp)
        {
            SpedUp_WakeAllDragons();
            UpdateProgressMeterPresence();
            return;
        }

        // With no current sleeper, the queue head is promoted and its timer started; otherwise the
        // running appointment is checked.
        if (currentSleeper == null)
        {
            TrySetNextSleeper();
        }
        else
        {
            Update_Sleeper();
        }

        m_ellipsisTimer.Update(Time.deltaTime);
        if (m_ellipsisTimer.Done)
        {
            m_ellispisCount++;
            // Wraps 0..3 so the index always stays inside k_ellipses.
            m_ellispisCount %= 4;
            m_ellipsisTimer.Reset();
        }
    }
    #endregion

    /// <summary>
    /// The count is taken before the lists are cleared; sleepers leave without a work-capacity
    /// refresh and without wandering, while relaxers are set to wander.
    /// </summary>
    public int EjectAllMonstersWithoutRest()
    {
        int numEjected = Sleepers.Count + Relaxers.Count;

        foreach (Monster m in Sleepers)
        {
            ExitHome(m, ExitHomeMovementTypeID.SwoopToAnywhere, false);
        }
        // The lists are cleared after their loops because changing a List during foreach throws.
        Sleepers.Clear();
        currentSleeper = null;

        foreach (Monster m in Relaxers)
        {
            ExitHome(m, ExitHomeMovementTypeID.SwoopToAnywhere, true);
        }
        Relaxers.Clear();

        UpdateProgressMeterPresence();

        return numEjected;
    }

    /// <summary>
    /// Trigger wake action for all dragons in this dragh (z)
    /// </summary>
    /// <returns>The number of dragons sleeping</returns>
    public int WakeAllSleepers()
    {
        // Every sleeper gets a plain RefreshWorkCapacity with no bonus; the count is taken before
        // clearing.
        int numSleeping = Sleepers.Count;

        foreach (Monster m in Sleepers)
        {
            m.RefreshWorkCapacity();
            ExitHome(m, ExitHomeMovementTypeID.SwoopToAnywhere, false);
        }
        Sleepers.Clear();
        currentSleeper = null;

        UpdateProgressMeterPresence();

        return numSleeping;
    }

    //wisdom tree wants force a dragon or dragons out
    public void ForceDragonOutOfHome(Monster dragon, ExitHomeMovementTypeID exitHomeMovement, bool setToWander)
    {
        // Relaxers are checked before sleepers; a mismatch with HomeCurrentlyInside is reported,
        // but the dragon is still removed and exited.
        if (Relaxers.Contains(dragon))
        {
            if (dragon.HomeCurrentlyInside != this)
            {
                GuiManager.ErrorMessage("Trying to force a dragon out of a home that the Monster.HomeCurrentlyInside doesn't think it's in.");
            }

            Relaxers.Remove(dragon);
            ExitHome(dragon, exitHomeMovement, setToWander);
        }
        else if (Sleepers.Contains(dragon))
        {
            if (dragon.HomeCurrentlyInside != this)
            {
                GuiManager.ErrorMessage("Trying to force a dragon out of a home that the Monster.HomeCurrentlyInside doesn't think it's in.");
            }

            // Clearing the current sleeper lets the next Update promote the new head and restart
            // the timer for it.
            if (currentSleeper == dragon)
            {
                currentSleeper = null;
            }
            Sleepers.Remove(dragon);
            ExitHome(dragon, exitHomeMovement, setToWander);
            // The meter is only reconsidered once the queue is empty; otherwise the next frame's
            // promotion keeps it present.
            if (Sleepers.Count == 0)
            {
                UpdateProgressMeterPresence();
            }
        }
        else
        {
            GuiManager.ErrorMessage("Trying to force a dragon out of a home that it's not in.");
        }
    }

    public void SpedUp_WakeAllDragons()
    {
        // Computed once and applied to every sleeper; e.g. 40 monsters gives a purchase bonus of
        // 100/40 → 2, and at dragon power 4 the new-player bonus is 0.6 × 35 / 40 → 0 + 1 = 1, for
        // 3 in total, capped at 15.
        int bonusEnergyPerDragonForPurchase = CalculateBonusWorkCapacityPerDragonForPurchaseWakeAll(Sleepers.Count);
        int bonusEnergyForNewPlayer = GetNewPlayerBonusEnergyForSingleDragon();
        int bonusEnergy = bonusEnergyPerDragonForPurchase + bonusEnergyForNewPlayer;
        if (bonusEnergy > k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON)
        {
            bonusEnergy = k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON;
        }
        foreach (Monster m in Sleepers)
        {
            m.RefreshWorkCapacity(bonusEnergy);  //b/c we're paying to wake up, Dragons wake up with a Work Capacity boost
            ExitHome(m, ExitHomeMovementTypeID.SwoopToAnywhere, false);
        }
        Sleepers.Clear();
        currentSleeper = null;
        // Cleared so that one purchase wakes the queue only once.
        m_spedUp = false;

        UpdateProgressMeterPresence();

        FloatingText.CreateInfoText(ScriptLocalization.Script.Info_BonusEnergy, InfoTextColorID.Green, m_drawnObject);
    }

    // /!\ IMPORTANT: THIS CLASS MUST STAY IN SYNC (or better have its functionality moved) to RefreshWorkCapacity() IN Monster.cs!
    // /!\ THIS IS CURRENTLY CALLED BEFORE ADDING THE PURCHASES DRAGON TO THE RELEVANT COLLECTION (sleepers & inDungeon)!!!
    private int CalculateBonusWorkCapacityPerDragonForPurchaseWakeAll(int forNumDragons)
    {
        // Guards the division below; forNumDragons is used only for this zero check.
        if (Monster.NumMonsters == 0 || forNumDragons == 0)
        {
            return 0;
        }
        // E.g. 8 monsters gives 12; 5 gives 20, capped to 15; 150 gives 0, raised to the floor of
        // 1.
        int bonus = (int)((float)k_BONUS_WORK_CAPACITY_WHEN_PAYING_TO_WAKE / Monster.NumMonsters);
        if (bonus < 1)
        {
            bonus = 1;
        }
        if (bonus > k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON)
        {
            bonus = k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON;
        }

        return bonus;
    }

    // /!\ IMPORTANT: THIS CLASS MUST STAY IN SYNC (or better have its functionality moved) to RefreshWorkCapacity() IN Monster.cs!
    // /!\ THIS IS CURRENTLY CALLED BEFORE ADDING THE PURCHASES DRAGON TO THE RELEVANT COLLECTION (sleepers & inDungeon)!!!
    private int GetNewPlayerBonusEnergyForSingleDragon()
    {
        // No bonus once total dragon power reaches 10, or when there are no monsters to divide by.
        if (Monster.NumMonsters == 0 || DrawnObject.TotalDragonPower >= k_NEW_PLAYER_BONUS_ENDS_AT_DRAGON_POWER)
        {
            return 0;
        }

        // Fraction of the way below the threshold, e.g. power 4 gives (10 − 4) / 10 = 0.6 of the
        // 35-point pool.
        float bonusMultiplier = (k_NEW_PLAYER_BONUS_ENDS_AT_DRAGON_POWER - DrawnObject.TotalDragonPower) / 10.0f;
        float totalBonusEnergy = k_NEW_PLAYER_BONUS_OVERALL_WORK_CAPACITY;
        totalBonusEnergy = bonusMultiplier * k_NEW_PLAYER_BONUS_OVERALL_WORK_CAPACITY;

        // The +1 gives at least 1 while the bonus applies; e.g. power 0 and 7 monsters gives 35 /
        // 7 + 1 = 6.
        int theBonus = (int)(totalBonusEnergy / Monster.NumMonsters) + 1;
        if (theBonus > k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON)
        {
            theBonus = k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON;
        }

        return theBonus;
    }

    /// <summary>
    /// Wakes up to numToWake sleepers from the front of the queue and returns them; zero returns an
    /// empty list without touching anything.
    /// </summary>
    public List<Monster> Wake_N_Sleepers(int numToWake, int bonusEnergy = 0)
    {
        List<Monster> monstersWoken = new List<Monster>();
        if (numToWake == 0)
        {
            return monstersWoken;
        }

        foreach (Monster m in Sleepers)
        {
            m.RefreshWorkCapacity(bonusEnergy);
            ExitHome(m, ExitHomeMovementTypeID.SwoopToAnywhere, false);
            monstersWoken.Add(m);

            if (monstersWoken.Count >= numToWake)
            {
                break;
            }
        }
        // Removal happens in a second loop because Sleepers cannot change while the first foreach
        // walks it.
        foreach (Monster m in monstersWoken)
        {
            Sleepers.Remove(m);
        }

        // The queue head, if any, becomes current; the meter is only reconsidered when the queue
        // is empty.
        currentSleeper = (Sleepers.Count > 0) ? Sleepers[0] : null;

        if (currentSleeper == null)
        {
            UpdateProgressMeterPresence();
        }

        return monstersWoken;
    }

    private void Update_Sleeper()
    {
        // When the running appointment finishes, the current sleeper is woken; presence is then
        // refreshed so a newly promoted sleeper gets its meter.
        if (sleepAppointmentFinishTime != null && sleepAppointmentFinishTime.Done)
        {
            SleeperDone();
        }

        UpdateProgressMeterPresence();
    }

    /// <summary>
    /// Attaches the meter only when there is both a current sleeper and a non-empty queue, and
    /// detaches it as soon as either fails; repeated calls change nothing between those
    /// transitions.
    /// </summary>
    private void UpdateProgressMeterPresence()
    {
        if (m_progressMeter == null)
        {
            if (currentSleeper != null && Sleepers.Count > 0)
            {
                m_progressMeter = m_drawnObject.AttachProgressBar("NGUI_InWorld_ProgressMeter_Sleep");
                m_progressMeterRider = m_progressMeter.ProgressBar.GetComponent<Component_ProgressMeterRider>();

                // The meter's speed-up button leads into the purchase flow through
                // Event_SpeedUpClicked.
                m_progressMeter.TryInitSpeedUpButton(Event_SpeedUpClicked);

                // A newly shown meter may be the one that should carry the rewarded-video wake
                // button.
                UpdateMonsterHomeRewardedVideoOverlay();
            }
        }
        else
        {
            if (currentSleeper == null || Sleepers.Count <= 0)
            {
                if (m_progressMeter != null)
                {
                    m_progressMeter.DetachProgressBar();
                    m_progressMeter = null;
                    m_progressMeterRider = null;
                }
            }
        }
    }

    private void UpdateProgressMeter()
    {
        if (m_progressMeter == null || sleepAppointmentFinishTime == null)
        {
            return;
        }

        float secondsLeft = sleepAppointmentFinishTime.SecondsLeft;
        // Fraction of sleep already done, e.g. SleepSeconds 90 with 30 left gives 60/90 ≈ 0.67.
        float val = (SleepSeconds - secondsLeft) / SleepSeconds;

        // When the slider already matches, the return also skips the label refresh, so the time
        // text and dots only change when progress moves.
        if (Mathf.Approximately(m_progressMeter.ProgressBarSlider.value, val))
        {
            return;
        }

        m_progressMeter.ProgressBarSlider.value = val;

        string timeString = Timer.GetDisplayString(secondsLeft, false);
        string headerString = ScriptLocalization.Script.Sleeping + k_ellipses[m_ellispisCount];

        if (Sleepers.Count > 1)
        {
            // With several sleepers the header is prefixed by their count, e.g. "(3) " followed by
            // the sleeping text and dots.
            headerString = "(" + Sleepers.Count + ") " + headerString;
        }

        // Both labels are written when the time label is present.
        if (ProgressBar_Time != null)
        {
            ProgressBar_Time.text = timeString;
            ProgressBar_Header.text = headerString;
        }
    }

    private void UpdateSleepControl()
    {
        if (m_sleepControl != null)
        {
            // If no home holds focus, Monster.SetHomeFocus is asked to choose one; only the
            // focused home's control is then shown.
            if (FocusedHome == null)
            {
                Monster.SetHomeFocus();
            }
            m_sleepControl.SetActive(FocusedHome == this);
        }
    }

    /// <summary>
    /// Wake up sleeping dragon.
    /// </summary>
    private void SleeperDone()
    {
        // A naturally finished sleeper gets only the new-player bonus, with no purchase bonus.
        int bonusEnergy = GetNewPlayerBonusEnergyForSingleDragon();
        currentSleeper.RefreshWorkCapacity(bonusEnergy);

        Sleepers.Remove(currentSleeper);
        //ApplyEnergyToN dragons hard-caps at the dungeon capacity of the board, and both roam_n_worker() and ArrangeMonstersInLevel() 
        //will only use the top N dragons after sorting by work capacity.  So we don't lose anything by doing capacity-sensitive 
        //auto-activate code below - we're only exiting the home one-at-a-time.
        //We need these states separate if we want easily deterministic auto-wake-up code (which we want) - e.g., the player doesn't 
        //want a new dragon to be magically woken up if she just got disturbed and exited her clubroom one-at-a-time...
        bool isBoardTooFull = Monster.IsBoardTooFullOfActiveMonsters();

        // The dragon leaves overlapping the home and is set to wander only when the board is
        // already too full of active monsters.
        ExitHome(currentSleeper, ExitHomeMovementTypeID.OverlapHome, isBoardTooFull);
        // Nulling the current sleeper lets the next frame's TrySetNextSleeper start the following
        // dragon's timer.
        currentSleeper = null;

        UpdateProgressMeterPresence();
    }

    private void TrySetNextSleeper() //nonsleeping means here that CurrentSleeper = null
    {
        if (Sleepers.Count == 0)
        {
            return;
        }

        // The same TimeStamp object is created once and then reset to a full SleepSeconds for each
        // new head.
        currentSleeper = Sleepers[0];
        if (sleepAppointmentFinishTime == null)
        {
            sleepAppointmentFinishTime = new TimeStamp((int)SleepSeconds);
        }
        else
        {
            sleepAppointmentFinishTime.ResetTo((int)SleepSeconds);
        }
    }

    public void EnterHome(Monster monster, HomeEnterReasonID reason, bool loadedFromSave)
    {
        if (reason == HomeEnterReasonID.Sleep)
        {
            // Sleepers join at the back of the queue; when loading, only the first restored
            // sleeper becomes current, and only if a saved appointment exists, so its saved
            // remaining time carries on.
            Sleepers.Add(monster);
            if (loadedFromSave)
            {
                //restore the current sleeper if we're loading from the save
                if (Sleepers.Count == 1 && sleepAppointmentFinishTime != null)
                {
                    currentSleeper = monster;
                }
            }
        }
        else if (reason == HomeEnterReasonID.Relax)
        {
            Relaxers.Add(monster);

            // The game tip about dragons chilling is requested each time a relaxer enters.
            TomeTip.ShowGameTip(GameTipTypeID.Tip_DragonsChill);
        }
        else
        {
            GuiManager.ErrorMessage("Unhandled HomeEnterReasonID in EnterHome: " + reason);
        }

        // Whatever the reason, the monster is marked as inside this home and deactivated on the
        // board.
        monster.HomeCurrentlyInside = this;
        monster.SetActiveState(false);

        // No enter sound plays until the level has finished loading, and at most one plays per
        // frame.
        if (!m_playedEnterExitSoundThisFrame && Game.Instance.CurrentLevel.LoadComplete)
        {
            Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_MonsterEnterHome, m_drawnObject.Root);
            m_playedEnterExitSoundThisFrame = true;
        }

        //do these only if it's not the case that we're loading the home state manually (vs. dynamically as the monster arrives)
        if ((!loadedFromSave) && Game.Instance.CurrentLevel.LoadComplete)
        {
            Tween.StopTweensOn(monster);
            ShowSleepGameTips();
            UpdateMonsterHomeRewardedVideoOverlay();
        }
    }

    private void ShowSleepGameTips()
    {
        // Only runs when no monster is active on the board; the sleeper counts below are this
        // home's alone.
        if (Monster.ActiveMonsters.Count == 0)
        {
            Boolean showedTip = false;
            if (MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED)
            {
                //show prompt to wake up to continue
                if (Sleepers.Count >= 5)
                {
                    // With manual wake enabled, only five or more sleepers trigger the wake
                    // prompt.
                    showedTip = TomeTip.ShowGameTip(GameTipTypeID.Tip_WakeTest_AllAsleep);
                }
            }
            else
            {
                if (Sleepers.Count > 1)
                {
                    showedTip = TomeTip.ShowGameTip(GameTipTypeID.Tip_AllAsleep);
                }
                // The many-sleepers tip is tried only if the all-asleep tip did not show.
                if (!showedTip && Sleepers.Count >= 5)
                {
                    showedTip = TomeTip.ShowGameTip(GameTipTypeID.Tip_ManySleep);
                }
            }

            if (!showedTip)
            {
                // When no tip was shown, the dragons-asleep headline and map-arrow reminder
                // appear, the music fades, and any wind-loot data is notified.
                Singleton<InLevel_UIEventHandler>.Instance.Headline_DragonsAsleep_Transitioner.Show(false);
                Singleton<InLevel_UIEventHandler>.Instance.Headline_DragonsAsleep_WorldMapArrowReminder.Show();
                MusicManager.AudioPlayer.FadeOut(5.0f, 0.0f, true);

                if (Game.Instance.CurrentLevel.Data.WindLootData != null)
                {
                    Game.Instance.CurrentLevel.Data.WindLootData.AllCampMonstersAsleep();
                }
            }
        }
    }

    /// <summary>
    /// This wakes up the given dragon and bumps their total work capacity.
    /// </summary>
    public void ForceWakeUpDragon(Monster monster)
    {
        // Refreshes with no bonus and exits before removal; if this was the current sleeper, the
        // next one is promoted at once, so its timer restarts now rather than on the next frame.
        monster.RefreshWorkCapacity(); 

        ExitHome(monster, ExitHomeMovementTypeID.SwoopToAnywhere, false);

        Sleepers.Remove(monster);
        if (currentSleeper == monster)
        {
            currentSleeper = null;
            TrySetNextSleeper();
            UpdateProgressMeterPresence();
        }
        // The message always reports one dragon woken.
        FloatingText.CreateInfoText(string.Format(ScriptLocalization.Script.Rewarded_Woke_Up_N_Dragons, 1), InfoTextColorID.Blue, m_drawnObject);
    }
    /// <summary>
    /// Wakes up all Dragons and gives them Work Capacity as if they came out of their own rooms to wander instead of Sleep.
    /// </summary>
    public void ForceWakeAllDragons()
    {
        foreach (Monster m in Sleepers)
        {
            // Sleepers get the new-player bonus; relaxers below get a plain refresh; neither group
            // is set to wander.
            m.RefreshWorkCapacity(GetNewPlayerBonusEnergyForSingleDragon());
            ExitHome(m, ExitHomeMovementTypeID.SwoopToAnywhere, false);
        }
        Sleepers.Clear();
        currentSleeper = null;
        foreach (Monster m in Relaxers)
        {
            m.RefreshWorkCapacity(); 
            ExitHome(m, ExitHomeMovementTypeID.SwoopToAnywhere, false);
        }
        Relaxers.Clear();
        UpdateProgressMeterPresence();
    }

    public Monster GetBestMonster()
    {
        Monster best = null;
        // True when more than 60 seconds remain; in that case every sleeper competes, otherwise
        // only the current sleeper does. This requires a non-null appointment.
        bool almostDone = (sleepAppointmentFinishTime.Appointment_SecondsUntil() > 60);
        foreach (Monster m in Sleepers)
        {
            bool isntCurrentSleeper = (currentSleeper != m);
            if (isntCurrentSleeper && !almostDone)
            {
                continue;
            }

            if (best == null)
            {
                best = m;
            }
            else
            {
                // Strictly greater, so on ties the earlier sleeper in the queue is kept.
                if (m.MonsterDef.WorkCapacity > best.MonsterDef.WorkCapacity)
                {
                    best = m;
                }
            }
        }

        return best;
    }
    public static void AwakeAllDragons()
    {
        // Null means no home category exists, so there is nothing to wake.
        List<Component_MonsterHome> allHomes = GetAllMonsterHomes();
        if (allHomes == null)
        {
            return;
        }

        foreach (Component_MonsterHome home in allHomes)
        {
            home.ForceWakeAllDragons();
        }
    }

    private static void UpdateMonsterHomeRewardedVideoOverlay()
    {
        if (!MergeDragonsAppConfig.REWARDED_VIDEO_ENABLED)
        {
            return;
        }
        if (Monster.ActiveMonsters.Count > 0)
        {
            //there should not be wake up overlay when at least one monster is active
            return;
        }

        // E.g. a threshold of 3 with 3 views already watched leaves 0, and no overlay is offered.
        int remainingSleepRewardedVideos = MergeDragonsAppConfig.RV_DRAGON_SLEEP_DAILY_THRESHOLD - Game.Instance.player.rvDragonSleepWatchCount;
        if (remainingSleepRewardedVideos <= 0)
        {
            return;
        }
        // Only one rewarded-video button exists at a time across all homes.
        if (Component_SleepingBar.activeRewardedVideoButton != null)
        {
            return;
        }

        Component_MonsterHome bestVideoCanditateHome = GetRewardedVideoCandidateHome(GetAllMonsterHomes());
        if (bestVideoCanditateHome != null)
        {
            ShowRewardedVideoOverlay(bestVideoCanditateHome);
        }
    }

    private static void ShowRewardedVideoOverlay(Component_MonsterHome videoCanditateHome)
    {
        // A candidate home whose meter is not attached has no bar to show the button on.
        Component_ProgressMeterRider progressBar = videoCanditateHome.m_progressMeterRider;
        if (progressBar == null)
        {
            return;
        }
        Component_SleepingBar sleepingDragonProgress = progressBar.GetComponent<Component_SleepingBar>();
        // The button is shown only when the bar has a sleeping-bar component and manual wake is
        // disabled.
        if (sleepingDragonProgress != null && !MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED)
        {
            sleepingDragonProgress.ShowRewardedVideoButton(videoCanditateHome);
        }
    }

    /// <summary>
    /// Return the home of the sleeping dragon with the highest work capacity
    /// that still has more than a minute of sleep left.
    /// </summary>
    private static Component_MonsterHome GetRewardedVideoCandidateHome(List<Component_MonsterHome> allHomes)
    {
        if (allHomes == null)
        {
            return null;
        }

        // Sleepers from every home are pooled, with a lookup back to each one's home for the
        // filter below.
        List<Monster> monsters = new List<Monster>();
        Dictionary<Monster,Component_MonsterHome> lookup = new Dictionary<Monster,Component_MonsterHome>();
        foreach (Component_MonsterHome home in allHomes)
        {
            if (home.Sleepers.Count > 0)
            {
                monsters.AddRange(home.Sleepers);
            }
            
            // This is just to find back home by the monster
            foreach(Monster m in home.Sleepers)
            {
                lookup.Add(m, home);
            }
        }

        // Sort the monsters by their work capacity, highest first.
        monsters.Sort((d1, d2) => {
            // Descending by work capacity; List.Sort is unstable, so ties come out in no fixed
            // order.
            return d2.MonsterDef.WorkCapacity.CompareTo(d1.MonsterDef.WorkCapacity);
        });

        // Filter and find the home we`re creating the video offer for.
        foreach (Monster m in monsters)
        {
            if (lookup.ContainsKey(m)) {
                Component_MonsterHome home = lookup[m];
                if (home.sleepAppointmentFinishTime != null) {
                    // The first dragon in capacity order whose home has more than 60 seconds of
                    // sleep left decides the home.
                    bool almostDone = (home.sleepAppointmentFinishTime.Appointment_SecondsUntil() > 60);
                    if (almostDone)
                    {
                        return home;
                    }
                }
            }
        }
        return null;
    }

    public static List<Component_MonsterHome> GetAllMonsterHomes()
    {
        // Returns null when the category or its list is missing, but an empty list when none of
        // the objects has this component; callers check for null.
        if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.MonsterHouse))
        {
            return null;
        }
        List<DrawnObject> monsterHomesList = DrawnObject.CategoryObjects[CategoryID.MonsterHouse];
        if (monsterHomesList == null)
        {
            return null;
        }

        List<Component_MonsterHome> componentMonsterHomesList = new List<Component_MonsterHome>();
        foreach (DrawnObject dObj in monsterHomesList)
        {
            Component_MonsterHome cMonHome = dObj.GetComponent<Component_MonsterHome>();
            if (cMonHome != null)
            {
                componentMonsterHomesList.Add(cMonHome);
            }
        }

        return componentMonsterHomesList;
    }

    //exit home - setToWander refers to whether you set the monster wandering.  If setToWander is false the monster
    //stays where he is (otherwise he'll swoop his way down to the board somewhere.
    public void ExitHome(Monster monster, ExitHomeMovementTypeID exitMovement, bool setToWander)
    {
        // Only handles the monster and effects; callers are responsible for removing it from
        // Sleepers or Relaxers.
        ObjectAnim.PlaySpawnedSomething(m_drawnObject);

        if (!m_playedEnterExitSoundThisFrame)
        {
            Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_MonsterExitHome, m_drawnObject.Root);
            m_playedEnterExitSoundThisFrame = true;
        }

        monster.SetActiveState(true);
        // The monster is placed at the door before the appear animation and any swoop, so it
        // visibly comes out of the home.
        monster.SetDrawnPosition(m_doorLocator.transform.position);    //drivers move from door as if they came out of it
        ObjectAnim.PlayNewObjectAppear(monster, true);
        monster.ExitedHome(setToWander, m_drawnObject);
        monster.HomeCurrentlyInside = null;

        // OverlapHome matches neither branch, so the monster stays at the door.
        if (exitMovement == ExitHomeMovementTypeID.SwoopToAnywhere)
        {
            Globals.SwoopDropToFreeMetaCell(monster);
        }
        else if (exitMovement == ExitHomeMovementTypeID.SwoopNearby)
        {
            Globals.SwoopOffGridObjectToLocationInCellRadius(monster, 2, m_drawnObject.Position2D);
        }

        Singleton<MusicManager>.Instance.TryStartOrContinueTrack();
    }

    private int GetSpeedUpCost()
    {
        if (Sleepers.Count == 0)
        {
            return 0;
        }

        // E.g. 600 seconds left and 3 sleepers with SleepSeconds 1800 gives 0.5 × 10 + 2 × 30 =
        // 65. This requires the appointment to exist whenever there are sleepers.
        float cost = m_speedUpCostPerMinute * (sleepAppointmentFinishTime.SecondsLeft / 60) + (Sleepers.Count - 1) * (SleepSeconds / 60);
        int intCost = (int)cost;

        // Any positive queue costs at least 1, so 0 only ever means there are no sleepers.
        if (intCost <= 0)
        {
            intCost = 1;
        }
        return intCost;
    }

    public void Event_SpeedUpClicked()
    {
        m_agreedUponSpeedUpCost = GetSpeedUpCost();
        // A cost of 0 means there is nothing to wake, so it is recorded and no dialog opens.
        if (m_agreedUponSpeedUpCost == 0)
        {
            Globals.RecordException("Invalid sleep speed up cost", "cost: " + m_agreedUponSpeedUpCost + "; currentSleeper not null: " + (currentSleeper != null) + "; Sleeper Count: " + Sleepers.Count);
            return;
        }

        // The confirmation calls Event_SpeedUpConfirmed and is stacked on any open popups.
        PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(ScriptLocalization.Script.Dialog_WakeAll_Title, ScriptLocalization.Script.Dialog_WakeAll_Body, CurrencyID.Premium, m_agreedUponSpeedUpCost, true, null, false, Event_SpeedUpConfirmed, null), PopupAdditionMode.STACK);
    }

    public void Event_SpeedUpConfirmed()
    {
        // Affordability is checked again at confirm time, because the balance may have changed
        // since the dialog opened.
        if (!Currencies.CanAfford(CurrencyID.Premium, m_agreedUponSpeedUpCost))
        {
            GuiManager.ErrorMessage("Somehow confirmed a speed up when the player can't afford it. Cost: " + m_agreedUponSpeedUpCost + " " + CurrencyID.Premium);
            return;
        }

        //set up for speed up from now on
        m_spedUp = true;
        if (m_progressMeter != null)
        {
            m_progressMeter.ActivateSpeedUp();
        }
        Globals.CreateFromPrefabAt("ParticleRoot_SpeedUp", m_drawnObject.DrawnObjectPosition);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WakeDragons);
       
        // The charge uses the amount agreed when the dialog opened, tagged as a wake-up spend
        // against this home's definition and GUID.
        Currencies.Charge(CurrencyID.Premium, m_agreedUponSpeedUpCost, EnumEconSpendType.WAKE_UP, m_drawnObject.Definition, (long)m_drawnObject.GUID,null,null);
        Track.SpendGems(Game.Instance.CurrentLevel.Data.LevelID, m_agreedUponSpeedUpCost, "Sleep Speed Up");
        Track.SpendGems_SpeedUpSleep(m_agreedUponSpeedUpCost);
    }

    public static void Application_UnSuspended()
    {
        if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.MonsterHouse))
        {
            return;
        }
        // Homes in a friend's camp are not advanced on resume.
        if (Game.GameState == GameStateID.InFriendCamp)
        {
            return;
        }

        List<DrawnObject> monsterHomes = DrawnObject.CategoryObjects[CategoryID.MonsterHouse];
        Component_MonsterHome componentMonsterHome = null;
        foreach (DrawnObject dObj in monsterHomes)
        {
            if (dObj != null)
            {
                componentMonsterHome = dObj.GetComponent<Component_MonsterHome>();
            }
            if (componentMonsterHome == null)
            {
                GuiManager.ErrorMessage("Monster Home Component is NULL when it should not be.");
            }
            else
            {
                // Each home applies whatever sleep cycles elapsed while the app was suspended.
                componentMonsterHome.UnSuspended();
            }
        }
    }

    public void UnSuspended()
    {
        CheckForAppointmentProgress();
    }

    //used only by Retire Event window to report how long you'd have to wait to get the rest you deserve!
    public float GetSleepSecondsLeftForAllOccupants()
    {
        float retVal = 0f;

        // The current sleeper's remaining time plus a full SleepSeconds for each other queued
        // sleeper, e.g. 30 + 2 × 90 = 210; relaxers add nothing.
        if (currentSleeper != null && sleepAppointmentFinishTime != null && sleepAppointmentFinishTime.Going)
        {
            retVal += sleepAppointmentFinishTime.SecondsLeft;
        }
        if (Sleepers.Count > 1)
        {
            int numSleepersMinusOne = Sleepers.Count - 1;
            retVal += (numSleepersMinusOne * SleepSeconds);
        }
        return retVal;
    }

    #region Save/Load
    public SaveData_MonsterHome GetSaveDataObject()
    {
        SaveData_MonsterHome retVal = new SaveData_MonsterHome();

        // GUID lists are only filled when the matching collection is not empty.
        if (Sleepers != null && Sleepers.Count > 0) {
            retVal.m_sleeperGuids = new List<UInt64>();
            foreach (Monster m in Sleepers) {
                retVal.m_sleeperGuids.Add(m.GUID);
            }
        }

        if (Relaxers != null && Relaxers.Count > 0) {
            retVal.m_relaxerGuids = new List<UInt64>();
            foreach (Monster m in Relaxers) {
                retVal.m_relaxerGuids.Add(m.GUID);
            }
        }

        // The appointment is saved only while sleepers exist, so a leftover timer from an emptied
        // queue is dropped.
        if (sleepAppointmentFinishTime != null && Sleepers != null && Sleepers.Count > 0)
        {
            retVal.m_existsSleepAppt = true;
            retVal.m_sleepTimeAppointment = sleepAppointmentFinishTime.GetSaveDataObject();
        }
        else
        {
            retVal.m_existsSleepAppt = false;
        }

        return retVal;
    }

    public void InitFromSaveData(SaveData_MonsterHome data)
    {
        if (data.m_sleeperGuids != null)
        {
            // Each entry maps a monster GUID to this home's GUID in Monster's static loading map;
            // a duplicate is logged, and the first mapping is kept.
            foreach (UInt64 guid in data.m_sleeperGuids)
            {
                // adding the guid has to happen asap because the Monster Home might get loaded after the monster
                // so the game removed the sleeper guid because it thinks the player has no sleeper.
                if (!Monster.LoadingSleeperToHomeGuidMap.ContainsKey(guid))
                {
                    Monster.LoadingSleeperToHomeGuidMap.Add(guid, m_drawnObject.GUID);
                }
                else
                {
                    Debug.LogWarning("Tried to add duplicate monster to Monster.LoadingSleeperToHomeGuidMap: " + guid);
                }
            }
        }

        if (data.m_relaxerGuids != null)
        {
            foreach (UInt64 guid in data.m_relaxerGuids)
            {
                if (!Monster.LoadingRelaxerToHomeGuidMap.ContainsKey(guid))
                {
                    Monster.LoadingRelaxerToHomeGuidMap.Add(guid, m_drawnObject.GUID);
                }
                else
                {
                    Debug.LogWarning("Tried to add duplicate monster to Monster.LoadingRelaxerToHomeGuidMap: " + guid);
                }
            }
        }

        if (data.m_existsSleepAppt)
        {
            // The restored appointment lets EnterHome make the first loaded sleeper current and
            // lets Start apply cycles that elapsed.
            sleepAppointmentFinishTime = new TimeStamp(data.m_sleepTimeAppointment);
        }
    }
    #endregion

    public void SetFocused()
    {
        // Makes this the only home whose sleep control UpdateSleepControl shows.
        FocusedHome = this;
    }
}
