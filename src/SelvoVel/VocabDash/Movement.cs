/*
 * Drives a lane-runner character. Each frame, Update reads flags that other code sets (IsNewInput,
 * _lastKeyPressed, _answeringQuestion, paused, _isFlashing) and, while play is active, calls Move
 * to slide the character sideways toward a target lane or to start a jump. Move changes the lane
 * index only on the frame a new input arrives. Later frames keep stepping x at a fixed speed until
 * it reaches that lane's x. While a question is being answered, the character waves and is held at
 * its spawn position. After a hit, its mesh blinks for about a second.
 */
using UnityEngine;
namespace SelvoVel.VocabDash
{
    public class Movement : MonoBehaviour
    {
        private GameObject _lePlayer;
        public Transform[] RunLanes;
        int _targetLane;
        public bool _areHit;
        public int _fruit;
        float _flashCnt;
        float j;
        bool _on;
        public bool _needPickUp;
        public bool _needVocab;
        [HideInInspector]
        public bool _vocabHit;
        public bool _isFlashing;
        public bool _answeringQuestion = true;
        public bool IsNewInput;
        public bool IsMoving { get; private set; }
        public bool IsJumping;
        float t = 0f;
        public bool _couldBeSwipe;
        public KeyCode _lastKeyPressed;
        Vector2 startPos;
        Vector2 endPos;
        public float p = 0f;
        Vector3 beginningPos;
        public float _rightPos = 4.5f;
        public float _leftPos = -6.3f;
        public bool _touchScreen;
        private float MoveSpeed = 30f;
        public bool paused;

        // Use this for initialization
        void Start()
        {
            _lePlayer = GameObject.FindGameObjectWithTag("Player");
            beginningPos = transform.position;
            // Starts in the middle lane by integer division: 3 lanes give index 1, and 4 lanes
            // give index 2.
            _targetLane = RunLanes.Length / 2;
        }

        // Update is called once per frame
        void Update()
        {
            if (_lePlayer != null && !_answeringQuestion && !paused)
            {
                // IsMoving stays true over several frames until Move reaches the lane, so one
                // input turns into a slide of several frames.
                if (IsNewInput)
                    IsMoving = true;
                if (IsMoving)
                {
                    Move(_lastKeyPressed);
                }
            }
            //Dealing with jumping
            if (IsJumping)
            {
                if (!paused)
                {
                    t += Time.deltaTime;
                    BoxCollider myCollider = GetComponent<BoxCollider>();
                    myCollider.center = new Vector3(0.0f, 1.2f, 0.1f);
                    // The jump ends once the unpaused time t reaches the Jump clip length. While
                    // paused, t does not advance and the clip speed is 0, so the jump resumes
                    // where it stopped.
                    if (t >= GetComponent<Animation>()["Jump"].length)
                    {
                        IsJumping = false;
                        GetComponent<Animation>().Play("Run");
                        myCollider.center = new Vector3(0.0f, .15f, 0.1f);
                        transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        // The UpArrow case in Move never clears IsMoving, so it is cleared here.
                        // Otherwise Move would keep being called with UpArrow after landing.
                        IsMoving = false;
                        t = 0;
                    }
                }
            }
            if (_couldBeSwipe)
            {
                // p is not reset here. Once it reaches 1, any later true _couldBeSwipe is cleared
                // on the next frame unless p is lowered again.
                p += Time.deltaTime;
                if (p >= 1.0)
                    _couldBeSwipe = false;
            }
            if (_answeringQuestion)
            {
                GetComponent<Animation>().Play("Wave");
                // Forcing the spawn position and zero velocity every frame holds the character
                // still for the whole question.
                transform.position = beginningPos;
                transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
            if (!_answeringQuestion && !IsJumping)
            {
                GetComponent<Animation>().Play("Run");
            }
            if (paused && IsJumping)
            {
                GetComponent<Animation>()["Jump"].speed = 0f;
            }
            if (!paused && IsJumping)
            {
                GetComponent<Animation>()["Jump"].speed = 1f;
            }
            //Player flash if hit but not dead
            if (_isFlashing)
            {
                _flashCnt += Time.deltaTime;
                j += Time.deltaTime;
                // The mesh renderer toggles every 0.2 seconds of accumulated time, giving about
                // four to five toggles before the one-second limit.
                if (j > 0.2)
                {
                    if (_on)
                    {
                        gameObject.GetComponentInChildren(typeof(SkinnedMeshRenderer)).GetComponent<Renderer>().enabled = true;
                        _on = false;
                        j = 0f;
                    }
                    else
                    {
                        gameObject.GetComponentInChildren(typeof(SkinnedMeshRenderer)).GetComponent<Renderer>().enabled = false;
                        _on = true;
                        j = 0f;
                    }
                }
                if (_flashCnt > 1f)
                {
                    // The renderer is forced back on at the end so the blink can never leave the
                    // character hidden.
                    gameObject.GetComponentInChildren(typeof(SkinnedMeshRenderer)).GetComponent<Renderer>().enabled = true;
                    _flashCnt = 0f;
                    _isFlashing = false;
                }
            }
        }
        public void LoseFruit()
        {
            // Only plays the first child particle system found, if there is one. No counters
            // change here.
            ParticleSystem system = GetComponentInChildren<ParticleSystem>();
            if (system != null)
            {
                system.Play();
            }
        }

        void Move(KeyCode theDirection)
        {
            switch (theDirection)
            {
                //Jump
                case KeyCode.UpArrow:
                    {
                        GetComponent<Animation>().Play("Jump");
                        IsJumping = true;
                        break;
                    }
                //Change lanes
                case KeyCode.LeftArrow:
                    {
                        // The index moves only on the frame the input is new, then is clamped.
                        // Pressing left in lane 0 keeps the index at 0, and the character still
                        // slides to lane 0's x.
                        if (IsNewInput)
                            _targetLane--;
                        if (_targetLane < 0)
                            _targetLane = 0;
                        // At MoveSpeed 30 and a frame time of 0.02, x moves 0.6 per frame. A step
                        // that would pass the lane is snapped to the lane's x, which ends the
                        // move.
                        float tempPos = transform.position.x - MoveSpeed * Time.deltaTime;
                        if (tempPos < RunLanes[_targetLane].position.x)
                        {
                            tempPos = RunLanes[_targetLane].position.x;
                            IsMoving = false;
                        }
                        transform.position = new Vector3(tempPos, transform.position.y, transform.position.z);
                        break;
                    }
                //Change lanes
                case KeyCode.RightArrow:
                    {
                        if (IsNewInput)
                            _targetLane++;
                        if (_targetLane > RunLanes.Length - 1)
                            _targetLane = RunLanes.Length - 1;
                        float tempPos = transform.position.x + MoveSpeed * Time.deltaTime;
                        if (tempPos > RunLanes[_targetLane].position.x)
                        {
                            tempPos = RunLanes[_targetLane].position.x;
                            IsMoving = false;
                        }
                        transform.position = new Vector3(tempPos, transform.position.y, transform.position.z);
                        break;
                    }
            }
            // Clearing after every call stops the following frames of the same slide from changing
            // the lane index again.
            IsNewInput = false;
        }
    }
}
