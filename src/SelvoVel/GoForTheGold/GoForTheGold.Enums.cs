namespace SelvoVel.GoForTheGold
{
    /// <summary>
    /// Which button raised the fire event.
    /// </summary>
    public enum FireEvent 
    {
        PlayButton,
        WordButton
    }

    /// <summary>
    /// Member names are lower camel case; none is a map place with no monster.
    /// </summary>
    public enum MonsterName 
    {
        blueMonster,
        catapillar,
        greenMonster,
        mummy,
        orangeThing,
        redDevil,
        none
    }
}
