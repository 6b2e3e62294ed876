using ValneRex.Framework;

namespace ValneRex.Media
{
    /// <summary>
    /// Stand-in media used when an activity names media its media set lacks.
    /// </summary>
    public interface IStub
    {
        GraphicRecord Graphic { get; }

        VideoRecord Video { get; }

        AudioRecord Audio { get; }

        AnimationRecord Animation { get; }

        IMediaElementLoader GraphicElementLoader { get; }

        IMediaElementLoader AudioElementLoader { get; }

        IMediaElementLoader AnimationElementLoader { get; }

        /// <summary>
        /// Takes the stub records from the global media set and creates their loaders.
        /// </summary>
        void SetStubMediaReferences(IMediaSet mediaSet, IMediaElementLoaderFactory mediaElementLoaderFactory, ISessionData sessionData);
    }
}
