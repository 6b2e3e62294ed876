/*
 * Drives the end-of-product activity under test automation. Each pass through state 1 lets the
 * base activity run first, then acts on the interaction index read before that base call.
 * Interaction 1 requests a screenshot; its callback sends the image for comparison, and the
 * comparison callback records pass or fail and raises a completion flag. Interaction 2 polls until
 * more than two seconds have passed since the screenshot request and that flag is set. It then
 * posts the final result once, and on later passes hands control back.
 */
using SelvoVel.EndOfProduct;
using Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using System;

namespace SelvoVel.Test_EndOfProduct
{
    [AutomationActivityTest]
    public class Test_EndOfProduct : EndOfProduct.EndOfProduct
    {
        readonly IAutomation _automation;
        readonly ILogger _logger;
        /// <summary>
        /// Makes sure the final result is posted only once; later passes through interaction 2 go
        /// to AutomationLetsGo instead.
        /// </summary>
        bool posted = false;
        /// <summary>
        /// Starts true and only ever turns false, on a failed or unrecognised comparison result.
        /// </summary>
        bool _passed = true;
        int _currentInteraction = -1;
        /// <summary>
        /// Gate for interaction 2: cleared when the screenshot arrives and set once the comparison
        /// result comes back.
        /// </summary>
        bool imageCompareDone = false;
        string ImageName = string.Empty;
        string ImageBeingCompared = string.Empty;
        readonly IDateTime _autoDateTime;
        DateTime _startTime;

        public Test_EndOfProduct(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
            : base(dependencies)
        {
            _autoDateTime = dateTime;
            _automation = auto;
            _logger = dependencies.Logger;
            _automation.SetupAutomation(this, true);
            // Registers flow entry "1.0" (state 1, interaction 0) with a false flag, the point
            // that VerifyFlow checks in interaction 0.
            _automation.Flow.Add(String.Format("{0}.{1}", 1, 0), false);
        }

        public override bool IsPrintingEnabled
        {
            get { return true; }
        }

        [State(1)]
        public void State1()
        {
            if (_automation.CheckToEndActivity()) LetsGo();
            else
            {
                try
                {
                    // Read before base.State1 runs, so the switch below acts on the interaction
                    // that was current on entry even if the base call moves it on.
                    _currentInteraction = StateManager.Interaction;

                    // Errors from the activity itself are logged separately from automation
                    // errors, so the test logic below still runs.
                    try { base.State1(); }
                    catch (Exception exe) { _automation.LogActivityError(exe, (this).StateManager.State, (this).StateManager.Interaction); }

                    switch (_currentInteraction)
                    {
                        case 0:
                            {
                                _automation.VerifyFlow(StateManager.State, _currentInteraction);
                                break;
                            }
                        case 1:
                            {
                                ImageName = "FinalScreen";
                                _automation.TakeScreenshot(FirstScreenshotDone);
                                _startTime = _autoDateTime.Now;
                                break;
                            }
                        case 2:
                            {
                                // If the delay has passed but the comparison is still pending,
                                // nothing happens on this pass. The else belongs to the innermost
                                // if, so AutomationLetsGo is reached only after the result has
                                // been posted.
                                if ((_autoDateTime.Now - _startTime).TotalMilliseconds > 2000)
                                    if (imageCompareDone)
                                        if (!posted)
                                        {
                                            // Folds the flow check into the accumulated pass flag
                                            // before posting it.
                                            _passed = _automation.VerifyFlowAtEnd(_passed);
                                            posted = true;
                                            _logger.Info("    #########  Automation PostFinalResult - _passed = (" + _passed + ")");
                                            _automation.PostFinalResult(_passed);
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

        void FirstScreenshotDone(byte[] image)
        {
            // Reset here so interaction 2 cannot proceed on a stale completion flag while the new
            // comparison is pending.
            imageCompareDone = false;
            if (_automation.Verbose) _logger.Info("Screenshot Done");
            var clipId = new System.Collections.Generic.List<string>() { "Test_EOP_" + ImageName };
            // Used only in log messages; with ImageName "FinalScreen" this reads
            // "<DataSet>-FinalScreen.png".
            ImageBeingCompared = DataSet + "-" + ImageName + ".png";
            _automation.CompareImage(image, clipId, "EndOfProduct", DataSet, ImageCompareDone, 15, 1f);
        }

        void ImageCompareDone(string result)
        {
            if (_automation.Verbose) _logger.Info("Compare Image Done: " + result);
            // Matching is case-insensitive, so "PASS" and "pass" are treated the same.
            switch (result.ToLower())
            {
                case "pass":
                    _logger.Info("Image compare passed for (" + ImageBeingCompared + ")!");
                    break;
                case "fail":
                    _logger.Error("Image compare failed for (" + ImageBeingCompared + ")!");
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
                // Any result text not listed above counts as a failure rather than being ignored.
                default:
                    _logger.Error("Unknown result returned from ImageCompare: " + result);
                    _passed = false;
                    break;
            }
            // Set after every result, including failures, so interaction 2 always gets to post.
            imageCompareDone = true;
        }
    }
}
