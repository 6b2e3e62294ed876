/*
 * Records contacts as flags: CoconutCollided for objects named Crate_1 to Crate_4, HitGround for
 * Ground. Nothing here clears either flag.
 */
using UnityEngine;

namespace SelvoVel.SilabasRepaso
{
public class CoconutCollision : MonoBehaviour 
{
	public bool CoconutCollided;
    public bool HitGround;
   

    private void OnCollisionEnter(Collision collision)
    {
        // The bounds give i = 1 to 4 only.
        for (int i = 1; i < 5; i++)
        {
            if (collision.collider.gameObject == GameObject.Find("Crate_" + i))
            {
                CoconutCollided = true;
            }
        }

        if (collision.collider.gameObject == GameObject.Find("Ground"))
        {
            HitGround = true;
        }

    }
}
}
