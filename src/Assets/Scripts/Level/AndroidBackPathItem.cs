using System.Collections.Generic;

// The path the Android back button walks back along: the levels and the world map the player came through.
public static class AndroidBackPathItem
{
	private const string k_worldMap = "WorldMap";
	private static List<string> s_stack = new List<string>();

	public static void AddLevel(string levelID)
	{
		s_stack.Add(levelID);
	}

	public static void AddWorldMap()
	{
		s_stack.Add(k_worldMap);
	}

	// A won or lost level is no place to go back to.
	public static void LevelJustWonOrLost(string levelID)
	{
		s_stack.RemoveAll(item => item == levelID);
	}

	public static void ResetAndInitStack()
	{
		s_stack.Clear();
		AddWorldMap();
	}
}
