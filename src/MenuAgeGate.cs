/*
 * Collects an age and a gender from UI events and opens three links set in the inspector; here the
 * values are only logged, and OnAccept only logs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAgeGate : MenuScene
{
	public string termsOfUse;
	public string ixtarexPrivacyPolicy;
	public string endUserLicenseAgreement;

	private string gender = null;
	private uint age = 0;
	private InputField inputField;

	public override void Start()
	{
		base.Start();
		inputField = GetComponentInChildren<InputField>();
	}

	public void OpenTermsOfUse()
	{
		Application.OpenURL(termsOfUse);
	}

	public void OpenIxtarexPrivacyPolicy()
	{
		Application.OpenURL(ixtarexPrivacyPolicy);
	}

	public void OpenEndUserLicenseAgreement()
	{
		Application.OpenURL(endUserLicenseAgreement);
	}

	public void OnAccept()
	{
		Debug.Log("onAccept");
	}

	public void SetAge()
	{
		string ageStr = inputField.text;
		// Empty input, or input starting with '-', leaves age unchanged, so a negative entry never
		// reaches uint.Parse.
		if(!string.IsNullOrEmpty(ageStr) && ageStr[0]!= '-')
		{
			age = uint.Parse(inputField.text);
		}
		Debug.Log(age);
	}

	public void SetGender(string genderStr)
	{
		// Choosing the same option again clears it back to null.
		if(gender == genderStr)
			gender = null;
		else
			gender = genderStr;
		Debug.Log(gender);
	}

};
