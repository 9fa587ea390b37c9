using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// On an alarm object: the alarm offer it carries and when it appeared; the object goes away when the offer times out.
/// </summary>
public class Component_AlarmBonus : MonoBehaviour
{
    public GGAlarmClock alarmClock;
    // When the offer appeared, in UTC seconds since 1970.
    public long startingTime;

    public void Init(GGAlarmClock alarm)
    {
        alarmClock = alarm;
        startingTime = (long)TimeStamp.Current;
        alarmClock.attachedDrawnObjectGuid = GetComponent<DrawnObject>().GUID.ToString();
    }

    public void InitFromSave(SaveData_DrawnObject data)
    {
        alarmClock = GGAlarmClockManager.GetAlarmClock(data.m_alarmBonusId);
        startingTime = data.m_alarmBonusStartingTime;
        if (alarmClock != null)
            alarmClock.attachedDrawnObjectGuid = GetComponent<DrawnObject>().GUID.ToString();
    }

    public float GetTimeRemaining()
    {
        if (alarmClock == null)
            return 0f;
        return Mathf.Max(0f, alarmClock.timeout - ((long)TimeStamp.Current - startingTime));
    }

    private void Update()
    {
        if (GetTimeRemaining() <= 0f)
            GetComponent<DrawnObject>().DestroyDrawnObject();
    }
}
