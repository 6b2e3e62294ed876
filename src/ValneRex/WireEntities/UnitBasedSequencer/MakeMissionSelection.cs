/*
 * Wire entity offering an array of missions to choose from.
 */
namespace ValneRex.WireEntities.UnitBasedSequencer
{
    public class MakeMissionSelection
    {
        public Mission[] Missions {get;set;}
    }
}
