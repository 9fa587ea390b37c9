using UnityEngine;

/// <summary>
/// A sound named in the data, loaded from the resources the first time it is asked for.
/// </summary>
public class AudioClipRef
{
	private string _clipName;
	private AudioClip _clip;

	public AudioClipRef( string clipName )
	{
		_clipName = clipName;
	}

	public AudioClip AudioClip
	{
		get
		{
			if ( _clip == null && !string.IsNullOrEmpty( _clipName ) )
			{
				_clip = Resources.Load<AudioClip>( _clipName );
			}
			return _clip;
		}
	}
}
