/*
 * Spawns random prefabs at random points in a rectangle around the object. Update accumulates
 * time, ShouldSpawn rolls a chance once every SpawnCheckTime seconds, and Spawn instantiates a
 * randomly chosen prefab at a random offset. StartSpawning and StopSpawning set the spawning flag,
 * which starts out true.
 */
using UnityEngine;
using Zenject;
using ValneRex;

namespace Lanvania.Mercury
{
    public class RandomSpawner2D : MonoBehaviour
    {
        [Inject]
        private ValneRex.IInstantiator _instantiator = null;
        public GameObject[] ObjectsToSpawn;
        public float Width = 8f;
        public float Height = 4f;
        public float XOffset;
        public float YOffset;
        public float SpawnCheckTime = 0.25f;
        public float SpawnProbability = 0.25f;
        private float _timer;
        public bool IsSpawning { get; private set; }

        void Start()
        {
            IsSpawning = true;
        }

        void Update()
        {
            _timer += Time.deltaTime;

            if (ShouldSpawn())
            {
                Spawn();
            }
        }

        public void StartSpawning()
        {
            IsSpawning = true;
            _timer = 0;
        }

        public void StopSpawning()
        {
            IsSpawning = false;
        }

        private void Spawn()
        {
            // Offsets are uniform within ±Width/2 and ±Height/2. With the defaults this is an 8 by
            // 4 area centred on the position plus XOffset and YOffset; z stays at the object's own
            // z.
            float randomX = Random.Range(-Width / 2, Width / 2);
            float randomY = Random.Range(-Height / 2, Height / 2);
            // This integer overload excludes the upper bound, so every prefab can be chosen.
            // ObjectsToSpawn needs at least one entry.
            int randomIndex = Random.Range(0, ObjectsToSpawn.Length);

            Vector3 spawnPosition = new Vector3(transform.position.x + randomX + XOffset, transform.position.y + randomY + YOffset, transform.position.z);
            var bubble = _instantiator.Instantiate(ObjectsToSpawn[randomIndex]);
            bubble.transform.position = spawnPosition;

        }

        private bool ShouldSpawn()
        {
            // The timer resets on every check, even when spawning is stopped or the roll fails.
            // With the defaults that is 4 checks a second at a 0.25 chance, about one spawn per
            // second.
            if (_timer > SpawnCheckTime)
            {
                _timer = 0;
                float rand = Random.Range(0.0f, 1.0f);

                if (rand < SpawnProbability && IsSpawning)
                {
                    return true;
                }

            }

            return false;
        }

        void OnDrawGizmosSelected()
        {
            Vector3 actualPosition = transform.position;


            // The outline uses the full Width and Height on each side of the centre, shifted by
            // XOffset and YOffset.
            Vector3 topLeftCorner = new Vector3(actualPosition.x - Width + XOffset, actualPosition.y + Height + YOffset, actualPosition.z);
            Vector3 topRightCorner = new Vector3(actualPosition.x + Width + XOffset, actualPosition.y + Height + YOffset, actualPosition.z);

            Vector3 bottomLeftCorner = new Vector3(actualPosition.x - Width + XOffset, actualPosition.y - Height + YOffset, actualPosition.z);
            Vector3 bottomRightCorner = new Vector3(actualPosition.x + Width + XOffset, actualPosition.y - Height + YOffset, actualPosition.z);


            Gizmos.DrawLine(topLeftCorner, topRightCorner);
            Gizmos.DrawLine(topLeftCorner, bottomLeftCorner);
            Gizmos.DrawLine(bottomLeftCorner, bottomRightCorner);
            Gizmos.DrawLine(topRightCorner, bottomRightCorner);

        }

    }
}
