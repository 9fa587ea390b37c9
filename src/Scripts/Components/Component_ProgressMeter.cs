using System;
using UnityEngine;

// An in-world progress bar that rides above an object: made from a bar prefab, it follows its root until detached.
public class Component_ProgressMeter : MonoBehaviour
{
	private GameObject m_root;
	private float m_heightOffset;
	private UILabel m_label;
	private Action<GameObject, UILabel> m_onUpdate;
	private Action m_onSpeedUp;
	private Component_SpeedUpButton m_speedUpButton;

	public GameObject ProgressBar { get; private set; }
	public UISlider ProgressBarSlider { get; private set; }

	public void Init(GameObject root, string barPrefabName, float heightOffset, bool searchForLabelToUpdate)
	{
		m_root = root;
		m_heightOffset = heightOffset;
		ProgressBar = Globals.CreateFromPrefab(barPrefabName);
		ProgressBar.transform.parent = Board.InWorldUIRoot.transform;
		ProgressBarSlider = ProgressBar.GetComponentInChildren<UISlider>();
		if (searchForLabelToUpdate)
			m_label = ProgressBar.GetComponentInChildren<UILabel>();
		FollowRoot();
	}

	public void CallOnUpdate(Action<GameObject, UILabel> onUpdate)
	{
		m_onUpdate = onUpdate;
	}

	public void TryInitSpeedUpButton(Action onSpeedUp)
	{
		m_onSpeedUp = onSpeedUp;
		m_speedUpButton = ProgressBar.GetComponentInChildren<Component_SpeedUpButton>();
		if (m_speedUpButton != null)
			m_speedUpButton.Init(this);
	}

	public void SpeedUpButtonClicked()
	{
		if (m_onSpeedUp != null)
			m_onSpeedUp();
	}

	// Once sped up there is nothing left to speed up: the button goes.
	public void ActivateSpeedUp()
	{
		if (m_speedUpButton != null)
			m_speedUpButton.gameObject.SetActive(false);
	}

	public void DetachProgressBar()
	{
		if (ProgressBar != null)
			Destroy(ProgressBar);
		ProgressBar = null;
		Destroy(this);
	}

	private void Update()
	{
		if (ProgressBar == null)
			return;
		FollowRoot();
		if (m_onUpdate != null)
			m_onUpdate(ProgressBar, m_label);
	}

	private void FollowRoot()
	{
		if (m_root != null)
			ProgressBar.transform.position = m_root.transform.position + new Vector3(0f, m_heightOffset, 0f);
	}
}
