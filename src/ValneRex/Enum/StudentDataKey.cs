namespace ValneRex.Enum
{
    /// <summary>
    /// Enumerated constant values for use when establishing and using DataKey object values
    /// </summary>
    public enum StudentDataKey
    {
        /// <summary>
        /// Values follow by position, so add new keys only at the end to keep stored keys valid.
        /// </summary>
        MonkeyCustomization,

        /// <summary>DataKey object's main value for student's name, level, and dates related to placement testing</summary>
        StudentData,

        /// <summary>DataKey object's value for number of reward time in the last scene the student played through</summary>
        RewardTimeUsedInLastScene,

        /// <summary>DataKey object's value for whether voice mode has been used</summary>
        TutorialData,

        /// <summary>DataKey object's value for monkey customization list of purchased hats</summary>
        PurchasedHats,

        /// <summary>DataKey object's value player id and track room id of a published mazel coaster course</summary>
        MazelCoasterTrack,

        /// <summary>
        /// Left unexplained; its value comes from its position after MazelCoasterTrack.
        /// </summary>
        MazelCoasterCharacter,

        /// <summary>DataKey object's value for avatar customization list of selected gallery accessories</summary>
        AvatarData,

        /// <summary>DataKey object's value for avatar customization list of all avatar gallery accessories unlocked</summary>
        AvatarGallery,

        /// <summary>DataKey object's value for avatar purchases</summary>
        AvatarPurchases,

        /// <summary>DataKey object's value for mazel cannon track </summary>
        MazelCannonData,
        AvatarItems,
        Avatar,
        MazelCoaster,
        Track,
        TutorialState
    }
}
