using UnityEngine;

namespace SelvoVel.SilabasRepaso
{
public class MainGameController : MonoBehaviour 
{

	public bool BoxIsHighlighted = false;
	public bool CanPlayWordAudio = false;

	public string NameOfHighlighted;
	public int CorrectCrateIndex = 0;
	MoveCenterPiece centerPiece;

	private void Start () 
	{
		centerPiece = (MoveCenterPiece)GameObject.Find("CenterPiece").GetComponent(typeof(MoveCenterPiece));
	}

	private void Update() 
	{
		// IsPressedUp is cleared by MoveCenterPiece in its own Update, so this only sees it if
		// this Update runs first in that frame.
		if (centerPiece.IsPressedUp && BoxIsHighlighted)
		{
			// Takes the last character of the name as a digit, so "Crate_3" gives 3. A name ending
			// in a non-digit throws a FormatException.
			CorrectCrateIndex = System.Convert.ToInt32(NameOfHighlighted[NameOfHighlighted.Length - 1].ToString());
		}
	}


	#region methods

	//Reset the crates back to the origin
	public void Crates ()
	{
		// Finds every ResetCrates in the scene on each call; the null check covers a failed cast,
		// and an empty scene just loops zero times.
		ResetCrates[] allObjects = GameObject.FindObjectsOfType(typeof(ResetCrates)) as ResetCrates[];
			
		if (allObjects != null)
		foreach (ResetCrates crate in allObjects)
		{
			crate.ResetPositionAndRotation();
		}
	}

    //change whether the crate is a kinematic rigidbody
	public void SetCrates (bool active)
	{
		ResetCrates[] allObjects = GameObject.FindObjectsOfType(typeof(ResetCrates)) as ResetCrates[];
			
		if (allObjects != null)
		foreach (ResetCrates crate in allObjects)
		{
			crate.SetKinematic(active);
		}
	}

	//fade the crates in over a certain amount of seconds
	public void FadeCratesIn(int seconds)
	{
		ResetCrates[] allObjects = GameObject.FindObjectsOfType(typeof(ResetCrates)) as ResetCrates[];
			
		if (allObjects != null)
		foreach (ResetCrates crate in allObjects)
		{
			crate.FadeBoxesIn(seconds);
		}
	}

	//fade the crates out over a certain amount of seconds
	public void FadeCratesOut(int seconds)
	{
		ResetCrates[] allObjects = GameObject.FindObjectsOfType(typeof(ResetCrates)) as ResetCrates[];
		
		if (allObjects != null)
		foreach (ResetCrates crate in allObjects)
		{
			crate.FadeBoxesOut(seconds);
		}
	}
	/// <summary>
	/// Mirrors the blinking state of a HighlightIconBox, set from its Blink.
	/// </summary>
	public bool BoxIsBlinking = false;

	#endregion

}
}
