/*
 * Loads the data files copied under ClientData with the loaders the client uses, then checks the
 * parsed objects and the script text that ConfigScriptGenerator produces from them. Each script
 * test builds a fresh configuration, fills its collections from the files, puts functions on a
 * group and generates the script. It then searches the script for exact fragments, so any change
 * to the generator's tabs, trailing comments or newlines fails these assertions even when the
 * values are unchanged.
 */
using System;
using System.IO;
using System.Linq;
using Format.Tokenizers;
using Xunit;
using ZalnoTo;
using ZalnoTo.DomainModel;
using ZalnoTo.Formats;
using BuCoConfig = ZalnoTo.DomainModel.BuCo;

namespace BuCo.Tests.Client
{
    /// <summary>
    /// The data files the client ships and MainPresenter.LoadDefaultMetadata reads into a new configuration, each
    /// read by the loader the client calls.
    /// </summary>
    public class DefaultDataTests
    {
        /// <summary>
        /// Resolved against the app domain's base directory rather than the working directory, so
        /// the files must be copied into ClientData beside the built test assembly.
        /// </summary>
        private static string Shipped(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientData", path);
        }

        [Fact]
        public void DefaultPeriodsLoadAsDailyAndWeeklyPeriods()
        {
            var periods = TimePeriodCollection.Load(Shipped("TimePeriods/DefaultPeriods.xml")).TimePeriods;

            // Assert.Equal on sequences compares element by element, so the file must list the
            // periods in exactly this order; the index lookups below rely on that order too.
            Assert.Equal(new[] { "Everyday", "Working days", "Weekend" }, periods.Select(p => p.ID));
            Assert.Equal(TimePeriodType.Daily, periods[0].Type);
            Assert.Equal(TimePeriodType.Weekly, periods[2].Type);
            // A weekly period keeps its days as one semicolon-separated string of day names.
            Assert.Equal("Saturday;Sunday", periods[2].Weekdays);
        }

        [Fact]
        public void FunctionLibraryOnAZoneWritesEachFunctionsCommandThePeriodAndTheSuntrack()
        {
            var buco = new BuCoConfig(null);
            foreach (var period in TimePeriodCollection.Load(Shipped("TimePeriods/DefaultPeriods.xml")).TimePeriods)
                buco.TimePeriods.Add(period);
            foreach (var position in GenericPositionCollection.Load(Shipped("Positions/DefaultPositions.xml")).Positions)
                buco.Positions.Add(position);
            foreach (var suntrack in SuntrackPositionCollection.Load(Shipped("Positions/DefaultSuntrack.xml")).SuntrackPositions)
                buco.SuntrackPositions.Add(suntrack);
            foreach (Function function in FunctionLibrary.Load(Shipped("Functions/Default.xml")).Functions)
                buco.FunctionsLibrary.Add(function);
            // Every library function goes onto this one zone, so the script holds one
            // execute_function_group call per function, each naming the group by its quoted name.
            var zone = buco.CreateGroup("North", GroupType.Security, buco.BuildingGroup);
            foreach (Function function in buco.FunctionsLibrary)
                zone.AddFunction(function.Clone());

            string script = new ConfigScriptGenerator().GenerateScript(buco, 8);

            // Default: suntrack in its period ("Working days", 08:00-18:00), position "Up" at other times.
            Assert.Contains("tp_working_days_0800_1800 = {\n\t0800,1800,\t// Start/End time\n\t1,5,\t// Start/End weekday\n", script);
            Assert.Contains("snt_default_suntrack = {\n\t100,\t// MaximumPosition\n\t90,\t// MaximumAngle\n", script);
            // Identifiers come from names: the period "Working days" from 08:00 to 18:00 appears
            // as tp_working_days_0800_1800, lower case with underscores and the times as HHMM.
            Assert.Contains("c = execute_function_group(func_default, \"North\", cmd_default_suntrack, tp_working_days_0800_1800, 1, snt_default_suntrack);\n", script);
            Assert.Contains("cmd_default_position = {\n\t0,\t// On delay\n\t0,\t// Off delay\n\t0,\t// Position\n", script);
            Assert.Contains("c = execute_function_group(func_default, \"North\", cmd_default_position, tp_default, 2);\n", script);
            // The security functions: their motors to the secure position (-2).
            foreach (var name in new[] { "fire", "keybuildinglock", "majorerror" })
            {
                // In string.Format the doubled braces produce the literal brace that opens the
                // block, and {0} inserts the function name, giving for example cmd_fire_secure.
                Assert.Contains(string.Format("cmd_{0}_secure = {{\n\t0,\t// On delay\n\t0,\t// Off delay\n\t-2,\t// Position\n\t-2,\t// Angle\n", name), script);
                // The expected text stops after tp_default, so the arguments that follow it are
                // not checked.
                Assert.Contains(string.Format("c = execute_function_group(func_{0}_input, \"North\", cmd_{0}_secure, tp_default, ", name), script);
            }
        }

        [Fact]
        public void ATwilightPeriodTimesOnlyTheTimerThatReadsIt()
        {
            var buco = new BuCoConfig(null);
            foreach (var period in TimePeriodCollection.Load(Shipped("TimePeriods/DefaultPeriods.xml")).TimePeriods)
                buco.TimePeriods.Add(period);
            var function = FunctionLibrary.Load(Shipped("Functions/Default.xml")).Functions.Cast<Function>().First(f => f.Name == "Default");
            // The Period value is a single semicolon-separated string that begins with the period
            // name and the start and end times, written without zero padding as 8:0 and 18:0.
            function.GetParameter("Period").Value = "Working days;8:0;18:0;2;1;15:m;15:m";
            buco.FunctionsLibrary.Add(function);
            buco.CreateGroup("North", GroupType.Security, buco.BuildingGroup).AddFunction(function.Clone());

            string script = new ConfigScriptGenerator().GenerateScript(buco, 8);

            // The asserted line shows the generator turning the final 15:m fields into a variable
            // computed with get_dawn(-15).
            Assert.Contains("dawnplus15 = get_dawn(-15);\n", script);
            // No variable whose name ends in 0000 is assigned from get_dawn, so only the name that
            // carries the offset gets a dawn value.
            Assert.DoesNotContain("0000 = get_dawn", script);
        }

        [Fact]
        public void RemoteScriptsGiveAScriptForRemotesAndSmartSwitches()
        {
            var buco = new BuCoConfig(null);
            var format = new ScriptMetadataFormat();
            // XmlTokenizer splits the file's text at the Scripts element into pairs, and each
            // pair's Value is parsed into a new Script bound to the configuration and added in
            // file order.
            foreach (var pair in new XmlTokenizer("Scripts").Tokenize(File.ReadAllText(Shipped("Data/RemoteScripts.xml"))))
                buco.Scripts.Add(format.Parse(pair.Value, new Script(buco)));

            // The file must hold exactly two scripts, in this order, and each must come with
            // non-empty text.
            Assert.Equal(new[] { ScriptType.Remote, ScriptType.SmartSwitch }, buco.Scripts.Select(s => s.ScriptType).ToArray());
            Assert.All(buco.Scripts, s => Assert.False(string.IsNullOrEmpty(s.Text)));
        }
    }
}
