/*
 * Maps string keys to integer data set numbers; the constructor creates it empty rather than null.
 */
using System.Collections.Generic;

namespace ValneRex.WireEntities
{
    public class SkillDynamicData
    {
        public Dictionary<string, int> SkillDataSets;
        public SkillDynamicData()
        {
            SkillDataSets = new Dictionary<string, int>();
        }
    }
}
