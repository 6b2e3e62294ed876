using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex;
using QuaviTix;
using ValneRex.Primitives;
using Uniject;
using UnityEngine;
using Rect = QuaviTix.Rect;
using Lanvania.Business.Model;
using ValneRex.Manager;

namespace SelvoVel.PopupWindow
{
    /// <summary>
    /// This is the popup that we see when we're in standalone mode and click on the
    /// LeftSide switch.  This popup window lets us type in an activity and a dataset
    /// and warps us to that specified activity and dataset.
    /// Again --- this will ONLY appear via the WarpWindowFactory and ONLY in standalone
    /// mode AND automation mode.
    /// </summary>
    public class WarpWindow : Window
    {
        /// <summary>
        /// The Activity Name that you want to warp to
        /// </summary>
        private string _activityToWarpTo;
        /// <summary>
        /// The Data Set that you want to warp to
        /// </summary>
        private int _datasetToWarpTo;

        private static Dictionary<string, int> activityNameScrollAmounts;

        /// <summary>
        /// The list of buttons each with the title of a single activity
        /// </summary>
        public ScrollView ActivityScrollView;

        /// <summary>
        /// The list of buttons each with the dataset for the activity that you've selected.
        /// It's selectable because those buttons have actions to update the
        /// DatasetToWarpTo.
        /// </summary>
        public ScrollView DatasetScrollView;

        public Label FirstTimeLabel;

        /// <summary>
        /// The button's "TRUE"/"FALSE" text is the only place the first-time flag is stored.
        /// </summary>
        public Button FirstTimeButton;

        /// <summary>
        /// WARP!
        /// </summary>
        public Button WarpButton;

        /// <summary>
        /// ActivityTitle Label
        /// </summary>
        public Label ActivityToWarpToLabel;

        /// <summary>
        /// TextBox that you can type in the activity you want to warp to into.
        /// </summary>
        public TextField ActivityToWarpToField;

        /// <summary>
        /// DataSet Label
        /// </summary>
        public Label DatasetToWarpToLabel;

        /// <summary>
        /// Input Field for the Dataset to warp into
        /// </summary>
        public TextField DatasetToWarpToField;

        /// <summary>
        /// PopupWindow Key When Warping Label 
        /// </summary>
        public Label ActivitySpecificKeyLabel;

        /// <summary>
        /// PopupWindow Key When Warping Field 
        /// </summary>
        public TextField ActivitySpecificKeyField { get; set; }

        /// <summary>
        /// PopupWindow Value When Warping Label 
        /// </summary>
        public Label ActivitySpecificValueLabel;

        /// <summary>
        /// PopupWindow Value When Warping Field 
        /// </summary>
        public TextField ActivitySpecificValueField { get; set; }

        public Label AutomationInterruptMediaLabel;

        /// <summary>
        /// For Automation Testing Purposes... This flag when checked will
        /// 1) only allow the child media to be interrupted (note: the playlist will continue after the child is done)
        /// 2) the media activities like StaticVideo and VideoPage will play through the entire playlist...
        /// </summary>
        public CheckBox AutomationInterruptMediaModeCheckBox
        {
            get;
            set;
        }

        /// <summary>
        /// To allow for debugging and testing...we need a way to see how many
        /// times we've ran through an activity.
        /// </summary>
        public TextField TimesThroughField { get; set; }

        /// <summary>
        /// Button Height... because this will change from tablet to tablet
        /// </summary>
        public int ButtonHeight;

        /// <summary>
        /// The query that specifies the amount you should scroll in order
        /// to get that specified activity into view.  This really only applies
        /// to the ActivityScrollView.
        /// </summary>
        public string ScrollQuery;

        /// <summary>
        /// List of the different activities for this lesson
        /// </summary>
        public List<string> ActivityNames;

