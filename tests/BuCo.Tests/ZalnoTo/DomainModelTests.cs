/*
 * Exercises the building configuration's domain model through xUnit facts and one theory, most of
 * them on a fresh BuCo built with a null argument. The Model helpers put facades under the
 * building group and actuators in the address book. The tests then check zone creation and
 * completion, parent rules for groups, removal cascades for actuators, IPIOs, remotes and zones,
 * facade merging, function limits and execute numbering, parameter parsing and group status. Most
 * tests build their state through the helpers first, because the zone and merge calls read the
 * facade membership that AddActuatorsToGroup sets up.
 */
using System;
using System.Linq;
using Xunit;
using ZalnoTo.DomainModel;
using BuCoConfig = ZalnoTo.DomainModel.BuCo;

namespace BuCo.Tests.ZalnoTo
{
    /// <summary>
    /// Helpers that build a configuration the way the client does: facades hang below the building,
    /// actuators join the address book and then a facade.
    /// </summary>
    internal static class Model
    {
        /// <summary>
        /// Builds a facade whose ID comes from GenerateGroupID on the name and whose layout is the
        /// given per-floor counts. The merge tests read it as one entry per floor, so
        /// AddFacade(buco, "Left", 2, 2) is two floors of two openings each. The parent is set
        /// before the facade is added to Groups.
        /// </summary>
        public static Facade AddFacade(BuCoConfig buco, string name, params int[] layout)
        {
            var facade = new Facade(buco) { Name = name, ID = buco.GenerateGroupID(name) };
            facade.FacadeLayout = layout;
            facade.Parent = buco.BuildingGroup;
            buco.Groups.Add(facade);
            return facade;
        }

        /// <summary>
        /// Creates an actuator that uses id for both constructor strings, places it at row and col,
        /// and puts it in the address book first. Only then, and only when a facade is given, does
        /// AddActuatorsToGroup join it, so a null facade leaves it in no facade.
        /// </summary>
        public static Actuator AddActuator(BuCoConfig buco, Facade facade, string id, int row, int col)
        {
            var act = new Actuator(buco, id, id) { FacadeRow = row, FacadeColumn = col };
            buco.Actuators.Add(act);
            if (facade != null)
                buco.AddActuatorsToGroup(new[] { act }, facade);
            return act;
        }
    }

    public class DomainModelTests
    {
        [Fact]
        public void FacadeActuatorsGetOneSecurityAndOneComfortZoneLinkedOnBothSides()
        {
            var buco = new BuCoConfig(null);
            var facade = Model.AddFacade(buco, "North", 2);
            var a1 = Model.AddActuator(buco, facade, "A1", 0, 0);
            var a2 = Model.AddActuator(buco, facade, "A2", 0, 1);

            // With no zones present, the call is expected to create exactly one security zone and
            // one comfort zone for both actuators. It must link each side: facade to zones, zone
            // to facade, comfort to security, and each actuator to both zones.
            facade.EnsureAllActuatorsAreInSecurityComfortGroups();

            var sec = Assert.IsType<SecurityGroup>(Assert.Single(buco.SecurityGroups));
            var com = Assert.IsType<ComfortGroup>(Assert.Single(buco.ComfortGroups));
            Assert.Same(sec, Assert.Single(facade.SecurityZones));
            Assert.Same(com, Assert.Single(facade.ComfortZones));
            Assert.Same(facade, sec.Parent);
            Assert.Same(sec, com.SecurityZone);
            Assert.Equal(new[] { "A1", "A2" }, com.Actuators.Select(a => a.ID));
            foreach (var a in new[] { a1, a2 })
            {
                Assert.Same(sec, a.SecurityZone);
                Assert.Same(com, a.ComfortZone);
                Assert.Same(facade, a.Facade);
                Assert.False(a.IsUnassigned);
            }
        }

