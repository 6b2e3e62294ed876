/*
 * Runs the end-of-session activity under test automation. State 1 calls the intro logic, then acts
 * on the interaction index read on entry. Interaction 0 seeds session data with completed
 * activities, earned skills and booster bits and fixes two deadlines. Interaction 1 resumes the
 * paused scene. Interaction 2 polls: after the first deadline it takes one cropped UI-camera
 * screenshot and sends it for comparison; after the second it posts a passing final result once
 * and hands control back on later passes. The comparison callback only logs the outcome and
 * adjusts a pass flag.
 */
using UnityEngine;
using Rect = UnityEngine.Rect;
using System;
using System.Collections.Generic;
using Lanvania.Framework.ServerCommunication;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Manager;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Primitives;
using Lanvania.Automation;
using SelvoVel.EndOfSession;

namespace SelvoVel.Test_EndOfSession
{
    [AutomationMode(TestModes.Manual, true)]
    [AutomationActivityTest]
    public class Test_EndOfSession : EndOfSession.EndOfSession
    {
        IDateTime _dateTime;
        IAutomation _automation;
        ICameras _cameras;
        ILogger _logger;
        Point _exitButtonPoint;
        /// <summary>
        /// Deadlines fixed at interaction 0: _halfTime is start plus 10 s (screenshot) and
        /// _stopTime is start plus 20 s (post result).
        /// </summary>
        DateTime _halfTime, _startTime, _stopTime;
        int _currentInteraction = -1;
        string _imageName = string.Empty, _imageBeingCompared = string.Empty;
        /// <summary>
        /// _imageCompareDone here means the screenshot has been requested, not that the comparison
        /// has finished.
        /// </summary>
        bool _imageCompareDone = false, _passed = false, _posted = false;


        public Test_EndOfSession(ActivityDependencies dependencies,
            ICameras cameras,
            IServerCommunication serverCommunication,
            ISessionData sessionData,
            IActivityLoader activityLoader,
            IPauseManager pauseManager,
            IAutomation automation,
            IDateTime dateTime)
          : base(dependencies, cameras, serverCommunication, sessionData, activityLoader, pauseManager)
        {
            _dateTime = dateTime;
            _cameras = cameras;
            _automation = automation;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // Forces verbose logging, so the "Screenshot Done" and "Compare Image Done" messages
            // below are always written.
            _automation.Verbose = true;
        }


        [State(1)]
        public void IntroState1()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    // Captured before Intro_State runs, so the switch uses the interaction that
                    // was current on entry.
                    _currentInteraction = StateManager.Interaction;

