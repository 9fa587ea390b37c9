using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// Used to manage rare purple star energy gifts.
/// </summary>
public static class PurpleStarManager
{
    private const float K_CHANCE_OF_DRAGON_STAR = 0.05f;
    private const float K_FLAT_CHANCE_LOW = 0.01f;
    private const float K_FLAT_CHANCE_MID = 0.025f;
    private const float K_FLAT_CHANCE_HIGH = 0.1f;
    /// <summary>
    /// Each table needs 7 entries so it covers the clamped index range 0 to 6.
    /// </summary>
    private static float[] K_CHALICE_BASED_LOW = {0.007f, 0.014f, 0.021f, 0.028f, 0.035f, 0.042f, 0.05f};
    private static float[] K_CHALICE_BASED_MID = {0.014f, 0.028f, 0.0425f, 0.056f, 0.07f, 0.085f, 0.1f};
    private static float[] K_CHALICE_BASED_HIGH = {0.03f, 0.06f, 0.09f, 0.12f, 0.15f, 0.18f, 0.21f};

    /// <summary>
    /// Determines whether conditions for purple star spawn are met (e.g. not in an event area)
    /// and 
    /// the dice roll when the player completes chains of 12+ to be lucky enough to be awarded with a
    /// rare purple dragon star. These have the exact same effect as a daily gift, except are a rarer
    /// and more exiting way to get them.
    /// </summary>
    public static bool CanCreatePurpleStar()
    {
        // When purchases are not allowed, no purple star appears under any config value.
        if (!Game.CanMakePurchase())
        {
            return false;
        }

        if (Game.InAnEventArea || Game.InAChallengeArea)
        {
            return false;
        }

        // EnergyCost 1 gives index 0, and 7 or more gives index 6. For example, EnergyCost 3 gives
        // index 2, which is 4.25% in the mid table.
        int index = Mathf.Clamp(Game.Instance.CurrentLevel.Data.EnergyCost - 1, 0, 6);
        
        // Keep the old formula configurable, just in case we want to bring it back.
        switch(MergeDragonsAppConfig.PURPLE_STARS_AB_TEST)
        {
            case 0:
                return Globals.Chance(K_CHANCE_OF_DRAGON_STAR);
            
            case 1: // Flat random dice roll: Low
                return Globals.Chance(K_FLAT_CHANCE_LOW);
            
            case 2: // Flat random dice roll: Mid
                return Globals.Chance(K_FLAT_CHANCE_MID);
            
            case 3: // Flat random dice roll: High
                return Globals.Chance(K_FLAT_CHANCE_HIGH);
            
            case 4: //Chalice based random dice roll: Low
                return Globals.Chance(K_CHALICE_BASED_LOW[index]);
            
            case 5: //Chalice based random dice roll: Mid
                return Globals.Chance(K_CHALICE_BASED_MID[index]);
            
            case 6: //Chalice based random dice roll: High
                return Globals.Chance(K_CHALICE_BASED_HIGH[index]);
            
            // Unknown config values use the same 5% chance as case 0.
            default: // Control
                return Globals.Chance(K_CHANCE_OF_DRAGON_STAR);
        }
    }
}
