using I2.Loc;

/// <summary>
/// A few levels use Cinematics for fancy camera animations, where shapes drop in or fog is removed, or sizzling, etc.
/// Each object can have a Cinematic triggered to play when that object lands in a board.  These are the definitions
/// for those cinematics. Plus the descriptions for the screen takeovers that make the game darker during these.
/// </summary>
public class CinematicsData
{
	public string screenTakeoverId;

	public enum Timing
	{
		Before,
		After
	}
	public CinematicsData.Timing CinematicsTiming;

	public float ScreenPositionX;
	public float ScreenPositionY;
	public float Zoom;

	public string TargetName;
	public string LevelId;

	public float TransitionDuration;
	public float CinematicDuration;
	public string CustomAnimationId;

	// Stuff to load the data in...

	private const string kDataResourceFileName = "_Data_Cinematics";

	public string ID = string.Empty;




	public CinematicsData(string id,
		string screenTakeoverId,
		Timing cinematicsTiming,
		float screenPositionX,
		float screenPositionY,
		float zoom,
		string targetName,
		string levelId,
		float transitionDuration,
		float cinematicDuration,
		string customAnimationId)
	{
		this.ID = id;
		this.screenTakeoverId = screenTakeoverId;
		this.CinematicsTiming = cinematicsTiming;
		this.ScreenPositionX = screenPositionX;
		this.ScreenPositionY = screenPositionY;
		this.Zoom = zoom;
		this.TargetName = targetName;
		this.LevelId = levelId;
		this.TransitionDuration = transitionDuration;
		this.CinematicDuration = cinematicDuration;
		this.CustomAnimationId = customAnimationId;

	}

	/// <summary>
	/// Definitions are keyed by Cinematics ID.
	/// </summary>
	public static UberDictionary<string, CinematicsData> CinematicsDefinitions = new UberDictionary<string, CinematicsData>("Cinematics Definitions", "CinematicsData.cs");

	/// <summary>
	/// Each row of the cinematics sheet is turned into one definition.
	/// </summary>
	public static void LoadData()
	{
		ExcelTextDatabase db = new ExcelTextDatabase(new string[] {
				kDataResourceFileName
		});

		foreach (ExcelRow row in db.Rows)
		{
			LoadRow(row);
		}
	}

	public static void LoadRow(ExcelRow row)
	{
		string cinematicsId = (string)row["Cinematics ID"];
		string screenTakeoverId = (string)row["Screen Takeover ID"];
		// An empty Timing cell means the cinematic plays before.
		Timing cinematicsTiming = Timing.Before;
		if (row["Timing"].HasValue)
		{
			cinematicsTiming = Globals.GetEnumValue<Timing>((string)row["Timing"]);
		}
		float screenPositionX = (float)row["ScreenPositionX"];
		float screenPositionY = (float)row["ScreenPositionY"];
		float zoom = (float)row["Zoom"];
		string targetName = (string)row["Target Name"];
		string levelId = (string)row["Level ID"];
		float transitionDuration = (float)row["Transition Duration"];
		float cinematicDuration = (float)row["Cinematic Duration"];
		string customAnimationId = (string)row["Custom Call"];

		// Rows without a Cinematics ID are skipped, but only after every cell has been read and
		// cast.
		if(!string.IsNullOrEmpty(cinematicsId))
		{
			CinematicsData cd = new CinematicsData(cinematicsId, screenTakeoverId, cinematicsTiming, screenPositionX,
				screenPositionY, zoom, targetName, levelId, transitionDuration, cinematicDuration,customAnimationId);
			CinematicsDefinitions.Add(cinematicsId, cd);

		}


		
	}
}
