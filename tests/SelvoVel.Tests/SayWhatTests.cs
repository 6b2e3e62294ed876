using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SelvoVel.Sprites;
using ValneRex.Manager;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class SayWhatTests
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;

        private readonly ActivityHost _host;

        public SayWhatTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// In the second phrase set, one press of the check mark on the right phrase goes to
        /// Correct once, as in the first set (each set's round added another press handler to the
        /// check mark, and each of them went to Correct again).
        /// </summary>
        [Fact]
        public void ACheckMarkPressInTheSecondSetGoesToCorrectOnce()
        {
            using (var activity = _host.Start("SayWhat"))
            {
                var stateManager = activity.StateManager;
                _host.RunUntil(() => stateManager.State == 2 && stateManager.Interaction > 3);
                PressRightPhraseAndCheckMark(activity);
                _host.RunUntil(() => stateManager.State == 5);
                _host.RunUntil(() => stateManager.State == 2 && stateManager.Interaction > 3);
                Assert.True(stateManager.State == 2 && stateManager.Interaction > 3, "The second set was not reached");

                var output = Console.Out;
                var log = new StringWriter();
                Console.SetOut(log);
                try
                {
                    PressRightPhraseAndCheckMark(activity);
                }
                finally
                {
                    Console.SetOut(output);
                }

                Assert.Single(log.ToString().Split('\n'), line => line.Contains("(Correct)"));
            }
        }

        private static void PressRightPhraseAndCheckMark(Activity activity)
        {
            var type = typeof(SayWhat.SayWhat);
            var rightPhrase = (Sprite)((List<IButtonSprite>)type.GetField("_phraseButtons", Flags).GetValue(activity))[0];
            var checkMark = (Sprite)type.GetField("_checkMark", Flags).GetValue(activity);
            rightPhrase.FirePressed(rightPhrase, new PressEventArgs());
            checkMark.FirePressed(checkMark, new PressEventArgs());
        }
    }
}
