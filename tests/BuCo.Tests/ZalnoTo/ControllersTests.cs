/*
 * Tests the controller layer on a small in-memory configuration. ConfigScriptGenerator turns a
 * facade, its groups and one comfort function into script text. LocalController keeps a
 * configuration in a file in place of a controller. BuCoListTokenizer frames each line with a
 * length field and a hash. SmallConfiguration builds the shared configuration, and its parameters
 * let tests switch the conditional execute and point the timer at a period that does not exist.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalnoTo;
using ZalnoTo.DomainModel;
using ZalnoTo.FormatHelpers;
using BuCoConfig = ZalnoTo.DomainModel.BuCo;

namespace BuCo.Tests.ZalnoTo
{
    public class ControllersTests
    {
        /// <summary>
        /// A facade with two actuators in one security and one comfort zone; the comfort zone holds
        /// the function "Sun": one matrix, two commands and two executes, the second of which runs
        /// only under a condition on the parameter "Mode".
        /// </summary>
        private static BuCoConfig SmallConfiguration(string condition = "Equals", string mode = "Off", string period = null)
        {
            // The configuration is built with no parent, then gets facade North with two
            // actuators.
            var buco = new BuCoConfig(null);
            var facade = Model.AddFacade(buco, "North", 2);
            Model.AddActuator(buco, facade, "A1", 0, 0);
            Model.AddActuator(buco, facade, "A2", 0, 1);
            // Later code reads the security and comfort groups with Single, so this step must
            // leave exactly one of each.
            facade.EnsureAllActuatorsAreInSecurityComfortGroups();

            var sun = new Function { Name = "Sun", ID = "Sun", Type = FunctionType.Comfort };
            sun.Parameters.Add(new FunctionParameter { ID = "Pos", Type = FunctionParameterType.Text, Value = "50" });
            sun.Parameters.Add(new FunctionParameter { ID = "Mode", Type = FunctionParameterType.Text, Value = mode });
            // Per is added only when a period is given. Without it, the generated calls use
            // tp_default.
            if (period != null)
                sun.Parameters.Add(new FunctionParameter { ID = "Per", Type = FunctionParameterType.Text, Value = period });
            sun.Matrices.Add(new FunctionMatrix { ID = "m1" });
            // Parameters the function lacks give the generator's defaults.
            sun.Commands.Add(new FunctionCommand { ID = "c1", OnDelay = "OnDelay", OffDelay = "OffDelay", Position = "Pos", Angle = "Angle" });
            sun.Commands.Add(new FunctionCommand { ID = "c2", OnDelay = "OnDelay", OffDelay = "OffDelay", Position = "Pos", Angle = "Angle" });
            sun.Timers.Add(new FunctionTimer { ID = "t1", Period = "Per", StartTime = "Start", StopTime = "Stop" });
            sun.ExecuteList.Add(new FunctionExecute { ID = "e1", Matrix = "m1", Command = "c1", Timer = "t1" });
            // e2 runs only when comparing parameter Mode with On by the given condition holds.
            sun.ExecuteList.Add(new FunctionExecute { ID = "e2", Matrix = "m1", Command = "c2", Timer = "t1",
                ConditionalParameter1 = "Mode", ConditionalParameter2 = "On", ConditionString = condition });
            buco.ComfortGroups.Single().AddFunction(sun);
            return buco;
        }

        [Fact]
        public void ScriptGeneratorWritesPeriodsFunctionsCommandsAndExecutesOfTheConfiguration()
        {
            var buco = SmallConfiguration();

            string script = new ConfigScriptGenerator().GenerateScript(buco, 8);

            Assert.StartsWith("//\n// BuCo ConfigScript\n", script);
            Assert.Contains("int tp_default[2][10];\n", script);
            // Matrix m1 has no entries, so its array holds only END_MARKER.
            Assert.Contains("int func_sun_m1[1][7];\nfunc_sun_m1 = {\n\tEND_MARKER,\n};\n", script);
            // The missing OnDelay and OffDelay parameters give 0, and Pos gives its value, 50.
            Assert.Contains("int cmd_sun_c1[11];\ncmd_sun_c1 = {\n\t0,\t// On delay\n\t0,\t// Off delay\n\t50,\t// Position\n", script);
            // The last argument is the execute's position in the list: 1 here and 2 for e2.
            Assert.Contains("c = execute_function_group(func_sun_m1, \"North_Comfort\", cmd_sun_c1, tp_default, 1);\n", script);
            // The conditional execute does not hold ("Off" is not "On"), so neither it nor its
            // command is written.
            Assert.DoesNotContain("cmd_sun_c2", script);
            // The sections must come in order: time periods before functions, and commands before
            // executes.
            Assert.True(script.IndexOf("// TIME PERIODS") < script.IndexOf("// FUNCTIONS"));
            Assert.True(script.IndexOf("// COMMANDS") < script.IndexOf("// EXECUTE"));
        }

        [Theory]
        [InlineData("Equals", "On", true)]
        [InlineData("Equals", "off", false)]
        [InlineData("NotEquals", "Off", true)]
        [InlineData("NotEquals", "on", false)]
        public void ScriptGeneratorWritesAConditionalExecuteOnlyWhenItsConditionHolds(string condition, string mode, bool written)
        {
            var buco = SmallConfiguration(condition, mode);

            string script = new ConfigScriptGenerator().GenerateScript(buco, 8);

            Assert.Equal(written, script.Contains("c = execute_function_group(func_sun_m1, \"North_Comfort\", cmd_sun_c2, tp_default, 2);\n"));
            Assert.Equal(written, script.Contains("int cmd_sun_c2[11];"));
        }

        [Fact]
        public void ScriptGeneratorFailsOnATimerPeriodTheConfigurationLacks()
        {
            // Per names a period that the configuration does not have.
            var buco = SmallConfiguration(period: "holiday");

            var e = Assert.Throws<ConfigScriptGenerator.ScriptGenerationException>(() => new ConfigScriptGenerator().GenerateScript(buco, 8));
            // The generator wraps the failed lookup, and its inner exception names the missing
            // period.
            Assert.Equal("Failed to generate scripts", e.Message);
            Assert.Equal("TimePeriod \"holiday\" not found!", e.InnerException.Message);
        }

        [Fact]
        public void ScriptGeneratorTimesATwilightTimerOfTheDefaultPeriodByDawnOrDusk()
        {
            var buco = SmallConfiguration();
            var sun = buco.ComfortGroups.Single().Functions.Single();
            // A TimePeriod parameter. The timer's Period, StartTime and StopTime refer to its
            // parts by dotted names.
            sun.Parameters.Add(new FunctionParameter { ID = "Period", Type = FunctionParameterType.TimePeriod, Value = ";0:0;23:59;2;1;15:m;15:m" });
            sun.Timers.Single().Period = "Period.Period";
            sun.Timers.Single().StartTime = "Period.Start";
            sun.Timers.Single().StopTime = "Period.Stop";

            string script = new ConfigScriptGenerator().GenerateScript(buco, 8);

            // The timer reads a period of its own whose times are the dawn variables, not tp_default.
            Assert.Contains("tp__dawnplus15_dawnplus15 = {\n\tdawnplus15,dawnplus15_1,\t// Start/End time\n", script);
            Assert.Contains("c = execute_function_group(func_sun_m1, \"North_Comfort\", cmd_sun_c1, tp__dawnplus15_dawnplus15, 1);\n", script);
        }

        [Fact]
        public void LocalControllerKeepsTheCommittedConfigurationInItsFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                var buco = SmallConfiguration();
                // The configuration is uploaded as temporary, and committing it makes it the
                // running configuration written to the file.
                var controller = new LocalController(file);
                Assert.True(controller.UploadConfig(buco, ConfigDatabase.Temporary, false));
                Assert.True(controller.UploadScript(new Script(buco) { ID = "ConfigScript", Name = "ConfigScript", ScriptType = ScriptType.Config, Text = "int c;\nc = 1;" }));
                Script script;
                Assert.True(controller.DownloadScript("ConfigScript", out script));
                Assert.True(controller.CommitConfig(ConfigDatabase.Temporary, false));

                // A second instance on the same file reads the committed configuration back.
                var loaded = new LocalController(file).RunningConfig;

                Assert.Equal(BuCoConfig.CurrentModelVersion, loaded.ModelVersion);
                Assert.Equal(new[] { "North" }, loaded.Facades.Select(f => f.ID));
                Assert.Equal(new[] { "A1", "A2" }, loaded.Actuators.Select(a => a.ID));
                var sec = Assert.IsType<SecurityGroup>(loaded.SecurityGroups.Single());
                // Loading rebuilds the references, so the security group points at the loaded
                // facade object itself.
                Assert.Same(loaded.Facades.Single(), sec.Facade);
                Assert.Equal(new[] { "A1", "A2" }, loaded.ComfortGroups.Single().Actuators.Select(a => a.ID));
                var sun = loaded.ComfortGroups.Single().Functions.Single();
                Assert.Equal(new[] { "e1", "e2" }, sun.ExecuteList.Select(e => e.ID));
                Assert.Equal("On", sun.ExecuteList[1].ConditionalParameter2);
                var loadedScript = loaded.Scripts.Single(s => s.Name == "ConfigScript");
                Assert.Equal("int c;\nc = 1;", loadedScript.Text);
                Assert.Equal(ScriptType.Config, loadedScript.ScriptType);

                var copy = new BuCoConfig(null);
                // DownloadConfig of the running configuration fills the ref argument.
                Assert.True(new LocalController(file).DownloadConfig(ref copy, ConfigDatabase.Running));
                Assert.Equal(new[] { "A1", "A2" }, copy.Actuators.Select(a => a.ID));

                // A script uploaded after the temporary config is cleared is still kept.
                Assert.True(controller.ClearConfig(ConfigDatabase.Temporary, false));
                Assert.True(controller.UploadScript(new Script(buco) { Name = "Later", Text = "int d;" }));
                Assert.True(controller.DownloadScript("Later", out script));
                Assert.Equal("int d;", script.Text);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LocalControllerRefusesWhatItCannotDoOffline()
        {
            string file = Path.GetTempFileName();
            try
            {
                var buco = SmallConfiguration();
                // Held through the interface, so the test checks the members the rest of the
                // program uses.
                IBuCoController controller = new LocalController(file);
                controller.UploadConfig(buco, ConfigDatabase.Temporary, false);
                Script script;

                Assert.True(controller.Local);
                Assert.False(controller.Connected);
                // No script was uploaded in this test, and a failed download sets out to null.
                Assert.False(controller.DownloadScript("ConfigScript", out script));
                Assert.Null(script);
                Assert.False(controller.SetParameter("BuildingName", "x"));
                Assert.False(controller.Block(buco.SecurityGroups.Single(), ClientBlockType.SecurityBlock));
                // Locking a group through an offline controller also fails.
                Assert.False(buco.SecurityGroups.Single().Lock(controller));
                Assert.False(controller.SetMaintenanceMode(true, BuCoMaintenanceExitAction.Reboot));
                // Nothing was committed, so the file is still empty.
                Assert.Equal(0, new System.IO.FileInfo(file).Length);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ListTokenizerReadsBackWhatItWrites()
        {
            var tokenizer = new BuCoListTokenizer();
            // The 300-character line needs a length of more than two hex digits.
            var lines = new[] { "a=1,b=2", new string('x', 300) };

            string text = tokenizer.UnTokenize(lines);

            // The 4-character length field holds the whole line length, 0x0134 for the long line.
            Assert.StartsWith("000F,a=1,b=2,", text);
            Assert.StartsWith("0134,", text.Split('\n')[1]);
            // Lines are joined by newlines, with none after the last.
            Assert.False(text.EndsWith("\n"));
            Assert.Equal(lines, tokenizer.Tokenize(text));
            // The stream overload returns the same lines.
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)))
                Assert.Equal(lines, tokenizer.Tokenize(stream).ToList());
        }

        [Theory]
        [InlineData("no length", "Invalid format, contains no length.")]
        [InlineData("hash", "Hash is not correct.")]
        [InlineData("length", "Length parameter is not correctly set.")]
        public void ListTokenizerRejectsALineThatIsNotItsOwn(string broken, string message)
        {
            var tokenizer = new BuCoListTokenizer();
            string line = tokenizer.UnTokenize(new[] { "a=1" });
            // Dropping the first character breaks the four-digit length field.
            if (broken == "no length")
                line = line.Substring(1);
            else if (broken == "hash")
                line = line.Substring(0, line.Length - 2) + (line.EndsWith("00") ? "01" : "00");
            else
            {
                // A correct hash over a wrong length.
                string head = "0020,a=1,";
                // head claims 0x20, which is 32 characters, but the line has 9 plus 2 hash
                // characters, 11 in all. The CRC8 is computed over head itself, so only the length
                // check can fail.
                line = head + global::Utilities.Hash.SensorboxCRC8(System.Text.Encoding.UTF8.GetBytes(head), 0).ToString("X2");
            }

            // ToList makes sure the whole result is read inside Throws.
            var e = Assert.Throws<ArgumentException>(() => tokenizer.Tokenize(line).ToList());
            Assert.Equal(message, e.Message);
        }
    }
}
