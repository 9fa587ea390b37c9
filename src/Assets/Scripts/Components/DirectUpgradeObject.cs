/*
 * Attaches an in-world upgrade button to a DrawnObject and runs a paid upgrade to the next object
 * in its chain. Start spawns and hides the button UI, and OnDestroy removes it. A click builds a
 * confirmation popup. On confirm, the effects play and a coroutine charges premium after a delay,
 * then replaces the object. The _isTempleUpgrading flag blocks further clicks once that coroutine
 * has started.
 */
using UnityEngine;
using System.Collections;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;

public class DirectUpgradeObject : MonoBehaviour {
	private Component_NGUI_DirectUpgrade m_directUpgradeUI;
	private bool _isTempleUpgrading = false;

	private void Start () {
		// The button prefab is loaded from Resources and placed at this object's position,
		// anchored above it by SetTarget.
		var obj = (GameObject)Instantiate(Resources.Load("NGUI_InWorld_DirectUpgrade"));
		obj.transform.position = this.transform.position;
		m_directUpgradeUI = obj.GetComponent<Component_NGUI_DirectUpgrade>();
		m_directUpgradeUI.gameObject.SetActive(false);
		m_directUpgradeUI.SetTarget(Vector3.up, this.gameObject);
	}

	public Component_NGUI_DirectUpgrade GetDirectUpgradeUI() {
		return m_directUpgradeUI;
	}

	/// <summary>
	/// The spawned UI is a separate object, so it has to be destroyed along with this one.
	/// </summary>
	void OnDestroy() {
		if (m_directUpgradeUI != null) {
			Destroy(m_directUpgradeUI.gameObject);
		}
	}

	public void OnUpgradeClicked() {
		if (_isTempleUpgrading) {
			return;
		}

		var m_owner = this.GetComponent<DrawnObject>();
		var nextInChain = m_owner.Definition.ChainObj.GetNextAfter(m_owner.Definition);
		// The reward count is SpawnCycleCharges times the minimum spawn per pulse; for example, 3
		// charges × 2 gives 6. The price is the owner's Strength truncated to an int.
		var upgradeConfirmation = new UpgradeConfirmationDefinition(
			m_owner.Definition, 
			nextInChain,
			MatchObjectDefinition.Definitions[nextInChain.SpawnDefinition.SpawnNearby_LootTable.GetDefaultLootPrefab()],
			nextInChain.SpawnDefinition.SpawnCycleCharges * nextInChain.SpawnDefinition.SpawnCountPerPulse.Min,
			(int)m_owner.Strength
		);

		PopupManager.Show(upgradeConfirmation.SetCallbacks(() => {
			// Affordability is checked at confirm time, but the actual charge happens only inside
			// the coroutine.
			if (Currencies.CanAfford(CurrencyID.Premium, (int)m_owner.Strength)) {
				StartCoroutine(UpgradeTempleAfterDelay(m_owner, nextInChain));
				Globals.CreateFromPrefabAt("TempleFX", m_owner.transform.position);
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_TempleUpgrade, 1.3f);
				m_directUpgradeUI.gameObject.SetActive(false);
			} else {
				Currencies.ShowNotEnoughPremiumCurrency();
			}
		}, () => {
			m_directUpgradeUI.gameObject.SetActive(false);
		}), PopupAdditionMode.STACK);
	}

	/// <summary>
	/// After 5 seconds, affordability is re-checked against this object's current Strength. Only
	/// then is premium charged and the object replaced, and if the check fails nothing happens.
	/// </summary>
	IEnumerator UpgradeTempleAfterDelay(DrawnObject current, MatchObjectDefinition upgraded) {
		_isTempleUpgrading = true;
		yield return new WaitForSeconds(5f);
		var current_DrawnObject = this.GetComponent<DrawnObject>();
		if (Currencies.CanAfford(CurrencyID.Premium, (int)current_DrawnObject.Strength)) {
			Currencies.Charge(CurrencyID.Premium, (int)current_DrawnObject.Strength, EnumEconSpendType.UPGRADE_ZEN_TEMPLE, current_DrawnObject.Definition);
			var newObj = current.DestroyAndReplaceWith(upgraded);
			Globals.CreateFromPrefabAt("ParticleRoot_OpenChest2", newObj.transform.position);
			Globals.CreateFromPrefabAt("ParticleRoot_EarthImpact", newObj.transform.position);
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_StarImpact);
			Tween.ShakeCamera_VerticalImpact();
		}
	}
}
