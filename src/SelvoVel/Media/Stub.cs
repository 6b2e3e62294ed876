/*
 * Keeps one stub record per media kind, plus ready loaders for graphic, audio and animation. The
 * constructor builds the records directly and loads them through EmbeddedMediaLoader, so a stub
 * exists before any media set is read. SetStubMediaReferences takes a media set and swaps in its
 * Stub records. It then marks all four records as stubbed and rebuilds the three loaders through
 * the factory.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;

namespace SelvoVel.Media
{
    /// <summary>
    /// The records a media set gives for names it lacks. They are the global media set's "Stub"
    /// media when it has them; until then, and for any kind it lacks, they are records without a
    /// file, which load as blank placeholders.
    /// </summary>
    public class Stub : IStub
    {
        public const string StubMediaName = "Stub";

        public Stub()
        {
            Graphic = new GraphicRecord(0, StubMediaName, string.Empty, 0) { IsStubbed = true };
            Video = new VideoRecord(0, StubMediaName, string.Empty, 0) { IsStubbed = true };
            Audio = new AudioRecord(0, StubMediaName, string.Empty, 0, null) { IsStubbed = true };
            Animation = new AnimationRecord(0, StubMediaName, string.Empty, 0) { IsStubbed = true };

            // Video has a record but no loader, both here and after SetStubMediaReferences.
            GraphicElementLoader = new EmbeddedMediaLoader(Graphic);
            AudioElementLoader = new EmbeddedMediaLoader(Audio);
            AnimationElementLoader = new EmbeddedMediaLoader(Animation);
            GraphicElementLoader.Load();
            AudioElementLoader.Load();
            AnimationElementLoader.Load();
        }

        public GraphicRecord Graphic { get; private set; }

        public VideoRecord Video { get; private set; }

        public AudioRecord Audio { get; private set; }

        public AnimationRecord Animation { get; private set; }

        public IMediaElementLoader GraphicElementLoader { get; private set; }

        public IMediaElementLoader AudioElementLoader { get; private set; }

        public IMediaElementLoader AnimationElementLoader { get; private set; }

        /// <summary>
        /// The stub audio is in the product's language.
        /// </summary>
        public void SetStubMediaReferences(IMediaSet mediaSet, IMediaElementLoaderFactory mediaElementLoaderFactory, ISessionData sessionData)
        {
            // A kind missing from the set keeps its current record: the constructor's, or one from
            // an earlier call.
            GraphicRecord graphic;
            if (mediaSet.Graphics.TryGetValue(StubMediaName, out graphic))
            {
                Graphic = graphic;
            }

            VideoRecord video;
            if (mediaSet.Videos.TryGetValue(StubMediaName, out video))
            {
                Video = video;
            }

            AudioRecord audio;
            // Only the Spanish product looks up Spanish stub audio; every other product uses
            // English.
            var language = sessionData.Product == Product.Spanish ? Language.Spanish : Language.English;
            if (mediaSet.Audios.TryGetValue(new AudioLookup(StubMediaName, language), out audio))
            {
                Audio = audio;
            }

            AnimationRecord animation;
            if (mediaSet.Animations.TryGetValue(StubMediaName, out animation))
            {
                Animation = animation;
            }

            // Set after the lookups, so records taken from the media set are also marked as
            // stubbed.
            Graphic.IsStubbed = true;
            Video.IsStubbed = true;
            Audio.IsStubbed = true;
            Animation.IsStubbed = true;

            // From here on the loaders come from the factory, which picks a loader for each record
            // and keeps the loaded elements in its cache.
            GraphicElementLoader = mediaElementLoaderFactory.Create(Graphic);
            AudioElementLoader = mediaElementLoaderFactory.Create(Audio);
            AnimationElementLoader = mediaElementLoaderFactory.Create(Animation);
            GraphicElementLoader.Load();
            AudioElementLoader.Load();
            AnimationElementLoader.Load();
        }
    }
}
