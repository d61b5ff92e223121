using UnityEngine;

public class CheckButton : GolButton
{
	public GameObject checkBox;

	public GameObject backButtonOn;
	public GameObject backButtonOff;

	public void Awake()
	{
	
		// An unset field leaves GolButton's own buttonOn or buttonOff in place.
		if (backButtonOn != null)
		{
			buttonOn = backButtonOn;
		}

		if (backButtonOff != null)
		{
			buttonOff = backButtonOff;
		}
	}

	/// <summary>
	/// Draw check box
	/// </summary>
	public void Activate()
	{
		checkBox.SetActive(true);
	}
	
	/// <summary>
	/// Close check box
	/// </summary>
	public void Deactivate()
	{
		checkBox.SetActive(false);
	}
}
