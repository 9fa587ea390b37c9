using System;

namespace BrataRen.MergeDragons
{
    /// <summary>
    ///     A timer kept (and saved) by the TimerService: it runs Duration seconds from ActivationTime.
    /// </summary>
    public class TimerData
    {
        public TimerData(string id, DateTime activationTime, double duration, bool remoteSyncFlag = false)
        {
            ID = id;
            ActivationTime = activationTime;
            Duration = duration;
            RemoteSyncFlag = remoteSyncFlag;
            RemainingTime = duration;
        }

        public string ID { get; set; }

        public DateTime ActivationTime { get; set; }

        /// <summary>
        ///     Length of the timer, in seconds.
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        ///     Seconds left; the TimerService keeps it up to date.
        /// </summary>
        public double RemainingTime { get; set; }

        /// <summary>
        ///     When set, the remaining time is driven from the remote clock rather than recomputed from the device clock.
        /// </summary>
        public bool RemoteSyncFlag { get; set; }

        public EnumTimerStatus Status { get; set; }

        public float GetRemainingTimePercentage()
        {
            if (Duration <= 0) return 0f;
            return (float)Math.Max(0.0, Math.Min(1.0, RemainingTime / Duration));
        }
    }
}
