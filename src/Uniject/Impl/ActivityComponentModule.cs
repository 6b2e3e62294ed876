/*
 * Registers, in a Zenject container, which implementation answers each factory interface used to
 * build activity screen components, plus a shared book data provider. Most bindings share one
 * instance per container, while the sequential-actions factory, the component data factories and
 * the review factories are built fresh on each resolve. No factory is constructed while this runs;
 * construction waits until something resolves the interface. The one resolve happens at the end:
 * it asks the automation detector whether this is an automation run and, if so, swaps two bindings
 * for test variants. That swap depends on the normal bindings already existing, so it must come
 * last.
 */
using Assets.Source.Framework.Components.Factory;
using Assets.Source.Framework.Components.Factory.MovingClickableObjectsComponent;
using Assets.Source.Framework.Components.Factory.MultipleChoiceComponent;
using Assets.Source.Framework.Components.Factory.DragAndDropComponent;
using Assets.Source.Framework.Components.Factory.SentenceBuilderComponent;
using SelvoVel;
using SelvoVel.Media;
using SelvoVel.Sprites;
using Lanvania.Automation.Interface;
using Lanvania.Framework.Components.Factory;
using ValneRex.Components;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Factory.MovingClickableObjectsComponent;
using ValneRex.Factory.MultipleChoiceComponent;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;
using Zenject;

