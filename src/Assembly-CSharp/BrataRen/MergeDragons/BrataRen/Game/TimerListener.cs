using System;

namespace BrataRen.MergeDragons
{
    /// <summary>
    ///     A callback the TimerService calls every second for a running timer: (timer id, duration, remaining, status).
    /// </summary>
    public class TimerListener
    {
        public TimerListener(string i_timerID, Action<string, double, double, EnumTimerStatus> i_callback)
        {
            TimerID = i_timerID;
            Callback = i_callback;
        }

        public string TimerID { get; private set; }

        public Action<string, double, double, EnumTimerStatus> Callback { get; private set; }
    }
}
