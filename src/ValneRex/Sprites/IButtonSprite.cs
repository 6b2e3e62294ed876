namespace ValneRex.Sprites
{
    /// <summary>
    /// A button made of graphics: the normal one, and the ones shown while highlighted, pressed
    /// and grayed.
    /// </summary>
    public interface IButtonSprite : ISprite, IHighlightable, IGrayable, IDownloadable
    {
        IGraphic ButtonNormal { get; }

        IGraphic ButtonHighlight { get; set; }

        IGraphic ButtonDepressed { get; set; }

        ISprite GraySprite { get; set; }

        void ShowDepressed();

        void ShowNormal();

        void ShowHighlight();
    }
}
