/*
 * Each test checks that a Format class reads a payload into its domain object and writes the same
 * payload back. Device payloads are comma-separated name=value pairs with backslash hex escapes,
 * such as \2C for a comma. Metadata, functions and the local file are XML, and are compared after
 * normalizing with Xml. The Configuration constant runs a whole configuration through
 * BuCo.ParseXML and GenerateXML. It then runs through the device form, Generate and Parse, with
 * BuCoMetadataFormat carrying the metadata across. The other tests each run one format, asserting
 * decoded fields (enums, scaled numbers, Unix-second times) before comparing the regenerated text
 * with the input.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Format;
using Xunit;
using ZalnoTo.DomainModel;
using ZalnoTo.Formats;
using BuCoConfig = ZalnoTo.DomainModel.BuCo;
using FileInfo = ZalnoTo.DomainModel.FileInfo;

namespace BuCo.Tests.ZalnoTo
{
    /// <summary>
    /// Each Format reads a payload as the BuCo (name=value, hex escaped) or the local file (XML)
    /// holds it into its domain object, and writes the same payload back.
    /// </summary>
    public class FormatsTests
    {
        /// <summary>
        /// Parsing and printing again evens out whitespace and quoting. Attribute order is kept, so
        /// a format that writes attributes in a different order still fails the comparison.
        /// </summary>
        private static string Xml(string xml)
        {
            return XElement.Parse(xml).ToString();
        }

        // A configuration as BuCo.SaveConfig writes it: a facade with a security and a comfort zone, an
        // actuator in all three, and a remote whose local group controls the comfort zone.
        private const string Configuration =
            "<BuCo><parameter>" +
            "<parameter parameter_id=\"BuildingName\" parameter_value=\"Office\" />" +
            "<parameter parameter_id=\"BUCO_MACADDRESS\" parameter_value=\"00:11:22:AA:BB:CC\" />" +
            "<parameter parameter_id=\"VIRTUAL_REMOTE_EXPIRE\" parameter_value=\"-1\" />" +
            "</parameter><ipio><ipio ipio_id=\"\" emulated=\"False\" /><ipio ipio_id=\"IO1\" emulated=\"True\" /></ipio><hardware>" +
            "<hardware hardware_id=\"HW1\" hardware_name=\"IO interface\" hwtype=\"0\" porttype=\"0\" dev_index=\"0\" ipio_id=\"IO1\" io_systemid=\"0\" io_masteraddr=\"0A0B\" io_key2w=\"1234\" io_max_disc_nodes=\"50\" io_max_paired_nodes=\"50\" io_busy1=\"0\" io_busy2=\"0\" io_busy3=\"0\" sensorbox_config=\"\" wind1_type=\"0\" wind2_type=\"0\" wind_dir_type=\"0\" sun_type=\"0\" sb_ver_major=\"0\" sb_ver_minor=\"0\" />" +
            "<hardware hardware_id=\"SB1\" hardware_name=\"Sensorbox 1\" hwtype=\"2\" porttype=\"0\" dev_index=\"0\" ipio_id=\"IO1\" io_systemid=\"0\" io_masteraddr=\"\" io_key2w=\"\" io_max_disc_nodes=\"50\" io_max_paired_nodes=\"50\" io_busy1=\"0\" io_busy2=\"0\" io_busy3=\"0\" sensorbox_config=\"00FF\" wind1_type=\"17\" wind2_type=\"0\" wind_dir_type=\"0\" sun_type=\"0\" sb_ver_major=\"1\" sb_ver_minor=\"2\" />" +
            "</hardware><group>" +
            "<group group_id=\"Unassigned\" group_name=\"Unassigned\" type=\"0\" group_address=\"1\" />" +
            "<group group_id=\"Building\" group_name=\"Building\" type=\"1\" group_address=\"2\" />" +
            "<group group_id=\"North\" group_name=\"North\" type=\"2\" group_address=\"3\" />" +
            "<group group_id=\"Zone\" group_name=\"Zone\" type=\"3\" group_address=\"4\" />" +
            "<group group_id=\"Comfort\" group_name=\"Comfort\" type=\"5\" group_address=\"5\" />" +
            "<group group_id=\"Door\" group_name=\"Door\" type=\"4\" group_address=\"6\" />" +
            "</group><user><user user_id=\"ann\" realname=\"Ann\" password=\"pw\" user_type=\"1\" /></user><actuator>" +
            "<actuator actuator_id=\"A1\" actuator_name=\"Kitchen\" hardware_id=\"HW1\" secure_position=\"0\" oActuatorInfo=\"\\01\\00\\00\\0A\\00\\00\\00\\00\\03\\00\\02\\00\\00\\00\\00\\00\\00\\00\\00\\00\" emulated=\"False\" motor_type=\"0\" product_type=\"2\" sdn_nodetype=\"0\" voltage=\"0\" torque=\"0\" speed_rpm_max=\"0\" speed_rpm_min=\"0\" speed_rpm_up=\"0\" speed_rpm_down=\"0\" speed_rpm_slow=\"0\" direction=\"False\" up_limit=\"0\" down_limit=\"0\" manufacturer_id=\"2\" cardinal_direction=\"180\" ip_positions=\"\" />" +
            "</actuator><remote><remote remote_id=\"R1\" remote_name=\"Door\" hardware_id=\"SB1\" script_id=\"\" group_id=\"Door\" remote_type=\"4\" emulated=\"False\" timeout=\"0\" /></remote>" +
            "<sensor><sensor sensor_id=\"S1\" sensor_name=\"Wind 1\" sensor_ndx=\"0\" sensor_type=\"3\" oActuatorInfo=\"\" hardware_id=\"SB1\" emulated=\"False\" use_sensor=\"True\" subtype=\"17\" /></sensor>" +
            "<user_remote><user_remote user_id=\"ann\" remote_id=\"R1\" disabled=\"0\" /></user_remote><act_group>" +
            "<act_group group_id=\"Building\" actuator_id=\"A1\" /><act_group group_id=\"North\" actuator_id=\"A1\" /><act_group group_id=\"Zone\" actuator_id=\"A1\" />" +
            "<act_group group_id=\"Comfort\" actuator_id=\"A1\" /><act_group group_id=\"Door\" actuator_id=\"A1\" />" +
            "</act_group><act_hardware><act_hardware hardware_id=\"HW1\" actuator_id=\"A1\" rssi1=\"0\" rssi2=\"0\" rssi3=\"0\" rssi_nr1=\"0\" rssi_nr2=\"0\" rssi_nr3=\"0\" /></act_hardware>" +
            "<Metadata><TimePeriods><timeperiod ID=\"Work\" Name=\"Work\" TypeString=\"Weekly\" YearlyTypeString=\"EveryDay\" DayOfWeekString=\"Sunday\" DayOfWeekNum=\"0\" Weekdays=\"Monday\" SpecificDate=\"0\" /></TimePeriods>" +
            "<Positions /><SuntrackPositions /><Functions /><GroupMetadata>" +
            "<group ID=\"Unassigned\" Direction=\"0\" ParentID=\"\" FacadeID=\"\" />" +
            "<group ID=\"Building\" Direction=\"0\" ParentID=\"\" FacadeID=\"\" />" +
            "<group ID=\"North\" Direction=\"8\" ParentID=\"Building\" FacadeID=\"\" FacadeLayoutString=\"1;\" FacadeLayoutNamesString=\"\" X=\"10\" Y=\"20\" Width=\"300\" Height=\"300\" />" +
            "<group ID=\"Zone\" Direction=\"0\" ParentID=\"North\" FacadeID=\"North\" />" +
            "<group ID=\"Comfort\" Direction=\"0\" ParentID=\"Zone\" FacadeID=\"North\" />" +
            "<group ID=\"Door\" Direction=\"0\" ParentID=\"\" FacadeID=\"\" ControlledGroupIDs=\"Comfort\" />" +
            "</GroupMetadata><ActuatorMetadata>" +
            "<actuator ID=\"A1\" FacadeRow=\"0\" FacadeColumn=\"0\" FacadeName=\"North\" LinkedOpenings=\"\" Floor=\"Floor 1\" X=\"0\" Y=\"0\" Angle=\"0\" OnFloorPlan=\"False\" EndProduct=\"0\" IsReleased=\"False\" IsInside=\"False\" FloorPlan=\"Floor 1\" />" +
            "</ActuatorMetadata><RemoteMetadata>" +
            "<remote ID=\"R1\" Floor=\"1st\" Purpose=\"\" Owner=\"\" Room=\"\" X=\"0\" Y=\"0\" OnFloorPlan=\"False\" SwitchID=\"\" FloorPlan=\"1st\" />" +
            "</RemoteMetadata><SensorMetadata><sensor ID=\"S1\" IsDetected=\"True\" /></SensorMetadata><FunctionsLibrary />" +
            "<HardwareMetadata><hardware ID=\"HW1\" Use=\"True\" /><hardware ID=\"SB1\" Use=\"True\" /></HardwareMetadata>" +
            "<License xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" BuCoID=\"AABBCC\"><Services /></License>" +
            "<ScriptMetadata /></Metadata></BuCo>";

        [Fact]
        public void GroupsAreReadIntoTheirTypesAndLinked()
        {
            var buco = new BuCoConfig(null);
            // ParseXML reads the whole file, then links groups, actuators, remotes and sensors by
            // their IDs.
            buco.ParseXML(Configuration);

            // The type attribute of each group decides the class it is read into, as these
            // assertions show.
            var facade = Assert.IsType<Facade>(buco.Groups["North"]);
            var zone = Assert.IsType<SecurityGroup>(buco.Groups["Zone"]);
            var comfort = Assert.IsType<ComfortGroup>(buco.Groups["Comfort"]);
            var local = Assert.IsType<LocalGroup>(buco.Groups["Door"]);
            Assert.Equal(6, buco.Groups.Count);
            Assert.Same(buco.BuildingGroup, facade.Parent);
            // The facade's Direction in GroupMetadata is read as GroupDirection.South.
            Assert.Equal(GroupDirection.South, facade.Direction);
            Assert.Same(facade, zone.Facade);
            // A comfort zone's parent comes from ParentID in GroupMetadata, here the security
            // zone.
            Assert.Same(zone, comfort.Parent);
            Assert.Equal(new Group[] { facade }, buco.Facades);
            Assert.Equal(new Group[] { zone }, buco.SecurityGroups);
            Assert.Equal(new Group[] { comfort }, buco.ComfortGroups);

            var actuator = buco.Actuators["A1"];
            Assert.Same(facade, actuator.Facade);
            Assert.Same(zone, actuator.SecurityZone);
            Assert.Same(comfort, actuator.ComfortZone);

            var remote = buco.Remotes.Single();
            Assert.Same(local, remote.LocalGroup);
            Assert.Same(remote, local.Remote);
            // ControlledGroupIDs links the local group of the door remote to the comfort zone it
            // controls.
            Assert.Equal(new Group[] { comfort }, local.ControlledGroups);
            Assert.Equal(new[] { actuator }, local.Actuators);
            // The sensor's hardware_id puts it into the Sensors list of the SB1 sensor box.
            Assert.Equal(new[] { buco.Sensors.Single() }, buco.Hardware.Single(h => h.ID == "SB1").Sensors);
            Assert.True(buco.Sensors.Single().IsOSBWind1);
        }

        [Fact]
        public void ConfigurationIsReadAndWrittenBackInTheFileAndTheBuCoForm()
        {
            var buco = new BuCoConfig(null);
            buco.ParseXML(Configuration);
            // Writing the parsed configuration reproduces the input, and a clone compares equal to
            // the original.
            Assert.Equal(Xml(Configuration), Xml(buco.GenerateXML()));
            Assert.True(buco.Equals(buco.Clone()));

            // The device form begins with the parameter section header line.
            string device = buco.Generate();
            Assert.StartsWith("!parameter\n", device);
            // The BuCo keeps the metadata apart from the configuration, as the controller downloads it.
            var fromDevice = new BuCoConfig(null);
            fromDevice.Parse(device);
            // The metadata is generated from the original configuration and parsed into the copy
            // read from the device form.
            new BuCoMetadataFormat().Parse(new BuCoMetadataFormat().Generate(buco), fromDevice);
            // The device form of the rebuilt copy matches the original exactly.
            Assert.Equal(device, fromDevice.Generate());
            Assert.Equal("Kitchen", fromDevice.Actuators["A1"].Name);

            // A line whose checksum does not match its content is refused.
            Assert.Throws<FormatParserException>(() => new BuCoConfig(null).Parse(device.Replace("group_name=Comfort", "group_name=Comfurt")));
        }

        [Fact]
        public void ActuatorStateCharacteristicsAndMetadataReadAndWriteBack()
        {
            var buco = new BuCoConfig(null);
            // \2C in the name is an escaped comma. ip_positions holds two escaped bytes.
            const string payload = "actuator_id=A1,actuator_name=Kitchen\\2C left,hardware_id=HW1,secure_position=100," +
                "oActuatorInfo=\\01\\00\\00\\0A\\00\\00\\00\\00\\03\\00\\02\\00\\00\\00\\00\\00\\00\\00\\00\\00,emulated=0,motor_type=3,product_type=2," +
                "sdn_nodetype=0,voltage=24,torque=50,speed_rpm_max=100,speed_rpm_min=10,speed_rpm_up=80,speed_rpm_down=70,speed_rpm_slow=20," +
                "direction=1,up_limit=0,down_limit=1200,manufacturer_id=2,cardinal_direction=180,ip_positions=\\0A\\32";
            var format = new ActuatorFormat(false);
            var actuator = format.Parse(payload, new Actuator(buco));

            // The escape is decoded on reading and written again on generating, which is why the
            // round trip returns the same payload.
            Assert.Equal("Kitchen, left", actuator.Name);
            Assert.Equal(10, actuator.Characteristics.ActuatorAddress);
            Assert.Equal(3, actuator.Characteristics.NodeType);
            // direction=1 reads as TurnDirection true, and cardinal_direction=180 reads as South.
            Assert.True(actuator.TurnDirection);
            Assert.Equal(GroupDirection.South, actuator.Direction);
            // \0A\32 becomes the bytes 10 and 50.
            Assert.Equal(new byte[] { 10, 50 }, actuator.IPPositions);
            Assert.Equal(payload, format.Generate(actuator));

            buco.Actuators.Add(actuator);
            const string state = "actuator_id=A1,remainingtime=30,targetposition=50,currentposition=20,targetangle=0,currentangle=-1,commandage=5,status=0,speed=12";
            var stateFormat = new ActuatorStateFormat();
            // A null target is accepted here, and the parsed state is returned.
            var actuatorState = stateFormat.Parse(state, null);
            Assert.Equal(TimeSpan.FromSeconds(30), actuatorState.TimeLeft);
            Assert.Equal(20, actuatorState.CurrentPosition);
            // remainingtime is read in seconds, and speed is divided by 100, so 12 becomes 0.12.
            Assert.Equal(0.12, actuatorState.Speed);

            string metadata = Xml("<actuator ID=\"A1\" FacadeRow=\"1\" FacadeColumn=\"2\" FacadeName=\"North\" LinkedOpenings=\"1,2;1,3;\" Floor=\"1st\" " +
                "X=\"10.5\" Y=\"20\" Angle=\"0\" Width=\"2\" Height=\"3\" OnFloorPlan=\"True\" EndProduct=\"2\" Room=\"Kitchen\" IsReleased=\"False\" IsInside=\"False\" FloorPlan=\"Plan 1\" />");
            var metadataFormat = new ActuatorMetadataFormat();
            // Given the configuration, the metadata parser returns the actuator A1 that is already
            // in it, and fills in its fields.
            Assert.Same(actuator, metadataFormat.Parse(metadata, null, buco));
            Assert.Equal(2, actuator.NumLinkedOpenings);
            Assert.Equal(10.5, actuator.X);
            Assert.Equal("Plan 1", actuator.FloorPlan);
            Assert.Equal(metadata, Xml(metadataFormat.Generate(actuator)));
        }

        [Fact]
        public void SensorValuesLogsAndLogStatusReadAndWriteBack()
        {
            var buco = new BuCoConfig(null);
            const string payload = "sensor_id=S1,sensor_name=Wind 1,sensor_ndx=2,sensor_type=3,oActuatorInfo=\\01\\A0,hardware_id=HW1,emulated=1,use_sensor=0,subtype=17";
            var format = new SensorFormat(false);
            // The escaped oActuatorInfo bytes are read as the plain hex text "01A0". Subtype 17 is
            // read as SyderaWindSpeedBig.
            var sensor = format.Parse(payload, new Sensor(buco));
            Assert.Equal(2, sensor.Index);
            Assert.Equal(SensorType.WindSpeed, sensor.Type);
            Assert.Equal("01A0", sensor.ActuatorInfo);
            Assert.False(sensor.Use);
            Assert.Equal(SensorBoxSensorSubType.SyderaWindSpeedBig, sensor.SensorBoxSubType);
            Assert.Equal(payload, format.Generate(sensor));

            buco.Sensors.Add(sensor);
            string metadata = Xml("<sensor ID=\"S1\" IsDetected=\"True\" />");
            var metadataFormat = new SensorMetadataFormat();
            // The parser returns the sensor with ID S1 already in the configuration, not the new
            // sensor passed to it.
            Assert.Same(sensor, metadataFormat.Parse(metadata, new Sensor(buco)));
            Assert.Equal(metadata, Xml(metadataFormat.Generate(sensor)));

            const string value = "sensor_id=S1,value=512,error=0";
            var valueFormat = new SensorValueFormat();
            var status = valueFormat.Parse(value, new SensorStatus("S1"));
            Assert.Equal(512, status.Value);
            Assert.False(status.HasError);
            Assert.Equal(value, valueFormat.Generate(status));

            // Entries start at Unix second 1000 (00:16:40) and step by 60. The data items, split
            // by ';', fall at 16:40, 17:40, 18:40 and 19:40, each holding average:min:max. The
            // 17:00 to 20:00 range keeps the last three. The empty item reads as a null average,
            // and 30:30:30 fills average, min and max.
            const string log = "from_time=1000,to_time=1180,step=60,data=10:5:20;;30:30:30;7:7:7";
            var logFormat = new SensorLogFormat();
            var sensorLog = logFormat.Parse(log, new SensorLog());
            var entries = sensorLog.GetRange(new DateTime(1970, 1, 1, 0, 17, 0), new DateTime(1970, 1, 1, 0, 20, 0)).ToList();
            Assert.Equal(new[] { 17, 18, 19 }, entries.Select(e => e.DateTime.Minute));
            Assert.Null(entries[0].Average);
            Assert.Equal(new int?[] { 30, 30, 30 }, new[] { entries[1].Average, entries[1].Min, entries[1].Max });
            Assert.Equal(log, logFormat.Generate(sensorLog));

            const string logStatus = "sensor_id=S1,first=86400,last=90000,exists=1,error=0";
            var logStatusFormat = new SensorLogStatusFormat();
            var sensorLogStatus = logStatusFormat.Parse(logStatus, new SensorLogStatus());
            Assert.True(sensorLogStatus.LogExists);
            // first=86400 is one day after the Unix epoch, so it reads as 1970-01-02.
            Assert.Equal(new DateTime(1970, 1, 2), sensorLogStatus.FirstValue);
            Assert.Equal(logStatus, logStatusFormat.Generate(sensorLogStatus));
        }

        [Fact]
        public void RemoteReadAndWriteBack()
        {
            var buco = new BuCoConfig(null);
            // group_id names the remote's local group. timeout is a number in seconds, read below
            // as 1800.
            const string payload = "remote_id=R1,remote_name=Door,hardware_id=HW1,script_id=remote_3btn,group_id=Door_local," +
                "oActuatorInfo=\\01\\00\\00\\0B\\00\\00\\00\\00\\04\\00\\02\\00\\00\\00\\00\\00\\00\\00\\00\\00,remote_type=4,emulated=0,timeout=1800";
            var format = new RemoteFormat(false);
            var remote = format.Parse(payload, new Remote(buco));
            Assert.Equal(RemoteType.ISBRemote, remote.RemoteType);
            Assert.Equal(11, remote.Characteristics.ActuatorAddress);
            Assert.Equal(1800, remote.Timeout);
            Assert.Equal(ScriptType.Remote, remote.ScriptType);
            Assert.Equal(payload, format.Generate(remote));
            // With the second constructor flag set, the round trip writes group_id empty and
            // leaves every other field as it was.
            Assert.Equal(payload.Replace("group_id=Door_local", "group_id="), new RemoteFormat(false, true).Generate(new RemoteFormat(false, true).Parse(payload, new Remote(buco))));

            buco.Remotes.Add(remote);
            string metadata = Xml("<remote ID=\"R1\" Floor=\"1st\" Purpose=\"Door\" Owner=\"Ann\" Room=\"Hall\" X=\"1.5\" Y=\"2\" Width=\"3\" OnFloorPlan=\"True\" SwitchID=\"S1\" FloorPlan=\"Plan 1\" />");
            var metadataFormat = new RemoteMetadataFormat();
            Assert.Same(remote, metadataFormat.Parse(metadata, new Remote(buco)));
            Assert.Equal(1.5, remote.X);
            // Height is absent from the metadata, so it stays null, while Width is read.
            Assert.Null(remote.Height);
            Assert.Equal(metadata, Xml(metadataFormat.Generate(remote)));

            const string button = "remote_id=R1,button_nr=2,button_cmd_press=1,button_cmd_hold=3,button_cmd_hold_long=33,button_cmd_release=0,button_val=50";
            var buttonFormat = new RemoteButtonFormat();
            var remoteButton = buttonFormat.Parse(button, new RemoteButton());
            // button_cmd_hold_long=33 is read as LockUp.
            Assert.Equal(RemoteButtonCommand.LockUp, remoteButton.HoldLongCommand);
            Assert.Equal(button, buttonFormat.Generate(remoteButton));

            const string remoteEvent = "remote_id=R1,hardware_id=HW1,remote_type=4,last_button_code=2,last_event=2,last_used=86400,last_prog_button=90000,position=-2,angle=-2";
            var eventFormat = new RemoteEventFormat();
            var readEvent = eventFormat.Parse(remoteEvent, new RemoteEvent());
            // last_button_code=2 is read as Stop, last_event=2 as Press, and last_used=86400 as
            // 1970-01-02.
            Assert.Equal(RemoteCommandButtonType.Stop, readEvent.LastButton);
            Assert.Equal(RemoteEventType.Press, readEvent.LastEvent);
            Assert.Equal(new DateTime(1970, 1, 2), readEvent.LastUsed);
            Assert.Equal(remoteEvent, eventFormat.Generate(readEvent));
        }

        [Fact]
        public void MetadataTimePeriodsAndPositionsReadAndWriteBack()
        {
            var buco = new BuCoConfig(null);
            string metadata = Xml("<Metadata><TimePeriods>" +
                "<timeperiod ID=\"Summer\" Name=\"Summer\" TypeString=\"Yearly\" YearlyTypeString=\"SpecificDay\" DayOfWeekString=\"Monday\" DayOfWeekNum=\"2\" Months=\"June;July\" SpecificDate=\"0\" />" +
                "<timeperiod ID=\"Work\" Name=\"Work days\" TypeString=\"Weekly\" YearlyTypeString=\"EveryDay\" DayOfWeekString=\"Sunday\" DayOfWeekNum=\"0\" Weekdays=\"Monday;Tuesday\" SpecificDate=\"0\" />" +
                "</TimePeriods><Positions><position ID=\"Half\" Name=\"Half\" Position=\"50\" Angle=\"-1\" /></Positions>" +
                "<SuntrackPositions><suntrackpositions ID=\"Office\" Name=\"Office\" MaximumPosition=\"90\" MaximumAngle=\"80\" MinimumPositionMove=\"5\" MinimumAngleMove=\"10\" UnsupportedPosition=\"100\" UnsupportedAngle=\"0\" /></SuntrackPositions>" +
                "</Metadata>");
            var format = new BuCoMetadataFormat();
            format.Parse(metadata, buco);

            var summer = buco.TimePeriods.First();
            Assert.Equal(TimePeriodType.Yearly, summer.Type);
            Assert.Equal(TimePeriodYearlyType.SpecificDay, summer.YearlyType);
            Assert.Equal(DayOfWeek.Monday, summer.DayOfWeek);
            Assert.Equal("Monday;Tuesday", buco.TimePeriods.Last().Weekdays);
            Assert.Equal(-1, buco.Positions.Single().Angle);
            Assert.Equal(80, buco.SuntrackPositions.Single().MaximumAngle);

            // Only the three lists are compared, because Generate writes the whole metadata
            // element, which holds more than the input.
            var generated = XElement.Parse(format.Generate(buco));
            foreach (string list in new[] { "TimePeriods", "Positions", "SuntrackPositions" })
                Assert.Equal(XElement.Parse(metadata).Element(list).ToString(), generated.Element(list).ToString());
        }

        /// <summary>
        /// None of these items has an ID attribute, so each parser takes Name as the ID.
        /// </summary>
        [Theory]
        [InlineData("<timeperiod Name=\"Night\" TypeString=\"Daily\" YearlyTypeString=\"EveryDay\" DayOfWeekString=\"Sunday\" DayOfWeekNum=\"0\" />")]
        [InlineData("<position Name=\"Night\" Position=\"100\" Angle=\"0\" />")]
        [InlineData("<suntrackpositions Name=\"Night\" MaximumPosition=\"1\" MaximumAngle=\"2\" MinimumPositionMove=\"3\" MinimumAngleMove=\"4\" UnsupportedPosition=\"5\" UnsupportedAngle=\"6\" />")]
        public void PeriodsAndPositionsWithoutIDTakeTheirNameAsID(string item)
        {
            string id;
            if (item.StartsWith("<timeperiod"))
                id = new TimePeriodFormat().Parse(item, new TimePeriod()).ID;
            else if (item.StartsWith("<position"))
                id = new GenericPositionFormat().Parse(item, new GenericPosition()).ID;
            else
                id = new SuntrackPositionFormat().Parse(item, new SuntrackPosition()).ID;
            Assert.Equal("Night", id);
        }

        [Fact]
        public void FunctionCommandsConditionsTimersExecuteAndParametersReadAndWriteBack()
        {
            // Parameters, conditions, commands, timers and executes refer to each other by ID. For
            // example, the condition names the SunSensors and Threshold parameters, and the
            // execute names the matrix, command and timer.
            string xml = Xml("<function Name=\"Sun\" Enabled=\"True\" Priority=\"200\" Type=\"0\" Alias=\"\" ID=\"Sun\" Parent=\"\" Ordinal=\"100\" " +
                "AlwaysAssigned=\"False\" MultipleAllowed=\"False\" MaxAllowed=\"1\" Replaces=\"\" CanDisable=\"False\" Version=\"0\">" +
                "<FunctionParameters>" +
                "<FunctionParameter ID=\"Threshold\" Value=\"500\" Min=\"0\" Max=\"1000\" Type=\"LightLevel\" Tolerance=\"0\" />" +
                "<FunctionParameter ID=\"SunSensors\" Value=\"S1|1;S2|0\" Min=\"0\" Max=\"0\" Type=\"SunSensors\" Tolerance=\"0\" />" +
                "<FunctionParameter ID=\"Period\" Value=\"Work;8:0;17:30;0\" Min=\"0\" Max=\"0\" Type=\"TimePeriod\" Tolerance=\"0\" />" +
                "</FunctionParameters>" +
                "<FunctionMatrices><FunctionMatrix ID=\"Bright\"><FunctionConditions>" +
                "<FunctionCondition ErrorActive=\"True\" ErrorAction=\"1\" Sensors=\"SunSensors\" CompareValue=\"Threshold\" OffCompareValue=\"\" SensorComposition=\"Max\" Operator=\"AboveOrEqual\" />" +
                "</FunctionConditions></FunctionMatrix></FunctionMatrices>" +
                "<FunctionCommands><FunctionCommand ID=\"Down\" OnDelay=\"60\" OffDelay=\"300\" Position=\"100\" Angle=\"45\" ErrorActive=\"False\" ErrorAction=\"None\" /></FunctionCommands>" +
                "<FunctionTimers><FunctionTimer ID=\"Day\" Period=\"Period\" StartTime=\"8:00\" StopTime=\"17:30\" /></FunctionTimers>" +
                "<FunctionCommandTimers><FunctionCommandTimer TimerID=\"Day\" StartTime=\"8.5\" StopTime=\"17.5\" IsGenericPosition=\"False\" PositionName=\"\" Position=\"100\" Angle=\"0\" LocalAction=\"2\" /></FunctionCommandTimers>" +
                "<FunctionExecutes><FunctionExecute ID=\"Run\" Matrix=\"Bright\" Command=\"Down\" Timer=\"Day\" InternalID=\"7\" CommandTimers=\"Day\" ConditionalParameter1=\"\" ConditionalParameter2=\"\" Condition=\"Equals\" /></FunctionExecutes>" +
                "<Owner />" +
                "</function>");
            var format = new FunctionFormat();
            var function = format.Parse(xml, new Function());

            // "S1|1;S2|0" is split into sensors with an enabled flag each.
            Assert.Equal(FunctionParameterType.SunSensors, function.Parameters[1].Type);
            Assert.Equal(new[] { true, false }, function.Parameters[1].Sensors.Select(s => s.Enabled));
            // The "Period" value "Work;8:0;17:30;0" yields 17 as the stop hour.
            Assert.Equal(17, function.Parameters[2].PeriodStopHour);
            Assert.Equal(FunctionConditionOperator.AboveOrEqual, function.Matrices.Single().Conditions.Single().Operator);
            Assert.Equal("Down", function.ExecuteList.Single().Command);
            Assert.Equal(7, function.ExecuteList.Single().InternalID);
            // LocalAction="2" is read as Disable.
            Assert.Equal(FunctionTimerLocalAction.Disable, function.CommandTimers.Single().LocalAction);
            Assert.Equal("Period", function.Timers.Single().Period);
            // Every element and attribute, including the empty Owner, is written back unchanged.
            Assert.Equal(xml, Xml(format.Generate(function)));
        }

        [Fact]
        public void FilesAndPackagesReadAndWriteBack()
        {
            // mtime is in Unix seconds, so 86400 reads as 1970-01-02. The file key marks an entry
            // as a file.
            const string file = "error=0,size=2048,version=3,mtime=86400,file=core.1234";
            var fileFormat = new FileInfoFormat();
            var info = fileFormat.Parse(file, new FileInfo());
            Assert.Equal(FileInfo.FileInfoType.File, info.Type);
            Assert.Equal("core.1234", info.Name);
            Assert.Equal(new DateTime(1970, 1, 2), info.ModifiedTime);
            Assert.Equal(file, fileFormat.Generate(info));

            // A payload with dir instead of file is read as a directory.
            var directory = new FileInfoFormat().Parse("dir=coredumps", new FileInfo());
            Assert.Equal(FileInfo.FileInfoType.Directory, directory.Type);
            Assert.Equal("coredumps", directory.Name);

            const string package = "package=buco-core,version=2.1.0,filename=buco-core_2.1.0.ipk,action=0";
            var packageFormat = new PackageInfoFormat(false);
            var packageInfo = packageFormat.Parse(package, new PackageInfo());
            Assert.Equal("buco-core", packageInfo.Name);
            Assert.Equal(package, packageFormat.Generate(packageInfo));

            // The second package has an empty filename and action 1. Both packages are kept and
            // written back.
            string bundle = Xml("<packagebundle name=\"BuCo\" target=\"picocom\" version=\"2.1\" format=\"2\"><packages>" +
                "<package name=\"buco-core\" version=\"2.1.0\" filename=\"core.ipk\" action=\"0\" /><package name=\"buco-web\" version=\"1.0\" filename=\"\" action=\"1\" />" +
                "</packages></packagebundle>");
            var bundleFormat = new PackageBundleFormat();
            var readBundle = bundleFormat.Parse(bundle, new PackageBundle());
            Assert.Equal(2, readBundle.Packages.Count());
            Assert.Equal(bundle, Xml(bundleFormat.Generate(readBundle)));
        }
    }
}
