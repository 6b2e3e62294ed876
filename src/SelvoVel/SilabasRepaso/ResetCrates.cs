/*
 * Remembers the crate's start pose and can put it back. It also fades the alpha of every material
 * over a given number of seconds. _fadePercentage goes from 100 (opaque) toward 0, and alpha is
 * that value times 0.01; fade in and fade out share this value.
 */
using UnityEngine;
using System.Collections;

namespace SelvoVel.SilabasRepaso
{
public class ResetCrates : MonoBehaviour 
{
	Vector3 _startingLocation;
	Quaternion _startingRotation;
	int _fadeTime = 4;
	float _fadePercentage = 100;
	bool _fadeIn = false;
	bool _fadeOut = false;


	private void Start () 
	{
		_startingLocation = transform.position;
		_startingRotation = transform.rotation;	
	}

	private void Update()
	{
		//fade the crate decreasing alpha until its invisible
		if (_fadeOut == true)
		{
			if (_fadeTime != 0)
			{
				// This is integer division: 100/3 gives 33, so a 3-second fade takes about 3.03 s,
				// and 0 seconds leaves the percentage unchanged.
				_fadePercentage -= (100/_fadeTime) * Time.deltaTime;
			}

			//loop through all of the materials and set the colour
			Material[] mats = GetComponent<Renderer>().materials;
			foreach (Material mat in mats)
			{
				mat.SetColor("_Color", new Color(mat.color.r, mat.color.g, mat.color.b, _fadePercentage * 0.01f));
			}	
			
			// The fade stops once the value drops below 1, so alpha ends under 0.01 rather than at
			// exactly 0.
			if (_fadePercentage < 1)
				_fadeOut = false;
		}


		//fade in until fully visible
		if (_fadeIn == true)
		{
			if (_fadeTime != 0)
			{
				_fadePercentage += (100/_fadeTime) * Time.deltaTime;
			}
			
			Material[] mats = GetComponent<Renderer>().materials;
			foreach (Material mat in mats)
			{
				mat.SetColor("_Color", new Color(mat.color.r, mat.color.g, mat.color.b, _fadePercentage * 0.01f));
			}	
			
			if (_fadePercentage > 99)
				_fadeIn = false;
		}
	}

	public void FadeBoxesIn (int seconds)
	{
		_fadeTime = seconds;
		_fadeIn = true;
	}

	public void FadeBoxesOut (int seconds)
	{
		_fadeTime = seconds;
		_fadeOut = true;
	}

	public void ResetPositionAndRotation ()
	{
		
		GetComponent<Rigidbody>().velocity = new Vector3 (0, 0, 0);
		SetKinematic(true);
		transform.position = _startingLocation;
		transform.rotation = _startingRotation;
		// The crate stays kinematic at its start pose for half a second, then MyCoroutine hands it
		// back to physics.
		StartCoroutine(MyCoroutine());
	}
	
	
	IEnumerator MyCoroutine()
	{
		yield return new WaitForSeconds(0.5f);
    	SetKinematic (false);
	}


	public void SetKinematic (bool active)
	{
		GetComponent<Rigidbody>().isKinematic = active;
	}
}
}
