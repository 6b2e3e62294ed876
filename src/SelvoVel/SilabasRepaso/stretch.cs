/*
 * Each frame turns this object toward CenterPiece and sets its z scale to the starting z scale
 * times 0.6 times their distance. At distance 5 with a starting z of 2, z becomes 6.
 */
using UnityEngine;

namespace SelvoVel.SilabasRepaso
{
	public class Stretch : MonoBehaviour {
		
	public GameObject CenterPiece;
	private Vector3 _scale0;
	

		// Use this for initialization
	void Start () {
		
		_scale0 = transform.localScale;
			
		}
	
	// Update is called once per frame
	void Update () {
		
		transform.LookAt(CenterPiece.transform.position);
		Vector3 vCurrSongPos = CenterPiece.transform.position;
		Vector3 scale = _scale0;
		scale.z = _scale0.z*(Vector3.Distance(transform.position, vCurrSongPos)*0.6f);
		transform.localScale = scale;
	
	

	}

	
}
}
