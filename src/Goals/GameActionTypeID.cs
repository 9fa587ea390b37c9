namespace BrataRen.MergeDragons.Goals {
	public enum GameActionTypeID {
		Create,
		Match,
		Match5Plus,
		Match5Groups,
		MatchCombo,
		MatchOnDeadLand,
		Activate,
		Have,
		HealLandCell,
		HealDeadLandWithMatch,
		HaveHealedLand,
		HealAllLand,
		KillZomblins,
		DragonPower,
		Score,
		PremiumLand,
		PremiumLand2,
		PremiumLand3,
		CloudDungeon,
	}
}