        /// <summary>
        /// Warp Popup Window does not need a employeeProvider or an activityManager.
        /// This window is constructed via the WarpWindowFactory
        /// </summary>
        /// <param name="activities"></param>
        /// <param name="screenRect"></param>
        /// <param name="screenWidth"></param>
        /// <param name="screenHeight"></param>
        /// <param name="allowAutoSkip"></param>
        public WarpWindow(List<string> activities, Rect screenRect,
                          float screenWidth, float screenHeight, bool allowAutoSkip) {
            // The 25 assigned here is what ScrollBarSpace captures below, before the dpi check can
            // raise ButtonHeight. On screens at 250 dpi or more, buttons become 50 high but the
            // scroll-bar allowance stays 25.
            ButtonHeight = 25;
            _activityToWarpTo = string.Empty;
            _datasetToWarpTo = -1;
            ActivityNames = activities;
            Content = new GuiContent { Text = "Warp To Activity (WARNING: YOU MUST CHOOSE A VALID DATASET)" };
            // Centres the window horizontally and starts it one eighth down the screen, at three
            // quarters of the width and 80% of the height. For example, on a 1280x800 screen it
            // sits at (160, 100) plus the screen offset and is 960x640.
            Rect = new Rect(
                screenWidth / 8 + screenRect.Left,
                screenHeight / 8 + screenRect.Top,
                screenWidth * 3 / 4,
                screenHeight / 1.25);


            // Each cast applies to the float before the integer division, so results truncate. At
            // 1280x800: close button 40, spacing 16, row height 53 (800/15 is 53.33).
            int CloseButtonHeight = (int)screenWidth / 32;
            int Spacing = (int)screenWidth / 80;
            int RowHeight = (int)screenHeight / 15;
            int ScrollBarSpace = ButtonHeight;
            // This must run before SetUpActivityButtons below, because those buttons and the
            // activity container height read ButtonHeight.
            if(Screen.dpi >=250)
            {
                ButtonHeight = 50;
            }
            // Child rects are relative to the window, so this pins the close button to the
            // window's top-right corner.
            CloseButton.Rect = new Rect(this.Rect.Width - CloseButtonHeight - Spacing, 0, CloseButtonHeight,
                                                    CloseButtonHeight);
            CloseButton.Content.Text = "X";

            //Then we have to setup the ActivityScrollView...which has all the activity
            //selections in it.  Reason being is that as the user hits each activity
            //button it will update the Dataset scroll view accordingly the dataset for
            //that activity.
            ActivityScrollView = new ScrollView
            {
                Name = "ActivityScrollView",
                Rect = new Rect(Spacing, RowHeight, Rect.Width / 2, Rect.Height * 0.88)
            };
            //ChildrenContainerViewRect is the height of the buildings within the scroll
            //view...which would be the height of all the activities listed.
            ActivityScrollView.ChildrenContainerViewRect = new Rect(0, 0, ActivityScrollView.Rect.Width - ScrollBarSpace, activities.Count * ButtonHeight);
            //We have to be able to update the dataset scroll view when we hit each activity
            SetUpActivityButtons(activities);
            // The container rect above must be set before SetUpActivityButtons runs, since each
            // button takes its width from it.
            Children.Add(ActivityScrollView);


            // With a 960-wide window, the activity view spans 16 to 496 and this view 512 to about
            // 686. The input column then starts near 702 and, at a quarter width (240), ends
            // before 960.
            DatasetScrollView = new ScrollView
            {
                Name = "DataSetScrollView",
                Rect = new Rect(ActivityScrollView.Rect.XMax + Spacing, RowHeight,
                                            Rect.Width / 5.5, Rect.Height * 0.88)
            };
            // Height stays 0 until SetUpDataSetScrollView sizes it to the datasets of the chosen
            // activity.
            DatasetScrollView.ChildrenContainerViewRect = new Rect(0, 0, DatasetScrollView.Rect.Width - ScrollBarSpace, 0);
            
            Children.Add(DatasetScrollView);

            ActivityToWarpToField = new TextField{ Text = string.Empty,
                                                   Rect =
                                                       new Rect(DatasetScrollView.Rect.XMax + Spacing, RowHeight,
                                                                Rect.Width / 4, Rect.Height / 10),
                                                   Enabled = true
            };
            Children.Add(ActivityToWarpToField);

            // Labels sit half a row above their field's top, filling part of the one-row gap left
            // between stacked fields.
            ActivityToWarpToLabel = new Label
                                        { Content = new GuiContent { Text = "Activity" },
                                          Rect =
                                              new Rect(ActivityToWarpToField.Rect.X,
                                                       ActivityToWarpToField.Rect.Y - RowHeight/2,
                                                       Rect.Width/8,
                                                       RowHeight)
                                        };
            Children.Add(ActivityToWarpToLabel);

            // Fields stack vertically: each starts one RowHeight below the bottom of the field
            // above.
            DatasetToWarpToField = new TextField
                                       { Text = string.Empty, Rect = new Rect(DatasetScrollView.Rect.XMax + Spacing, ActivityToWarpToField.Rect.YMax + RowHeight,
                                                                                                        Rect.Width / 4, Rect.Height / 10),
                                           Enabled = true
                                       };
            Children.Add(DatasetToWarpToField);

            DatasetToWarpToLabel = new Label
                                        {Content = new GuiContent{Text = "Dataset"},
                                         Rect = new Rect(DatasetToWarpToField.Rect.X,
                                                         DatasetToWarpToField.Rect.Y - RowHeight/2,
                                                         Rect.Width/8,
                                                         RowHeight)
                                        };
            
            Children.Add(DatasetToWarpToLabel);

            ActivitySpecificKeyField = new TextField
                                           {
                                               Text = string.Empty,
                                               Rect =
                                                   new Rect(DatasetScrollView.Rect.XMax + Spacing,
                                                   DatasetToWarpToField.Rect.YMax + RowHeight,
                                                   Rect.Width / 8,
                                                   Rect.Height / 10),
                                                   Enabled = true
                                           };
            Children.Add(ActivitySpecificKeyField);

            ActivitySpecificKeyLabel = new Label
            {
                Content = new GuiContent { Text = "Key" },
                Rect =
                    new Rect(ActivitySpecificKeyField.Rect.X,
                    ActivitySpecificKeyField.Rect.Y - RowHeight / 2,
                        Rect.Width / 8,
                        RowHeight)
            };
            Children.Add(ActivitySpecificKeyLabel);
 
            // Value shares the key field's row and sits one spacing to the right of it.
            ActivitySpecificValueField = new TextField
                                 { Text = string.Empty,
                                   Rect =
                                       new Rect(ActivitySpecificKeyField.Rect.XMax + Spacing,
                                       DatasetToWarpToField.Rect.YMax + RowHeight,
                                       Rect.Width / 8,
                                       Rect.Height / 10),
                                   Enabled = true
                                 };
            Children.Add(ActivitySpecificValueField);

            ActivitySpecificValueLabel = new Label
            {
                Content = new GuiContent { Text = "Value" },
                Rect =
                    new Rect(ActivitySpecificValueField.Rect.X,
                    ActivitySpecificValueField.Rect.Y - RowHeight / 2,
                        Rect.Width / 8,
                        RowHeight)
            };
            Children.Add(ActivitySpecificValueLabel);


            // ---- LABELS ---- //
            Rect labelRect = new Rect(
                  DatasetScrollView.Rect.XMax + Spacing,
                  ActivitySpecificKeyField.Rect.YMax + RowHeight,                 
                  Rect.Width / 8,
                  Rect.Height / 10);

            // labelRect is one row below the key field, and this label is lifted half a row from
            // it, like the field labels.
            FirstTimeLabel = new Label { Content = new GuiContent { Text = "Force First Time" },
                                         Rect = new Rect(labelRect.X, labelRect.Y - RowHeight/2, Rect.Width / 5, RowHeight) };
            Children.Add(FirstTimeLabel);
            
            // ---- LABELS ---- //

            CheckBox checkBox;
            // Without auto-skip the checkbox is never created and
            // AutomationInterruptMediaModeCheckBox stays null, so readers must check for null.
            if (allowAutoSkip)
            {
                checkBox = new CheckBox("AutoSkip");
                checkBox.Rect = new Rect(labelRect.XMax + Spacing,
                                                            ActivitySpecificKeyField.Rect.YMax + RowHeight,
                                                            Rect.Width / 8,
                                                            Rect.Height / 10);
                checkBox.Enabled = true;
                AutomationInterruptMediaModeCheckBox = checkBox;
                Children.Add(AutomationInterruptMediaModeCheckBox);
            }

            // The warp button starts disabled.
            var warpWindowButton = new Button
            {
                Name = "WarpButton",
                Content = new GuiContent { Text = "WARP!" },
                Rect = new Rect(DatasetScrollView.Rect.XMax + Spacing, Rect.Height * 0.85,
                                            Rect.Width / 4, Rect.Height / 10),
                Enabled = false
            };
            WarpButton = warpWindowButton;
            Children.Add(WarpButton);

            // The local is reused here; WarpButton already holds the first instance, so that
            // assignment must stay before this one.
            warpWindowButton = new Button
            {
                Name = "FirstTimeButton",
                Content = new GuiContent { Text = "FALSE", Tooltip = "Activate here to toggle FirstTimeEver" },
                Rect = new Rect(DatasetScrollView.Rect.XMax + Spacing, Rect.Height * 0.65,
                                            Rect.Width / 4, Rect.Height / 10),
                Enabled = true
            };
            FirstTimeButton = warpWindowButton;
            Children.Add(FirstTimeButton);
        }
        
