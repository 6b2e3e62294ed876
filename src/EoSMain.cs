/*
 * Drives the end-of-session scene. On Start it pulls the summary data and starts the screen
 * sequence. Exit ends the server session with the stored end reason, then asks for the activity
 * named Initial.
 */
using Zenject;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Framework;
using UnityEngine;

public class EoSMain : MonoBehaviour
{
  public EoSNet Net;
  public EoSInterface Interface;

  [Inject] private IServerCommunication _serverCommunication;
  [Inject] private IActivityLoader _activityLoader;
  [Inject] private ISessionData _sessionData;

  public void Start()
  {
    var data = Net.GetData();
    Interface.UpdateScreen(data);
  }

  public void Exit()
  {
    _serverCommunication.TerminateSession(_sessionData.EndOfSessionInfo.EndReason);
    Debug.Log("End session!");
    _activityLoader.GetNextActivity("Initial");
  }
}
