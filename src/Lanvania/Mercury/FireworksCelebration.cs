/*
 * Runs a timed fireworks celebration. After DoCelebration is called, Update rolls each time the
 * 0.15-second spawn wait runs out. On a 65% roll it plays a random sound and spawns a random
 * firework effect at a random point in a rectangle around the object. After 1.5 seconds the
 * celebration stops and FinishedCelebrating is raised. Pausing through the pauseable manager
 * freezes both timers.
 */
using UnityEngine;
using Zenject;
using QuaviTix.Extensions;
using System;

namespace Lanvania.Mercury
{
    public class FireworksCelebration : MonoBehaviour, ICelebration, IPauseable
    {
        const float CelebrationTime = 1.5f;
        const float SpawnWaitTime = 0.15f;

        [Inject]
        Interface.IInstantiator _instantiator;

        [Inject]
        IPauseableManager _pauseableManager;

        public AudioClip[] FireworkSFX;
        public GameObject[] FireworkEffects;

        public bool _celebrating = false;
        private float _celebrationTimer = 0f;
        private float _spawnTimer = 0f;

        public float Width = 8.0f;
        public float Height = 4.0f;

        public event Action FinishedCelebrating;

        public bool IsCelebrating
        {
            get
            {
                return _celebrating;
            }
        }

        private AudioSource _audio;
        private bool _paused = false;

        public void Start()
        {
            // Needs an AudioSource on the same GameObject. The pause manager only reaches this
            // component once Start has registered it.
            _audio = GetComponent<AudioSource>();

            _pauseableManager.Register(this);
        }

        public void Update()
        {
            if (!_celebrating || _paused)
            {
                return;
            }

            _celebrationTimer += Time.deltaTime;
            // The timer is reset so a later DoCelebration gets the full 1.5 seconds. The spawn
            // check below still runs for the rest of this frame.
            if (_celebrationTimer > CelebrationTime)
            {
                _celebrating = false;
                _celebrationTimer = 0f;

                FinishedCelebrating.RaiseAction();
            }

            // _spawnTimer starts at 0, so the first frame of a celebration already gets a spawn
            // roll.
            _spawnTimer -= Time.deltaTime;
            if (ShouldSpwanFirework())
            {
                // The integer Range excludes its upper bound, so the indices stay inside the
                // arrays. Both arrays must be non-empty.
                int index = UnityEngine.Random.Range(0, FireworkSFX.Length);
                int effect = UnityEngine.Random.Range(0, FireworkEffects.Length);

                // Offsets run from minus to plus Width and Height, so the area spans twice each
                // value: 16 by 8 at the defaults.
                float posX = UnityEngine.Random.Range(-Width, Width);
                float posY = UnityEngine.Random.Range(-Height, Height);

                _audio.PlayOneShot(FireworkSFX[index]);

                var go = _instantiator.Instantiate(FireworkEffects[effect]);
                go.transform.position = new Vector3(transform.position.x + posX, transform.position.y + posY, transform.position.z);
            }
        }

        private bool ShouldSpwanFirework()
        {
            if (_paused)
            {
                return false;
            }

            // Each time the wait runs out, it resets and rolls once. Over 1.5 seconds that gives
            // about ten rolls, so about six or seven fireworks.
            if (_spawnTimer < 0f)
            {
                _spawnTimer = SpawnWaitTime;
                return UnityEngine.Random.Range(0f, 1f) < 0.65f;
            }
            else
            {
                return false;
            }
        }

        public void DoCelebration()
        {
            _celebrating = true;
        }

        /// <summary>
        /// Draws the spawn rectangle in the editor while the object is selected.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            var center = transform.position;

            var p1 = new Vector3(center.x - Width, center.y + Height, center.z);
            var p2 = new Vector3(center.x + Width, center.y + Height, center.z);
            var p3 = new Vector3(center.x - Width, center.y - Height, center.z);
            var p4 = new Vector3(center.x + Width, center.y - Height, center.z);

            Gizmos.DrawLine(p1, p2);
            Gizmos.DrawLine(p1, p3);
            Gizmos.DrawLine(p3, p4);
            Gizmos.DrawLine(p2, p4);
        }

        /// <summary>
        /// While paused, Update returns before touching either timer, so both stop.
        /// </summary>
        public void Pause()
        {
            _paused = true;
        }

        public void Unpause()
        {
            _paused = false;
        }
    }
}
