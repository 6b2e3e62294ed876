/*
 * Moves the player avatar over a nav mesh to waypoints, routing through an elevator when the
 * target is on another level. SelectDestination(DeloreanWaypoint) chooses either a direct walk or
 * a walk to an elevator stop. Update detects arrival and then either starts the elevator or
 * reports the finished move to DeloreanGame. FinishedElevator resumes the walk on the new level.
 * Between moves the avatar turns once to face TargetCam, and while walking it plays random
 * footstep clips.
 */
using UnityEngine;

public class DeloreanAvatarController : MonoBehaviour {

    public Animator Animator;
    public NavMeshAgent Agent;
    public Camera TargetCam;

    private bool _isMoving;
    private bool _facingCamera;
    private Vector3 _destination;
    public int CurrentLevel = 0;
    private int _desiredLevel;
    private DeloreanWaypoint _desiredPoint;
    public AudioClip[] WalkSounds;
    public AudioSource WalkAudioSource;
    private float _walkSoundDelay = 0;
    public float WalkSoundDelay = 0.25f;

    private bool _usingElevator;
    private DeloreanElevator _elevator;

    public void Update()
    {
        Animator.SetFloat("Speed", Agent.desiredVelocity.magnitude);

        // Facing the camera happens on the first frame after stopping and skips the rest of that
        // frame, so the finished-move report comes one frame later.
        if (!_isMoving && !_facingCamera)
        {
            Vector3 toCam = TargetCam.transform.position - transform.position;
            transform.rotation = Quaternion.LookRotation(toCam);
            _facingCamera = true;
            return;
        }

        if (WalkAudioSource != null && _isMoving)
        {
            _walkSoundDelay -= Time.deltaTime;
            if (_walkSoundDelay <= 0)
            {
                WalkAudioSource.clip = WalkSounds[Random.Range(0, WalkSounds.Length)];
                WalkAudioSource.Play();
                _walkSoundDelay = WalkSoundDelay;
            }
        }
        // check to see we have arrived, in 3d space, to our current destination
        var dist = Vector3.Distance(_destination, transform.position);
        // Arrival means within 0.5 units of _destination. Once stopped and facing the camera,
        // AvatarFinishedMove is called on every frame the avatar stays in range.
        if (dist < 0.5)
        {
            if (_usingElevator)
            {
                if (_isMoving)
                {
                    // Only the first arriving frame starts the elevator, since _isMoving is
                    // cleared right after.
                    _elevator.BeginElevator(CurrentLevel, _desiredLevel, this);
                }
                _isMoving = false;
            }
            else
            {
                if (_facingCamera)
                {
                    DeloreanGame.Instance.AvatarFinishedMove();
                }
                _isMoving = false;
            }
             
        }
    }

    public void SelectDestination(Vector3 newDestination)
    {
        // Repeating the current destination does nothing; with the agent disabled, _destination is
        // still stored but no move starts.
        if (_destination != newDestination)
        {
            _destination = newDestination;

            if (Agent.enabled)
            {
                Agent.SetDestination(newDestination);
                _facingCamera = false;
                _isMoving = true;
            }
            else
            {
                Debug.Log("The Nav Agent is not enabled");
            }
        }
    }

    public void SelectDestination(DeloreanWaypoint targetPoint)
    {
        Debug.Log("Selected a destination");
        _desiredLevel = targetPoint.Level;
        if (CurrentLevel != _desiredLevel)
        {
            Debug.Log("We are on level " + CurrentLevel + " and we need to go to level " + _desiredLevel);
            foreach (var elev in DeloreanGame.Instance.Elevators)
            {
                // The first elevator listing both levels is used; if none does, the code falls
                // through to a direct walk on the current level.
                if (elev.SupportsMove(CurrentLevel, _desiredLevel))
                {
                    Debug.Log("Found an elevator that will take us there!");
                    _elevator = elev;
                    _usingElevator = true;
                    _desiredPoint = targetPoint;
                    Debug.Log("Set our destination to load onto the elevator");
                    SelectDestination(elev.GetElevatorPosition(CurrentLevel));
                    Debug.Log("Tell the elevator to get itself prepared, in case it isn't");
                    elev.PrepElevator(CurrentLevel);
                    return;
                }

            }

        }
        _usingElevator = false;
        _desiredPoint = targetPoint;
        SelectDestination(targetPoint.transform.position);


    }

    public void FinishedElevator(int newLevel)
    {
        Debug.Log("The elevator is done moving!");
        CurrentLevel = newLevel;
        SelectDestination(_desiredPoint);
        _isMoving = true; // prevent us from checking for reaching the destination
        _usingElevator = false;
    }
}
