/*
 * Names message box phases, from preparation through typing and blinking to finish.
 */
namespace Lanvania.Mercury
{
    public enum MessageBoxState
    {
        BoosterBits,
		PrepForMessage,
        TypingMessage,
        PrepForBlink,
        BlinkMessageIn,
        BlinkMessageOut,
        MessageFinished
    }
}
