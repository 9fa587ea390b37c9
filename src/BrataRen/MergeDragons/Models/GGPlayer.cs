/*
 * Serializable player record of social counters and reset timestamps, plus two rewarded-video
 * watch counters. Each counter is paired with the file-time UTC stamp of the first watch in its
 * current window. Increment first lets an expired window zero the count, then stamps the time only
 * when the count is zero. So the cooldown runs from the first watch of a window, not from the
 * latest one.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	[Serializable]
	public class GGPlayer
	{
		public int socialDragonClaimed;
		public int invitesSent;
		public long inviteResetTime;
        public int giftsSent;
        public long giftResetTime;
        public long findFriendsResetTime;

        public List<string> cachedFindFriendsIds;

		public int rvChaliceWatchCount;
		public long rvChaliceWatchTime;

		public void IncrementRvChaliceCount()
		{
			ResetRvChaliceCount();

			if (rvChaliceWatchCount == 0)
			{
				rvChaliceWatchTime = DateTime.UtcNow.ToFileTimeUtc();
			}

			rvChaliceWatchCount++;
		}

		public void ResetRvChaliceCount()
		{
			if (IsTimerExpired(rvChaliceWatchTime, MergeDragonsAppConfig.RV_CHALICE_COOLDOWN))
			{
				rvChaliceWatchCount = 0;
			}
		}

		/// <summary>
		/// Zeroes the count but leaves the timestamp alone; the next increment restamps it because
		/// the count is then zero.
		/// </summary>
		public void ForceResetChaliceCount()
		{
			rvChaliceWatchCount = 0;
		}

		public int rvDragonSleepWatchCount;
		public long rvDragonSleepWatchTime;

		public void IncrementRvDragonSleepCount()
		{
			ResetRvDragonSleepCount();

			if (rvDragonSleepWatchCount == 0)
			{
				rvDragonSleepWatchTime = DateTime.UtcNow.ToFileTimeUtc();
			}

			rvDragonSleepWatchCount++;
		}

		public void ResetRvDragonSleepCount()
		{
			if (IsTimerExpired(rvDragonSleepWatchTime, MergeDragonsAppConfig.RV_DRAGON_SLEEP_COOLDOWN))
			{
				rvDragonSleepWatchCount = 0;
			}
		}

		/// <summary>
		/// True once the stored file time plus the given minutes has passed. An unset stamp of 0
		/// reads as 1601 and so counts as expired. A stamp that the DateTime calls reject lands in
		/// the catch, is logged and also counts as expired, so the counter resets.
		/// </summary>
		private bool IsTimerExpired(long timestamp, int minutes)
		{
			try
			{
				var startTime = DateTime.FromFileTimeUtc(timestamp);
				var endTime = DateTime.UtcNow;
				var lapsedMinutes = endTime >= startTime.AddMinutes(minutes);
				return lapsedMinutes;
			}
			catch (Exception e)
			{
				GuiManager.ErrorMessage(e);
				return true;
			}
		}
	}
}
