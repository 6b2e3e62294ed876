/// <summary>
/// Stages a monkey moves through: hunting, holding a gem, then fed.
/// </summary>
public enum HungryMonkeyState
{
    Hunting,
    HasGem,
    Fed
}
