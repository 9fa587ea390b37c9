using System.Collections.Generic;

/// <summary>
/// Which egg chest and which nest vault hold a given egg: built from the definitions of those containers, whose tap drops the egg.
/// </summary>
public static class EggNestChestMap
{
	private static readonly Dictionary<string, MatchObjectDefinition> s_chestsByEgg = new Dictionary<string, MatchObjectDefinition>();
	private static readonly Dictionary<string, MatchObjectDefinition> s_vaultsByEgg = new Dictionary<string, MatchObjectDefinition>();

	public static void Load()
	{
		s_chestsByEgg.Clear();
		s_vaultsByEgg.Clear();

		foreach (MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values)
		{
			if (def.TapBehavior == null || def.TapBehavior.CreateOnTap == null)
			{
				continue;
			}

			string egg = def.TapBehavior.CreateOnTap.GetDefaultLootPrefab();
			if (def.HasCategory(CategoryID.EggChests) && !s_chestsByEgg.ContainsKey(egg))
			{
				s_chestsByEgg.Add(egg, def);
			}
			else if (def.HasCategory(CategoryID.NestVaults) && !s_vaultsByEgg.ContainsKey(egg))
			{
				s_vaultsByEgg.Add(egg, def);
			}
		}
	}

	// Null when no chest holds that egg.
	public static MatchObjectDefinition TryGetChestDefinition(string eggPrefabName)
	{
		MatchObjectDefinition def;
		return s_chestsByEgg.TryGetValue(eggPrefabName, out def) ? def : null;
	}

	// Null when no vault holds that egg.
	public static MatchObjectDefinition TryGetVaultDefinition(string eggPrefabName)
	{
		MatchObjectDefinition def;
		return s_vaultsByEgg.TryGetValue(eggPrefabName, out def) ? def : null;
	}
}
