using UnityEngine;

/// <summary>
/// Plays sound effects once each, on the AudioSource beside it.
/// </summary>
public class SoundManager : MonoBehaviour {
	private static SoundManager _Instance = null;

	public static SoundManager Instance()
	{
		return _Instance;
	}

	// Use this for initialization
	void Start ()
	{
		_Instance = this;
	}

	public void PlaySFX (AudioClip clip)
	{
		GetComponent<AudioSource>().PlayOneShot(clip);
	}
}
