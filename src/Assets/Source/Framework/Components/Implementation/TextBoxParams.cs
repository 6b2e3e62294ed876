/*
 * Groups into one object of settable properties the inputs for building a text box: game object,
 * logger, text data, media and factory dependencies, audio manager, book and page details, audio
 * prefix, word lists, parent sprite and glossary. Nothing is validated or defaulted here.
 */
using System.Collections.Generic;

namespace Assets.Source.Framework.Components.Implementation
{
    public class TextBoxParams
    {
        /// <summary>
        /// Sets nothing, so each property holds its type's default value until the caller assigns
        /// it.
        /// </summary>
        public TextBoxParams()
        {
        }

        public ValneRex.Primitives.GameObjectBase GameObject { get; set; }
        public ValneRex.Framework.ILogger Logger { get; set; }
        public QuaviTix.DynamicDataPOCOs.TextBoxData TextBoxData { get; set; }
        public ValneRex.Media.IMediaSet MediaSet { get; set; }
        public ValneRex.Factory.ISelectableTextFactory SelectableTextFactory { get; set; }
        public ValneRex.Factory.IAudioFactory AudioFactory { get; set; }
        public SelvoVel.IAudioManager AudioManager { get; set; }
        public ValneRex.Factory.IAudioSyncHighlighterFactory AudioSyncHighlighterFactory { get; set; }
        public ValneRex.Components.BookType BookType { get; set; }
        public int PageNumber { get; set; }
        public ValneRex.Components.BookOperations BookOperations { get; set; }
        public string DefaultAudioPrefix { get; set; }
        public List<string> StretchWords { get; set; }
        public List<QuaviTix.DynamicDataPOCOs.IndividualWordCase> IndividualWordCases { get; set; }
        public ValneRex.Sprites.ISprite Parent { get; set; }
        public List<QuaviTix.DynamicDataPOCOs.GlossaryEntryData> Glossary { get; set; }
    }
}
