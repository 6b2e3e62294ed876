/*
 * Holds a question gate in place once the player reaches it and keeps the player in answer mode
 * until _isRight turns true, then resumes the Spawner timer and destroys the gate. Arrival is
 * caught two ways, by the player's z passing the gate's in Update or by the player entering its
 * trigger, and either one sets _doingAQues and Movement._answeringQuestion. While needOpen is set,
 * door1 and door2 are turned in opposite directions every frame.
 */
using UnityEngine;

namespace SelvoVel.VocabDash
{
    
    public class QuestionScript : MonoBehaviour
    {
        private bool _doingAQues;

        private bool _isRight;

        private bool _choseA;
        private bool _choseB;
        private bool _choseC;
        private bool _choseD;

        private int _timesIncorrect;

        private string _theQuestion;
        private string _choiceA;
        private string _choiceB;
        private string _choiceC;
        private string _choiceD;

        private float _zPosAtImpact;

        private Spawner _mySpawner;
        private Movement _playerMovement;

        public GameObject door1;
        public GameObject door2;

        public bool needOpen = false;
        public float rotationRate = 3;
        private float _door1Rot;
        private float _door2Rot;

        GameObject player;

        bool _pastGate = false;

        // Use this for initialization
        void Start () 
        {

            _mySpawner = (Spawner)GameObject.FindWithTag("Spawn").GetComponent(typeof(Spawner));
            player = GameObject.FindGameObjectWithTag("Player");
        }
	
        // Update is called once per frame
        void Update ()
        {

            // _pastGate lets this branch run once, fixing _zPosAtImpact one unit past the gate.
            if (player.transform.position.z > transform.gameObject.transform.position.z
                && !_pastGate)
            {
                _pastGate = true;
                _zPosAtImpact = gameObject.transform.position.z + 1;
                _doingAQues = true;
                _playerMovement = (Movement) player.GetComponent(typeof (Movement));
                _playerMovement._answeringQuestion = true;
            }

            if (_doingAQues)
            {
                // Needs a ConstantForce component; zeroing its force and pinning z every frame
                // keeps the gate where it was reached.
                gameObject.GetComponent<ConstantForce>().force = Vector3.zero;
                gameObject.transform.position = new Vector3(gameObject.transform.position.x, transform.position.y, _zPosAtImpact);

                if (_isRight)
                {
                    _playerMovement._answeringQuestion = false;
                    // Spawner's timer stays stopped after it places a gate, so this is what lets
                    // spawning continue.
                    _mySpawner._needTime = true;
                    Destroy(gameObject);
                }
            }

            if(needOpen)
            {
                OpenSesame();
            }
        }

        private void OpenSesame()
        {
            // The offsets accumulate and are added to the current angle each frame, so the doors
            // speed up: at rotationRate 3, after two seconds each frame adds about 6 degrees. The
            // two-argument Vector3 sets z to zero.
            _door1Rot += rotationRate * Time.deltaTime;
            _door2Rot -= rotationRate * Time.deltaTime;

            if(rotationRate != 0)
            {
                door1.transform.localEulerAngles = new Vector3(door1.transform.localEulerAngles.x, door1.transform.localEulerAngles.y + _door1Rot);
                door2.transform.localEulerAngles = new Vector3(door2.transform.localEulerAngles.x, door2.transform.localEulerAngles.y + _door2Rot);
            }
        }

        public void DetroyMe()
        {
            Destroy(gameObject);
        }

        private string _selectedString = "";
        void OnTriggerEnter(Collider collided)
        {
            if (collided.gameObject.tag == "Player")
            {
                _zPosAtImpact = transform.gameObject.transform.position.z;
                _doingAQues = true;
                _playerMovement = (Movement)collided.gameObject.GetComponent(typeof(Movement));
                _playerMovement._answeringQuestion = true;
            }
        }

    }
}