        [Fact]
        public void ActuatorJoiningAZoneLeavesItsOtherZoneOfThatType()
        {
            var buco = new BuCoConfig(null);
            var facade = Model.AddFacade(buco, "North", 2);
            var act = Model.AddActuator(buco, facade, "A1", 0, 0);
            var first = facade.CreateSecurityZone(new[] { act }, "Sec");
            // The second zone gets the same name, and the test expects its ID to be made unique as
            // Sec_1.
            var second = facade.CreateSecurityZone(new Actuator[0], "Sec");

            // Moving the actuator into the second security zone must drop it from the first, since
            // an actuator holds one zone of each type.
            buco.AddActuatorsToGroup(new[] { act }, second);

            Assert.Equal("Sec_1", second.ID);
            Assert.Empty(first.Actuators);
            Assert.Same(second, act.SecurityZone);
            Assert.DoesNotContain(first, act.Groups);
            // Adding again changes nothing: membership is by ID.
            second.AddActuator(act);
            Assert.Single(second.Actuators);
            Assert.Single(act.Groups, g => g == second);
        }

        [Theory]
        [InlineData(GroupType.Security, "none")]
        [InlineData(GroupType.Security, "comfort")]
        [InlineData(GroupType.Comfort, "facade")]
        [InlineData(GroupType.Local, "building")]
        [InlineData(GroupType.Hidden, "building")]
        [InlineData(GroupType.Facade, "building")]
        public void CreateGroupRefusesAParentTheTypeCannotHave(GroupType type, string parent)
        {
            var buco = new BuCoConfig(null);
            var facade = Model.AddFacade(buco, "North", 1);
            var sec = buco.CreateGroup("Sec", GroupType.Security, facade);
            var com = buco.CreateGroup("Com", GroupType.Comfort, sec);
            // Maps the string case to a parent: none is null, comfort is the comfort zone under
            // the security zone, facade is the facade, and anything else is the building group.
            // The rows therefore expect refusals for a security zone with no parent or a comfort
            // parent, a comfort zone under a facade, and local, hidden or facade groups under the
            // building group.
            Group p = parent == "none" ? null : parent == "comfort" ? com : parent == "facade" ? (Group)facade : buco.BuildingGroup;
            // Counting the groups before the call lets the test prove that a refused CreateGroup
            // adds nothing.
            int groups = buco.Groups.Count;

            Assert.Throws<ArgumentException>(() => buco.CreateGroup("New", type, p));
            Assert.Equal(groups, buco.Groups.Count);
        }

        [Fact]
        public void ComfortZoneNeedsASecurityZoneOfItsOwnFacade()
        {
            var buco = new BuCoConfig(null);
            var north = Model.AddFacade(buco, "North", 1);
            var south = Model.AddFacade(buco, "South", 1);
            var act = Model.AddActuator(buco, north, "A1", 0, 0);
            var southSec = south.CreateSecurityZone(new Actuator[0], "South Sec");

            // A security zone from the south facade must be rejected as the parent of a north
            // comfort zone.
            Assert.Throws<ArgumentException>(() => north.CreateComfortZone(southSec, new[] { act }, "Com"));

            var northSec = north.CreateSecurityZone(new[] { act }, "North Sec");
            var com = north.CreateComfortZone(northSec, new[] { act }, "Com");
            Assert.Same(north, com.Facade);
            Assert.Contains(com, northSec.ChildGroups);
        }

        [Fact]
        public void RemovedActuatorLeavesTheAddressBookAndEveryGroup()
        {
            var buco = new BuCoConfig(null);
            var facade = Model.AddFacade(buco, "North", 2);
            var act = Model.AddActuator(buco, facade, "A1", 0, 0);
            facade.EnsureAllActuatorsAreInSecurityComfortGroups();
            // The list is copied before removal so the groups can still be checked after
            // act.Groups is cleared.
            var groups = act.Groups.ToList();
            Assert.Equal(4, groups.Count); // building, facade, security, comfort

            buco.RemoveActuator(act);

            Assert.Null(buco.Actuators.TryGet("A1"));
            Assert.All(groups, g => Assert.DoesNotContain(act, g.Actuators));
            Assert.All(groups, g => Assert.DoesNotContain(g, act.Groups));
            Assert.Empty(act.Groups);
            // Generate's output must no longer carry the actuator's entry; the trailing comma
            // keeps the match to this exact ID.
            Assert.DoesNotContain("actuator_id=A1,", buco.Generate());
            // The removed actuator is kept in RemovedActuators rather than dropped entirely.
            Assert.Contains(act, buco.RemovedActuators);
        }

