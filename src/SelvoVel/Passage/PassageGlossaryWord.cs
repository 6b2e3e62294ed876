/*
 * Holds a glossary word with its definition, part of speech, and audio for the word, definition
 * and translation.
 */
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
    public class PassageGlossaryWord
    {
        public string Word { get; set; }
        public string Definition { get; set; }
        public string PartOfSpeech { get; set; }
        public IAudio WordAudio { get; set; }
        public IAudio DefinitionAudio { get; set; }
        public IAudio TranslatedAudio { get; set; }
    }
}
