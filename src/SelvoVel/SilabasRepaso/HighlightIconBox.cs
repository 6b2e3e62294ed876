/*
 * Highlights a box while an object named CubeRec overlaps its trigger, by swapping the renderer's
 * texture between textures[0] and textures[1] and toggling the HighlightRec renderer. While that
 * overlap lasts and the center piece is not shot, it reports itself to MainGameController as the
 * highlighted box by name. Blink toggles the highlight every half second, and while it runs the
 * trigger handlers leave the texture alone, so the two do not fight.
 */
using UnityEngine;

namespace SelvoVel.SilabasRepaso
{
public class HighlightIconBox : MonoBehaviour 
{

	MainGameController _mainGameController;
	MoveCenterPiece centerPiece ;

	private void Start ()
	{	
		// Start expects objects named MainGameController and CenterPiece in the scene.
		_mainGameController = (MainGameController)GameObject.Find("MainGameController").GetComponent(typeof(MainGameController));
		centerPiece = (MoveCenterPiece) GameObject.Find("CenterPiece").GetComponent(typeof(MoveCenterPiece));	
	}


	#region methods

	public Texture[] textures;
	public string IconName;
	public bool _isBlinking = false;
	bool _isHighlighted = false;
	public void Highlight (bool active)
	{
		_isHighlighted = active;

		if (active)
		{
			gameObject.GetComponent<Renderer>().materials[0].mainTexture = textures[1];
			HighlightRec.GetComponent<Renderer>().enabled = true;	
		}
		else
		{
			gameObject.GetComponent<Renderer>().materials[0].mainTexture = textures[0];
			HighlightRec.GetComponent<Renderer>().enabled = false;	
		}
	}


	#endregion

	public GameObject HighlightRec;

	private void OnTriggerStay (Collider other)
	{
		// This runs on every physics step of the overlap, so it sets the shared flags again after
		// another box's exit has cleared them.
		if (other.gameObject.name == "CubeRec" && centerPiece.IsShot == false)
		{
			if (_isBlinking == false)
				Highlight(true);

			if (_mainGameController != null)
			{
				_mainGameController.BoxIsHighlighted = true;
				_mainGameController.NameOfHighlighted = gameObject.name;
			}
		}
	}

	private void OnTriggerEnter (Collider other )
	{
		if (other.gameObject.name == "CubeRec")
		{
			if (_mainGameController != null)
			{
				_mainGameController.CanPlayWordAudio = true;
				_mainGameController.NameOfHighlighted = gameObject.name;
			}
		}
	}

	private void OnTriggerExit (Collider other)
	{
		if (other.name == "CubeRec")
		{
			if (_isBlinking == false)
				Highlight(false);

			if (_mainGameController != null)
			{
				_mainGameController.BoxIsHighlighted = false;
				_mainGameController.NameOfHighlighted = "";
			}
		}
	}


	//if the correct crate is highlighted then blink to indicate to the player that it is the right one
	public void Blink (bool active)
	{	
		if (active)
		{
			if(!IsInvoking("SetBlink"))
			{
				InvokeRepeating("SetBlink", 0, 0.5f);
				_isBlinking = true;

			}
		}
		else
		{	
			if(IsInvoking("SetBlink"))
			{
				_isBlinking = false;
				Highlight(false);
				CancelInvoke("SetBlink");			
			}
		}

		_mainGameController.BoxIsBlinking = _isBlinking;
	}


	private void SetBlink ()
	{
		// It flips from the current state, so each call alternates the two textures.
		if (_isHighlighted)
			Highlight (false);
		else
			Highlight (true);
	}
}
}
