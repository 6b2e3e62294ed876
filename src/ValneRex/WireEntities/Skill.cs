/*
 * Wire shape that pairs a skill identifier and description with its runtime skill type.
 */
using Lanvania.Data.Runtime;

namespace ValneRex.WireEntities
{
    public class Skill
    {
        public string SkillId { get; set; }
        public string SkillDescription { get; set; }
        public SkillType SkillType { get; set; }
    }
}
