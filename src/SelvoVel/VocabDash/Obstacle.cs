/*
 * Reacts to trigger contacts for pickups and hazards. A player contact spawns TheParticle, updates
 * the player's Movement score and flags according to this object's tag, then destroys this object.
 * Touching a Vocab object destroys this object, and a Fruit doing so also switches on the
 * FinishLineSpawner of the object named CoinSpawner; touching a Question object destroys it too.
 */
using UnityEngine;

namespace SelvoVel.VocabDash
{
    public class Obstacle : MonoBehaviour
    {
        public GameObject TheParticle;

        // Use this for initialization
        void Start()
        {

        }

        void Update()
        {

        }

        void OnTriggerEnter(Collider collided)
        {
            if (collided.gameObject.tag == "Player")
            {
                // Vocab pickups play the effect where they sit; any other tag plays it at the
                // player's position.
                if (this.tag != "Vocab")
                {
                    Instantiate(TheParticle, collided.gameObject.transform.position, collided.gameObject.transform.rotation);
                }
                else
                {
                    Instantiate(TheParticle, transform.position, transform.rotation);
                }
                // The player must carry a Movement component for the score changes below.
                var movementScript = (Movement)collided.gameObject.GetComponent(typeof(Movement));
                //Score
                if (gameObject.tag == "Fruit" || gameObject.tag == "Vocab")
                {
                    switch (this.tag)
                    {
                        case "Fruit":
                            movementScript._fruit += 1;
                            movementScript._needPickUp = true;
                            break;

                        case "Vocab":
                            movementScript._fruit += 5;
                            movementScript._needVocab = true;
                            movementScript._vocabHit = true;
                            break;
                    }
                }
                else
                {
                    // Any tag other than Fruit or Vocab counts as a hit: three fruit are taken and
                    // the total clamps at zero, so 2 becomes 0 rather than -1.
                    movementScript._areHit = true;
                    movementScript._fruit -= 3;
                    if (movementScript._fruit < 0)
                    {
                        movementScript._fruit = 0;
                    }
                }


                Destroy(gameObject);
            }
            else
            {
                if (collided.gameObject.tag == "Vocab")
                {
                    if (gameObject.tag == "Fruit")
                    {
                        if (!GameObject.Find("CoinSpawner").GetComponent<FinishLineSpawner>().canSpawn)
                        {
                            GameObject.Find("CoinSpawner").GetComponent<FinishLineSpawner>().canSpawn = true;
                        }
                    }
                    Destroy(gameObject);
                }

                if (collided.gameObject.tag == "Question")
                {
                    Destroy(gameObject);

                }
            }
        }
    }
}
