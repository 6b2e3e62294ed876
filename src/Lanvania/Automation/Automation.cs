/*
 * Declares the shared contracts of the automation layer and holds no method bodies.
 * AutomationScoring and TestTypes are bit-flag sets: the first says which checks a run skips or
 * limits, and the second says what kind of run it is. AutomationRegistering lists the registration
 * states that Registered reports. IAutomation carries the state of one test run, such as test
 * case, mode order, timeouts, flow results, parsed script and memory readings, together with calls
 * for scripts, screenshots, image comparison and results. IAutomationControl drives simulated
 * mouse and keyboard input and inspects sprites. IAutomation reaches it through Controller, and
 * PageTurn takes an IAutomation back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

using QuaviTix;
using SelvoVel;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Enum.Automation;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Primitives;
using Uniject;
using UnityEngine;

using Activity = SelvoVel.Activity;

namespace Lanvania.Automation
{
    /// <summary>
    /// This enum contains enums so we can enable or disable certain parts of the automation system
    /// </summary>
    [Flags]public enum AutomationScoring
    {
        /// <summary>
        /// AllEnabled is zero, so it means no flag is set. Test for it by comparing the whole value
        /// with zero, because ANDing with it always gives zero and HasFlag(AllEnabled) is always
        /// true.
        /// </summary>
        AllEnabled       = 0x0000,//normal
        DisableMastery   = 0x0001,//don't check mastery
        DisableAnswers   = 0x0002,//don't check answers
        /// <summary>
        /// AnswersZero and AnswersHalf are separate bits, so one value can carry both; the enum
        /// sets no precedence between them.
        /// </summary>
        AnswersZero      = 0x0004,//issue 0 correct answers
        AnswersHalf      = 0x0008,//issue half of the correct answers

    }

    /// <summary>
    /// Has no Flags attribute, so its members are listed states rather than bits to combine.
    /// </summary>
    public enum AutomationRegistering
    {
        Waiting,
        Success,
        Failed,
        Disabled
    }


    /// <summary>
    /// This is the interface used for the automation script.
    /// </summary>
    public interface IAutomation
    {
        bool           IsActive                { get; set; }
        int            TestCaseID              { get; set; }
        string         ProductModeJob          { get; set; }
        TestTypes      TestType                { get; set; }
        bool           TimedOut                { get; set; }
        DateTime       TestStarted             { get; set; }
        string         LogFileName             { get; set; }
        bool           TestPassed              { get; set; }
        Dictionary<string, bool>    Flow       { get; set; }
        /// <summary>
        /// ParseScriptText returns this same Dictionary&lt;string, object&gt; type, so its result
        /// fits here directly.
        /// </summary>
        Dictionary<string, object>  Script {   get; set; }
        string         PreviousEngine          { get; set; }
        TestModes[]    SequenceTestMode        { get; set; }
        int            ActivityTimeout         { get; set; }
        bool           Passed                  { get; set; }
        bool           EndTest                 { get; set; }
        IAutomationControl Controller          { get; set; }

        List<string>    GetHistory              { get; }
        long            MemoryHeapSizeSS        { get; }
        long            MemoryHeapUsedSS        { get; }
        AutomationRegistering Registered        { get; }
        AutomationScoring ScoringLimiter        { get; set; }

        long            MemoryHeapSize      { get; }
        long            MemoryHeapUsed      { get; }
        long            MemoryChange        { get; }
        long            GetMemoryChangeSinceSnapSot { get; }
        //is verbose enabled
        bool            Verbose              { get; set; }
        //Get Current Script
        String          Xml                 { get; set; }
        //The state of the state machine that is running the automation 
        int             State               { get; set; }
        //Name of current machine
        string          MachineName         { get; }
        //The Operating System
        string          OperatingSystem     { get; }
        //The Platform: windows,wp8,win8,android,ios etc.
        string          Platform            { get; }
        //The Version of the binary
        string          Version             { get; }
        //Are we running a product sequence or a singel activity
        bool            IsSequenceMode      { get; }
        //order of the test modes we need to run
        TestModes[]     TestOrder           { get; }
        //current test mode we are currently in
        TestModes       TestMode            { get; }

        bool            HaveJob             { get; }

        bool            HaveMachineName     { get; }

        string          Lab                 { get; }

        /// <summary>
        /// The capture comes back through completeAction instead of a return value. Both rect and
        /// camera are optional, and their null defaults leave the area and camera to the
        /// implementation.
        /// </summary>
        void TakeScreenshot(System.Action<byte[]> completeAction, UnityEngine.Rect? rect = null, ICamera camera = null);
        void SnapshotMemory();
        string[] GetAutomation();
        void GetMachineName(string platform);
        string GetMachineName();
        void GetAutomationScript();
        void PostFinalResult(bool passed);
        void SetupAutomation(Activity activity, bool setupTimeOutEvent = true);
        void UnwireTimeOutEvent(Activity activity);
        void CleanUpPreviousTest(bool result = false);
        void LogMemory(string post);

        /// <summary>
        /// Returns nothing, so any result can only come back through customProcessor, which
        /// receives strings, or through side effects. Colour tolerance defaults to 5 and pixel
        /// tolerance to 0.
        /// </summary>
        void CompareImage(
            byte[] image,
            List<string> expectedList,
            string activity,
            int dataset,
            Action<string> customProcessor = null,
            int coloertolerance = 5,
            float pixeltolerance = 0);

        void TakeAndUploadFailureScreenshot();
        void SetActivitySpecificData(string key, string value);
        bool GetAnswer(string str);
        bool CheckToEndActivity();
        void LetsGo(Activity activity);
        bool IsHTTPProcessing { get; }
        void PreviousState();
        Dictionary<string, string> GetAutomationData();
        
        /// <summary>
        /// The state and interaction integers recur in EmptyAutomationState, LogActivityError and
        /// LogAutomationError, so one pair can name the same step across flow checks, resets and
        /// error logs.
        /// </summary>
        bool VerifyFlow(int state, int interaction);
        bool VerifyFlowAtEnd(bool passed);
        void AutomationInfo(string message);
        void ClearCurrentActivity();

        void AutomationLetsGo(Activity activity);
        string GetDeviceIdentifier();
        void RegisterDevice();
        void LogSystemToClientDb();
        Dictionary<string, object> ParseScriptText(string script);
        /// <summary>
        /// activityCall is a parameterless Action, so any data it needs must be captured by the
        /// caller.
        /// </summary>
        void EmptyAutomationState(Action activityCall, int state, int interaction);
        void LogActivityError(Exception e, int state, int interaction);
        void LogAutomationError(Exception e, int state, int interaction);
        Point GetCenterOfFirstWordWithin(IText mainText, string textToFind, int occurrence = 1);
        Point GetCenterOfLastWordWithin(IText mainText, string textToFind, int occurrence = 1);
    }

    /// <summary>
    /// This is the interface used to drive input and inspect sprites during automation.
    /// </summary>
    public interface IAutomationControl
    {
        bool            Verbose             { get; set; }
        bool            IsProcessingClick   { get; }

        void CreateGrid(Activity activity);
        List<ISprite> UnderPoint(Point inputPoint, ILayoutManager layoutManager = null);
        void WhatsUnderPoint(Point inputPoint, ILayoutManager layoutManager = null, LoggingLevel logLevel = LoggingLevel.Info);
        void CreateMouseIndicator(Activity activity);
        void PreparePath(PathInfo path);
        /// <summary>
        /// currentPoint is passed by ref, so the method can move the caller's point in place. The
        /// step defaults to 2 and autowalk to true; WalkToPoint below takes the same pair.
        /// </summary>
        bool WalkPath(ref Point currentPoint, IGraphic parent, PathInfo path, float step = 2f, bool autowalk = true);
        bool WalkToPoint(ref Point start, Point dest, float step = 2f, bool autowalk = true);
        void EnableAutomation();
        void DisableAutomation();
        bool IsMouseButtonPressed(int buttonid = 0);
        void ReleaseMouseButton(int buttonid = 0, bool overrideProcessingFlag = false);
        void LogSpriteScreenLocation(ISprite sprite);
        void SetMousePosition(Point location);
        Point GetMouseLocation(Point point);
        void ShowSpriteLocation(Activity activity, ISprite sprite);
        Point ShowSpriteCenter(Activity activity, ISprite sprite);
        void TraceSprite(Activity activity, ISprite sprite);
        Point GetCenterPoint(ISprite sprite, float xoffset = 0f, float yoffset = 0f);
        void ClickOnPoint(Point p, ISprite sprite = null, int mouseButton = 0);

        /// <summary>
        /// Unlike ClickOnPoint, returns a Point. Every argument after sprite is optional:
        /// maxFindSteps defaults to 10 and the activity to null.
        /// </summary>
        Point ClickOnSprite(
            ISprite sprite,
            bool findCenter = false,
            int buttonid = 0,
            float xoffset = 0f,
            float yoffset = 0f,
            int maxFindSteps = 10,
            Activity a = null);

        /// <summary>
        /// Takes an IAutomation as auto, so the two interfaces refer to each other. processState
        /// defaults to -1 and both offsets default to 0.
        /// </summary>
        bool PageTurn(ISprite page, Activity activity, IAutomation auto, int processState = -1, int xOffSet = 0, int yOffSet = 0);
        /// <summary>
        /// The two SendKey overloads differ only in key type, char or QuaviTix.KeyCode. Their
        /// default, KeyboardEvent.Changed, is the zero value of that flag enum.
        /// </summary>
        void SendKey(char key, KeyboardEvent eventType = KeyboardEvent.Changed);
        void SendKey(QuaviTix.KeyCode key, KeyboardEvent eventType = KeyboardEvent.Changed);
        void SendString(string str, KeyboardEvent eventType = KeyboardEvent.Changed);
        bool IsOnScreen(IGraphic image);
        Point FindPageTurnClickLocation(Point startPoint);
    }

    /// <summary>
    /// Each member is a distinct single bit and NoAutomation is zero, so run kinds combine with |
    /// and are tested by masking.
    /// </summary>
    [Flags]
    public enum TestTypes
    {
        NoAutomation    = 0x000, 
        Activity        = 0x001,
        Sequence        = 0x0002,
        SimCLI          = 0x0004,
        Custom1         = 0x0008,
        Custom2         = 0x0010,
        Student         = 0x0020,
        // The run types for which the Spanish tests leave their script unread.
        Automated       = 0x0040,
        Generate        = 0x0080,
        DrawBoxParty    = 0x0100,
        Initial         = 0x0200,
        FirstRun        = 0x0400,
        Script          = 0x0800,
        Error           = 0x1000,
        FlowOnly        = 0x2000,
        Visual          = 0x4000
    }
}
