using System.Collections.Generic;
using UnityEngine;

// Dead land (or an object standing on it): drawn dark until enough life reaches it, then healed.
public class Component_FilledWithDeath : MonoBehaviour
{
	public static List<DeadLevel> LowToHighDeadLevels = new List<DeadLevel>();

	private DeadLevel m_deadLevel;
	private int m_originalDeadLevelValue;
	private float m_HP_Target;
	private int m_maxHP;
	private int m_revivalPoints;
	private float m_revivalPointsMultiplier = 1f;
	private GameObject m_drawnTarget;
	private bool m_isCell;
	private float m_healCountdown = -1f;
	private Dictionary<SpriteRenderer, Color> m_originalColors = new Dictionary<SpriteRenderer, Color>();

	public DeadLevel DeadLevel { get { return this.m_deadLevel; } }
	public bool NeedsMoreHealing { get { return this.m_healCountdown < 0f && !this.IsImmune() && this.m_HP_Target > 0f; } }

	public static void AddDeadLevel(int level, int hp, float saturation, float brightness, int revivalPoints)
	{
		LowToHighDeadLevels.RemoveAll(d => d.Level == level);
		LowToHighDeadLevels.Add(new DeadLevel(level, hp, saturation, brightness, revivalPoints));
		LowToHighDeadLevels.Sort((a, b) => a.Level.CompareTo(b.Level));
	}

	public static DeadLevel GetDeadLevel(int level)
	{
		foreach (DeadLevel deadLevel in LowToHighDeadLevels)
		{
			if (deadLevel.Level == level)
				return deadLevel;
		}
		return new DeadLevel(level, 0, 0f, 0.5f, 0);
	}

	public void InitDeadLevel(int level, GameObject drawnTarget, bool isCell)
	{
		this.m_deadLevel = GetDeadLevel(level);
		this.m_originalDeadLevelValue = level;
		this.m_HP_Target = this.m_deadLevel.HP;
		this.m_maxHP = this.m_deadLevel.HP;
		this.m_revivalPoints = this.m_deadLevel.RevivalPoints;
		this.m_isCell = isCell;
		this.TintTarget(drawnTarget);
	}

	public void InitFromSave(SaveData_DeathComponent data, GameObject drawnTarget)
	{
		this.InitDeadLevel(data.m_deadLevel, drawnTarget, GetComponent<Cell>() != null);
		this.m_HP_Target = data.m_HP_Target;
		this.m_maxHP = data.m_maxHP;
		this.m_revivalPoints = data.m_revivalPoints;
		this.m_revivalPointsMultiplier = data.m_revivalPointsMultiplier;
	}

	public SaveData_DeathComponent GetSaveDataObject()
	{
		SaveData_DeathComponent data = new SaveData_DeathComponent();
		data.m_deadLevel = this.m_deadLevel.Level;
		data.m_HP_Target = Mathf.CeilToInt(this.m_HP_Target);
		data.m_maxHP = this.m_maxHP;
		data.m_revivalPoints = this.m_revivalPoints;
		data.m_revivalPointsMultiplier = this.m_revivalPointsMultiplier;
		return data;
	}

	public void SetOriginalDeadLevelValue(int level)
	{
		this.m_originalDeadLevelValue = level;
	}

	// Land with no heal points in its dead level cannot be healed by life.
	public bool IsImmune()
	{
		return this.m_deadLevel == null || this.m_deadLevel.HP <= 0;
	}

	public void HitByLifeParticle(float strength, int itemLevel)
	{
		if (!this.NeedsMoreHealing)
			return;
		this.m_HP_Target -= strength;
		if (this.m_HP_Target <= 0f)
			this.Heal();
	}

	// Heals fully once the given time has run (so that callers walking the dead cells may go on walking them),
	// its revival points counted with the given multiplier (a level's win pays its own).
	public void InstantHeal(float revivalPointsMultiplier = 1f, float duration = 0f)
	{
		this.m_revivalPointsMultiplier = revivalPointsMultiplier;
		if (this.m_healCountdown < 0f)
			this.m_healCountdown = Mathf.Max(0f, duration);
	}

	private void Update()
	{
		if (this.m_healCountdown < 0f)
			return;
		this.m_healCountdown -= Time.deltaTime;
		if (this.m_healCountdown <= 0f)
			this.Heal();
	}

	private void Heal()
	{
		if (this.m_isCell && Game.Instance.CurrentLevel != null)
			Game.Instance.CurrentLevel.UpdatePointsCount(Mathf.RoundToInt(this.m_revivalPoints * this.m_revivalPointsMultiplier));
		this.RemoveAllDeathComponents();
	}

	public void RemoveAllDeathComponents()
	{
		foreach (KeyValuePair<SpriteRenderer, Color> pair in this.m_originalColors)
		{
			if (pair.Key != null)
				pair.Key.color = pair.Value;
		}
		this.m_originalColors.Clear();
		Cell cell = this.m_isCell ? GetComponent<Cell>() : null;
		this.enabled = false;
		Destroy(this);
		if (cell != null)
			cell.Revived(this);
	}

	private void TintTarget(GameObject drawnTarget)
	{
		this.m_drawnTarget = drawnTarget;
		if (drawnTarget == null)
			return;
		foreach (SpriteRenderer renderer in drawnTarget.GetComponentsInChildren<SpriteRenderer>())
		{
			if (this.m_originalColors.ContainsKey(renderer))
				continue;
			this.m_originalColors[renderer] = renderer.color;
			renderer.color = this.m_deadLevel.Tint;
		}
	}
}
