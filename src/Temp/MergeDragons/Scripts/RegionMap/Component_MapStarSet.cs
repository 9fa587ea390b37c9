using System.Collections.Generic;
using UnityEngine;

public class Component_MapStarSet : MonoBehaviour
{
    private static Vector3 kWorldMapV2StarPairScale = new Vector3(2.0f, 2.0f, 1.0f);

    private WorldMapLocation m_worldMapLocation;
    private LevelData m_levelData;

    private List<Component_MapStarPair> m_starPairs;

    private bool m_initialized = false;


    /// <summary>
    /// Secret levels show no stars, challenge levels always show three, and other levels show one
    /// per active star goal. Zero makes the whole set hide itself.
    /// </summary>
    public int NumDisplayStars
    {
        get
        {
            if (m_levelData == null || m_levelData.IsSecret == true )
                return 0;
            else if (m_levelData.IsChallenge == true)
                return 3;
            else
                return (m_levelData.ActiveStarGoals.Count);
        }
    }

    private static string StarPairPrefabID
    {
        get { return "MapLevel_StarPair"; }
    }

    void Start()
    {
        TryInitialize();
    }

    //--Here for external callers to try to get this to render.
    private void TryInitialize()
    {
        // The flag is set before any work, so later calls from UpdateVisibility never build the
        // star pairs a second time.
        if (m_initialized == true)
            return;
        m_initialized = true;

        LockInParentMapLocation();

        // Home areas get no stars. The component is disabled and removed before any star pairs are
        // created.
        if (m_levelData != null && m_levelData.IsAHomeArea == true)
        {
            this.enabled = false;
            Destroy(this);
            return;
        }

        InitStarPairs();
        UpdateFillOfStarPairs();
        UpdateVisibility();
    }

    public void UpdateVisibility()
    {
        // This can be called before Start, so initialization runs first and the level data is
        // known.
        TryInitialize();

        //--No point in the map star set being on, if there are no goals/stars to show.
        if (NumDisplayStars == 0 || (m_levelData != null  && m_levelData.IsAHomeArea == true))
            this.gameObject.SetActive(false);
    }

    //--Make sure we're connected to the proper WorldMapLocation
    private void LockInParentMapLocation()
    {
        //--We're outside the hierarchy we expected
        if (this.transform.parent == null)
        {
            GuiManager.ErrorMessage("Component_MapStarSet seems to have no parent! It should be attached to a WorldMapLocation.");
            Destroy(this);
            return;
        }

        //--If we're really far down the heirarchy, ask the system's help to find the real map location.
        m_worldMapLocation = GetComponentInParent<WorldMapLocation>();

        //--We're outside the hierarchy we expected
        if (m_worldMapLocation == null)
        {
            GuiManager.ErrorMessage("Component_MapStarSet could not find WorldMapLocation in parent hierarchy.");
            Destroy(this);
            return;
        }

        m_levelData = m_worldMapLocation.ActiveLevelData;
    }

    //--Assuming the star pairs are created, adjust them to display the correct amount of starness
    public void UpdateFillOfStarPairs()
    {
        Component_MapStarPair starPair = null;

        //--Note: If NumDisplayStars is larger than the level goals, you end up with a star pair that does not have a goal. This seems to be working fine.
        for (int n = 0; n < NumDisplayStars; ++n)
        {
            starPair = m_starPairs[n];
            if (m_levelData != null)
                starPair.SetStarFill(m_levelData.DisplayStars > n);
        }
    }

    //--Assuming a location is connected, create a star pair for each goal the player has for that area.
    //--Note: If there are NumDisplayStars, the stars need to be resized and repositioned to all fit and be centered.
    //Precondition: None of the star pair objects exist.
    private void InitStarPairs()
    {
        //--Do not continue if there is nothing to be shown.
        if (NumDisplayStars == 0)
            return;

        //---Before redisplaying, clear the previous set up star pairs.
        m_starPairs = new List<Component_MapStarPair>();
        Component_MapStarPair starPair = null;

        //--Create a star pair for each goal
        for (int n = 0; n < NumDisplayStars; ++n)
        {
            GameObject starPairObj = Globals.CreateFromPrefab(StarPairPrefabID);
            // The pair is parented to this object so ResetPosition can place it in local space.
            starPairObj.transform.parent = this.transform;
            starPair = starPairObj.GetComponent<Component_MapStarPair>();
            m_starPairs.Add(starPair);
        }

        ResetPosition();
    }


    public void WorldMapV2_ResetScaleAndPosition()
    {
        if (m_starPairs != null)
        {
            foreach (Component_MapStarPair starPair in m_starPairs)
            {
                // This fixed scale changes the star width, so positions are recalculated right
                // after.
                starPair.transform.localScale = kWorldMapV2StarPairScale;
            }
        }

        ResetPosition();
    }


    //--Move the star positions around so that they are centered on the world map area they are a part of.
    private void ResetPosition()
    {
        if (m_starPairs == null || m_starPairs.Count == 0)
            return;

        // All pairs are taken to be the same width, so the first one's unfilled star sets the
        // spacing.
        Component_MapStarPair starPair = m_starPairs[0];

        //--Determine how large the star objects are.
        float starWidth = starPair.Star_Unfilled.GetComponent<Renderer>().bounds.size.x;
        float starHalfWidth = starWidth / 2.0f;
        float totalStarWidth = starWidth * NumDisplayStars;
        // With three stars 1 unit wide, the total is 3 and the left edge starts at -1.5, so the
        // centers land at -1, 0 and 1.
        float leftStarEdgeX = -(totalStarWidth / 2.0f);     //The start position of the full star set = the center of the parent map location - half the width of the total star display


        //--Position the stars into a line.
        float mapLocationScale = m_worldMapLocation.gameObject.transform.localScale.x;
        for (int n = 0; n < NumDisplayStars; ++n)
        {
            starPair = m_starPairs[n];

            // Renderer bounds are in world units, so each offset is divided by the map location's
            // x scale. A scale of 2 halves every offset.
            starPair.transform.localPosition = new Vector3(((leftStarEdgeX + starHalfWidth) / mapLocationScale), 0.0f, starPair.transform.localPosition.z);
            leftStarEdgeX += starWidth;
        }
    }
}
