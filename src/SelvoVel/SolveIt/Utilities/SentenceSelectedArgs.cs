/*
 * Argument type whose only data is the selected sentence's text.
 */
using System;

namespace SelvoVel.SolveIt.Utilities
{
    public class SentenceSelectedArgs
    {
        public String Text { get; set; }
    }
}
