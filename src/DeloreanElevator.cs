/*
 * Moves an elevator platform between listed levels and carries the avatar with it. The avatar uses
 * SupportsMove and GetElevatorPosition to find a stop, and PrepElevator sends the empty platform
 * there. BeginElevator then runs DoElevator, which disables the passenger's nav agent and parents
 * it to the platform. DoElevator waits for Update's one-second lerp to finish and hands control
 * back through FinishedElevator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ElevatorLevel
{
    public Transform NavLocation; //Child of the elevator
    public int Level; // The level the collider is at
}

public class DeloreanElevator : MonoBehaviour
{
    public List<ElevatorLevel> Levels;
    public Transform Elevator;
    private int _currentLevel = 0;
    private Vector3 _startLoc;
    private Vector3 _endLoc;
    private float _moveTimer;
    private bool _isMoving;


    public void Start()
    {
        foreach (var level in Levels)
        {
            // Only the stop objects are hidden; their positions are still read as movement
            // targets.
            level.NavLocation.gameObject.SetActive(false);

        }
    }
    public void Update()
    {
        if (!_isMoving)
        {
            return;
        }
        Debug.Log("The elevator is moving with a time of " + _moveTimer);
        _moveTimer += Time.deltaTime;
        // _moveTimer is in seconds and is used directly as the lerp fraction, so every trip takes
        // one second regardless of distance.
        Elevator.position = Vector3.Lerp(_startLoc, _endLoc, _moveTimer);
        
        if (_moveTimer >= 1)
        {
            _isMoving = false;
        }
    }

    public bool SupportsMove(int startLevel, int endLevel)
    {
        Debug.Log("Request to see if this elevator will do a move from " + startLevel + " to " + endLevel);
        // True only when both levels appear in Levels; the same level given twice also passes.
        var idx = Levels.FindIndex(x => x.Level == startLevel);
        {
            if (idx >= 0)
            {
                idx = Levels.FindIndex(x => x.Level == endLevel);
                {
                    if (idx >= 0)
                    {
                        Debug.Log("We support that move");
                        return true;
                    }
                }           
            }
        }

        Debug.Log("We do not support that move");
        return false;
    }

    public Vector3 GetElevatorPosition(int level)
    {
        // The level must be listed: FindIndex gives -1 otherwise and the indexer throws, so
        // callers check SupportsMove first.
        var idx = Levels.FindIndex(x => x.Level == level);
        return Levels[idx].NavLocation.position;
    }
  
    // This is what the avatar calls when it is ontop of the loading level
    public void BeginElevator(int startLevel, int endLevel, DeloreanAvatarController inPlayer)
    {
        Debug.Log(string.Format("Begin moving the elevator from {0} to {1}", startLevel, endLevel));
        StartCoroutine(DoElevator(startLevel, endLevel, inPlayer));
    }

    public IEnumerator DoElevator(int startLevel, int endLevel, DeloreanAvatarController inPlayer)
    {
        var myIdx = Levels.FindIndex(x => x.Level == startLevel);
        _startLoc = Levels[myIdx].NavLocation.position;
        myIdx = Levels.FindIndex(x => x.Level == endLevel);
        _endLoc = Levels[myIdx].NavLocation.position;

        _isMoving = true;
        _moveTimer = 0;

        if (inPlayer != null)
        {
            inPlayer.Agent.enabled = false;
            inPlayer.transform.SetParent(Elevator);
        }
        // Polls every 0.1 s, so the passenger is released up to that long after the platform
        // stops.
        while (_isMoving)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // A prep move without a passenger ends here and leaves _currentLevel unchanged.
        if (inPlayer == null)
            yield break;

        inPlayer.transform.SetParent(null);
        inPlayer.Agent.enabled = true;
        // Complete anything associated with the elevator
        inPlayer.FinishedElevator(endLevel);
        _currentLevel = endLevel;
    }

    public void PrepElevator(int reqLevel)
    {
        Debug.Log(string.Format("Prep the elevator. We are on level {0} and need to move to level {1}", _currentLevel, reqLevel));
        if (_currentLevel != reqLevel)
        {
            StartCoroutine(DoElevator(_currentLevel, reqLevel, null));
        }

    }
}
