/*
 * Converts a question's Layout text to the matching ClientTestFormatType, returning Default for a
 * null question or an empty layout; Enum.Parse throws on unknown names.
 */
using ValneRex.WireEntities;
using System;

namespace SelvoVel.PreAndPlacementTest
{
    public static class TestQuestionExtensions
    {
        public static ClientTestFormatType GetClientLayoutEnum(this TestQuestion testQuestion)
        {
            if (testQuestion == null || string.IsNullOrEmpty(testQuestion.Layout))
                return ClientTestFormatType.Default;

            return (ClientTestFormatType)Enum.Parse(typeof(ClientTestFormatType), testQuestion.Layout);
        }
    }
}