        [Fact]
        public void RemovedActuatorLeavesItsHardwareOnBothSides()
        {
            var buco = new BuCoConfig(null);
            var act = Model.AddActuator(buco, null, "A1", 0, 0);
            var hw = new Hardware(buco) { ID = "H1", Type = HardwareType.SDN };
            buco.Hardware.Add(hw);
            // The link is made by ID strings, and the single entry in hw.Actuators shows that it
            // resolves to both objects.
            buco.ActuatorHardware.Add(new ActuatorHardware(buco, "A1", "H1"));
            Assert.Single(hw.Actuators);

            buco.RemoveActuator(act);

            Assert.Empty(hw.Actuators);
            Assert.Empty(act.AvailableHardware);
            Assert.Empty(buco.ActuatorHardware);
        }

        [Fact]
        public void RemovedIPIOTakesOnlyTheSensorsOfItsOwnSensorBoxesAlong()
        {
            var buco = new BuCoConfig(null);
            foreach (var id in new[] { "I1", "I2" })
            {
                buco.IPIOs.Add(new IPIO(buco) { ID = id, Name = id });
                // Each IPIO gets its own sensor box, tied to it by IPIO_ID, and a sensor tied to
                // that box by HardwareID. Removing I1 must follow this chain and leave I2's box
                // and sensor in place.
                buco.Hardware.Add(new Hardware(buco) { ID = "OSB_" + id, Type = HardwareType.OSB1, IPIO_ID = id });
                buco.Sensors.Add(new Sensor(buco) { ID = "S_" + id, HardwareID = "OSB_" + id });
            }

            buco.RemoveIPIO(buco.IPIOs.Single(i => i.ID == "I1"));

            Assert.Equal(new[] { "S_I2" }, buco.Sensors.Select(s => s.ID));
            Assert.Equal(new[] { "OSB_I2" }, buco.Hardware.Select(h => h.ID));
            Assert.DoesNotContain(buco.IPIOs, i => i.ID == "I1");
        }

        [Fact]
        public void ConfigurationTellsWebRemotesFromPhysicalOnes()
        {
            var buco = new BuCoConfig(null);
            var config = new Configuration(buco, null);
            buco.Remotes.Add(new Remote(buco) { ID = "R1" });

            // R1 is not emulated, so there are remotes but no web remotes until the emulated W1 is
            // added. The configuration reads the live list on each call.
            Assert.True(config.HasRemotes);
            Assert.False(config.HasWebRemotes);
            buco.Remotes.Add(new Remote(buco) { ID = "W1", Emulated = true });
            Assert.True(config.HasWebRemotes);
        }

        [Fact]
        public void ASensorAndItsCopyInAnotherBuCoAreOneSensorInSetOperations()
        {
            var buco = new BuCoConfig(null);
            var sensor = new Sensor(buco) { ID = "S1", Name = "Wind" };
            buco.Sensors.Add(sensor);
            // The copy belongs to another BuCo yet must compare equal, so Except removes the
            // original.
            var copy = sensor.Copy(new BuCoConfig(null));

            Assert.Equal(sensor, copy);
            Assert.Empty(buco.Sensors.Except(new[] { copy }));
        }