        /// <summary>
        /// Resets the input fields into their default states.
        /// </summary>
        public void Reset()
        {
             // Only dataset buttons are cleared; activity buttons and their subscriptions remain.
             // The setters also blank the text fields.
             DatasetScrollView.Children.Clear();
             ActivityToWarpTo = string.Empty;
             DataSetToWarpTo = -1;
        }

        #region Events
        public event EventHandler<PopupWindowButtonClickEventArgs> ActivityButtonPressed;
        public event EventHandler<PopupWindowButtonClickEventArgs> DatasetButtonPressed;
        public event EventHandler<PopupWindowButtonClickEventArgs> WarpButtonPressed;
        public event EventHandler<PopupWindowButtonInputEventArgs> DatasetFieldChanged;  
        public event EventHandler<PopupWindowButtonInputEventArgs> ActivityFieldChanged;  

        
        /// <summary>
        /// Wire up the events for the Warp Window Buttons!
        /// </summary>
        public void WireUpEvents()
        {
            // `+=` with an event copies that event's current handler list. Handlers added to
            // WarpButtonPressed, ActivityButtonPressed or the field events after this call are
            // never forwarded, so subscribe before calling. Calling twice forwards everything
            // twice.
            if (WarpButton != null && WarpButtonPressed != null)
            {
                WarpButton.Pressed += WarpButtonPressed;
            }

            if (FirstTimeButton != null)
            {
                FirstTimeButton.Pressed += FirstTimeButtonPressed;
            }

            if (DatasetToWarpToField != null)
            {
                // If nothing is subscribed yet, this adds a null delegate, which does nothing.
                DatasetToWarpToField.Changed += DatasetFieldChanged;
            }

            if (ActivityToWarpToField != null)
            {
                ActivityToWarpToField.Changed += ActivityFieldChanged;
            }

            //This is if hit the ActivityButton
            for(int i = 0; i < ActivityScrollView.Children.Count; i++) {
                Button b = ActivityScrollView.Children[i] as Button;
                // Only Button children are wired, and only when a handler is already present.
                if (b != null && ActivityButtonPressed != null)
                {
                    b.Pressed += ActivityButtonPressed;
                }
            }
        }

        
        #endregion

