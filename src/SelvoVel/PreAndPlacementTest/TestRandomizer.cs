/*
 * Reorders test questions by gathering them into groups that share both layout and subsection.
 * Each group is shuffled unless its layout is listed as unshufflable, and the groups are then
 * joined in the order each group first appeared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using SelvoVel.PreAndPlacementTest;
using ValneRex.Factory;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    public class TestRandomizer
    {
        public TestRandomizationOptions RandomizationOptions { get; set; }

        public List<TestQuestion> ShuffleQuestionInstances(IRandomFactory randomFactory, IList<TestQuestion> questionsToRandomize)
        {
            var randomizationGroups = new List<TestRandomizationGroup>();
            // For example, layouts A, B, A with no subsection functions give groups A(q1, q3) and
            // B(q2), so the result is a shuffle of q1 and q3 followed by q2; questions of one kind
            // end up next to each other even if they were apart.
            for (var questionIndex = 0; questionIndex < questionsToRandomize.Count; questionIndex++)
            {
                var question = questionsToRandomize[questionIndex];
                var questionLayout = (ClientTestFormatType)Enum.Parse(typeof(ClientTestFormatType), question.Layout);
                // Layouts without a subsection function all share the empty key, so they are split
                // only by layout; Enum.Parse above throws for an unknown Layout string.
                var questionSubsection = RandomizationOptions.SubsectionsForType.ContainsKey(questionLayout)
                    ? RandomizationOptions.SubsectionsForType[questionLayout].Invoke(question)
                    : string.Empty;

                var groupIndex = randomizationGroups.IndexOf(group => group.Type == questionLayout && group.Subsection == questionSubsection);
                if (groupIndex >= 0)
                {
                    randomizationGroups[groupIndex].Questions.Add(question);
                }
                else
                {
                    randomizationGroups.Add(new TestRandomizationGroup { Type = questionLayout, Subsection = questionSubsection, Questions = new List<TestQuestion> { question } });
                }
            }

            for (var groupIndex = 0; groupIndex < randomizationGroups.Count; groupIndex++)
            {
                if (RandomizationOptions.UnshufflableTypes.Contains(randomizationGroups[groupIndex].Type))
                    continue;
                randomizationGroups[groupIndex].Questions.Shuffle(randomFactory);
            }

            var result = new List<TestQuestion>();
            for (var groupIndex = 0; groupIndex < randomizationGroups.Count; groupIndex++)
            {
                result.AddRange(randomizationGroups[groupIndex].Questions);
            }
            return result;
        }
    }
}
