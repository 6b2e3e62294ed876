/*
 * Lists habitat item kinds that can be placed; values run 0 to 19 in declaration order, so
 * Bananapult is 13.
 */
namespace Lanvania.Mercury.JungleHabitat
{
    public enum PlaceableType
    {
        Tree_1,
        Tree_2,
        Tree_3,
        Volcano,
        Banana_Bunch,
        Bush_1,
        Bush_3,
        Bush_4,
        Flower_1,
        Flower_2,
        TikiTorch,
        TikiStatue,
        Hut,
        Bananapult,
        Rock_1,
        Rock_2,
        SandTools,
        VenusFlyTrap,
        Bongos,
        Piano
    }
}
