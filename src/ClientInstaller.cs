using Assets.Plugins.Uniject.Cloud;
using Assets.Plugins.Uniject.Implementation;
using Assets.Source;
using Assets.Source.Framework;
using Assets.Source.Framework.Factories;
using Assets.Source.Framework.ServerCommunication;
using Lanvania.Automation;
using Lanvania.Automation.Interface;
using Lanvania.Automation.TestAutomation;
using Lanvania.Framework;
using Lanvania.Framework.ServerCommunication;
using Lanvania.Mercury;
using QuaviTix;
using SelvoVel;
using SelvoVel.Framework;
using SelvoVel.Media;
using SelvoVel.PopupWindow;
using SelvoVel.Sprites;
using Uniject;
using Uniject.ActivityFramework;
using Uniject.Impl;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.UI;
using UnityEngine;
using Zenject;
using ILogger = ValneRex.Framework.ILogger;

/// <summary>
/// The global bindings of the main scene, installed by the CompositionRoot on "InjectionRoot".
/// The login and a student's session go to the engine (its address is the EngineAddress setting);
/// without a logged-in student the program runs in menu mode. Managers, bars and screens that every
/// activity shares are single, and each concrete class is bound as well as its interfaces where
/// callers ask for the class, so both get the same instance.
/// </summary>
public class ClientInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        // Unity's side: game objects, their components and the engine's services.
        Container.Bind<UnityComponentProvider>().ToSingle<UnityComponentProvider>();
        Container.Bind<IGameObjectFactory>().ToSingle<UnityGameObjectFactory>();
        // Each component that asks for a game object gets one of its own.
        Container.Bind<GameObjectBase>().ToMethod(c => c.Resolve<IGameObjectFactory>().Create());
        Container.Bind<ILogger>().ToInstance(new UnityLogger(LogLevel.Info));
        Container.Bind<IApplication>().ToSingle<UnityApplication>();
        Container.Bind<IPreferences>().ToSingle<UnityPreferences>();
        Container.Bind<ITime>().ToSingle<UnityTime>();
        Container.Bind<IDateTime>().ToSingle<SystemDateTime>();
        Container.Bind<IRandomFactory>().ToSingle<RandomFactory>();
        Container.Bind<IMicrophone>().ToSingle<NoopMicrophone>();
        Container.Bind<IFile>().ToSingle<FileWrapper>();
        Container.Bind<IDirectory>().ToSingle<DirectoryWrapper>();
        Container.Bind<IMd5Utility>().ToSingle<LanvaniaMd5Utility>();
        Container.Bind<IResourceLoader>().ToSingle<UnityResourceLoader>();
        Container.Bind<IResourceLoaderFactory>().ToSingle<UnityResourceLoaderFactory>();
        Container.Bind<IInput>().ToSingle<UnityInput>();
        Container.Bind<IInputController>().ToSingle<UnityInputController>();
        Container.Bind<IKeyboard>().ToSingle<UnityKeyboard>();
        Container.Bind<IDelayHandler>().ToTransient<UnityDelayHandler>();
        Container.Bind<IAccelerometerController>().ToSingle<NoopAccelerometerController>();
        Container.Bind<ICameras>().ToSingle<ILECameras>();
        Container.Bind<IQuaternizer>().ToSingle<UnityQuaternizer>();
        Container.Bind<IPaths>().ToSingle<UnityPaths>();
        Container.Bind<IScreen>().ToSingle<UnityScreen>();
        Container.Bind<ITweener>().ToSingle<UnityTween>();
        Container.Bind<ILayerMask>().ToSingle<UnityLayerMask>();
        Container.Bind<IMaterialFactory>().ToSingle<UnityMaterialFactory>();
        Container.Bind<IFontFactory>().ToSingle<UnityFontFactory>();
        Container.Bind<IDrawableSurfaceFactory>().ToSingle<UnityDrawableSurfaceFactory>();
        Container.Bind<IImageControllerFactory>().ToSingle<UnityImageControllerFactory>();
        Container.Bind<ITextControllerFactory>().ToSingle<UnityTextControllerFactory>();
        Container.Bind<IRectangleControllerFactory>().ToSingle<UnityRectangleControllerFactory>();
        Container.Bind<IParticleSystemControllerFactory>().ToSingle<UnityParticleSystemControllerFactory>();
        Container.Bind<IWindowControllerFactory>().ToSingle<UnityWindowControllerFactory>();
        Container.Bind<ITextAreaControllerFactory>().ToSingle<Uniject.Implementation.UnityTextAreaControllerFactory>();
        Container.Bind<IKeyboardControllerFactory>().ToSingle<UnityKeyboardControllerFactory>();
        Container.Bind<IMovieControllerFactory>().ToSingle<UnityMovieControllerFactory>();
        Container.Bind<IMoviePluginFactory>().ToSingle<UnityMoviePluginFactory>();
        Container.Bind<IGameKeyboardControllerFactory>().ToSingle<UnityGameKeyboardControllerFactory>();
        Container.Bind<IOverlayScreenControllerFactory>().ToSingle<UnityOverlayScreenControllerFactory>();
        Container.Bind<IOverlayScreenController>().ToMethod(c => c.Resolve<IOverlayScreenControllerFactory>().Create());
        Container.Bind<ISoundChannelFactory>().ToSingle<UnitySoundChannelFactory>();
        Container.Bind<IAudioClipFactory>().ToSingle<UnityAudioClipFactory>();
        Container.Bind<ITarAnimationParser>().ToSingle<UnityTarAnimationParser>();
        Container.Bind<IWebClientUtil>().ToSingle<UnityWebClientUtil>();
        Container.Bind<ICacheContainer>().ToSingle<NoopCacheContainer>();
        // The web clients report their requests to the loading progress.
        Container.Bind<INetworkEvents>().ToSingle<NetworkLoadingProgress>();
        Container.Bind<IProgress>().ToSingle<NetworkLoadingProgress>();
        Container.Bind<IWebClientFactory>().ToSingle<WebClientFactorySwitcher>();
        Container.Bind<IRestClientFactory>().ToSingle<UnityRestClientFactory>();

        // The scene's activity loader.
        Container.Bind<IActivityLoader>().ToMethod(c => FindObjectOfType<ActivityContainer>());

        // Data, product and activity lookup. Each activity fills a data provider of its own.
        Container.Bind<IDynamicDataProvider>().ToTransient<DynamicDataProvider>();
        Container.Bind<TemplatedActivitiesMapper>().ToSingle<TemplatedActivitiesMapper>();
        Container.Bind<IActivityNameMap>().ToSingle<ActivityNameMap>();
        Container.Bind<ProductConfigurator>().ToSingle<ProductConfigurator>();
        Container.Bind<IProductFeatureInfo>().ToSingle<ProductConfigurator>();
        Container.Bind<IUrlActivityLoader>().ToSingle<UrlActivityLoader>();
        Container.Bind<IActivitySpecificDataBuilder>().ToSingle<ActivitySpecificDataBuilder>();

        // Session, sign-in state and events.
        Container.Bind<ICloudSiteCodeProvider>().ToSingle<PreferencesCloudSiteCodeProvider>();
        Container.Bind<ICloudDetector>().ToSingle<CloudDetector>();
        Container.Bind<ICloudUrlProvider>().ToSingle<CloudUrlProvider>();
        Container.Bind<ISessionData>().ToSingle<SessionData>();
        Container.Bind<ISettingsProcessor>().ToSingle<SettingsProcessor>();
        Container.Bind<ISequenceDataProvider>().ToSingle<SequenceDataProvider>();
        Container.Bind<IAuthenticationInfo>().ToSingle<EngineAuthenticationInfo>();
        Container.Bind<ITeacherSessionData>().ToSingle<TeacherSessionData>();
        Container.Bind<IHeartbeat>().ToSingle<Heartbeat>();
        Container.Bind<ISessionTimes>().ToSingle<SessionTimes>();
        // What one activity leaves for the next; the static store is the one the scenes' own
        // installers (DeloreanInstaller) bind, so both see the same data.
        Container.Bind<IPreviousActivityData>().ToSingle<StaticPreviousActivityData>();
        Container.Bind<ApplicationGeneralEvents>().ToSingle<ApplicationGeneralEvents>();
        Container.Bind<IErrorMessage>().ToSingle<ErrorMessage>();
        Container.Bind<IClientNetworkInfo>().ToSingle<ClientNetworkInfo>();
        Container.Bind<IMeasurementReporter>().ToSingle<NoopMeasurementReporter>();
        Container.Bind<ILatencyMonitor>().ToSingle<NoopLatencyMonitor>();
        Container.Bind<IProblemNotifier>().ToSingle<EndUserProblemNotifier>();
        Container.Bind<IAnalytics>().ToSingle<NoopAnalytics>();
        Container.Bind<IRecordingsUploader>().ToSingle<RecordingsUploader>();

        // Login and the student's session: the engine's clients, the cloud's login beside them
        // (a stored cloud site code selects it), the demo activation and single sign-on.
        Container.Bind<AuthenticationManager>().ToSingle<AuthenticationManager>();
        Container.Bind<EngineLogin>().ToSingle<EngineLogin>();
        Container.Bind<EngineFunctions>().ToSingle<EngineFunctions>();
        Container.Bind<IEngineProxy>().ToTransient<EngineProxy>();
        Container.Bind<EngineLoginAdapter>().ToSingle<EngineLoginAdapter>();
        Container.Bind<ICloudClientIdProvider>().ToSingle<CloudClientIdProvider>();
        Container.Bind<IOAuthTokenInfo>().ToSingle<OAuthTokenInfo>();
        Container.Bind<CloudLogin>().ToSingle<CloudLogin>();
        Container.Bind<IServerLogin>().ToMethod(c => new EngineOrCloudDetector(c.Resolve<EngineLoginAdapter>(), c.Resolve<CloudLogin>(),
            c.Resolve<IPreferences>(), c.Resolve<ICloudSiteCodeProvider>()));
        Container.Bind<IServerCommunication>().ToSingle<EngineCommunicationAdapter>();
        Container.Bind<IDemoAuthorization>().ToSingle<DemoAuthorization>();
        Container.Bind<ISingleSignOnDetails>().ToSingle<SingleSignOnDetails>();
        Container.Bind<ISingleSignOnLoginDetails>().ToSingle<SingleSignOnLoginDetails>();
        Container.Bind<IStudentDataProvider>().ToSingle<LocalStudentDataProvider>();
        Container.Bind<IStudentData>().ToSingle<StudentData>();
        // Initial's media caching step, which runs in Smart caching mode (this player streams, see
        // UnityApplication.CachingMode): the media lists and files of the product's activities are
        // downloaded into the media cache, archives unpacked, orphaned media deleted.
        Container.Bind<IPreGameAction>().ToSingle<DownloadMediaAction>();
        Container.Bind<IDownloadMediaView>().ToSingle<DownloadMediaView>();
        Container.Bind<IMediaLocator>().ToSingle<MediaLocator>();
        Container.Bind<IMLLocator>().ToSingle<IMLLocator>();
        // The media lists are read as IMLFileFactory reads them, in this platform's compression types.
        Container.Bind<IMLFileReader>().ToMethod(c => new IMLFileReader(IMLFile.AudioCompressionType, IMLFile.VideoCompressionType, IMLFile.AssetBundleCompressionType));
        Container.Bind<ICacheListProvider>().ToSingle<CacheListProvider>();
        Container.Bind<DownloadQueue>().ToSingle<DownloadQueue>();
        Container.Bind<IFileDownloaderFactory>().ToSingle<TcpFileDownloaderFactory>();
        Container.Bind<DownloadHash>().ToSingle<DownloadHash>();
        Container.Bind<IMediaUnarchiver>().ToSingle<MediaUnarchiver>();
        // Archives unpack into the media cache.
        Container.Bind<IReaderFactory>().ToMethod(c => new SharpCompressReaderFactory(c.Resolve<MediaPathResolver>().LocalMediaDirectory, c.Resolve<IFile>(), c.Resolve<IDirectory>()));
        Container.Bind<IDeviceUtilities>().ToSingle<NoopDeviceUtilities>();

        // Media. The lists of media files come from Resources.
        Container.Bind<IImlFileList>().ToSingle<IMLFileList>();
        Container.Bind<IMLFileFactory>().ToSingle<IMLFileFactory>();
        Container.Bind<Stub>().ToSingle<Stub>();
        Container.Bind<IStub>().ToSingle<Stub>();
        Container.Bind<MediaSetFactory>().ToSingle<MediaSetFactory>();
        Container.Bind<MediaElementLoaderFactory>().ToSingle<MediaElementLoaderFactory>();
        Container.Bind<IMediaElementLoaderFactory>().ToSingle<MediaElementLoaderFactory>();
        Container.Bind<IMediaSet>().ToTransient<MediaSet>();
        Container.Bind<GlobalMediaContainer>().ToSingle<GlobalMediaContainer>();
        Container.Bind<MediaPathResolver>().ToSingle<MediaPathResolver>();
        Container.Bind<IMediaPathResolver>().ToSingle<MediaPathResolver>();
        Container.Bind<IMediaServerChooser>().ToSingle<CysatoMediaServerChooser>();
        Container.Bind<IDataFileRetriever>().ToTransient<DataFileRetriever>();
        Container.Bind<AudioManager>().ToSingle<AudioManager>();
        Container.Bind<IAudioManager>().ToSingle<AudioManager>();
        Container.Bind<PrintManager>().ToSingle<PrintManager>();
        Container.Bind<IPrintManager>().ToSingle<PrintManager>();

        // What the activities share: the state manager, input, pausing, timing and the sprites'
        // helpers.
        Container.Bind<StateManager>().ToSingle<StateManager>();
        Container.Bind<IStateManager>().ToSingle<StateManager>();
        Container.Bind<ICanWait>().ToSingle<StateManager>();
        Container.Bind<IInputManager>().ToSingle<InputManager>();
        Container.Bind<PauseManager>().ToSingle<PauseManager>();
        Container.Bind<IPauseManager>().ToSingle<PauseManager>();
        Container.Bind<PopupWindowManager>().ToSingle<PopupWindowManager>();
        Container.Bind<IPopupWindowManager>().ToSingle<PopupWindowManager>();
        Container.Bind<ProtectedKeysManager>().ToSingle<ProtectedKeysManager>();
        Container.Bind<IProtectedKeysManager>().ToSingle<ProtectedKeysManager>();
        // One time-out manager for the program; its teacher time-out screen is global media.
        TimeOutManager timeOutManager = null;
        Container.Bind<ITimeOutManager>().ToMethod(c => timeOutManager ?? (timeOutManager = new TimeOutManager(c.Resolve<IAudioManager>(),
            c.Resolve<GlobalMediaContainer>().MediaSet, c.Resolve<IFactory>(), c.Resolve<INavBar>(), c.Resolve<IPauseManager>(),
            c.Resolve<ProductConfigurator>(), c.Resolve<IInputController>())));
        Container.Bind<IRewardInterceptor>().ToSingle<RewardInterceptor>();
        // Each activity gets a reward manager of its own (ActivityFactory resolves one per
        // activity, and the activity disposes it), with its own reward screen and booster bits.
        Container.Bind<IRewardManager>().ToTransient<RewardManager>();
        Container.Bind<IRewardScreen>().ToTransient<RewardScreen>();
        Container.Bind<IBoosterBitFactory>().ToTransient<BoosterBitFactory>();
        Container.Bind<ILayoutManager>().ToSingle<LayoutManager>();
        Container.Bind<BlinkManager>().ToSingle<BlinkManager>();
        Container.Bind<IBlinkManager>().ToSingle<BlinkManager>();
        Container.Bind<FlashManager>().ToSingle<FlashManager>();
        Container.Bind<TweenFactory>().ToSingle<TweenFactory>();
        Container.Bind<Factory>().ToSingle<Factory>();
        Container.Bind<IFactory>().ToSingle<Factory>();

        // The bars and screens every activity shows. The nav bar is made once, on first use,
        // hidden until an activity shows it.
        NavBar navBar = null;
        Container.Bind<NavBar>().ToMethod(c => navBar ?? (navBar = new NavBar(c.Resolve<GraphicFactory>(), c.Resolve<ButtonFactory>(), c.Resolve<GlobalMediaContainer>(), NavBarButton.LetsGo.GetNavBarButtons(), false)));
        Container.Bind<INavBar>().ToMethod(c => c.Resolve<NavBar>());
        Container.Bind<UtilBar>().ToSingle<UtilBar>();
        Container.Bind<IUtilBar>().ToSingle<UtilBar>();
        Container.Bind<PauseScreen>().ToSingle<PauseScreen>();
        Container.Bind<IPauseScreen>().ToSingle<PauseScreen>();
        Container.Bind<IPreferenceScreen>().ToSingle<NoopPreferenceScreen>();
        // The loading screen the sequenced session's overlay shows between activities.
        Container.Bind<ILoadingScreen>().ToSingle<NoopLoadingScreen>();
        Container.Bind<ClientDebugInfo>().ToSingle<ClientDebugInfo>();
        Container.Bind<ITroubleshootingInfo>().ToSingle<ClientDebugInfo>();

        // The screen components' factories; ActivityComponentModule asks whether this is an
        // automation run. The lab client and the tests it runs drive the program through scripted
        // input and keyboard, and one automation run serves all their activities.
        var automationDetector = new AutomationDetector(Container.Resolve<IApplication>());
        Container.Bind<IAutomationDetector>().ToInstance(automationDetector);
        if (automationDetector.IsAutomation)
        {
            var input = new AutomationInput(Container.Resolve<IInput>(), Container.Resolve<ILogger>());
            Container.Rebind<IInput>().ToInstance(input);
            Container.Rebind<IKeyboard>().ToSingle<AutomationKeyboard>();
            Container.Bind<IAutomationControl>().ToSingle<AutomationControl>();
            Container.Bind<AutomationTestLogger>().ToSingle<AutomationTestLogger>();
            Container.Bind<IAutomation>().ToSingle<Automation>();
        }
        Container.Install<ActivityComponentModule>();

        Container.Bind<ActivityFactory>().ToSingle<ActivityFactory>();
    }
}