        #region Properties
        /// <summary>
        /// This is the activity name that has been selected.
        /// </summary>
        public string ActivityToWarpTo
        {
            get
            {
                return _activityToWarpTo;
            }
            set
            {
               _activityToWarpTo = value; 
                // Setting the property overwrites whatever was typed into the field. Typing alone
                // never changes _activityToWarpTo.
                ActivityToWarpToField.Text = value;
            }
        }

        /// <summary>
        /// This is the dataset that has been selected.
        /// </summary>
        public int DataSetToWarpTo
        {
            get
            {
                return _datasetToWarpTo;
            }
            set
            {
                _datasetToWarpTo = value;
                // -1 means no dataset chosen and shows as an empty field; any other value shows
                // its digits, e.g. 7 becomes "7".
                if(value != -1)
                {
                    DatasetToWarpToField.Text = string.Empty + value;
                }
                else
                {
                    DatasetToWarpToField.Text = string.Empty;
                }
            }
        }
        #endregion

        /// <summary>
        /// This is the toggle when you hit the FirstTime Button
        /// </summary>
        private void FirstTimeButtonPressed(object sender, PopupWindowButtonClickEventArgs e)
        {
            // The toggle keys off the displayed text. Any text other than "FALSE" or "TRUE" leaves
            // the button unchanged.
            if (FirstTimeButton.Content.Text == "FALSE")
            {
                // A new GuiContent replaces the old one, so the tooltip has to be repeated here.
                FirstTimeButton.Content = new GuiContent { Text = "TRUE", Tooltip = "Activate here to toggle FirstTimeEver" };
            }
            else if (FirstTimeButton.Content.Text == "TRUE")
            {
                FirstTimeButton.Content = new GuiContent { Text = "FALSE", Tooltip = "Activate here to toggle FirstTimeEver" };
            }
        }

