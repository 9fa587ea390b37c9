using System.Collections.Generic;

/// <summary>
/// What a match of an object makes, read from the recipe data table (one row per input object).
/// The object definitions pick up their recipe while they load; the lookup is dropped after.
/// </summary>
public class MatchRecipe
{
	private const string k_DataResourceFileName = "_Data_Match Recipes";

	private static Dictionary<string, MatchRecipe> s_recipesByInput = new Dictionary<string, MatchRecipe>();

	public string Input;
	public string[] Outputs;

	public static void LoadRecipes()
	{
		ExcelTextDatabase db = new ExcelTextDatabase( k_DataResourceFileName );
		foreach ( ExcelRow row in db.Rows )
		{
			MatchRecipe recipe = new MatchRecipe();
			recipe.Input = row["Input"].String();
			recipe.Outputs = row["Output"].StringArray();
			if ( recipe.Input == string.Empty || recipe.Outputs == null )
				continue;

			if ( s_recipesByInput.ContainsKey( recipe.Input ) )
				GuiManager.ErrorMessage( "Found two match recipes for the same input: " + recipe.Input );
			else
				s_recipesByInput.Add( recipe.Input, recipe );
		}
	}

	public static MatchRecipe GetRecipeFor( string inputPrefabName )
	{
		MatchRecipe recipe;
		s_recipesByInput.TryGetValue( inputPrefabName, out recipe );
		return recipe;
	}

	public static void CleanUp()
	{
		s_recipesByInput.Clear();
	}
}
