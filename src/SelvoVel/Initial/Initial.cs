/*
 * Runs the app's startup flow as a state machine with five numbered states: intro, server address
 * entry, media caching, microphone permission and login. Each state method switches on
 * StateManager.Interaction and does one step per interaction, blocking on tasks with WaitFor and
 * moving on with GoToState. Every login path (typed name and password, command-line credentials,
 * demo codes, single sign-on tokens) reports through OnLoginComplete. A success goes through
 * SuccessfulLogin, which either sends the flow back through CacheMedia when a student's language
 * isn't cached yet or calls FinalizeLogin to pick the next activity. Sprites are built on a
 * state's first visit and only re-shown on later visits. The shared fields _cacheableLanguages,
 * _newLanguages, _successfulLoginType and _loginCount carry data between states and asynchronous
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using Lanvania.Framework;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.Manager;
using Color = QuaviTix.Color;

namespace SelvoVel.Initial
{	
	/// <summary>
    /// 
    /// Initial
    /// 
    ///  1	Intro - Display intro movie
    /// 
    ///  2	Engine Auth - Allow the user to enter and authenticate the Engine address for their server.
    ///  
    ///  3	Cache Media - Precache media while showing loading screen.
    ///  
    ///  4 Request microphone permission.
    /// 
    ///  5	Login - Display the login screen.
    /// 
    /// </summary>
    [ActivityVisibilityAttribute(ReleaseLevel.Published, ReleaseVisibility.Public)]
    [ProductFeatureAttribute(Product.All)]
	public class Initial : Activity
	{	
        #region test accessors
		/// <summary>
		/// Test accessors hand the live controls to automated tests. Each one returns null until
		/// the media for its screen has been built, for example _txtUserName before
		/// InitalizeLoginMedia runs.
		/// </summary>
		public ITextInput test_EngineTextInput
		{
			get
			{
				return _txtEngineAddress;
			}
		}
		
		public ITextInput test_UsernameTextInput
		{
			get
			{
				return _txtUserName;
			}
		}
		
		public ITextInput test_PasswordTextInput
		{
			get
			{
				return _txtPassword;
			}
		}
		
		public IButtonSprite test_ConnectButton
		{
			get
			{
				return _connectButton;
			}
		}
		
		public IButtonSprite test_LoginButton
		{
			get
			{
				return _loginButton;
			}
		}
		
		public IText test_ErrorText
		{
			get
			{
				return _errorText;
			}
		}

        /// <summary>
        /// This button is created in LoginScreen interaction 2, so the accessor returns null on any
        /// earlier screen.
        /// </summary>
        public IButtonSprite test_singleSignOnButton {
            get { return _singleSignOnButton; }
        }

        public IButtonSprite test_ShowPasswordButton {
            get { return _showPasswordButton; }
        }

        #endregion

        #region Constants

		/// <summary>
		/// This is the shared z-order for the error box, the info box and the single sign-on
		/// button. Backgrounds use -10.
		/// </summary>
		const int BoxZIndex = 10;
		/// <summary>
		/// These are the ids used by the [State] attributes and GoToState. They follow the order in
		/// the class summary, but transitions are explicit: Intro jumps straight to CacheMediaState
		/// (3) when a server address is already stored.
		/// </summary>
		protected const int IntroState = 1;
		protected const int EngineAuthenticationScreenState = 2;
		protected const int CacheMediaState = 3;
        protected const int RequestMicrophonePermissionState = 4;
		protected const int LoginScreenState = 5;

        #endregion

        #region Dependencies

        private readonly AuthenticationManager _authenticationManager;
        private readonly IPreGameAction _downloadMediaAction;
        private readonly IApplication _application;
        private readonly IPreferences _preferences;
        private readonly IServerLogin _serverLogin;
        private readonly IResourceLoader _resourceLoader;
        private readonly IDateTime _dateTime;
        private readonly ITeacherSessionData _teacherSessionData;
        private readonly ILogger _log;
        private readonly ISingleSignOnDetails _singleSignOnDetails;
        private readonly ISingleSignOnLoginDetails _singleSignOnLoginDetails;
        private readonly ISettingsProcessor _settingsProcessor;
        private readonly IDemoAuthorization _demoAuthorization;
        private readonly IMediaServerChooser _mediaServerChooser;
        private readonly ISessionData _sessionData;
        /// <summary>
        /// A non-empty Error carries a message in from outside this activity. While it is set,
        /// CacheMedia and the first LoginScreen pass leave the error box showing.
        /// </summary>
        private readonly IErrorMessage _errorMessage;
        private readonly IPopupWindowManager _popupWindowManager;

        #endregion

        #region State definition
        /// <summary>
        /// This is the set of languages whose media is kept cached. The constructor loads it from
        /// the "CachedLanguages" preference, and FinalizeLogin adds a student's L1 to it in Smart
        /// caching mode.
        /// </summary>
        private HashSet<Language> _cacheableLanguages;
        /// <summary>
        /// Stays null until a student logs in whose L1 is not in _cacheableLanguages. When
        /// non-null, it sets the download action's NewLanguage flag and makes SkipLoginIfNeeded
        /// finish the login after the extra caching pass.
        /// </summary>
        private HashSet<Language> _newLanguages;

        /// <summary>
        /// Set while a server validation request is in flight, so repeated connect presses don't
        /// start a second one. OnEngineAuthenticationComplete clears it.
        /// </summary>
        private bool _engineAuthenticationPending;
        /// <summary>
        /// Written by SuccessfulLogin and read by FinalizeLogin, both for the log line and to
        /// choose the next activity.
        /// </summary>
        private LoginType? _successfulLoginType;
        /// <summary>
        /// Counts completed login attempts, successful or not. LoginScreen hides a stale error box
        /// on entry only while this is still zero.
        /// </summary>
        private int _loginCount;
        #endregion

        #region Media

        /// <summary>
        /// _containerRectangle is the parent of most screen sprites. It slides up when the
        /// on-screen keyboard shows and is hidden while a single sign-on token login runs.
        /// </summary>
        private IRectangleSprite _backgroundRect,
                                 _containerRectangle;

        private IGraphic         _ribbon,
                                 _booster,
                                 _backgroundSpanish;

        /// <summary>
        /// Shown only on iPad while microphone permission is missing. It takes the booster
        /// graphic's place.
        /// </summary>
        private IText            _enableMicrophoneText;

        /// <summary>
        /// Created in Intro interaction 1. CacheMedia, LoginScreen and Info read it without a null
        /// check, so Intro must have run first.
        /// </summary>
        private ISprite          _errorBox;
        private IRectangleSprite _errorBoxBorder;
        private IGraphic         _errorX;
        private IText            _errorText;
        private IRectangleSprite _errorBoxContainer;

        private IGraphic         _infoBox;
        private IText            _infoText;

        /// <summary>
        /// _connectButtonDisabled is a dimmed copy of the connect button at the same position. The
        /// two are toggled as a pair so that exactly one of them shows.
        /// </summary>
        private IGraphic         _txtEngineAddressBg,
                                 _connectButtonDisabled;
        private IButtonSprite    _connectButton;
        private ITextInput       _txtEngineAddress;
        private IRectangleSprite _authContainer;
        private IButtonSprite    _engineAddressHelpButton;
        private HelpMessageBox   _helpMessageBox;

        private IGraphic         _txtUserNameBg,
                                 _txtPasswordBg;
        private ITextInput       _txtUserName,
                                 _txtPassword;
        
        private IButtonSprite    _showPasswordButton;

        /// <summary>
        /// The disabled login graphic sits at the login button's position and is swapped with it in
        /// the same way as the connect pair.
        /// </summary>
        private IGraphic         _loginButtonDisabled;
        private IButtonSprite    _loginButton;

        private IButtonSprite    _singleSignOnButton;

        private IRectangleSprite _loginContainer;
        /// <summary>
        /// Built in the constructor, before any state runs, so Info and ErrorInfo can always hide
        /// it.
        /// </summary>
        private IText            _versionText;

        private IButtonSprite    _settings;

        #endregion

        #region private variables 
        /// <summary>
        /// This is the 800x600 layout frame. All absolute coordinates in this class assume it.
        /// </summary>
        private readonly Rect  _screenRect          = new Rect {Width = 800, Height = 600, X = 0, Y = 0};
        private readonly Color _backgroundColor     = new Color(11, 133, 197);
        /// <summary>
        /// Fully transparent. It is used for the container rectangles and input backgrounds so that
        /// only the graphics behind them show.
        /// </summary>
        private readonly Color _transparent         = new Color(0, 0, 0, 0);

        private readonly Color _inactiveTextColor   = new Color(160, 160, 160);
        private readonly Color _activeTextColor     = new Color(26, 106, 157);
        private readonly Color _instructionTextColor = new Color(18, 74, 99);
        private readonly Color _errorBoxColor       = new Color(201, 14, 28);
        private readonly Color _errorBoxBorderColor = new Color(8, 122, 165);
        private readonly Color _errorTextColor      = new Color(84, 8, 26);
        private readonly Color _infoTextColor       = new Color(26, 106, 157);

        /// <summary>
        /// SuccessfulLogin checks the logged-in user against these names. A match keeps
        /// "LoggedInUser" and the authentication time in preferences; in most other cases the key
        /// is deleted.
        /// </summary>
        private readonly string[] _specialUsers =
        {
            "automationclient@mail.example",
            "demo"
        };

        #endregion

        #region Constructor
        /// <summary>
        /// Stores the dependencies and then prepares state that must exist before Intro runs. It
        /// loads the cacheable language set and builds the version label that Info and ErrorInfo
        /// hide.
        /// </summary>
        public Initial(ActivityDependencies dependencies,
            AuthenticationManager authenticationManager, 
            IPreGameAction downloadMediaAction, 
            IApplication application, 
            IPreferences preferences, 
            IServerLogin serverLogin, 
            IResourceLoader resourceLoader, 
            IDateTime dateTime, 
            ITeacherSessionData teacherSessionData, 
            ILogger log, 
            ISingleSignOnDetails singleSignOnDetails, 
            ISingleSignOnLoginDetails singleSignOnLoginDetails,
            ISettingsProcessor settingsProcessor,
            IDemoAuthorization demoAuthorization,
            IMediaServerChooser mediaServerChooser,
            ISessionData sessionData,
            IProblemNotifier problemNotifier,
            IErrorMessage errorMessage,
            IPopupWindowManager popupWindowManager)
            : base(dependencies)
        {
            _authenticationManager = authenticationManager;
            _downloadMediaAction = downloadMediaAction;
            _application = application;
            _preferences = preferences;
            _serverLogin = serverLogin;
            _resourceLoader = resourceLoader;
            _dateTime = dateTime;
            _teacherSessionData = teacherSessionData;
            _log = log;
            _singleSignOnDetails = singleSignOnDetails;
            _singleSignOnLoginDetails = singleSignOnLoginDetails;
            _settingsProcessor = settingsProcessor;
            _demoAuthorization = demoAuthorization;
            _mediaServerChooser = mediaServerChooser;
            _sessionData = sessionData;
            _errorMessage = errorMessage;
            _popupWindowManager = popupWindowManager;
            // The problem notifier is used only here, to clear earlier problems, and is not kept
            // as a field.
            problemNotifier.ClearAllProblems();
            SetUpCacheableLanguages();
            SetUpProductVersion();
            NavBar.Disable();
        }
        #endregion

        #region States

        /// <summary>
        /// Interaction 0 builds _containerRectangle and the backgrounds. Interaction 1 builds the
        /// info and error boxes, which are parented to that container, so the order matters.
        /// Interaction 2 waits for the settings bundle. Interaction 3 goes to server entry when no
        /// address or site code is stored, and to CacheMedia otherwise.
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
			switch (StateManager.Interaction)
            {
                case 0:
                    InitializeCommonMedia();
                    break;

                case 1:
                    InitializeInfoAndErrorMedia();
                    break;					

                case 2:
                    StateManager.WaitFor(new TaskWaitEvent(_settingsProcessor.GetAndProcessSettingsBundle()));
                    break;

				case 3:
                    StateManager.GoToState(ShouldInputEngineAddress() ? EngineAuthenticationScreenState : CacheMediaState);
                    break;
                // Reached only if interaction 3 did not leave the state; repeating keeps Intro
                // idle.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered from Intro, or from OnLoginComplete when the server could not be reached. Once
        /// input is enabled, the state idles until the connect button leads through
        /// ValidateEngineAuthentication to a successful OnEngineAuthenticationComplete, which moves
        /// on to CacheMedia.
        /// </summary>
        [State(EngineAuthenticationScreenState)]
        public void EngineAuthenticationScreen()
        {
            switch (StateManager.Interaction)
            {				
                // [Request 4573] Hide login container if it is still visible.
                case 0:    
                    if (_loginContainer != null && _loginContainer.Visible)
                        _loginContainer.Visible = false;
                    break;

                // On the first visit the server entry media is created. On a return visit after a
                // server error, the existing container is shown again.
                case 1:
                    if (_authContainer == null)
                    {
                        InitializeEngineAuthMedia();
                    }
                    else
                    {
                        _authContainer.Visible = true;
                    }
                    break;
                
                // Refills the field with the stored address, if any, so the user can correct it
                // instead of retyping it.
                case 2:
                    string engineAddress = _preferences.GetString("EngineAddress_sync");
                    
                    if (!string.IsNullOrEmpty(engineAddress))
                    {
                        _txtEngineAddress.SetText(engineAddress);
                    }
                    break;

                // Waits one zero-length delay before enabling input for the address form.
                case 3:                
                    HideLoadingScreen();
                    UserInput.Enable();
                    break;
                // Keeps the screen idle while the user types; leaving the state happens from the
                // authentication callback.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Runs once after server entry or Intro, and again after a student login that added a new
        /// language. Outside Smart caching mode, interactions 1 to 4 do no caching and only pass
        /// through to the microphone state.
        /// </summary>
        [State(CacheMediaState)]
        public void CacheMedia()
        {	
            switch (StateManager.Interaction)
            {
                case 0:
                    // Hide the info and error boxes in case the login is retrying,
                    // but don't hide the pre-login error boxes.
                    if (_infoBox.Visible)
                        _infoBox.Visible = false;
                    
                    // The check on _errorMessage.Error keeps an error that was carried in from
                    // outside visible.
                    if (_errorBox.Visible && string.IsNullOrEmpty(_errorMessage.Error))
                        _errorBox.Visible = false;

                    break;

                // In Smart mode the server form and booster are hidden and the download action is
                // started. NewLanguage is true exactly when a student login created _newLanguages.
                case 1:
                    NavBar.Disable();
                    if (_application.CachingMode == CachingMode.Smart)
                    {   
                        if (_authContainer != null && _authContainer.Visible)
                        {
                            _authContainer.Visible = false;
                        }

                        if (_booster != null && _booster.Visible)
                        {
                            _booster.Visible = false;
                        }
                        _downloadMediaAction.NewLanguage = _newLanguages != null;
                        StateManager.WaitFor(new TaskWaitEvent(_downloadMediaAction.Start()));
                        
                    }
                break;

                // Interactions 2 and 3 form a polling loop. Each ShouldPreCache call asks the
                // download action for its status, and interaction 3 repeats until it reports that
                // caching is complete.
                case 2:
                    LoggingManager.InfoFormat("Beginning caching: {0}", System.DateTime.Now);
                    if (ShouldPreCache())
                    {
                        StateManager.WaitFor(Delay(0));
                    }
                    break;
                case 3:
                    if (ShouldPreCache())
                    {
                        StateManager.RepeatInteraction();
                    }
                    else
                    {
                        LoggingManager.InfoFormat("Finished caching: {0}", System.DateTime.Now);
                    }
                    break;

                case 4:
                    // Persists the language set so the next launch's SetUpCacheableLanguages reads
                    // the same languages back as enum names.
                    if (_application.CachingMode == CachingMode.Smart)
                    {
                        _preferences.SetString("CachedLanguages", DynamicDataProvider.GetJson(_cacheableLanguages.ToArray()));
                    }
                    
                    StateManager.GoToState(RequestMicrophonePermissionState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// If permission is already held, interaction 0 does nothing and the default branch moves
        /// straight to login. On WebGL the request is made without waiting. On other platforms the
        /// state waits for the request and then keeps repeating until permission is granted, so a
        /// refusal keeps the flow here.
        /// </summary>
        [State(RequestMicrophonePermissionState)]
        public void RequestMicrophonePermission()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (!RecordingManager.HasPermission())
                    {
                        if (Application.IsIPad)
                        {
                            _enableMicrophoneText.Visible = true;
                            _booster.Visible = false;
                        }

                        if (Application.IsWebGL)
                        {
                            RecordingManager.RequestPermission();
                            StateManager.GoToState(LoginScreenState);
                        }
                        else
                        {
                            StateManager.WaitFor(
                                RecordingManager.RequestPermission()
                            );
                        }
                    }
                    break;
                default:
                    if (RecordingManager.HasPermission())
                        StateManager.GoToState(LoginScreenState);
                    else
                        StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Interaction 0 may leave the screen entirely through SkipLoginIfNeeded. Interaction 1
        /// builds or re-shows the form, interaction 2 creates the single sign-on button, and
        /// interaction 4 either runs a token login or loads single sign-on settings. Interaction 5
        /// enables input and places the single sign-on button.
        /// </summary>
        [State(LoginScreenState)]
        public void LoginScreen()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    SkipLoginIfNeeded();

                    // Hides a leftover error only before any login attempt has completed and when
                    // no outside error is set, so a failed attempt's message survives a return
                    // trip through CacheMedia.
                    if (_errorBox.Visible && _loginCount == 0 && string.IsNullOrEmpty(_errorMessage.Error))
                        _errorBox.Visible = false;

                    if (_infoBox.Visible)
                        _infoBox.Visible = false;

                    if (_booster != null)
                        _booster.Visible = true;

                    // Coming from server entry, focus is removed from the address field before its
                    // container is hidden.
                    if (_authContainer != null && _authContainer.Visible)
                    {
                        _txtEngineAddress.RemoveFocus();
                        _authContainer.Visible = false;	
                    }
                    
                    if (_enableMicrophoneText.Visible)
                        _enableMicrophoneText.Visible = false;
                    break;
                
                case 1:
                    if (_loginContainer == null)
                    {
                        InitalizeLoginMedia();
                    }
                    else
                    {
                        _loginContainer.Visible = true;
                    }
                    break;

                // When a token and signature are present, the whole container is hidden so the
                // form never flashes while the token login runs. OnLoginComplete shows it again if
                // that login fails.
                case 2:
                    if (SingleSignOnIsEnabled())
                    {
                        _containerRectangle.Visible = false;
                    }

                    _singleSignOnButton = InitializeButtonSprite("SSO_IntiateLogin",
                        null,
                        "SSO_IntiateLogin_Pressed",
                        _containerRectangle);
                    _singleSignOnButton.Pressed += OnSingleSignOnButtonPressed;
                    break;

				// This interaction does nothing; the login step runs on the next pass.
				case 3:
					break;

				// Here a token login starts if a token and signature are present. Otherwise the
				// single sign-on settings are loaded, and they decide whether the button appears.
				case 4:
                    NavBar.Disable();

					if (SingleSignOnIsEnabled())
					{
						ValidateTokenLogin();
					}
                    else
                    {
                        InitializeSingleSignOnSettingDetails();
                    }
					break;
					
				case 5:
					UserInput.Enable();
					if (_singleSignOnDetails.IsSingleSignOnEnabled())
					{
						// The button goes 63 units below the login button: with the login button
						// at (260, 383), it lands at (260, 446).
						_singleSignOnButton.Location = _loginButton.Location.AddY(63);
						_singleSignOnButton.Visible = true;
						_singleSignOnButton.ZIndex = BoxZIndex;
						_singleSignOnButton.Enable();
                        _log.Debug("Single Sign On Enabled");
					}
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region initialization 

        /// <summary>
        /// Both boxes are children of _containerRectangle, so they slide with it when the keyboard
        /// shows. The error box is a full-width 800x88 band at y 522, with a 5-unit border strip
        /// drawn just above it at relative y -5.
        /// </summary>
        public void InitializeInfoAndErrorMedia()
        {
            _errorBox = Factory.RectangleFactory.Create(_containerRectangle);
            _errorBox.SetColor(_errorBoxColor);
            _errorBox.Width = 800;
            _errorBox.Height = 88;
            _errorBox.Location = new Point(0, 522);
            _errorBox.ZIndex = BoxZIndex;

            _errorBoxBorder = Factory.RectangleFactory.Create(_errorBox);
            _errorBoxBorder.SetColor(_errorBoxBorderColor);
            _errorBoxBorder.Width = 800;
            _errorBoxBorder.Height = 5;
            _errorBoxBorder.Location = new Point(0, -5);

            _errorX = Factory.GraphicFactory.Create(MediaSet, "error_x", _errorBox);
            _errorX.Width = 20;
            _errorX.Height = 21;
            _errorX.Location = new Point(93, 30);
            _errorX.Enable();
            _errorX.Pressed += ErrorXOnPressed;

            // The error text starts with any carried-in message, and the box starts visible only
            // when there is one.
            _errorText = InitializeText(!string.IsNullOrEmpty(_errorMessage.Error) ? _errorMessage.Error : "", _errorBox);
            _errorText.SetColor(_errorTextColor);
            _errorText.FontFamily = FontFamily.Default;
            _errorText.FontSize = 16;
            _errorText.Location = new Point(120, 30);
            _errorText.Width = 600;
            _errorText.Height = 150;
            _errorBox.Visible = !string.IsNullOrEmpty(_errorMessage.Error);

            // The 300x150 info box is centred on the 800x600 frame: (800-300)/2 = 250 and
            // (600-150)/2 = 225.
            _infoBox = Factory.GraphicFactory.Create(MediaSet, "Info_Background", _containerRectangle);
            _infoBox.Width = 300;
            _infoBox.Height = 150;
            _infoBox.Location = new Point(250, 225);
            _infoBox.Visible = false;
            _infoBox.ZIndex = BoxZIndex;
            _infoBox.ZIndex = BoxZIndex;

            // The info text is inset by 10 on every side, giving 280x130 inside the 300x150 box.
            _infoText = InitializeText("", _infoBox);
            _infoText.FontSize = 16;
            _infoText.Width = 280;
            _infoText.Height = 130;
            _infoText.Location = new Point(10, 10);
            _infoText.SetColor(_infoTextColor);
            _infoText.TextAlignment = TextAlignment.Center;
            _infoText.VerticalContentAlignment = VerticalContentAlignment.Middle;
        }

        /// <summary>
        /// Clearing _errorMessage.Error as well allows later CacheMedia and LoginScreen passes to
        /// hide the box again.
        /// </summary>
        private void ErrorXOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _errorBox.Visible = false;
            _errorText.SetText("");
            _errorMessage.Error = "";
        }

        /// <summary>
        /// Must run before InitializeInfoAndErrorMedia, which parents its boxes to the container
        /// created here. The "ProductFeature" preference picks the artwork. A missing or unparsable
        /// value falls back to English, and only the English and Spanish cases create the ribbon,
        /// booster and microphone text that the code after the switch uses.
        /// </summary>
        public void InitializeCommonMedia()
        {   
            _containerRectangle = Factory.RectangleFactory.Create(_screenRect);
            _containerRectangle.SetColor(_transparent);

            //Only when Spanish needs the Espanol background image.
            bool isSpanish = false;
            
            Product currentProduct;
            
            if (!_preferences.GetString("ProductFeature").ToEnum(out currentProduct))
            {
                currentProduct = Product.English;
            }
                
            switch (currentProduct)
            {
                case Product.English:
                    // English uses a solid coloured rectangle behind everything (ZIndex -10) as
                    // the background and as the parent of the microphone text.
                    _backgroundRect = Factory.RectangleFactory.Create(_screenRect);
                    _backgroundRect.SetColor(_backgroundColor);
                    _backgroundRect.ZIndex = -10;

                    _ribbon = Factory.GraphicFactory.Create(MediaSet, "ribbon", _containerRectangle);
                    _booster = Factory.GraphicFactory.Create(MediaSet, "Booster", _containerRectangle);

                    _enableMicrophoneText = InitializeText(
                        "You must enable the microphone to use Brightpath Reading.\n" +
                        "\n" +
                        "To enable the microphone,\n go to <b>Settings > Privacy > Microphone > BR</b>.", 
                        _backgroundRect);
                    _booster.Location = new Point(490, 160);
                    break;
                case Product.Spanish:
                    // Spanish uses a full-screen image as the background instead of the coloured
                    // rectangle, with its own ribbon and a different character graphic on the
                    // left.
                    _backgroundSpanish = Factory.GraphicFactory.Create(MediaSet, "background_esp");
                    _backgroundSpanish.Width = _screenRect.Width;
                    _backgroundSpanish.Height = _screenRect.Height;
                    _backgroundSpanish.ZIndex = -10;
                    _backgroundSpanish.Location = Point.Origin;
                    isSpanish = true;
                    _ribbon = Factory.GraphicFactory.Create(MediaSet, "ribbon_esp", _containerRectangle);
                    _booster = Factory.GraphicFactory.Create(MediaSet, "Lulu", _containerRectangle);
                    _booster.Location = new Point(3, 207);

                    _enableMicrophoneText = InitializeText(
                        "You must enable the microphone to use Brightpath Reading.\n" +
                        "\n" +
                        "To enable the microphone,\n go to <b>Settings > Privacy > Microphone > BR</b>.", 
                        _backgroundSpanish);
                    break;
            }
            
            _ribbon.Location = Point.Origin;
            _ribbon.Width = _screenRect.Width;
            _ribbon.Height = 193;

            _booster.Visible = true;

            _enableMicrophoneText.TextAlignment = TextAlignment.Center;
            _enableMicrophoneText.FontFamily = FontFamily.Arial;
            _enableMicrophoneText.Visible = false;

            // The microphone text is centred on whichever background exists: subtracting the
            // text's own centre from the background's centre puts the two centres together.
            if (!isSpanish)
                _enableMicrophoneText.Location = _backgroundRect.ScreenRect.RelativeCenter -
                                             _enableMicrophoneText.ScreenRect.RelativeCenter;
            else
                _enableMicrophoneText.Location = _backgroundSpanish.ScreenRect.RelativeCenter -
                                             _enableMicrophoneText.ScreenRect.RelativeCenter;
        }

        /// <summary>
        /// Builds the server entry form inside its own container so that later states can hide and
        /// re-show it as a unit. The connect button starts hidden behind its dimmed copy until the
        /// address field has real text.
        /// </summary>
        public void InitializeEngineAuthMedia()
        {
            _authContainer = Factory.RectangleFactory.Create(_screenRect, _containerRectangle);
            _authContainer.SetColor(_transparent);

            // Connect Button
            _connectButton = Factory.ButtonFactory.Create(MediaSet, "Connect_Button", null, "Connect_Button_Down", _authContainer);
            _connectButton.Enable();
            _connectButton.Location = new Point(260, 310);
            _connectButton.Visible = false;
            _connectButton.Pressed += ConnectButtonPressed;

            _connectButtonDisabled = Factory.GraphicFactory.Create(MediaSet, "Connect_Button", _authContainer);
            _connectButtonDisabled.Opacity = .5;
            _connectButtonDisabled.Visible = true;
            _connectButtonDisabled.Location = new Point(260, 310);

            // Engine Address 
            _txtEngineAddressBg = Factory.GraphicFactory.Create(MediaSet, "Input_bg", _authContainer);
            _txtEngineAddressBg.Width = 278;
            _txtEngineAddressBg.Height = 45;
            _txtEngineAddressBg.Location = new Point(260, 233);

            // The field is inset 8 units in the 278x45 background. Its StartText placeholder
            // counts as empty in WaitForEngineAuthenticationCredentials.
            _txtEngineAddress = InitializeTextInput(_txtEngineAddressBg);
            _txtEngineAddress.TabOrder = 1;
            _txtEngineAddress.FontSize = 16;
            _txtEngineAddress.Height = 30;
            _txtEngineAddress.Location = new Point(8, 8);
            _txtEngineAddress.StartText = DynamicDataProvider.Get<string>("EngineAddressDefault");
            _txtEngineAddress.Width = 260;
            _txtEngineAddress.Mode = KeyboardType.Url;
			_txtEngineAddress.BackgroundColor = _transparent;
            _txtEngineAddress.ActiveColor = _transparent;
            _txtEngineAddress.InactiveTextColor = _inactiveTextColor;
			_txtEngineAddress.ActiveTextColor = _activeTextColor;
            _txtEngineAddress.InputChanged += WaitForEngineAuthenticationCredentials;
            _txtEngineAddress.Enable();

            // Info Button for Engine Address
            _engineAddressHelpButton = InitializeButtonSprite(MediaSet, "help_btn", null, "help_btn", _txtEngineAddressBg);
            // Places the help icon near the field's right end, vertically centred: x = 8 + 260 -
            // 25 = 243 and y = 8 + 30/2 - 16 = 7, both relative to the field background.
            _engineAddressHelpButton.Location = new Point(_txtEngineAddress.X + _txtEngineAddress.Width - 25, _txtEngineAddress.Y + (_txtEngineAddress.Height / 2) - 16);
            _engineAddressHelpButton.Enable();
            _engineAddressHelpButton.Pressed += ShowHelpMessage;

            // The help box is created once and reused; ShowHelpMessage and
            // MessageBoxCloseButtonPressed show and hide it.
            _helpMessageBox = new HelpMessageBox(Factory, MediaSet);
            _helpMessageBox.CloseButtonPressed += MessageBoxCloseButtonPressed;
        }

        /// <summary>
        /// Fields sit at y 260 and 320 and the login button at y 383, all at x 260. Tab orders 2
        /// and 3 continue after the address field's 1. Each background has an error highlight
        /// sprite at its origin, which WaitForLoginCredentials clears.
        /// </summary>
        public void InitalizeLoginMedia()
        {
            _loginContainer = Factory.RectangleFactory.Create(_screenRect, _containerRectangle);
            _loginContainer.SetColor(_transparent);

            // Username Input box
            _txtUserNameBg = Factory.GraphicFactory.Create(MediaSet, "Input_bg", _loginContainer);
            _txtUserNameBg.Width = 278;
            _txtUserNameBg.Height = 45;
            _txtUserNameBg.Location = new Point(260, 260);
			_txtUserNameBg.HighlightSprite = Factory.GraphicFactory.Create(MediaSet, "Input_bg_error", _txtUserNameBg);
			_txtUserNameBg.HighlightSprite.Location = new Point(0, 0);

            _txtUserName = InitializeTextInput(_txtUserNameBg);
            _txtUserName.TabOrder = 2;
            _txtUserName.FontSize = 16;
            _txtUserName.Height = 30;
            _txtUserName.Location = new Point(8, 8);
            _txtUserName.StartText = DynamicDataProvider.Get<string>("LoginDefault");
            _txtUserName.Width = 260;
            _txtUserName.Mode = KeyboardType.Text;
			_txtUserName.BackgroundColor = _transparent;
            _txtUserName.ActiveColor = _transparent;
            _txtUserName.InactiveTextColor = _inactiveTextColor;
			_txtUserName.ActiveTextColor = _activeTextColor;
            // Both fields share the same handlers: typing can enable the login button, completing
            // input can submit, and the keyboard events slide the form.
            _txtUserName.InputChanged += WaitForLoginCredentials;
            _txtUserName.InputComplete += OnInputComplete;
            _txtUserName.OnKeyboardScreenHidden += OnScreenKeyboardOnScreenKeyboardHidden;
            _txtUserName.OnKeyboardScreenShown += OnScreenKeyboardOnScreenKeyboardShown;
            _txtUserName.Enable();

            // Password input box
            _txtPasswordBg = Factory.GraphicFactory.Create(MediaSet, "Input_bg", _loginContainer);
            _txtPasswordBg.Width = 278;
            _txtPasswordBg.Height = 45;
            _txtPasswordBg.Location = new Point(260, 320);
			_txtPasswordBg.HighlightSprite = Factory.GraphicFactory.Create(MediaSet, "Input_bg_error", _txtPasswordBg);
			_txtPasswordBg.HighlightSprite.Location = new Point(0, 0);

            _txtPassword = InitializeTextInput(_txtPasswordBg);
            _txtPassword.TabOrder = 3;
            _txtPassword.FontSize = 16;
            _txtPassword.Height = 30;
            _txtPassword.Location = new Point(8, 8);
            _txtPassword.StartText = DynamicDataProvider.Get<string>("PasswordDefault");
            _txtPassword.Width = 260;
            _txtPassword.Mode = KeyboardType.UnformattedPassword;
			_txtPassword.BackgroundColor = _transparent;
            _txtPassword.ActiveColor = _transparent;
            _txtPassword.InactiveTextColor = _inactiveTextColor;
			_txtPassword.ActiveTextColor = _activeTextColor;
            _txtPassword.InputChanged += WaitForLoginCredentials;
            _txtPassword.InputComplete += OnInputComplete;
            _txtPassword.OnKeyboardScreenHidden += OnScreenKeyboardOnScreenKeyboardHidden;
            _txtPassword.OnKeyboardScreenShown += OnScreenKeyboardOnScreenKeyboardShown;
            _txtPassword.Enable();

            // Password show button
            _showPasswordButton = Factory.ButtonFactory.Create(MediaSet, "eye_open", null, "eye_closed", _txtPasswordBg);
            _showPasswordButton.Enable();

            // The eye button is right-aligned 5 units from the edge and vertically centred: x =
            // 278 - 47 - 5 = 226 and y = 45/2 - 27/2 = 9.
            _showPasswordButton.Resize(47, 27);
            _showPasswordButton.Location = new Point(_txtPasswordBg.Width - _showPasswordButton.Width - 5, _txtPasswordBg.Height / 2 - _showPasswordButton.Height / 2);
            _showPasswordButton.Pressed += ToggleShowPasswordButton;

            // Submit Button
            _loginButton = Factory.ButtonFactory.Create(MediaSet, "Login_Submit", null, "Login_Submit_Down", _loginContainer);
            _loginButton.Enable();
            _loginButton.Location = new Point(260, 383);
            _loginButton.Visible = false;
            _loginButton.Pressed += LoginButtonPressed;

            // This is a separate disabled asset at the login button's spot; only one of the pair
            // is visible at a time.
            _loginButtonDisabled = Factory.GraphicFactory.Create(MediaSet, "Login_Submit_Disabled", _loginContainer);
            _loginButtonDisabled.Visible = true;
            _loginButtonDisabled.Location = new Point(260, 383);
			
			// Settings button
			_settings = Factory.ButtonFactory.Create(MediaSet, "Login_Screen_Settings", null, "Login_Screen_Settings_Depressed", _loginContainer);
			_settings.Visible = true;
			_settings.Enable();
			_settings.Location = new Point(20, 549);
            _settings.Pressed += SettingsButtonPressed;
        }
        
        /// <summary>
        /// Takes the version from the "Version" text asset and falls back to the constant when that
        /// text is empty. The version is stored as "AppVersion" and passed to the host page through
        /// ExternalCall.
        /// </summary>
        private void SetUpProductVersion()
        {
            //  Setting product version
            ITextAsset versionText = _resourceLoader.LoadTextAsset("Version");
            
            string productVersion = "1.0.42";
            
            if (!string.IsNullOrEmpty(versionText.Text))
            {
                productVersion = versionText.Text;
            }
              
            _preferences.SetString("AppVersion", productVersion);
                
            _application.ExternalCall("updateVersion", productVersion);
            
            // The site code is preferred over the server address for the label. With version "2.3"
            // and a site code of " abc ", the label reads "2.3 (abc)". With neither value set, it
            // is just "2.3".
            string serverSiteCode = _preferences.GetString("CloudSiteCode_sync");
            
            if (string.IsNullOrEmpty(serverSiteCode))
                serverSiteCode = _preferences.GetString("EngineAddress_sync");
            
            serverSiteCode = !string.IsNullOrEmpty(serverSiteCode) ? string.Format(" ({0})", serverSiteCode.Trim()) : string.Empty;
            
            // The label is created with no parent, so it is not hidden along with
            // _containerRectangle. It is an 800-wide, unwrapped, centred line at y 575.
            _versionText = InitializeText(string.Format("{0}{1}", productVersion.Trim(), serverSiteCode), null);
            _versionText.Width = 800.0f;
            _versionText.WordWrap = false;
            _versionText.SetColor(Colors.White);
            _versionText.Location = new Point(0.0f, 575.0f);
            _versionText.FontSize = 14.0f;
            _versionText.TextAlignment = TextAlignment.Center;
        }
        
        private void SetUpCacheableLanguages()
        {
            string stringOfLanguages = _preferences.GetString("CachedLanguages");
            
            // The preference holds a JSON list of Language member names, each parsed with
            // Enum.Parse. A name that isn't a member makes Enum.Parse throw from the constructor.
            _cacheableLanguages = new HashSet<Language>(
                (!string.IsNullOrEmpty(stringOfLanguages) 
                ? DynamicDataProvider.GetFromJson<List<string>>(stringOfLanguages).ToArray() 
                : new string[0])
                .Select(x => (Language)System.Enum.Parse(typeof (Language), x)));
            
            // An empty or missing list defaults to English and Spanish.
            if (_cacheableLanguages.Count <= 0)
            {
                _cacheableLanguages.Add(Language.English);
                _cacheableLanguages.Add(Language.Spanish);
            }
        }

        #endregion

        #region CachingMedia

        /// <summary>
        /// Returns true while Smart caching mode is on and the download action reports that caching
        /// is not yet finished. Outside Smart mode it returns false, so CacheMedia's loop passes
        /// straight through. _newLanguages may be null here.
        /// </summary>
        private bool ShouldPreCache()
        {
            var result = _application.CachingMode == CachingMode.Smart && 
                !_downloadMediaAction.CacheMediaAndGetStatus(_cacheableLanguages, _newLanguages);
            return result;
        }
        #endregion

        #region Login

        /// <summary>
        /// Checks in priority order: automation client, then sales demo (unless a teacher must log
        /// in again), then command-line credentials, then a pending new language. The last case is
        /// the return trip after a student's extra caching pass, which goes straight to
        /// FinalizeLogin. With none of these, the form is shown normally.
        /// </summary>
        public void SkipLoginIfNeeded()
        {
            if (_authenticationManager.IsAutomationClient(Persistent.NextActivity))
            {
                LoggingManager.Debug("Loading automation client menu");
                Persistent.LoadAutomationClientMenu();
                LetsGo(Persistent.NextActivity, Persistent.DataSet);
            }
            else if (_authenticationManager.IsDemoAuthorized && _authenticationManager.IsSalesDemo &&
                     !_teacherSessionData.ForceLogin)
            {
                LoggingManager.Debug("Loading menu for sales demo/app review");
                Product currentProduct;

                if (!_preferences.GetString("ProductFeature").ToEnum(out currentProduct))
                {
                    currentProduct = Product.English;
                }

                // Only the English and Spanish products choose a menu here; any other value leaves
                // Persistent as it was.
                switch (currentProduct)
                {
                    case Product.English:
                        Persistent.LoadMenuNext("");
                        break;
                    case Product.Spanish:
                        Persistent.LoadMenuNext("Spanish");
                        break;
                }

                LetsGo(Persistent.NextActivity, Persistent.DataSet);
            }
            else if (_authenticationManager.CommandLineCredentialsProvided)
            {
                // login with command line credentials
                ValidateLogin();
            }
            else if (_newLanguages != null && _newLanguages.Any())
            {
                FinalizeLogin();
            }
        }

        /// <summary>
        /// Returns true only when both the server address and the site code are empty; either value
        /// alone skips server entry.
        /// </summary>
        public bool ShouldInputEngineAddress()
        {
            bool requiresEngineAuthentication = false;

            requiresEngineAuthentication = string.IsNullOrEmpty(_preferences.GetString("EngineAddress_sync")) &&
                                             string.IsNullOrEmpty(_preferences.GetString("CloudSiteCode_sync"));

            return requiresEngineAuthentication;
        }


        /// <summary>
        /// The pending flag drops presses made while a request is in flight. The trimmed address is
        /// captured before the call so the callback saves exactly what was validated.
        /// ExecuteSynchronously runs the continuation on the thread that completes the task.
        /// </summary>
        public void ValidateEngineAuthentication()
        {
            if (!_engineAuthenticationPending)
            {   
                _engineAuthenticationPending = true;

                Info(DynamicDataProvider.Get<string>("LoginAttempt"));

                var engineAddress = _txtEngineAddress.Text.Trim();

                _serverLogin.ValidateServerName(engineAddress)
                    .ContinueWith(r => OnEngineAuthenticationComplete(r, engineAddress), 
					TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        /// <summary>
        /// The pending flag is cleared first so a failed attempt can be retried. On success, the
        /// server is saved, the connect pair is reset to its dimmed look, and the flow continues to
        /// CacheMedia. On failure, the result's message id is shown in the error box and the form
        /// stays open.
        /// </summary>
        private void OnEngineAuthenticationComplete(Task<LoginResult> result, string engineAddresss)
        {
            _engineAuthenticationPending = false;

            if (result.Result.Success)
            {
                _serverLogin.SaveAsUsersServer(engineAddresss);

                if (_connectButton != null)
                {
                    _connectButton.Visible = false;
                    _connectButtonDisabled.Visible = true;
                }
                    
                Info(DynamicDataProvider.Get<string>("FinishLogin"));

                StateManager.GoToState(CacheMediaState);
            }
            else
            {
                ErrorInfo(result.Result.MessageId, result.Result.MessageArgs);
            }
        }

		/// <summary>
		/// Sends the stored single sign-on token, signature and login type. OnLoginComplete clears
		/// all three afterwards.
		/// </summary>
		private void ValidateTokenLogin()
		{
			Info(DynamicDataProvider.Get<string>("LoginAttempt"));
			
			_serverLogin.LoginWithToken(_singleSignOnLoginDetails.Token, _singleSignOnLoginDetails.Signature, _singleSignOnLoginDetails.LoginType)
						.ContinueWith(x => OnLoginComplete(x.Result),
					TaskContinuationOptions.ExecuteSynchronously);
		}

        /// <summary>
        /// Clears any carried-in error and disables the login button; OnLoginComplete re-enables it
        /// if the attempt fails. Command-line credentials skip the info message and the fields
        /// entirely.
        /// </summary>
        public void ValidateLogin()
        {
            _errorMessage.Error = "";
            // seg fault
            if (_loginButton != null)
            {
                _loginButton.Disable();
            }

            if (_authenticationManager.CommandLineCredentialsProvided)
            {
                _serverLogin
                    .Login(_authenticationManager.CommandLineStudentName,
                        _authenticationManager.CommandLineStudentPwd, LoginType.Name)
                    .ContinueWith(x => OnLoginComplete(x.Result), 
					TaskContinuationOptions.ExecuteSynchronously);
            }
            else
            {
                Info(DynamicDataProvider.Get<string>("LoginAttempt"));
                
                var username = _txtUserName.Text.Trim();

                // The demo shortcut succeeds locally with no server call: name "demo" in any case,
                // a blank password, and demo authorization granted.
                if (_authenticationManager.IsDemoAuthorized && username.ToLower() == "demo" &&
                    _txtPassword.Text.Trim() == "")
                {
                    SuccessfulLogin("demo", LoginType.Demo, null);
                }
                else if (username.StartsWith("@"))
                {
                    _demoAuthorization.ValidateCode(username.Substring(1))
                        .ContinueWith(x =>
                        {
                            LoginResult result;
                            if (x.Result)
                            {
                                _preferences.SetBoolean("DemoActivated", true);
                                result = new LoginResult
                                {
                                    Success = false,
                                    MessageId = "DemoActivationSuccess",
                                    MessageArgs = new object[] { "" }
                                };
                            }
                            else
                            {
                                result = new LoginResult
                                {
                                    Success = false,
                                    MessageId = "DemoActivationError",
                                    MessageArgs = new object[] { "" }
                                };
                            }

                            OnLoginComplete(result);
                        }, TaskContinuationOptions.ExecuteSynchronously);
                }
                else
                {
                    _serverLogin.Login(username, _txtPassword.Text.Trim(), LoginType.Name)
                        .ContinueWith(x => OnLoginComplete(x.Result), 
						TaskContinuationOptions.ExecuteSynchronously);
                }

                // Runs for every typed-credentials path, including the demo and code paths.
                _txtUserName.HighlightTextOnceOff();
                _txtPassword.HighlightTextOnceOff();
            }
        }

        /// <summary>
        /// Every login path ends here. The count is raised first, on success or failure.
        /// </summary>
        private void OnLoginComplete(LoginResult result)
        {
            ++_loginCount;
            if (result.Success)
            {
                var user = "";
                // A token login has no typed name, so null is passed; it matches no special user.
                if (SingleSignOnIsEnabled())
                {
                    user = null;

                }
                else
                {
                    user = _txtUserName.Text.Trim().ToLower();
                }

                SuccessfulLogin(user, result.LoginType, result.Token);
            }
            else
            {
                if (_loginButton != null)
                {
                    _loginButton.Enable();
                }
                
                // Failed command-line credentials are copied into the fields and then cleared, so
                // the user can edit them and the next attempt uses the form.
                if (_authenticationManager.CommandLineCredentialsProvided)
                {
                    if (_txtUserName != null)
                    {
                        _txtUserName.SetText(_authenticationManager.CommandLineStudentName);
                    }
                    
                    if (_txtPassword != null)
                    {
                        _txtPassword.SetText(_authenticationManager.CommandLineStudentPwd);
                    }

                    _authenticationManager.ClearCommandLineCredentials();
                }
                
                // A failed token or command-line login had the form hidden, so it is shown again,
                // followed by a zero-length wait.
                if (SingleSignOnIsEnabled() || _authenticationManager.CommandLineCredentialsProvided)
                {
                    _containerRectangle.Visible = true;
                    StateManager.WaitFor(Delay(0));
                }

                // These three server-level failures send the flow back to server entry rather than
                // leaving the user on the login form.
                if (result.MessageId == "UnknownServer" || result.MessageId == "CantConnectToServer" || result.MessageId == "ServerNameInvalidFormat")
                {
                    StateManager.GoToState(EngineAuthenticationScreenState);
                }

                if (_loginContainer != null)
                {
                    _loginContainer.Visible = true;
                }
                ErrorInfo(result.MessageId, result.MessageArgs);
            }

            // The single sign-on data is cleared after every attempt, so SingleSignOnIsEnabled is
            // false until it is set again.
            _singleSignOnLoginDetails.Token = null;
            _singleSignOnLoginDetails.Signature = null;
            _singleSignOnLoginDetails.LoginType = LoginType.None;
        }

        /// <summary>
        /// Student logins reset the media server choice and may mark the student's L1 as a new
        /// language. Other login types store the token and clear ForceLogin. The settings bundle is
        /// then refreshed, and its continuation chooses between another caching pass and finishing
        /// the login.
        /// </summary>
        private void SuccessfulLogin(string user, LoginType loginType, byte[] token)
        {
            if (_specialUsers.Contains(user))
            {
                // This stores the trimmed field text, not the lowercased name the match was made
                // on.
                _preferences.SetString("LoggedInUser", _txtUserName.Text.Trim());
                _preferences.SetString("LastAuthenticationTime", _dateTime.UtcNow.ToString());
            }
            else if (_authenticationManager.CommandLineCredentialsProvided)
            {
                _authenticationManager.ClearCommandLineCredentials();
            }
            else
            {
                _preferences.DeleteKey("LoggedInUser");
            }

            _successfulLoginType = loginType;

            switch (_successfulLoginType)
            {
                // Example: a Spanish-L1 student logs in while the cache holds {English}.
                // _newLanguages becomes {Spanish} and CacheMedia runs with NewLanguage true. The
                // microphone state and LoginScreen follow, and SkipLoginIfNeeded calls
                // FinalizeLogin, which adds Spanish to the stored set.
                case LoginType.Student:
                    _sessionData.MediaServerInfo.Reset();
                    _mediaServerChooser.ClearBestMediaServer();
                    // Each time a student logs in, we make sure to cache that student's L1.
                    if (!_cacheableLanguages.Contains(Student.L1))
                    {
                        // Indicates that media download is required.
                        _newLanguages = new HashSet<Language> {Student.L1};
                    }
                    break;

                // Demo, token and teacher logins all land here; the demo path stores a null token.
                default:
                    // Only store the token associated with a teacher login.
                    _teacherSessionData.Token = token;
                    _teacherSessionData.ForceLogin = false;
                    break;
            }

            // Must process settings in case teachers have changed available content
            // remotely.
            _settingsProcessor.GetAndProcessSettingsBundle().ContinueWith(x =>
            {
                // A pending new language restarts the caching state; otherwise the login finishes
                // immediately.
                if (_newLanguages != null && _newLanguages.Any())
                {
                    StateManager.GoToState(CacheMediaState);
                }
                else
                {
                    FinalizeLogin();
                }
            },
            TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// Logs the login type to the engine, then picks the next activity. Automation clients go
        /// to their menu. Students launch with no arguments after their L1 is recorded in Smart
        /// mode. Everyone else gets the product's menu.
        /// </summary>
        private void FinalizeLogin()
        {
            LoggingManager.ForceLogToEngine(LogLevel.Info,
                $"{_successfulLoginType} successfully logged in.");
            LoggingManager.LogSystemInfo();
            
            if (_authenticationManager.IsAutomationClient(Persistent.NextActivity))
            {
                LoggingManager.Debug("Loading automation client menu");
                Persistent.LoadAutomationClientMenu();
                LetsGo(Persistent.NextActivity, Persistent.DataSet);
            }
            else if (_successfulLoginType == LoginType.Student)
            {
                if (_application.CachingMode == CachingMode.Smart)
                {
                    // Adding the L1 is a no-op if it is already in the set; the preference is
                    // rewritten either way.
                    _cacheableLanguages.Add(Student.L1);
                    _preferences.SetString("CachedLanguages", DynamicDataProvider.GetJson(_cacheableLanguages.ToArray()));
                }
                
                LoggingManager.Debug("Loading Student Session");
                
                // Load learn and face concepts
                LetsGo();
            }
            else
            {
                LoggingManager.Debug("Loading activity menu");
                
                Product currentProduct;
                
                if (!_preferences.GetString("ProductFeature").ToEnum(out currentProduct))
                {
                    currentProduct = Product.English;
                }
                
                switch (currentProduct)
                {
                    case Product.English:
                        Persistent.LoadMenuNext("");
                        break;
                    case Product.Spanish:
                        // A Spanish menu mode already stored in preferences is kept; only a
                        // missing key is filled in.
                        if (!_preferences.HasKey("MenuModeStudentL1"))
                        {
                            _preferences.SetString("MenuModeStudentL1", "Spanish");
                        }
                        Persistent.LoadMenuNext("Spanish");
                        break;
                }
                LetsGo(Persistent.NextActivity, Persistent.DataSet);
            }
        }

        /// <summary>
        /// Initializes SinggleSingOnSetting Details
        /// </summary>
        private void InitializeSingleSignOnSettingDetails()
        {
            // Intialize may return null, in which case the null-conditional skips the continuation
            // and the button stays hidden. Otherwise the button is placed as in LoginScreen
            // interaction 5, which requires the login media and the button to exist already.
            if (_singleSignOnDetails != null)
            {
                _singleSignOnDetails.Intialize()
                    ?.ContinueWith(res =>
                    {
                        if (_singleSignOnDetails.IsSingleSignOnEnabled())
                        {
                            _singleSignOnButton.Location =
								_loginButton.Location.AddY(63);
                            _singleSignOnButton.Visible = true;
                            _singleSignOnButton.ZIndex = BoxZIndex;
                            _singleSignOnButton.Enable();
                            _log.Debug("Single Sign On Enabled");
                        }
                    }, 
					TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        /// <summary>
        /// This tests the token and signature handed in for a pending login. The separate
        /// IsSingleSignOnEnabled on _singleSignOnDetails decides whether the button is offered.
        /// </summary>
        private bool SingleSignOnIsEnabled()
        {
			return !string.IsNullOrEmpty(_singleSignOnLoginDetails.Signature) && 
				!string.IsNullOrEmpty(_singleSignOnLoginDetails.Token);
        }

        #endregion

        #region Text helpers

        /// <summary>
        /// Shows the info box in place of the error box and the version label; a null message
        /// becomes empty text. It needs the boxes built in Intro and the label built in the
        /// constructor.
        /// </summary>
        private void Info(string info)
		{
			if (info == null)
				info = string.Empty;

            _infoText.SetText(info);

            _errorBox.Visible = false;
            _infoBox.Visible = true;
			_versionText.Visible = false;
        }

        /// <summary>
        /// Looks up the message text by id and formats it with the arguments. The null checks let
        /// this run before the media exists.
        /// </summary>
        private void ErrorInfo(string messageId, params object[] messageArgs)
        {
            var error = string.Empty;

            try
            {
                error = DynamicDataProvider.Get<string>(messageId);

				if (error == null)
					error = string.Empty;

                if (messageArgs != null)
                    error = string.Format(error, messageArgs);
            }
            catch (Exception e)
            {
                // If the lookup succeeds but formatting throws (for example, a template whose
                // placeholders don't match the arguments), the raw template is shown. If the
                // lookup itself throws, the box shows empty text.
                LoggingManager.DebugFormat("Login: Invalid format for message id {0}. Exception: {1}", messageId,
                    e.Message);
            }

            if (_errorText != null)
            {
                _errorText.SetText(error);
            }

            if (_errorBox != null)
            {
                _errorBox.Visible = true;
            }

            if (_infoBox != null)
            {
                _infoBox.Visible = false;
            }

			if (_versionText != null)
			{
				_versionText.Visible = false;
			}
        }

        #endregion

		#region Media

        /// <summary>
        /// Loads every media record with a non-negative Priority; negative priorities are skipped.
        /// </summary>
        protected override void DownloadMedia()
        {
            var records = MediaSet.GetMediaRecords().Where(r => r.Priority >= 0);
            foreach (MediaRecord r in records)
                MediaElementLoaderFactory.Create(r, MediaElementCreationFlags.CreateCulture).Load();
        }
        /// <summary>
        /// Its whole effect is a zero-length wait before the state's next interaction.
        /// </summary>
        private void HideLoadingScreen()
        {
            StateManager.WaitFor(Delay(0));
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Acts only on transitions, keyed on whether the real connect button is visible. Text that
        /// is empty or equal to the placeholder shows the dimmed copy; anything else shows the real
        /// button and clears the field's highlight.
        /// </summary>
        private void WaitForEngineAuthenticationCredentials(object sender, EventArgs e)
        {
			if (_txtEngineAddress.Text.Length > 0 &&
                _txtEngineAddress.Text != _txtEngineAddress.StartText)
            {
                if (!_connectButton.Visible)
                {
					_connectButtonDisabled.Visible = false;
					_connectButton.Visible = true;
                    _txtEngineAddressBg.Unhighlight();
                }
            }
            else if (_connectButton.Visible)
            {
				_connectButtonDisabled.Visible = true;
				_connectButton.Visible = false;
            }
        }

		private void WaitForLoginCredentials(object sender, EventArgs e)
        {
			// Returns early once the button is enabled and neither field is highlighted. This
			// handler only ever enables the button; it never switches back to the disabled
			// graphic.
			if (_loginButton.Visible && !_txtUserNameBg.IsHighlighted && !_txtPasswordBg.IsHighlighted)
                return;

			// Only the username decides; an empty password still enables the button.
			if (_txtUserName.Text.Length > 0 &&
				_txtUserName.Text != _txtUserName.StartText)
			{
				_loginButtonDisabled.Visible = false;
				_loginButton.Visible = true;
				_txtUserNameBg.Unhighlight();
                _txtPasswordBg.Unhighlight();
			}
        }

		private void ConnectButtonPressed(object sender, EventArgs e)
		{
			ValidateEngineAuthentication();
		}

        private void LoginButtonPressed(object sender, EventArgs e)
        {
            ValidateLogin();
        }

		/// <summary>
		/// Raised by either field. Submission happens only when both fields hold text, and the
		/// button is hidden so it can't be pressed again while the login runs.
		/// </summary>
		private void OnInputComplete(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(_txtUserName.Text) && !string.IsNullOrEmpty(_txtPassword.Text))
			{
				_loginButton.Visible = false;
				ValidateLogin();
			}
		}

		/// <summary>
		/// The web player opens the redirect in a new browser tab through JavaScript; other
		/// platforms open the URL directly.
		/// </summary>
		private void OnSingleSignOnButtonPressed(object sender, PressEventArgs e)
		{
			if(Application.IsWebPlayer)
			{
				Application.ExternalEval(string.Format("window.open('{0}','_blank')", _singleSignOnDetails.GetRedirectUrl()));
			}
			else
			{
				Application.OpenUrl(_singleSignOnDetails.GetRedirectUrl());
			}
		}

		/// <summary>
		/// Slides the whole form up 230 units so the fields stay above the on-screen keyboard; the
		/// hidden handler slides it back to the origin.
		/// </summary>
		private void OnScreenKeyboardOnScreenKeyboardShown(object sender, EventArgs e)
		{
			_containerRectangle.SlideTo(new Point(0.0f, -230.0f), 400, 0);
		}

		private void OnScreenKeyboardOnScreenKeyboardHidden(object sender, EventArgs e)
		{
			_containerRectangle.SlideTo(Point.Origin, 400, 0);
		}
		
		/// <summary>
		/// Flips the password field between masked and plain modes and switches the eye icon to
		/// match. The text is then set again so the display picks up the new mode; empty text needs
		/// no redraw.
		/// </summary>
		public void ToggleShowPasswordButton(object sender, PressEventArgs e)
		{
			if (_txtPassword.Mode == KeyboardType.UnformattedPassword)
			{
				_txtPassword.Mode = KeyboardType.Default;
                _showPasswordButton.ShowDepressed();
			}
            else
            {
                _showPasswordButton.ShowNormal();
                _txtPassword.Mode = KeyboardType.UnformattedPassword;
            }
                

            if (_txtPassword.Text == "")
                return;
            
			_txtPassword.SetText(_txtPassword.Text, false);
		}

        /// <summary>
        /// The address field and connect button stay disabled while the help box is open; closing
        /// it re-enables both.
        /// </summary>
        private void ShowHelpMessage(object sender, PressEventArgs e)
        {
            _txtEngineAddress.Disable();
            _connectButton.Disable();
            _helpMessageBox.ResizeToDefault();
            _helpMessageBox.MoveToDefault();

            _helpMessageBox.Show("Server or Site Code", 
@"If you don't know your server name or site code,
contact your school or district IT administrator, or call 
Brightpath Reading Support at 555-0100.");
        }

        private void MessageBoxCloseButtonPressed(object sender, PressEventArgs args)
        {
            _connectButton.Enable();
            _txtEngineAddress.Enable();
            _helpMessageBox.Hide();
        }

        private void SettingsButtonPressed(object sender, PressEventArgs e)
		{
		    _popupWindowManager.ShowPasswordBox();
		}

        #endregion

        #region Test Helpers

        /// <summary>
        /// Writes straight into the field. The matching screen's media must already exist, or the
        /// field is null.
        /// </summary>
        [Obsolete]
        public void EnterEngineAddress(string address)
		{
			_txtEngineAddress.SetText(address);
		}

        [Obsolete]
        public void EnterUserName(string username)
        {
            _txtUserName.SetText(username);
        }

        [Obsolete]
        public void EnterPassword(string password)
        {
            _txtPassword.SetText(password);
        }

        /// <summary>
        /// Reports the error box's visibility, so closing the box or a state clearing it on entry
        /// makes this false.
        /// </summary>
        [Obsolete]
        public bool WasThereAnError()
        {
			return _errorBox.Visible;
        }

        /// <summary>
        /// Compares against the current state id, so it reports true as soon as the state is
        /// entered, before its media is shown.
        /// </summary>
        [Obsolete]
        public bool IsEngineAuthScreenShowing()
        {
            return StateManager.State == EngineAuthenticationScreenState;
        }

        [Obsolete]
        public bool IsLoginScreenShowing()
        {
            return StateManager.State == LoginScreenState;
        }

        /// <summary>
        /// Jumps directly to login, bypassing caching and the microphone check.
        /// </summary>
        [Obsolete]
        public void GoToLoginState()
        {
            StateManager.GoToState(LoginScreenState);
        }

        #endregion
    }
}