        [Fact]
        public void RemovedZoneLeavesTheFacadeAndTheBuCoLists()
        {
            var buco = new BuCoConfig(null);
            var facade = Model.AddFacade(buco, "North", 2);
            Model.AddActuator(buco, facade, "A1", 0, 0);
            facade.EnsureAllActuatorsAreInSecurityComfortGroups();
            var sec = buco.SecurityGroups.Single();

            // Removing through the Groups list alone must also unlink the zone from the facade and
            // from the security list, while the comfort zone stays in ComfortGroups.
            buco.Groups.Remove(sec);

            Assert.Empty(buco.SecurityGroups);
            Assert.Empty(facade.SecurityZones);
            Assert.DoesNotContain(sec, facade.ChildGroups);
            Assert.Single(buco.ComfortGroups);
        }

        [Fact]
        public void MergeBottomStacksTheFloorsAndTakesOverActuatorsAndZones()
        {
            var buco = new BuCoConfig(null);
            var upper = Model.AddFacade(buco, "Upper", 2);
            var lower = Model.AddFacade(buco, "Lower", 3);
            var a = Model.AddActuator(buco, upper, "A1", 0, 1);
            var b = Model.AddActuator(buco, lower, "B1", 0, 2);
            lower.EnsureAllActuatorsAreInSecurityComfortGroups();
            var sec = lower.SecurityZones.Single();
            var com = lower.ComfortZones.Single();

            // Upper has one floor of 2 and lower one floor of 3, so merging at the bottom stacks
            // lower under upper and gives the layout [2, 3]. A1 keeps row 0, column 1, while B1
            // moves from row 0 to row 1 and keeps column 2. The lower facade's zones and actuators
            // move to upper, and lower leaves Groups, so upper is the only facade. Two floors are
            // expected to give a height of 600.
            Assert.True(upper.Merge(lower, MergeAlignment.Bottom));

            Assert.Equal(new[] { 2, 3 }, upper.FacadeLayout);
            Assert.Equal(2, upper.Floors.Count);
            Assert.Equal(new[] { 0, 1 }, new[] { a.FacadeRow, a.FacadeColumn });
            Assert.Equal(new[] { 1, 2 }, new[] { b.FacadeRow, b.FacadeColumn });
            Assert.Same(upper, b.Facade);
            Assert.Equal(new[] { "A1", "B1" }, upper.Actuators.Select(x => x.ID));
            Assert.Same(upper, sec.Facade);
            Assert.Same(upper, sec.Parent);
            Assert.Same(upper, com.Facade);
            Assert.Equal(new[] { upper }, buco.Facades);
            Assert.DoesNotContain(lower, buco.Groups);
            Assert.Equal(600, upper.Height);
        }

        [Fact]
        public void MergeRightTopAddsTheOpeningsOfEachRowAndShiftsColumns()
        {
            var buco = new BuCoConfig(null);
            var left = Model.AddFacade(buco, "Left", 2, 2);
            var right = Model.AddFacade(buco, "Right", 3);
            var r = Model.AddActuator(buco, right, "R1", 0, 1);

            // Right's single floor of 3 is added to left's top row, so [2, 2] becomes [5, 2]. R1's
            // column 1 shifts by left's 2 openings in that row to 3, where GetActuator finds it.
            // The width is expected to be 600.
            left.Merge(right, MergeAlignment.RightTop);

            Assert.Equal(new[] { 5, 2 }, left.FacadeLayout);
            Assert.Equal(3, r.FacadeColumn);
            Assert.Same(r, left.GetActuator(0, 3));
            Assert.Equal(600, left.Width);
        }

        [Fact]
        public void ActuatorIsUnassignedUntilItIsUsedByAFacade()
        {
            var buco = new BuCoConfig(null);
            var act = Model.AddActuator(buco, null, "A1", 0, 0);

            // Setting the flag places the actuator in the unassigned group.
            act.IsUnassigned = true;
            Assert.Contains(act, buco.UnassingedGroup.Actuators);
            // The unassigned group itself does not count as an assignment.
            Assert.True(act.IsUnassigned);

            var facade = Model.AddFacade(buco, "North", 1);
            buco.AddActuatorsToGroup(new[] { act }, facade);

            // Joining a facade clears the flag and takes the actuator out of the unassigned group.
            // It also puts the actuator in the building group.
            Assert.False(act.IsUnassigned);
            Assert.DoesNotContain(act, buco.UnassingedGroup.Actuators);
            Assert.Contains(act, buco.BuildingGroup.Actuators);
        }

