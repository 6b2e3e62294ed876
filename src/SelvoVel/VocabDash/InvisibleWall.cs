/*
 * Destroys any non-player object entering the trigger, but only when this wall's GameObject is
 * named InvisibleWall5.
 */
using UnityEngine;

namespace SelvoVel.VocabDash
{
    public class InvisibleWall : MonoBehaviour
    {
        void OnTriggerEnter(Collider leCollide)
        {
            if(leCollide.gameObject.tag != "Player")
            {
                if (this.name == "InvisibleWall5")
                {
                    Destroy(leCollide.gameObject);
                }
            }
        }
    }
}
