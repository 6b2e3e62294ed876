using System;
using ValneRex.Enum;

namespace ValneRex.Framework
{
    /// <summary>
    /// Defines the infrormation for an instance of audio media
    /// </summary>
    public class AudioMedia : MediaItem
    {
        /// <summary>
        /// All three fields default to the first value of their enum when never assigned.
        /// </summary>
        private ValneRex.Enum.AudioType audioType;
        private ValneRex.Enum.AudioRequirement audioRequirement;
        private CommonTemplateActivityData.ResolveAudioTo resolveNameTo;

        /// <summary>
        /// Defines the type of the audio (ex. Stimulus Audio or Performance Audio)
        /// This is used to determine how the audio labels are resolved when they are requested
        /// </summary>
        public ValneRex.Enum.AudioType AudioType
        {
            get { return this.audioType; }
            set { this.audioType = value; }
        }

        /// <summary>
        /// Defines if this audio clip is required for instruction or only for certain 
        /// types of problems (subclass) with that instruction
        /// </summary>
        public AudioRequirement AudioRequirement
        {
            // Only stores the requirement; nothing here checks it against the audio type.
            get { return this.audioRequirement; }
            set { this.audioRequirement = value; }
        }

        /// <summary>
        /// Defines what the audio name should be resolved to
        /// </summary>
        public CommonTemplateActivityData.ResolveAudioTo ResolveNameTo
        {
            // Stored as given; resolution happens wherever this value is read, not in this setter.
            get { return this.resolveNameTo; }
            set { this.resolveNameTo = value; }
        }
    }
}
