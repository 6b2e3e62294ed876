/*
 * Once canSpawn is turned on, which Obstacle does on the object named CoinSpawner, this spawns
 * randomly chosen prefabs at its own position on a timer until howManyToSpawn copies exist. That
 * target is read from the player's Movement._fruit in Start, and each spawn from a multi-prefab
 * array takes one off that count.
 */
using UnityEngine;

namespace SelvoVel.VocabDash
{
    public class FinishLineSpawner : MonoBehaviour
    {
        public GameObject[] whatToSpawn;
        public bool canSpawn;

        public int howManyToSpawn;
        public int spawnedCount;

        float t;
        float spawnRate = 0.2f;
        int spawnDex = 0;

        Movement _myPlayer;

        // Use this for initialization
        void Start()
        {
            _myPlayer = (Movement) GameObject.FindWithTag("Player").GetComponent(typeof(Movement));
            howManyToSpawn = _myPlayer._fruit;
        }

        // Update is called once per frame
        void Update()
        {
            if (canSpawn)
            {
                // Above 20 the interval shrinks so the whole batch takes about two seconds: 40
                // gives 2 / 40 = 0.05 s; at 20 or fewer the 0.2 s default holds.
                if(howManyToSpawn > 20)
                {
                    spawnRate = 2.0f / howManyToSpawn;
                }
                if (spawnedCount < howManyToSpawn)
                {

                    t += Time.deltaTime;
                    if (t > spawnRate)
                    {
                        int spawnIndex = Random.Range(0, whatToSpawn.Length);
                        if (whatToSpawn.Length > 1)
                        {
                            Instantiate(whatToSpawn[spawnIndex], transform.position, whatToSpawn[spawnIndex].transform.rotation);
                            _myPlayer._fruit -= 1;
                        }
                        else
                        {
                            Instantiate(whatToSpawn[0], transform.position, whatToSpawn[0].transform.rotation);
                        }

                        spawnedCount += 1;

                        // Any time past spawnRate is dropped rather than carried into the next
                        // interval.
                        t = 0;
                    }
                }

            }
        }
    }
}