                    try { Intro_State(); }
                    catch (Exception exe) { _automation.LogActivityError(exe, (this).StateManager.State, (this).StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                _logger.Info("@@@@ INFO @@@@ - Loading Session Data (Booster Bits, etc.)");
                                _startTime = _dateTime.Now;
                                // Both deadlines are measured from this moment. For example, a
                                // start at 12:00:00 gives a screenshot after 12:00:10 and a posted
                                // result after 12:00:20.
                                _halfTime = _startTime.AddSeconds(10);
                                _stopTime = _startTime.AddSeconds(20);
                                // Marks five named activities as completed so the end-of-session
                                // screen has content to show.
                                test_sessionData.EndOfSessionInfo.CompleteActivity("ListenToAStory");
                                test_sessionData.EndOfSessionInfo.CompleteActivity("Newsbreak");
                                test_sessionData.EndOfSessionInfo.CompleteActivity("DecodableBooks");
                                test_sessionData.EndOfSessionInfo.CompleteActivity("VocabDash");
                                test_sessionData.EndOfSessionInfo.CompleteActivity("VocrabIsland");
                                // Four calls record four earned skills.
                                test_sessionData.EndOfSessionInfo.SkillEarned();
                                test_sessionData.EndOfSessionInfo.SkillEarned();
                                test_sessionData.EndOfSessionInfo.SkillEarned();
                                test_sessionData.EndOfSessionInfo.SkillEarned();
                                // Each call adds the given count of bits in one colour, six
                                // colours in all.
                                test_sessionData.EndOfSessionInfo.AddBoosterBit(BoosterBitColor.Action, 2);
                                test_sessionData.EndOfSessionInfo.AddBoosterBit(BoosterBitColor.Read, 30);
                                test_sessionData.EndOfSessionInfo.AddBoosterBit(BoosterBitColor.Vocab, 10);
                                test_sessionData.EndOfSessionInfo.AddBoosterBit(BoosterBitColor.Listen, 5);
                                test_sessionData.EndOfSessionInfo.AddBoosterBit(BoosterBitColor.Shopping, 1);
                                test_sessionData.EndOfSessionInfo.AddBoosterBit(BoosterBitColor.Words, 3);
                                break;
                            }
                        case 1:
                            {
                                _logger.Info("@@@@ INFO @@@@ - Scene Loaded");
                                // The scene is resumed only after the session data has been seeded
                                // in interaction 0.
                                test_pauseManager.Resume();
                                break;
                            }
                        case 2:
                            {
                                // The flag is set as soon as the screenshot is requested, so only
                                // one capture is made even though this check runs on every pass
                                // after the halfway point.
                                if ((_dateTime.Now > _halfTime) && (!_imageCompareDone))
                                {
                                    _logger.Info("@@@@ TIMER DONE - TAKING SCREENSHOT @@@@");
                                    _imageName = "EndOfSession";
                                    _imageBeingCompared = _imageName;

                                    // Captures a 500 by 500 area starting at (275, 60), taken from
                                    // the UI camera only.
                                    Rect rect = new Rect(275, 60, 500, 500);
                                    _automation.TakeScreenshot(ScreenshotDone, rect, _cameras.CameraUI);
                                    _imageCompareDone = true;
                                }
                                // The else belongs to the inner if: the first pass after the stop
                                // time posts, and every later pass calls AutomationLetsGo.
                                if (_dateTime.Now > _stopTime)
                                    if (!_posted)
                                    {
                                        _logger.Info("Automation Posting Final Results");
                                        // Always posts true; comparison failures are logged and
                                        // set _passed but do not change what is posted here.
                                        _automation.PostFinalResult(true);
                                        _posted = true;
                                    }
                                    else
                                        _automation.AutomationLetsGo(this);
                                break;
                            }
                    }
                }
                catch (Exception exe) { _automation.LogAutomationError(exe, (this).StateManager.State, (this).StateManager.Interaction); }
            }
        }


        void ScreenshotDone(byte[] image)
        {
            if (_automation.Verbose) _logger.Info("Screenshot Done");
            // Builds the clip id from the last dot-separated part of ToString() plus the image
            // name. For example, "A.B.Test_EndOfSession" gives "Test_EndOfSessionEndOfSession".
            string[] clip = System.Text.RegularExpressions.Regex.Split(this.ToString(), "\\.");
            List<string> clipId = new List<string> { clip[clip.Length - 1] + _imageName };
            _automation.CompareImage(image, clipId, "EndOfSession", DataSet, ImageCompareDone, 15, 0.25f);
            // PreviousState and then State++ are called right after the comparison request,
            // without waiting for its result.
            _automation.PreviousState();
            _automation.State++;
        }


        void ImageCompareDone(string result)
        {
            if (_automation.Verbose) _logger.Info("Compare Image Done: " + result);
            // Matching is case-insensitive, so "Fail" and "fail" are treated the same.
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + _imageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + _imageBeingCompared + ")!");
                    // _passed starts false, so this and the default branch leave it false; no
                    // branch here sets it true.
                    _passed = false;
                    break;
                case "pass - new image saved":
                    _logger.Warning("New baseline image saved.");
                    break;
                case "disabled":
                case "screenshots disabled":
                    _logger.Info("Image compare disabled.");
                    break;
                case "not connected to automation server":
                    _logger.Info("Not Connected to Automation Server.");
                    break;
                // Any result text not listed above is logged as an error.
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }
        }
    }
}
