/*
 * One answer, with question, response and attempt numbers as 16-bit integers, plus a product
 * version string.
 */
using System;

namespace ValneRex.WireEntities.ActivityCompleted
{
    public class QuestionResponse
    {
        public Int16 QuestionNumber { get; set; }
        public Int16 ResponseNumber { get; set; }
        public Int16 AttemptNumber { get; set; }
        public String ProductVersion { get; set; }
    }
}
