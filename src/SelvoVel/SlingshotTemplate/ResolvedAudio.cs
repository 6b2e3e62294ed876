/*
 * Holds a set of audio clips with a rule for indexing them: when the rule is One, every index
 * returns the first clip.
 */
using ValneRex.Framework;
using ValneRex.Sprites;
using System.Collections.Generic;

namespace SelvoVel.SlingshotTemplate
{
    public class ResolvedAudio
    {
        private readonly List<IAudio> _audios;

        public CommonTemplateActivityData.ResolveAudioTo ResolveTo { get; private set; }

        /// <summary>
        /// With ResolveTo One, this[3] returns _audios[0]; otherwise the index is used as given and
        /// must be within the list.
        /// </summary>
        public IAudio this[int i] => ResolveTo == CommonTemplateActivityData.ResolveAudioTo.One ? _audios[0] : _audios[i];

        public ResolvedAudio(CommonTemplateActivityData.ResolveAudioTo resolveTo, params IAudio[] audios)
        {
            ResolveTo = resolveTo;
            // Copies the params array into a new list, so later changes to the caller's array do
            // not affect it.
            _audios = new List<IAudio>(audios);
        }
    }
}
