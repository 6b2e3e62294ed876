using UnityEngine;

namespace SelvoVel.SilabasRepaso
{
public class MoveCenterPiece : MonoBehaviour 
{		
	public GameObject Ball;
 	public bool IsShot = false;
 	private Vector3 _forceVector;
 	private float _distance;
	public LineRenderer TrajectoryLine;			//coordinates that form the LineRenderer
	public GameObject TipOfLine;   	//used to calculate where in the LineRenderer to place the arrow
	public GameObject TipOfLine2;
	public GameObject TipOfLine3;
	public GameObject TipOfLine4;
	public GameObject TipOfLine5;
	public GameObject TipOfLine6;
	public GameObject TipOfLine7;
	private Vector3 _segmentVelocity ;			//formula used to determine the real shot trajectory

	public GameObject CoconutHighlight;		//highlight that shows over the coconut eyes when its correct
	private const float BallSpeed = 30f;
	/// <summary>
	/// Not read in the shown code; the preview uses its own factor of 5 instead.
	/// </summary>
	private const int SimulateSpeed = 2;	
	public Vector3 StartPosition = new Vector3(0f, 0.05f, 0f);

	/// <summary>
	/// Eight points: the ball position plus seven predicted points, one per arrow TipOfLine to
	/// TipOfLine7.
	/// </summary>
	private readonly Vector3[] _segments = new Vector3[8]; //trajectory line verticies 
	
	public bool Pullback = false;
	public bool IsPulledBack = false;
    public bool IsPressed = false;
	public bool IsPressedUp = false;
	
	public Vector3 FinalPosition;

	MainGameController _mainGameController;

	public bool CheckIfBlinkingForPause = false;
	public bool Paused = false;
	bool _isBlinking = false;


	private void Start()
	{	
		SetLineVisibility (false);
		_mainGameController = (MainGameController)GameObject.Find("MainGameController").GetComponent(typeof(MainGameController));
	}

	private void Update () 
	{

		// Pullback
		if( Pullback )
		{
			float speed = 2 * Time.deltaTime;
			// At 2 units per second the piece covers the roughly 0.745 units from the origin to
			// (0, -0.3333, -0.6666) in about 0.37 s.
			transform.position = Vector3.MoveTowards( transform.position, 
													new Vector3(0f, -0.3333f, -0.6666f ), speed );
			//turn off sprnig and set rigid body to Kinematic to smoothly bring it back
    		GetComponent<SpringJoint>().spring = 0;
			GetComponent<Rigidbody>().isKinematic = true;
		}

		//once it reaches its location then stop pulling it back and set IsPulledBack to true
		if (transform.position == new Vector3(0f, -0.3333f, -0.6666f) && Pullback)
		{
			Pullback = false;
			IsPulledBack = true;
		}



		//if when launching eyes are switched make sure it doesnt fall and go back up to the back 
		if (IsPulledBack == true && IsShot == false)
		{
			// Only x stays free while pulled back; y and z are pinned to the pulled position so
			// the piece cannot sag.
			transform.position = new Vector3(transform.position.x, -0.3333f, -0.6666f);
		}



		//set it equal to a vector so it can be manipulated and used in calculations
		FinalPosition = transform.position;

			
		//display the trajectory as long as the left mouse button is pressed and the eyes nad crates are interactable
		if (IsPressed == true)
		{
			// The force points from the pulled position back to the rest position, so pulling down
			// and back fires up and forward.
			_forceVector = StartPosition - FinalPosition;	 
		 	_distance = Vector3.Distance(StartPosition, FinalPosition);
			DisplayTrajectoryLineRenderer();
		}


		//move the ball with the eyes as it is pulled back to show the trajectory
		if (Ball != null && IsShot == false)
		{
			// The ball sits 0.3 units behind the piece on z until it is fired.
			Ball.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.3f);
		}




		//once the left mouse button is released calculate it based off of the equation used for second segment and add extra force to recreate a real shot
		if (IsPressedUp == true)
		{
			// Cleared first so the release is handled once; a release with no highlighted crate
			// only hides the line and does not fire.
			IsPressedUp = false;
			SetLineVisibility (false);

			if (_mainGameController.BoxIsHighlighted == true)
			{	
				IsShot = true;
				IsPulledBack = false;

				//by setting the rigidbodies isKinematic to false the eyes will move
				Ball.GetComponent<Rigidbody>().isKinematic = false;
				Ball.GetComponent<Rigidbody>().useGravity = true;

				//calculate the force that will be added to the eyes
				Ball.GetComponent<Rigidbody>().velocity = new Vector3(_forceVector.x, _forceVector.y, _forceVector.z) * BallSpeed * _distance;
				// The arrows are moved to the origin so they do not stay hanging in the air after
				// the shot.
				TipOfLine.transform.position = new Vector3(0f, 0f, 0f);
				TipOfLine2.transform.position = new Vector3(0f, 0f, 0f);
				TipOfLine3.transform.position = new Vector3(0f, 0f, 0f);
				TipOfLine4.transform.position = new Vector3(0f, 0f, 0f);
				TipOfLine5.transform.position = new Vector3(0f, 0f, 0f);
				TipOfLine6.transform.position = new Vector3(0f, 0f, 0f);
				TipOfLine7.transform.position = new Vector3(0f, 0f, 0f);
				
			}
		}
	}




