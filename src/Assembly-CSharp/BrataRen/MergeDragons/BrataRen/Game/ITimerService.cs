using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Named timers kept across runs, with listeners ticked every second, and the gap between the
    /// remote clock and this device's clock.
    /// </summary>
    public interface ITimerService
    {
        bool isDirty { get; }

        double RemoteLocalTimeDelta { get; }

        void UpdateRemoteTime();

        void MarkRemoteTimeDirty();

        void AddTimer(TimerData i_timerData, bool i_start = false);

        TimerData GetTimer(string i_timerID);

        void RemoveTimer(string i_timerID);

        void StopTimer(string i_timerID);

        List<string> GetTimerIDList();

        bool AddListener(string i_timerID, Action<string, double, double, EnumTimerStatus> i_listenerFunction);

        bool HasListener(string i_timerID);

        void RemoveAllListeners();

        DateTime UtcNow();
    }
}