namespace Uniject.Impl
{
    /// <summary>
    /// Registers the screen component factories. ToSingle shares one instance per container, and
    /// ToTransient builds a new instance on every resolve.
    /// </summary>
    public class ActivityComponentModule : Installer
    {
        /// <summary>
        /// Called by the container when the installer runs. Apart from the automation check at the
        /// end, it only declares bindings, so each bound type's own constructor dependencies are
        /// satisfied later, at resolve time, not here.
        /// </summary>
        public override void InstallBindings()
        {
            // Each interface is bound once. Binding one again without Rebind would register a
            // second provider for it.
            Container.Bind<IAnimationFactory>().ToSingle<AnimationFactory>();
            // These general visual element factories are shared, so any state one factory instance
            // keeps is seen by every consumer that resolves its interface from this container.
            Container.Bind<IBoosterFactory>().ToSingle<BoosterFactory>();
            Container.Bind<IButtonFactory>().ToSingle<ButtonFactory>();
            Container.Bind<IGraphicFactory>().ToSingle<GraphicFactory>();
            Container.Bind<IKeyboardFactory>().ToSingle<KeyboardFactory>();
            Container.Bind<IMicVisualizerFactory>().ToSingle<MicVisualizerFactory>();
            Container.Bind<IParticleSystemFactory>().ToSingle<ParticleSystemFactory>();
            Container.Bind<IRectangleFactory>().ToSingle<RectangleFactory>();
            Container.Bind<ITextAreaFactory>().ToSingle<TextAreaFactory>();
            Container.Bind<ITextInputFactory>().ToSingle<TextInputFactory>();
            Container.Bind<IVideoFactory>().ToSingle<VideoFactory>();

            // Audio, timer, media, text, scrolling and progress factories follow the same shared
            // lifetime as the visual ones above.
            Container.Bind<IAudioFactory>().ToSingle<AudioFactory>();
            Container.Bind<IActivityTimerFactory>().ToSingle<ActivityTimerFactory>();
            Container.Bind<IMediaSetFactory>().ToSingle<MediaSetFactory>();
            Container.Bind<ITextFactory>().ToSingle<TextFactory>();
            Container.Bind<IAudioSyncHighlighterFactory>().ToSingle<AudioSyncHighlighterFactory>();
            Container.Bind<IVerticalScrollPaneFactory>().ToSingle<VerticalScrollPaneFactory>();
            Container.Bind<IProgressBarFactory>().ToSingle<ProgressBarFactory>();
            Container.Bind<IProgressDotsFactory>().ToSingle<ProgressDotsFactory>();
            Container.Bind<IProgressComponentFactory>().ToSingle<ProgressComponentFactory>();
            Container.Bind<ISelectableTextFactory>().ToSingle<SelectableTextFactory>();
            Container.Bind<IParagraphWithHotspotsFactory>().ToSingle<ParagraphWithHotspotsFactory>();
            Container.Bind<ISpanishRewardScreenFactory>().ToSingle<SpanishRewardScreenFactory>();
            Container.Bind<IMultipleChoiceFactory>().ToSingle<MultipleChoiceFactory>();
            Container.Bind<IResizableBoxFactory>().ToSingle<ResizableBoxFactory>();
            Container.Bind<IProgressTimerFactory>().ToSingle<ProgressTimerFactory>();
            
            // A data provider rather than a factory, but bound the same way, so every consumer in
            // this container reads and writes the same provider instance and any book data it
            // holds.
            Container.Bind<IBookDynamicDataProvider>().ToSingle<BookDynamicDataProvider>();

            // The space before the type argument is legal C# and does not change the binding.
            Container.Bind<IParagraphWithBoxesFactory>().ToSingle <ParagraphWithBoxesFactory>();
            Container.Bind<IFallingItemsComponentFactory>().ToSingle<FallingItemsComponentFactory>();
            Container.Bind<IDragAndDropFactory>().ToSingle<DragAndDropFactory>();
            Container.Bind<IMultipleCorrectFactory>().ToSingle<MultipleCorrectFactory>();
            Container.Bind<ISelectableTableFactory>().ToSingle<SelectableTableFactory>();
            Container.Bind<IDragToOrderFactory>().ToSingle<DragToOrderFactory>();
            Container.Bind<ITickerTapeVisualizerFactory>().ToSingle<TickerTapeVisualizerFactory>();
            Container.Bind<IWordSplitterFactory>().ToSingle<WordSplitterFactory>();
            Container.Bind<IGameKeyboardComponentFactory>().ToSingle<GameKeyboardComponentFactory>();
            Container.Bind<IAudioPlayerFactory>().ToSingle<AudioPlayerFactory>();
            Container.Bind<IBlurSliderFactory>().ToSingle<BlurSliderFactory>();
            Container.Bind<IGlossaryComponentFactory>().ToSingle<GlossaryComponentFactory>();
            Container.Bind<IBookFactory>().ToSingle<BookFactory>();

            // Transient, unlike its manager factory below, so each consumer gets its own factory
            // instance.
            Container.Bind<ISequentialActionsFactory>().ToTransient<SequentialActionsFactory>();
            // Kept shared even though the sequential-actions factory above is per-consumer. All
            // consumers therefore go through one manager factory instance.
            Container.Bind<ISequentialActionManagerFactory>().ToSingle<SequentialActionManagerFactory>();
            // The item and component factories for moving clickable objects are shared, so their
            // per-resolve counterpart is only the data factory bound just below.
            Container.Bind<IMovingClickableObjectFactory>().ToSingle<MovingClickableObjectFactory>();
            Container.Bind<IMovingClickableObjectsComponentFactory>().ToSingle<MovingClickableObjectsComponentFactory>();
            // Every data factory in this module is transient, while the matching component and
            // item factories are shared.
            Container.Bind<IMovingClickableObjectsComponentDataFactory>().ToTransient<MovingClickableObjectsComponentDataFactory>();

            Container.Bind<IProgressComponent>().ToSingle<IProgressComponent>();
            // This production binding only holds for normal runs. In automation runs the block at
            // the end replaces it with the test variant.
            Container.Bind<ILaunchPadManagerFactory>().ToSingle<LaunchPadManagerFactory>();
            Container.Bind<ILaunchPadFactory>().ToSingle<LaunchPadFactory>();

            // Like the launch pad manager factory, this binding is overridden in automation runs,
            // so changing the implementation here has no effect when the automation detector
            // reports true.
            Container.Bind<ICommonTemplateItemsFactory>().ToSingle<CommonTemplateItemsFactory>();
            // The full names pin these bindings to the MultipleChoiceComponent implementations in
            // the Assets namespace.
            Container.Bind<IMultipleChoiceItemFactory>().ToSingle<Assets.Source.Framework.Components.Factory.MultipleChoiceComponent.MultipleChoiceItemFactory>();
            Container.Bind<IMultipleChoiceComponentFactory>().ToSingle<Assets.Source.Framework.Components.Factory.MultipleChoiceComponent.MultipleChoiceComponentFactory>();
            // Transient, so two consumers resolving this interface never share a data factory
            // instance, while they do share the item and component factories bound just above.
            Container.Bind<IMultipleChoiceComponentDataFactory>().ToTransient<Assets.Source.Framework.Components.Factory.MultipleChoiceComponent.MultipleChoiceComponentDataFactory>();

            // The detector, object and screen factories for hidden-object activities are all
            // shared singles, with no transient data factory in this group.
            Container.Bind<IHiddenObjectDetectorFactory>().ToSingle<HiddenObjectDetectorFactory>();
            Container.Bind<IHiddenObjectFactory>().ToSingle<HiddenObjectFactory>();
            Container.Bind<IHiddenObjectScreenFactory>().ToSingle<HiddenObjectScreenFactory>();

            // The full names pin these to the DragAndDropComponent implementations.
            Container.Bind<IDragAndDropComponentFactory>().ToSingle<Assets.Source.Framework.Components.Factory.DragAndDropComponent.DragAndDropComponentFactory>();
            Container.Bind<IDragAndDropItemFactory>().ToSingle<Assets.Source.Framework.Components.Factory.DragAndDropComponent.DragAndDropItemFactory>();
            Container.Bind<IDragAndDropComponentDataFactory>().ToTransient<Assets.Source.Framework.Components.Factory.DragAndDropComponent.DragAndDropComponentDataFactory>();

            // Follows the drag-and-drop pattern: component and item factories are shared, and the
            // data factory is created anew for each resolve.
            Container.Bind<ISentenceBuilderComponentFactory>().ToSingle<Assets.Source.Framework.Components.Factory.SentenceBuilderComponent.SentenceBuilderComponentFactory>();
            Container.Bind<ISentenceBuilderItemFactory>().ToSingle<Assets.Source.Framework.Components.Factory.SentenceBuilderComponent.SentenceBuilderItemFactory>();
            Container.Bind<ISentenceBuilderComponentDataFactory>().ToTransient<Assets.Source.Framework.Components.Factory.SentenceBuilderComponent.SentenceBuilderComponentDataFactory>();

            // All three review bindings are transient, so no review factory state is shared
            // between resolves.
            Container.Bind<IReviewComponentDataFactory>().ToTransient<ReviewComponentDataFactory>();
            Container.Bind<IReviewComponentFactory>().ToTransient<ReviewComponentFactory>();
            Container.Bind<IReviewBlockFactory>().ToTransient<ReviewBlockFactory>();

            //This handles rebinding or removing bindings that come from the MonoInstaller.ActivityComponentModule
            if (Container.Resolve<IAutomationDetector>().IsAutomation)
            {
                // Rebind replaces the bindings made above, so this block must stay after them.
                // Resolving IAutomationDetector here requires it to be bound before this installer
                // runs.
                Container.Rebind<ICommonTemplateItemsFactory>().ToSingle<CommonTemplateItemsFactoryForTest>();
                // Both test variants keep the shared ToSingle lifetime of the bindings they
                // replace. Every other binding in this module keeps its production implementation
                // even when automation is detected.
                Container.Rebind<ILaunchPadManagerFactory>().ToSingle<LaunchPadManagerFactoryForTest>();
            }
        }
    }
}