	#region methods

	//controls whether the trajectory is visible
	public void SetLineVisibility(bool active)
	{
		if (TrajectoryLine != null)
			TrajectoryLine.enabled = active;

		// Throws if no object named TrajectoryLine exists, even when the TrajectoryLine field is
		// set.
		GameObject gob = GameObject.Find ("TrajectoryLine");
		Renderer[] renderers  = gob.GetComponentsInChildren<Renderer> ();
		
		foreach (Renderer childRenderer in renderers) 
		{
			childRenderer.enabled = active;
		}
	}



	private void DisplayTrajectoryLineRenderer()
	{
		SetLineVisibility(true);
		_segments[0] = Ball.transform.position;
		// Must match the launch velocity on release, or the preview will not match the real
		// flight.
		_segmentVelocity = new Vector3(_forceVector.x, _forceVector.y, _forceVector.z) * BallSpeed * _distance;
		
		// Projection segments
		for(var i=1;i<_segments.Length;i++)
		{
			// r = r0 + v0t + 0.5at2 where a = gravity
			float time = i * Time.fixedDeltaTime * 5f;
			_segments[i] = _segments[0] + _segmentVelocity * time + 0.5f * Mathf.Pow( time, 2f ) * Physics.gravity;
		}
		
		// Apply Vertex count and pass data to LineRenderer
		TrajectoryLine.SetVertexCount(_segments.Length);
		for(var i=0;i<_segments.Length;i++ )
			TrajectoryLine.SetPosition(i, _segments[i]);


		//arrow 1
		if (TipOfLine != null && IsShot == false)
		{
			// Arrows are filled from the far end backwards; each one faces the next arrow toward
			// the ball, so the later arrows must already be set.
			TipOfLine.transform.position = _segments[_segments.Length - 1];
			TipOfLine.transform.LookAt(TipOfLine2.transform.position);
		}
		
		//arrow 2
		if (TipOfLine2 != null && IsShot == false)
		{
			TipOfLine2.transform.position = _segments[_segments.Length - 2];
			TipOfLine2.transform.LookAt(TipOfLine3.transform.position);
		}
		
		//arrow 3
		if (TipOfLine3 != null && IsShot == false)
		{
			TipOfLine3.transform.position = _segments[_segments.Length - 3];
			TipOfLine3.transform.LookAt(TipOfLine4.transform.position);
		}
		
		//arrow 4
		if (TipOfLine4 != null && IsShot == false)
		{
			TipOfLine4.transform.position = _segments[_segments.Length - 4];
			TipOfLine4.transform.LookAt(TipOfLine5.transform.position);
		}
		
		//arrow 5
		if (TipOfLine5 != null && IsShot == false)
		{
			TipOfLine5.transform.position = _segments[_segments.Length - 5];
		}
		
		//arrow 6
		if (TipOfLine6 != null && IsShot == false)
		{
			TipOfLine6.transform.position = _segments[_segments.Length - 6];
		}

		//arrow 7
		if (TipOfLine7 != null && IsShot == false)
		{
			TipOfLine7.transform.position = _segments[_segments.Length - 7];
		}



	}


	//if the correct crate is highlighted then blink to indicate to the player that it is the right one
	public void Blink (bool active)
	{	
		if (active)
		{
			if(!IsInvoking("SetBlink"))
			{
				InvokeRepeating("SetBlink", 0f, 0.5f);
				// Read elsewhere to know whether a pause has to deal with the blink.
				CheckIfBlinkingForPause = true;
			}
		}
		else
		{	
			if(IsInvoking("SetBlink"))
			{
				CheckIfBlinkingForPause = false;
				CancelInvoke("SetBlink");	
				_isBlinking = false;
				// Both of the first two materials get the same tint, so the renderer needs at
				// least two materials.
				GetComponent<Renderer>().materials[0].SetColor ("_Color",new Color(.71f,.65f,.42f));
				GetComponent<Renderer>().materials[1].SetColor ("_Color",new Color(.71f,.65f,.42f));
				CoconutHighlight.GetComponent<Renderer>().enabled = false;
			}
		}
	}
 

	private void SetBlink()
	{
		if (_isBlinking)
		{
			_isBlinking = false;
			// _isBlinking here just flips the colour each call; it does not mean the blink is
			// active.
			GetComponent<Renderer>().materials[0].SetColor ("_Color",new Color(1f,.65f,0));
			GetComponent<Renderer>().materials[1].SetColor ("_Color",new Color(1f,.65f,0));
			CoconutHighlight.GetComponent<Renderer>().enabled = true;
		}
		else
		{
			_isBlinking = true;
			GetComponent<Renderer>().materials[0].SetColor ("_Color",new Color(.71f,.65f,.42f));
			GetComponent<Renderer>().materials[1].SetColor ("_Color",new Color(.71f,.65f,.42f));
			CoconutHighlight.GetComponent<Renderer>().enabled = false;
		}
	}

	#endregion 
}
}
