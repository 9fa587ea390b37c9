using UnityEngine;

// A building under construction: when its time runs out it becomes the object it was building toward.
public class Component_Constructible : MonoBehaviour
{
	public string TargetPrefabName;
	public float SecondsToBuild;
	public int SpeedUpCost;

	private Timer m_timeLeft;

	private void Awake()
	{
		m_timeLeft = new Timer();
		m_timeLeft.Set(SecondsToBuild);
	}

	private void Update()
	{
		m_timeLeft.Update(Time.deltaTime);
		if (m_timeLeft.Done && MatchObjectDefinition.Definitions.ContainsKey(TargetPrefabName))
		{
			enabled = false;
			GetComponent<DrawnObject>().DestroyAndReplaceWith(MatchObjectDefinition.Definitions[TargetPrefabName], true);
		}
	}

	public SaveData_Constructible GetSaveDataObject()
	{
		SaveData_Constructible data = new SaveData_Constructible();
		data.m_targetPrefabName = TargetPrefabName;
		data.m_timeLeft = m_timeLeft.GetSaveDataObject();
		data.m_speedUpCost = SpeedUpCost;
		return data;
	}

	public void InitFromSaveData(SaveData_Constructible data)
	{
		TargetPrefabName = data.m_targetPrefabName;
		m_timeLeft.InitFromSaveData(data.m_timeLeft);
		SpeedUpCost = data.m_speedUpCost;
	}
}