        [Fact]
        public void RemovedRemoteTakesItsUserLinksAlongAndItsIDIsFreeAgain()
        {
            var buco = new BuCoConfig(null);
            // GenerateRemoteID turns the space in the name into an underscore and appends _1 when
            // that ID is taken, so the same name twice gives Hall_remote and then Hall_remote_1.
            var remote = new Remote(buco) { ID = buco.GenerateRemoteID("Hall remote"), Name = "Hall remote" };
            buco.Remotes.Add(remote);
            var other = new Remote(buco) { ID = buco.GenerateRemoteID("Hall remote"), Name = "Hall" };
            buco.Remotes.Add(other);
            buco.UserRemotes.Add(new UserRemote { UserID = "u1", RemoteID = remote.ID });
            buco.UserRemotes.Add(new UserRemote { UserID = "u1", RemoteID = other.ID });

            Assert.Equal(new[] { "Hall_remote", "Hall_remote_1" }, buco.Remotes.Select(x => x.ID));
            Assert.True(buco.NodeIDExists("Hall_remote"));

            // Removing the remote must also drop the UserRemote entry that points at it and
            // release its ID, so generating again yields Hall_remote.
            buco.Remotes.Remove(remote);

            Assert.Equal(new[] { "Hall_remote_1" }, buco.UserRemotes.Select(u => u.RemoteID));
            Assert.False(buco.NodeIDExists("Hall_remote"));
            Assert.Equal("Hall_remote", buco.GenerateRemoteID("Hall remote"));
        }

        [Fact]
        public void GroupRefusesASecondCopyOfAFunctionWithTheResourceMessage()
        {
            var buco = new BuCoConfig(null);
            var group = buco.BuildingGroup;
            group.AddFunction(new Function { Name = "Sun", ID = "Sun" });

            // A function without MultipleAllowed may appear only once, and a second copy throws
            // with this message.
            var single = Assert.Throws<Exception>(() => group.AddFunction(new Function { Name = "Sun", ID = "Sun" }));
            Assert.Equal("Only 1 function allowed.", single.Message);

            // Wind allows two copies, and each copy gets its own alias, 1 and 2, while a third
            // copy throws. buco.Functions then holds three entries: one Sun and two Wind.
            var wind = new Function { Name = "Wind", ID = "Wind", MultipleAllowed = true, MaxAllowed = 2 };
            group.AddFunction(wind);
            group.AddFunction(new Function { Name = "Wind", ID = "Wind", MultipleAllowed = true, MaxAllowed = 2 });
            Assert.Equal(2, group.Functions.Count(f => f.Name == "Wind"));
            Assert.Equal(new[] { "1", "2" }, group.Functions.Where(f => f.Name == "Wind").Select(f => f.Alias).OrderBy(s => s));

            var third = Assert.Throws<Exception>(() => group.AddFunction(new Function { Name = "Wind", ID = "Wind", MultipleAllowed = true, MaxAllowed = 2 }));
            Assert.Equal("Maximum of wind functions allowed.", third.Message);
            Assert.Equal(3, buco.Functions.Count);
        }

        [Fact]
        public void ExecutesOfABuCoGetDistinctLineNumbersOnce()
        {
            var buco = new BuCoConfig(null);
            var function = new Function { Name = "Sun", ID = "Sun" };
            // e0 already has InternalID 1, so the two unnumbered executes get 2 and 3 when the
            // function is added. The BuCo's NextFunctionExecuteID parameter then becomes 4.
            var numbered = new FunctionExecute { ID = "e0", InternalID = 1 };
            var first = new FunctionExecute { ID = "e1" };
            var second = new FunctionExecute { ID = "e2" };
            function.ExecuteList.Add(numbered);
            function.ExecuteList.Add(first);
            function.ExecuteList.Add(second);

            buco.BuildingGroup.AddFunction(function);

            Assert.Equal(2, first.InternalID);
            Assert.Equal(3, second.InternalID);
            Assert.Equal(2, first.InternalID);
            Assert.Equal("4", buco.GetParameter("NextFunctionExecuteID"));
            // Looking up execute number 3 must lead back to the function that owns it.
            Assert.Same(function, buco.GetFunction(null, null, 3, "", 0, CommandStateType.Auto));
        }

