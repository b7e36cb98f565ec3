/*
 * Simulates the find-motors wizard against ObjectStateFinder. Each round reports which openings
 * moved for the suggested actuators and asks for the next suggestion, until AllDetermined is true.
 * The test then checks that every opening maps to exactly its own actuator. A second test checks
 * that ResetState gives one opening all actuators back as candidates.
 */
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Xunit;

namespace BuCo.Tests.Utilities
{
    // The find-motors wizard: move the suggested actuators, tell the finder which openings moved,
    // repeat until every opening is determined.
    public class ObjectStateFinderTests
    {
        [Theory]
        [InlineData(StateDeterminationType.DominateObjects, "a1,a2,a3,a4")]
        [InlineData(StateDeterminationType.ContainedObjects, "a1,a2,a3,a4")]
        public void WizardRoundsFindTheActuatorOfEveryOpening(StateDeterminationType type, string actuatorOfOpening)
        {
            // Opening i is driven by the i-th actuator of the list.
            var truth = actuatorOfOpening.Split(',').Select((a, i) => new { Opening = "o" + (i + 1), Actuator = a }).ToList();
            var openings = truth.Select(t => t.Opening).ToList();
            var actuators = truth.Select(t => t.Actuator).OrderBy(a => a).ToList();
            var finder = new ObjectStateFinder<string, string>(openings, actuators, type);

            Assert.False(finder.AllDetermined());
            Assert.False(finder.IsDetermined("o1"));

            List<string> active = null;
            int rounds = 0;
            while (true)
            {
                // The first pass has no suggestion to report. Later passes submit the openings
                // driven by the actuators that were made active.
                if (active != null)
                    finder.SubmitResults(active, truth.Where(t => active.Contains(t.Actuator)).Select(t => t.Opening).ToList());
                if (finder.AllDetermined())
                    break;
                active = finder.SuggestActiveObjects();
                // The round count is bounded by the number of actuators, so a finder that never
                // settles fails instead of looping forever.
                Assert.True(++rounds <= actuators.Count, "no solution after " + rounds + " rounds");
            }

            var found = finder.GetObjectsForStates();
            foreach (var t in truth)
            {
                Assert.True(finder.IsDetermined(t.Opening));
                Assert.Equal(new[] { t.Actuator }, found[t.Opening]);
            }
        }

        [Fact]
        public void ResetStateGivesTheOpeningAllActuatorsAgain()
        {
            var finder = new ObjectStateFinder<string, string>(
                new List<string> { "o1", "o2" }, new List<string> { "a1", "a2" }, StateDeterminationType.DominateObjects);
            // With two openings and two actuators, one result settles both: o1 moved with a1, so
            // o2 must belong to a2.
            finder.SubmitResults(new List<string> { "a1" }, new List<string> { "o1" });
            Assert.Equal(new[] { "a1" }, finder.GetObjectsForStates()["o1"]);
            Assert.Equal(new[] { "a2" }, finder.GetObjectsForStates()["o2"]);

            // Only o1 loses what was learned, and o2 is not checked again.
            finder.ResetState("o1");

            Assert.Equal(new[] { "a1", "a2" }, finder.GetObjectsForStates()["o1"].OrderBy(a => a));
            Assert.False(finder.IsDetermined("o1"));
        }
    }
}
