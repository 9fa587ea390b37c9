/// <summary>
/// The game tips.
/// </summary>
public enum GameTipTypeID
{
	Tip_InfoBar,
	Tip_DoubleTap,
	Tip_ScreenDragLock,
	Tip_Challenge_Stage1,
	Tip_Challenge_Stage2,
	Tip_Challenge_Stage3,
	Tip_Challenge_Levels_Shop,
	Tip_DragonsChill,
	Tip_WakeTest_AllAsleep,
	Tip_AllAsleep,
	Tip_ManySleep,
	Tip_NonMatchingObjects,
	Tip_LandFull,
	Tip_CoinsFull,
	Tip_EggBank,
	Tip_StoneFull,
	Tip_StoneCollected
}
