/*
 * Runs the loot-orb object, whose contents live in the CustomLootBundle of the DrawnObject on the
 * same GameObject. The static Create methods spawn the Loot_Orb_1_Root prefab and fill its bundle
 * through the Add methods, each of which updates the orb's dynamic sell value. Start fills an
 * empty bundle with default loot and shows the first item. Orbs holding more than one item then
 * cycle the shown item every IconUpdateDelay seconds, either from Update or, when
 * UPDATE_OPTIMISATION_ENABLED is set, from a scene-attached coroutine, and pick the orb sprite
 * once from the summed item level of the contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

public class LootOrb : MonoBehaviour {
  private const float k_lootCycleScalePunch = 0.1f;

  private DrawnObject m_drawnObject;
  private Vector3 m_originalPositionOfInnerSprite;

  public SpriteRenderer treasureRenderer;

  /// <summary>
  /// Position in the bundle's combined sequence, with prefab names before instance loot.
  /// </summary>
  private int m_lootSpriteIndex;
  private Timer m_lootSpriteTimer = new Timer(IconUpdateDelay);
  /// <summary>
  /// Nothing in this class clears the flag, so the orb sprite reflects the contents at the first
  /// cycle only.
  /// </summary>
  private bool m_orbSpriteRefreshed;

  private Coroutine _updateCoroutine;
  /// <summary>
  /// Shared by all orbs, this counts attached cycling coroutines and is capped at
  /// MaxUpdatedOrbCount. With the optimisation on, orbs beyond the cap neither get a coroutine nor
  /// run Update, so their shown item stays fixed.
  /// </summary>
  private static int _updatedOrbCount = 0;
  //maximum number of orbs that will be updated
  private const int MaxUpdatedOrbCount = 10;
  private const float IconUpdateDelay = 6f;

  /// <summary>
  /// Each roll passes through LootBundle.AddLoot(string), so definitions flagged
  /// DisallowAsPrefabLoot end up as instance loot.
  /// </summary>
  public static DrawnObject Create(LootTable lootTable, int numItems) {
    DrawnObject obj = DrawnObject.Create("Loot_Orb_1_Root", null);
    
    LootOrb lootOrb = obj.GetComponent<LootOrb>();

    for (int i = 0; i < numItems; i++) {
      lootOrb.AddTreasure(lootTable.DropPrefab());
    }
    
    return obj;
  }

  public static DrawnObject Create(LootBundle lootBundle) {
    DrawnObject obj = DrawnObject.Create("Loot_Orb_1_Root", null);
    
    LootOrb lootOrb = obj.GetComponent<LootOrb>();

    if (lootBundle.HasLoot) {
      lootOrb.AddAllTreasures(lootBundle);
      // The source bundle is emptied so its items exist only in the orb; instance entries are
      // moved over as the same references.
      lootBundle.Clear();
    }

    return obj;
  }

  public static DrawnObject Create(List<SaveData_DrawnObject> drawnObjsSaveData) {
    DrawnObject obj = DrawnObject.Create("Loot_Orb_1_Root", null);

    LootOrb lootOrb = obj.GetComponent<LootOrb>();
    lootOrb.AddTreasures(drawnObjsSaveData);

    return obj;
  }

  public static DrawnObject Create(string soloDropPrefab) {
    DrawnObject obj = DrawnObject.Create("Loot_Orb_1_Root", null);

    LootOrb lootOrb = obj.GetComponent<LootOrb>();
    lootOrb.AddTreasure(soloDropPrefab);

    return obj;
  }

  /// <summary>
  /// Stores the existing object's save data as the orb's only loot and places the orb where that
  /// object is; the existing object itself is left alone here.
  /// </summary>
  public static DrawnObject CreateFromInstance(DrawnObject existingObjectToCopy) {
    DrawnObject obj = DrawnObject.Create("Loot_Orb_1_Root", null);

    LootOrb lootOrb = obj.GetComponent<LootOrb>();

    SaveData_DrawnObject saveData = existingObjectToCopy.GetSaveDataObject();

    lootOrb.AddTreasure(saveData);
    lootOrb.m_drawnObject.SetRootPosition(existingObjectToCopy.Root.transform.position);

    Globals.CreateFromPrefabAt("ParticleRoot_OpenChest1", existingObjectToCopy.Root.transform.position);
    Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_OpenLootOrb, existingObjectToCopy.Root.transform.position);
    return obj;
  }

  private void Awake() {
    m_drawnObject = gameObject.GetComponent<DrawnObject>();

    // Taken before SetTreasureSprite reparents the renderer; SetTreasureSprite uses it as the
    // reference offset, scaled by the resting scale.
    m_originalPositionOfInnerSprite = treasureRenderer.transform.localPosition;

    m_drawnObject.MakeImmuneToDeathOnCreation = true;
  }

  private void Start() {
    // Must run before the sprite lookup below so the bundle has something at index 0.
    SetDefaultLootIfNeeded();

    SpriteRenderer renderer = PrefabDB.GetSpriteRendererFromPrefab(m_drawnObject.CustomLootBundle.GetPrefabAtIndex(m_lootSpriteIndex));
    this.SetTreasureSprite(renderer);

    this.RefreshDynamicSellValue();

    if (MergeDragonsAppConfig.UPDATE_OPTIMISATION_ENABLED)
    {
      if (m_drawnObject.CustomLootBundle.Count > 1 && _updatedOrbCount < MaxUpdatedOrbCount)
      {
        _updatedOrbCount++;
        _updateCoroutine = BrataRen.Framework.SceneAttach.SceneAttachment.AttachCoroutine(RotateContentVisuals());
      }
      // Turns off Update so the cycle is not driven twice; orbs that did not get a coroutine stop
      // cycling as well.
      this.enabled = false;
    }
  }

  void OnDestroy()
  {
    if (_updateCoroutine != null) {
      _updatedOrbCount--;
      BrataRen.Framework.SceneAttach.SceneAttachment.KillCoroutine(_updateCoroutine);
    }
  }

  public void AddTreasure(string treasureInsidePrefab) {
    m_drawnObject.CustomLootBundle.AddLoot(treasureInsidePrefab);
    this.RefreshDynamicSellValue();
  }

  public void AddTreasure(SaveData_DrawnObject drawnObjsSaveData) {
    m_drawnObject.CustomLootBundle.AddLoot(drawnObjsSaveData);
    this.RefreshDynamicSellValue();
  }

  public void AddAllTreasures(LootBundle lootBundle) {
    m_drawnObject.CustomLootBundle.AddLoot(lootBundle);
    this.RefreshDynamicSellValue();
  }

  public void AddTreasures(List<SaveData_DrawnObject> drawnObjsSaveData) {
    m_drawnObject.CustomLootBundle.AddLoot(drawnObjsSaveData);
    this.RefreshDynamicSellValue();
  }

  private void SetDefaultLootIfNeeded() {
    if (m_drawnObject.CustomLootBundle != null && m_drawnObject.CustomLootBundle.HasLoot) {
      return;
    }

    // Default contents are a count rolled from CreationCount_Range, each item drawn from the
    // definition's CreateOnTap table.
    LootTable lootTable = m_drawnObject.Definition.TapBehavior.CreateOnTap;
    int numDropsToMake = m_drawnObject.Definition.TapBehavior.CreationCount_Range.Random();
    for (int i = 0; i < numDropsToMake; i++) {
      AddTreasure(lootTable.DropPrefab());
    }

    RefreshDynamicSellValue();
  }

  public void SetTreasureSprite(SpriteRenderer lootRenderer) {
    // Detached so scale and position are set in world terms, free of the orb's transform, then
    // reattached below.
    treasureRenderer.transform.parent = null;
    treasureRenderer.transform.localScale = Vector3.one;
    treasureRenderer.sprite = lootRenderer.sprite;

    if (m_drawnObject.Dead) {
      treasureRenderer.sharedMaterial = DeadLevel.GetSharedMaterialForSpriteAtDeadLevel(lootRenderer, m_drawnObject.DeathComponent.DeadLevel);
    }
    else {
      treasureRenderer.sharedMaterial = lootRenderer.sharedMaterial;
      treasureRenderer.color = lootRenderer.color;
    }

    
    BoxCollider2D treasureCollider = GetComponentInChildren<DrawnObject>().GetComponent<BoxCollider2D>();
    // Target size is the collider width times the resting x scale; the sprite is scaled so its
    // largest side matches it.
    float lootSpriteConsideredWidth = treasureCollider.size.x * m_drawnObject.m_restingScale.x;
    Globals.SetLocalScaleToXOnLargestSide(treasureRenderer.gameObject, lootSpriteConsideredWidth);
    
    treasureRenderer.transform.position =
      new Vector3(transform.position.x + m_originalPositionOfInnerSprite.x * m_drawnObject.m_restingScale.x,
                  transform.position.y + m_originalPositionOfInnerSprite.y * m_drawnObject.m_restingScale.y,
                  m_originalPositionOfInnerSprite.z);

    // Offset from the bounds centre to the pivot; with the pivot at (0,0) and the centre at
    // (0.1,-0.2) it is (-0.1,0.2), and adding it moves the centre to (0,0).
    Vector3 cachedPositionDelta = treasureRenderer.transform.position - treasureRenderer.bounds.center;
    treasureRenderer.transform.position = new Vector3(treasureRenderer.transform.position.x + cachedPositionDelta.x,
                                                      treasureRenderer.transform.position.y + cachedPositionDelta.y,
                                                      treasureRenderer.transform.position.z);

    this.treasureRenderer.transform.parent = this.m_drawnObject.transform;
    treasureRenderer.transform.localPosition = new Vector3(treasureRenderer.transform.localPosition.x, treasureRenderer.transform.localPosition.y, 0.01f);

    Tween.PunchScale(treasureRenderer.gameObject, "LootOrbTreasureCycle", 1f, k_lootCycleScalePunch);
  }

  private void RefreshLootSprite() {
    if (m_drawnObject.CustomLootBundle.Count < 2) {
      return;
    }
    // Wraps around: with 3 items, index 2 advances to 3 % 3 = 0.
    m_lootSpriteIndex++;
    m_lootSpriteIndex %= m_drawnObject.CustomLootBundle.Count;

    SpriteRenderer renderer = PrefabDB.GetSpriteRendererFromPrefab(m_drawnObject.CustomLootBundle.GetPrefabAtIndex(m_lootSpriteIndex));
    this.SetTreasureSprite(renderer);

  }

  private void RefreshOrbSprite() {
    string orbSpritePrefabNameToUse = GetDesiredOrbSpritePrefabNameAndSetTapAudioOverrideIfNeeded();


    SpriteRenderer orbSpriteRenderer = this.m_drawnObject.GetComponent<SpriteRenderer>();
    SpriteRenderer orbStateSpriteRenderer = PrefabDB.GetSpriteRendererFromPrefab(orbSpritePrefabNameToUse);

    orbSpriteRenderer.sprite = orbStateSpriteRenderer.sprite;
  }

  /// <summary>
  /// Upper item-level bounds per orb sprite: a sum up to 2 picks entry 0, 3 to 4 picks entry 1, 5
  /// to 7 picks entry 2, and so on.
  /// </summary>
  static int[] k_itemLevelMaxesForLootOrbSprites = new[] { 2, 4, 7, 12, 16, 20 };

  private string GetDesiredOrbSpritePrefabNameAndSetTapAudioOverrideIfNeeded()
  {
    int itemLevelSum = m_drawnObject.CustomLootBundle.GetItemLevelSumOfLoot();
    string spritePrefabNameToUse = String.Empty;

    int levelIndex = 0;
    for (; levelIndex < k_itemLevelMaxesForLootOrbSprites.Length; levelIndex++) 
    {
      if (itemLevelSum <= k_itemLevelMaxesForLootOrbSprites[levelIndex]) 
      {
        spritePrefabNameToUse = PrefabDB.kPrefabNames_LootOrbs[levelIndex];
        break;
      }
    }
    
    //Change tap sound if at a certain level. Do this here so we can check for each 
    //item level rather than just the "Loot_Orb_1_Root" prefab.
    if (levelIndex > 1) {
      // Reached for sums above 4; a sum above 20 leaves the loop with levelIndex equal to the
      // array length, so it gets this sound too, along with the last sprite below.
      m_drawnObject.OnTapAudioOverride = Singleton<AudioManager>.Instance.SFX_PopHighLevelLootOrb;
    }

    if (spritePrefabNameToUse == String.Empty) {
      spritePrefabNameToUse = PrefabDB.kPrefabNames_LootOrbs[PrefabDB.kPrefabNames_LootOrbs.Length - 1];
    }

    return spritePrefabNameToUse;
  }

  private void RefreshDynamicSellValue() {
    if (m_drawnObject == null || !m_drawnObject.HasCustomLoot) {
      return;
    }

    this.m_drawnObject.SetDynamicSellValue(this.m_drawnObject.CustomLootBundle.GetSellValueOfLoot());
  }

  private IEnumerator RotateContentVisuals() {
    // A random first wait staggers the orbs so they do not all change on the same frame.
    yield return new WaitForSeconds(UnityEngine.Random.Range(0f, IconUpdateDelay));
    while (true) {
      yield return new WaitForSeconds(IconUpdateDelay);

      RefreshLootSprite();

      if (!m_orbSpriteRefreshed) {
        RefreshOrbSprite();
        m_orbSpriteRefreshed = true;
      }
    }
  }


  void Update() {
    // On this non-optimised path the orb sprite is set on the first frame with more than one item,
    // whereas the coroutine waits for its first cycle.
    if (m_drawnObject.CustomLootBundle.Count > 1) {
      m_lootSpriteTimer.Update(Time.deltaTime);

      if (m_lootSpriteTimer.Done) {
        RefreshLootSprite();
        m_lootSpriteTimer.Reset();
      }

      if (!m_orbSpriteRefreshed) {
        RefreshOrbSprite();
        m_orbSpriteRefreshed = true;
      }
    }
  }
}
