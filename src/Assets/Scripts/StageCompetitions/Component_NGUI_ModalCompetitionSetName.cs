/*
 * Holds inspector references for a competition name-entry modal. Awake only logs an error that
 * competition events are deprecated.
 */
using UnityEngine;
using BrataRen.MergeDragons;

namespace BrataRen.MergeDragons.Components
{
  public class Component_NGUI_ModalCompetitionSetName : MonoBehaviour
  {
    public UILabel PlayerName;
	public UILabel Description;
	public UILabel Header;
	public UIInput Input;
	
    public Component_NGUI_UITransition m_transitioner;
    
    void Awake()
    {
      Debug.LogError("Competition events are deprecated!");
    }

  }
}