        [Fact]
        public void ZonesAreCompletedOnlyWhereAnActuatorLacksThem()
        {
            var buco = new BuCoConfig(null);
            var north = Model.AddFacade(buco, "North", 2);
            var a1 = Model.AddActuator(buco, north, "A1", 0, 0);
            var a2 = Model.AddActuator(buco, north, "A2", 0, 1);
            var sec = north.CreateSecurityZone(new[] { a1 }, "Sec");
            north.CreateComfortZone(sec, new[] { a1, a2 }, "Com");
            var south = Model.AddFacade(buco, "South", 1);
            var b1 = Model.AddActuator(buco, south, "B1", 0, 0);
            south.CreateSecurityZone(new[] { b1 }, "South Sec");

            // North has a security zone for A1 only and a comfort zone for both actuators, while
            // south has security for B1 but no comfort zone. Completing must give A2 a security
            // zone and B1 a comfort zone, and the last assert checks that no security zone is left
            // empty.
            north.EnsureAllActuatorsAreInSecurityComfortGroups();
            south.EnsureAllActuatorsAreInSecurityComfortGroups();

            Assert.NotNull(a2.SecurityZone);
            Assert.NotNull(b1.ComfortZone);
            Assert.All(buco.SecurityGroups, g => Assert.NotEmpty(g.Actuators));
        }

        [Fact]
        public void TwilightOffsetsTakeOneSignAndANonNumericTimeSpanIsInvalid()
        {
            var period = new FunctionParameter { Type = FunctionParameterType.TimePeriod, Value = "Eve;0:0;0:0;2;1;-30:m;15:m" };

            // The expected values show the last two fields of the period string, -30:m and 15:m,
            // read as signed offsets and rendered as DAWNminus30 and DAWNplus15.
            Assert.Equal("DAWNminus30", period.GetValue("Start"));
            Assert.Equal("DAWNplus15", period.GetValue("Stop"));

            var delay = new FunctionParameter { Type = FunctionParameterType.TimeSpan, Min = 0, Max = 600, Value = "abc;m" };

            // A value whose number part is not numeric must be invalid even inside the 0 to 600
            // range, while 2;m is valid.
            Assert.False(delay.HasValidValue);
            Assert.True(new FunctionParameter { Type = FunctionParameterType.TimeSpan, Min = 0, Max = 600, Value = "2;m" }.HasValidValue);
        }

        /// <summary>
        /// Test double whose RunningConfig is the BuCo it was given, so GroupStatus reads this
        /// test's configuration.
        /// </summary>
        private class ConfigController : global::ZalnoTo.MockedBuCoController
        {
            private readonly BuCoConfig buco;
            public ConfigController(BuCoConfig buco) { this.buco = buco; }
            public override BuCoConfig RunningConfig { get { return buco; } }
        }

        [Fact]
        public void GroupStatusTakesCommandStatesWhileAnActuatorHasNoStateYet()
        {
            var buco = new BuCoConfig(null);
            var facade = Model.AddFacade(buco, "North", 1);
            Model.AddActuator(buco, facade, "A1", 0, 0);
            var status = new GroupStatus(facade.ID, new ConfigController(buco));

            // An empty command-state array, with no actuator state set yet, must leave the group
            // neither locally controlled nor blocked.
            status.CommandStates = new CommandState[0];

            Assert.False(status.IsLocallyControlled);
            Assert.False(status.IsBlocked);
        }
    }
}
