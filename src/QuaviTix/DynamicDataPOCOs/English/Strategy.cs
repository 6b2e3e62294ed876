/*
 * Enumerates strategy kinds, numbered implicitly from 0 in declaration order.
 */
using System;

namespace QuaviTix.DynamicDataPOCOs.English
{
    public enum Strategy
    {
        NearbyWords,
        Restatement,
        Example,
        Comparison,
        CauseEffect,
        Sentence,
        Restatement_Definition,
        /// <summary>
        /// Cause_effect (7) is a separate member from CauseEffect (4), so the two never compare
        /// equal.
        /// </summary>
        Cause_effect
    }
}
