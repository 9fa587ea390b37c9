using UnityEngine;
using BrataRen.MergeDragons;
using I2.Loc;

/// <summary>
/// Tip Step Data Object.
/// When steps are loaded, they are added to the master tip list as entries from already existing tips
/// and placed in a: list of TomeTipSteps stored in the dialog itself 
/// (This means that data is stored one way when read from excel, and another when used in the game) 
/// </summary>
[System.Serializable]
public class TomeTipStep
{
    public string m_locKey_header = string.Empty;
    public string m_locKey_body = string.Empty;

	public string SpeakerPrefab = string.Empty;
	public string FocalObjectPrefab = string.Empty;
	public HelpArrowTypeID ArrowID;

	public int PageNumber;

	public TomeTipStep(string speakerPrefab, string focalObjectPrefab, HelpArrowTypeID arrowID, string locKeyHeader, string locKeyText, int pageNumber )
	{
		m_locKey_header = locKeyHeader;
        m_locKey_body = locKeyText == "CINEMATIC_ONLY" ? string.Empty : locKeyText;
		SpeakerPrefab = speakerPrefab;
		FocalObjectPrefab = focalObjectPrefab;
		ArrowID = arrowID;

		PageNumber = pageNumber;
	}

    public string Header
    {
        get
        {
            return (m_locKey_header != string.Empty) ? I2.Loc.ScriptLocalization.Get(m_locKey_header) : string.Empty;
        }
    }

    public string Text
    {
        get
        {
            return (m_locKey_body != string.Empty) ? I2.Loc.ScriptLocalization.Get(m_locKey_body) : string.Empty;
        }
    }
	
	public bool HasSpeaker
	{ 
		get{ return SpeakerPrefab != string.Empty; }
	}
	
	public bool HasFocalObject
	{ 
		get{ return FocalObjectPrefab != string.Empty; }
	}
}