        /// <summary>
        /// Sets up a list of buttons that are touchable which display the activities in the
        /// activity scroll view.
        /// </summary>
        /// <param name="activities">List of activity Names to create Buttons</param>
        private void SetUpActivityButtons(List<string> activities)
        {
            int ind = 0;
            foreach(string activityName in activities)
            {
                Button button;
                
                // Buttons stack from the top at one ButtonHeight each, e.g. the third at y = 50
                // when ButtonHeight is 25.
                button = new Button
                {
                    Rect = new Rect(0, ButtonHeight * ind, ActivityScrollView.ChildrenContainerViewRect.Width, ButtonHeight),
                    Content = new GuiContent { Text = activityName }
                };

                ActivityScrollView.Children.Add(button);
                ind++;
            }
        }

        /// <summary>
        /// Sets up the Dataset Scroll View.  Should be in the format of
        /// the data matrix as insurance, though basically what we want is
        /// the knowledge of what datasets go with a specific activity.
        /// We pass in the knowledge of the DataSets...and that's it!
        /// </summary>
        /// <param name="datasets"></param>
        public void SetUpDataSetScrollView(short[][] datasets)
        {
            //For when we call this the 2nd time.
            DatasetScrollView.Children.Clear();
            int ind = 0;
            // datasets must have at least two rows: row 0 lists every dataset for the activity and
            // row 1 the ones checked against below. Four datasets at height 25 give a 100-high
            // container.
            DatasetScrollView.ChildrenContainerViewRect.Height = ButtonHeight * datasets[0].Length;

            // Sorting a copy leaves the caller's array order untouched.
            List<short> datasetsAsList = new List<short>(datasets[0]);
            datasetsAsList.Sort();

            foreach(short dataset in datasetsAsList)
            {
                var datasetString = string.Empty + dataset;
                // Datasets absent from row 1 get an "x" suffix, so 3 shows as "3x". The button
                // text is then not a plain number.
                if (!datasets[1].Contains(dataset))
                {
                    datasetString += "x";
                }
                
                var button = new Button
                             {
                                 Rect =
                                     new Rect(0, ButtonHeight*ind, DatasetScrollView.ChildrenContainerViewRect.Width,
                                              ButtonHeight),
                                 Content = new GuiContent {Text = datasetString}
                             };
                
                // Like WireUpEvents, this copies the handlers attached to DatasetButtonPressed at
                // the time of the call. If none are attached yet, these buttons raise nothing.
                button.Pressed += DatasetButtonPressed;
                
                DatasetScrollView.Children.Add(button);
                ind++;
            }
        }
    }
}
