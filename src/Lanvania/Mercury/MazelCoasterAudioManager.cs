namespace Lanvania.Mercury
{
    /// <summary>
    /// The coaster's background music, ducked and paused like the avatar customizer's.
    /// </summary>
    public class MazelCoasterAudioManager : AvatarCustomizationAudioManager
    {
    }
}
