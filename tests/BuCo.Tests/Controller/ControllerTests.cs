/*
 * Integration tests that drive BuCoController over TCP against a running BuCoDevice. Most tests
 * share one DeviceFixture, so whatever they leave on the device, such as users, blocks,
 * parameters, scripts and commits, is still there for later tests. Tests that clear the
 * configuration, run discovery or stop the device start their own DeviceFixture instead. Each test
 * connects through Connect, which logs in while the controller is constructed, and disposes the
 * controller when it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using ZalnoTo;
using ZalnoTo.DomainModel;
using ZalnoTo.Formats;
using BuCoConfig = ZalnoTo.DomainModel.BuCo;

namespace BuCo.Tests.Controller
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, never in parallel, and passes the
    /// collection's DeviceFixture to the constructor, so all of them talk to the same device.
    /// </summary>
    [Collection("BuCoDevice")]
    public class ControllerTests
    {
        private readonly DeviceFixture device;

        public ControllerTests(DeviceFixture device)
        {
            this.device = device;
        }

        /// <summary>
        /// The factory gives the controller a new BuCoSocket for each host and port it opens, and
        /// the default arguments log in with the fixture's credentials.
        /// </summary>
        private static BuCoController Connect(int port, string user = DeviceFixture.User, string password = DeviceFixture.Password)
        {
            return new BuCoController(DeviceFixture.Host, port, user, password, (h, p) => new BuCoSocket(h, p), false);
        }

        private BuCoController Connect()
        {
            return Connect(device.Port);
        }

        [Fact]
        public void ConnectsAndLogsIn()
        {
            using (var c = Connect())
            {
                Assert.True(c.Connected);
                Assert.False(c.LoginFailed);
                Assert.Equal(UserLevel.Admin, c.UserLevel);
                Assert.NotNull(c.Monitor);
                // The device writes Device.ProtocolVersion into every reply header; none of the
                // three flags is set, so that version is accepted as it stands.
                Assert.False(c.IsProtocolTooOld || c.IsProtocolTooNew || c.DoesProtocolBreakCompatibility);
                Assert.Equal(BuCoConfig.CurrentModelVersion, c.ModelVersion);
            }
        }

        [Fact]
        public void WrongPasswordIsALoginFailureAndTheControllerStaysUsable()
        {
            using (var c = Connect(device.Port, DeviceFixture.User, "wrong"))
            {
                // A rejected login during construction leaves LoginFailed set and Connected false,
                // yet a Monitor still exists, so the controller can retry through Login.
                Assert.True(c.LoginFailed);
                Assert.False(c.Connected);
                Assert.NotNull(c.Monitor);

                Assert.True(c.Login(DeviceFixture.User, DeviceFixture.Password, true));
                Assert.True(c.Connected);
                Assert.False(c.LoginFailed);

                // a refused login (e.g. checking an old password) keeps the session that works
                Assert.False(c.Login(DeviceFixture.User, "wrong", false));
                // After the refused second login, CheckConnected still succeeds and the admin
                // level is unchanged.
                Assert.True(c.CheckConnected());
                Assert.Equal(UserLevel.Admin, c.UserLevel);
            }
        }

        [Fact]
        public void DownloadingIntoABuCoThatHoldsTheConfigurationAddsNothing()
        {
            using (var c = Connect())
            {
                // Passed as null by ref, the configuration is created by DownloadConfig; the
                // second call reuses that object.
                BuCoConfig buco = null;
                Assert.True(c.DownloadConfig(ref buco, ConfigDatabase.Running));
                Assert.NotEmpty(buco.Users);
                Assert.NotEmpty(buco.UserRemotes);
                // Generate renders the whole configuration to text; equal texts after the second
                // download show it added no duplicate entries.
                string once = buco.Generate();

                Assert.True(c.DownloadConfig(ref buco, ConfigDatabase.Running));
                Assert.Equal(once, buco.Generate());
            }
        }

        [Fact]
        public void CommitRaisesTheCommitNumber()
        {
            using (var c = Connect())
            {
                // CommitNumber is nullable and is read through .Value, so it must already be known
                // after login.
                int before = c.CommitNumber.Value;
                var config = c.RunningConfig;

                // Upload to the temporary database, then floorplans, then commit temporary; this
                // raises the number by exactly one, on the controller and in the running
                // configuration alike.
                Assert.True(c.UploadConfig(config, ConfigDatabase.Temporary, true, true));
                Assert.True(c.UploadFloorplans(config));
                Assert.True(c.CommitConfig(ConfigDatabase.Temporary, true));

                Assert.Equal(before + 1, c.CommitNumber);
                Assert.Equal(before + 1, c.RunningConfig.CommitNumber);
                Assert.NotNull(c.DownloadFloorplans());
            }
        }

        [Fact]
        public void ReadsASingleTable()
        {
            using (var c = Connect())
            {
                string text;
                // One ReadConfig overload returns the table as text, the other as a stream; the
                // text is split into lines and each line is parsed as a parameter.
                Assert.True(c.ReadConfig(ConfigDatabaseList.parameter, ConfigDatabase.Running, out text));
                var format = new ParameterFormat(false);
                var parameters = BuCoProtocol.FromLines(text).Select(l => format.Parse(l, new Parameter())).ToList();
                // This MAC value is the one the device's DeviceState holds.
                Assert.Contains(parameters, p => p.Key == "BUCO_MACADDRESS" && p.Value == "00:11:22:33:44:55");

                Stream stream;
                Assert.True(c.ReadConfig(ConfigDatabaseList.actuator, ConfigDatabase.Running, out stream));
                Assert.True(stream.Length > 0);
            }
        }

        [Fact]
        public void ConfigModeIsTakenAndReleased()
        {
            using (var c = Connect())
            {
                // Setting a name takes config mode under that name, and setting null releases it,
                // so ConfigMode follows whether a name is set.
                c.ConfigModeString = "PC_Client_test";
                Assert.Equal("PC_Client_test", c.ConfigModeString);
                Assert.True(c.ConfigMode);

                c.ConfigModeString = null;
                Assert.Null(c.ConfigModeString);
                Assert.False(c.ConfigMode);
            }
        }

        [Fact]
        public void GetsAndSetsParameters()
        {
            using (var c = Connect())
            {
                // The value holds a comma, an equals sign and a backslash, all of which must
                // survive the round trip through the device and into RunningConfig unchanged.
                Assert.True(c.SetParameter("TestParameter", "a,b=c\\d"));
                Assert.Equal("a,b=c\\d", c.GetParameter("TestParameter"));
                Assert.Equal("a,b=c\\d", c.RunningConfig.GetParameter("TestParameter"));
                // An unknown key gives null rather than an empty string.
                Assert.Null(c.GetParameter("NoSuchParameter"));
            }
        }

        [Fact]
        public void UploadsDownloadsAndCommitsScripts()
        {
            using (var c = Connect())
            {
                // The text contains a newline, a comma and an equals sign, which must come back
                // unchanged.
                var script = new Script(c.RunningConfig) { Name = "TestScript", Text = "line 1\nline 2, with = signs" };
                Assert.True(c.UploadScript(script));

                Script back;
                Assert.True(c.DownloadScript("TestScript", out back));
                Assert.Equal(script.Text, back.Text);
                Assert.True(c.CommitScripts());

                // an error reply gives false
                Assert.False(c.DownloadScript("NoSuchScript", out back));
                // On failure the out script is null.
                Assert.Null(back);
            }
        }

        [Fact]
        public void AScriptWithANonAsciiNameIsFramedInBytes()
        {
            using (var c = Connect())
            {
                var script = new Script(c.RunningConfig) { Name = "K\u00fcche", Text = "line 1" };
                Assert.True(c.UploadScript(script));

                Script back;
                Assert.True(c.DownloadScript(script.Name, out back));
                Assert.Equal(script.Text, back.Text);
            }
        }

        [Fact]
        public void UploadsStatsRenamesDownloadsAndDeletesFiles()
        {
            using (var c = Connect())
            {
                // larger than one chunk, so the upload goes in parts; the last byte 0 must survive
                byte[] data = Enumerable.Range(1, BuCoProtocol.ChunkSize + 1000).Select(i => (byte)i).ToArray();
                // (byte)i wraps every 256 values, for example (byte)256 is 0, so zeros also occur
                // in the middle; the final 0 checks that only the NUL the device appends to each
                // reply is stripped.
                data[data.Length - 1] = 0;
                Assert.True(c.UploadFile("test.bin", new MemoryStream(data)));

                bool exists;
                int version, size;
                // ReadFileInfo also succeeds for a missing file and reports that through exists,
                // as the check after the rename shows.
                Assert.True(c.ReadFileInfo("test.bin", out exists, out version, out size));
                Assert.True(exists);
                Assert.Equal(data.Length, size);

                Assert.True(c.RenameFile("test.bin", "renamed.bin"));
                Assert.True(c.ReadFileInfo("test.bin", out exists, out version, out size));
                Assert.False(exists);

                var back = new MemoryStream();
                Assert.True(c.DownloadFile("renamed.bin", back));
                Assert.Equal(data, back.ToArray());

                Assert.True(c.DeleteFile("renamed.bin"));
                // The second delete fails because the file is already gone.
                Assert.False(c.DeleteFile("renamed.bin"));
            }
        }

        [Fact]
        public void GetsAndSetsTheTime()
        {
            using (var c = Connect())
            {
                var time = new DateTime(2030, 6, 1, 12, 0, 0, DateTimeKind.Utc);
                Assert.True(c.SetTime(time, "Europe/Paris"));

                DateTime utc, local;
                string zone, location;
                Assert.True(c.GetTime(out utc, out local, out zone, out location));
                Assert.Equal("Europe/Paris", zone);
                // Up to a minute of difference is allowed between the time set and the time read
                // back.
                Assert.InRange((utc - time).TotalMinutes, -1, 1);

                // Sets the shared device back to the current time in UTC, so later tests do not
                // run at the time set above.
                Assert.True(c.SetTime(DateTime.UtcNow, "UTC"));
            }
        }

        [Fact]
        public void AddsListsRePasswordsAndRemovesAdminUsers()
        {
            using (var c = Connect())
            {
                Assert.True(c.AddAdminUser("operator", "first", UserLevel.Operator));

                IEnumerable<AdminUser> users;
                Assert.True(c.ListAdminUsers(out users));
                Assert.Contains(users, u => u.Username == "operator" && u.Level == UserLevel.Operator);

                Assert.True(c.ChangeAdminUserPassword("operator", "second"));
                // A second controller logs in with the changed password and gets the Operator
                // level given at creation.
                using (var op = Connect(device.Port, "operator", "second"))
                {
                    Assert.True(op.Connected);
                    Assert.Equal(UserLevel.Operator, op.UserLevel);

                    // its own new password is the one it connects with again
                    Assert.True(op.ChangeAdminUserPassword("operator", "third"));
                    op.Disconnect();
                    Assert.True(op.CheckConnected());
                }

                Assert.True(c.RemoveAdminUser("operator"));
                Assert.True(c.ListAdminUsers(out users));
                Assert.DoesNotContain(users, u => u.Username == "operator");
                // Removing a user that no longer exists fails.
                Assert.False(c.RemoveAdminUser("operator"));
            }
        }

        [Fact]
        public void BlocksUnblocksListsRemovesAndQueriesBlocks()
        {
            using (var c = Connect())
            {
                var actuator = c.RunningConfig.Actuators.First();
                Assert.True(c.Block(actuator, ClientBlockType.ManualCommand, 100, -2));
                var block = c.GetBlockList().Single(b => b.Source == actuator.ID);
                // A manual block on an actuator takes its priority from the running configuration
                // and an ID starting with PC_Client; the 100 passed to Block shows up as the
                // target position.
                Assert.Equal(c.RunningConfig.PCLocalActuatorPriority, block.Priority);
                Assert.StartsWith("PC_Client", block.ID);
                Assert.Equal(100, c.GetActivateState(actuator).TargetPosition);

                Assert.True(c.UnBlock(actuator, ClientBlockType.ManualCommand));
                Assert.DoesNotContain(c.GetBlockList(), b => b.Source == actuator.ID);

                // A security block on the building group takes the
                // DEFAULT_PC_BUILDING_LOCK_PRIORITY constant rather than a value from the
                // configuration.
                Assert.True(c.Block(c.RunningConfig.BuildingGroup, ClientBlockType.SecurityBlock));
                block = c.GetBlockList().Single(b => b.Source == c.RunningConfig.BuildingGroup.ID);
                Assert.Equal(BuCoConfig.DEFAULT_PC_BUILDING_LOCK_PRIORITY, block.Priority);
                // RemoveBlock takes the block entry as it was listed.
                Assert.True(c.RemoveBlock(block));
                Assert.DoesNotContain(c.GetBlockList(), b => b.Source == block.Source);

                bool blocked;
                // For system functions, the return value of IsBlocked reports whether the request
                // succeeded, while the out value gives the block state.
                Assert.True(c.Block(BuCoSystemFunction.LocalControl));
                Assert.True(c.IsBlocked(BuCoSystemFunction.LocalControl, out blocked));
                Assert.True(blocked);
                Assert.True(c.UnBlock(BuCoSystemFunction.LocalControl));
                Assert.True(c.IsBlocked(BuCoSystemFunction.LocalControl, out blocked));
                Assert.False(blocked);
            }
        }

        [Fact]
        public void BlockWithACallbackReportsTheResult()
        {
            using (var c = Connect())
            {
                var actuators = c.RunningConfig.Actuators.Cast<IModelObject>().ToList();
                var done = new System.Threading.ManualResetEvent(false);
                bool result = false;
                // Block returns before the result is known; the callback reports it later, so the
                // test waits up to 10 s on the event before reading result.
                Assert.True(c.Block(ClientBlockType.WizardBlock, 0, -2, actuators, r => { result = r; done.Set(); }));
                Assert.True(done.WaitOne(10000));
                Assert.True(result);
                // One block per actuator at WizardControlPriority.
                Assert.Equal(actuators.Count, c.GetBlockList().Count(b => b.Priority == c.RunningConfig.WizardControlPriority));

                // BlockReset with WizardBlock removes every block at that priority.
                Assert.True(c.BlockReset(null, ClientBlockType.WizardBlock, true));
                Assert.DoesNotContain(c.GetBlockList(), b => b.Priority == c.RunningConfig.WizardControlPriority);
            }
        }

        [Fact]
        public void Winks()
        {
            using (var c = Connect())
            {
                Assert.True(c.Wink(c.RunningConfig.Actuators.First()));
                // An actuator ID the device does not know makes Wink return false.
                Assert.False(c.Wink(new Actuator(c.RunningConfig) { ID = "NoSuchActuator" }));
            }
        }

        [Fact]
        public void DiscoverFindsActuatorsSensorsAndRemotesAndCommitsThem()
        {
            // Runs on its own device because discovery commits a new running configuration, which
            // would change what other tests on the shared device see.
            using (var own = new DeviceFixture())
            using (var c = Connect(own.Port))
            {
                // as a wizard leaves it: the commissioning configuration cleared
                Assert.True(c.ClearConfig(ConfigDatabase.Commissioning));
                int before = c.CommitNumber.Value;
                var steps = new List<DiscoverProgress>();
                // The callback records each progress value, and the last one must be
                // DiscoverSuccess.
                BuCoConfig discovered = c.Discover((sender, progress, step, of) => steps.Add(progress));

                Assert.NotNull(discovered);
                Assert.Equal(DiscoverProgress.DiscoverSuccess, steps.Last());
                Assert.Contains(discovered.Actuators, a => a.ID == "A3");
                Assert.Equal("HW2", Assert.Single(discovered.Sensors).HardwareID);
                Assert.Contains(discovered.Remotes, r => r.ID == "R1");

                // Discovery commits exactly once, and the running configuration then holds what
                // was discovered.
                Assert.Equal(before + 1, c.CommitNumber);
                Assert.Contains(c.RunningConfig.Actuators, a => a.ID == "A3");
                Assert.Equal("S1", Assert.Single(c.RunningConfig.Sensors).ID);
            }
        }

        [Fact]
        public void ReadsSensorStateAndSetsEmulatedValues()
        {
            using (var c = Connect())
            {
                var sensor = c.RunningConfig.Sensors.First();
                Assert.True(c.SetEmulatedSensorValue(sensor, 42));
                // The emulated value only reaches the Monitor after UpdateSensorState reads the
                // states.
                Assert.True(c.UpdateSensorState(c.RunningConfig));
                Assert.Equal(42, c.Monitor.GetSensorStatus(sensor.ID).Value);
            }
        }

        [Fact]
        public void ReadsActuatorStates()
        {
            using (var c = Connect())
            {
                // Fills the monitor with one state per actuator, keyed by ID.
                Assert.True(c.UpdateActuatorsState(c.Monitor));
                foreach (var actuator in c.RunningConfig.Actuators)
                    Assert.Equal(actuator.ID, c.Monitor.GetActuatorState(actuator.ID).ActuatorID);

                Assert.NotEqual(ActuatorStatus.ActuatorUnknown, c.GetActivateState(c.RunningConfig.Actuators.First()).Status);
                // An unknown ID gives a state with ActuatorUnknown rather than null.
                Assert.Equal(ActuatorStatus.ActuatorUnknown, c.GetActivateState("NoSuchActuator", true).Status);
            }
        }

        [Fact]
        public void ReadsHardwareStates()
        {
            using (var c = Connect())
            {
                Assert.True(c.UpdateHardwareState(c.RunningConfig));
                Assert.NotEmpty(c.RunningConfig.Hardware);
                Assert.All(c.RunningConfig.Hardware, h => Assert.True(h.Status.HardwareInitiated));
            }
        }

        [Fact]
        public void SendsAndListsRemoteEvents()
        {
            using (var c = Connect())
            {
                Remote remote;
                // FindRemote looks the ID up against the given configuration and returns the
                // remote through the out parameter.
                Assert.True(c.FindRemote("R1", c.RunningConfig, out remote));
                Assert.Equal("R1", remote.ID);

                Assert.True(c.RemoteCommand(remote, RemoteEventType.Press, RemoteCommandButtonType.Up));
                List<RemoteEvent> events;
                Assert.True(c.GetRemoteEventList(out events));
                var e = events.Single(r => r.RemoteID == "R1");
                // The Press sent above is reported as the last event of R1.
                Assert.Equal(RemoteEventType.Press, e.LastEvent);
            }
        }

        [Fact]
        public void ReadsTheApplicationLogWithItsCookie()
        {
            using (var c = Connect())
            {
                // Starting from 0, the first read returns lines and sets a non-zero cookie;
                // reading again from that cookie returns no lines and leaves the cookie unchanged.
                ulong cookie = 0;
                var log = c.GetApplicationLog(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1), ref cookie);
                Assert.NotEmpty(log.Lines);
                Assert.NotEqual(0UL, cookie);

                ulong next = cookie;
                log = c.GetApplicationLog(DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1), ref next);
                Assert.Empty(log.Lines);
                Assert.Equal(cookie, next);
            }
        }

        [Fact]
        public void ReadsASensorLog()
        {
            using (var c = Connect())
            {
                var sensor = c.RunningConfig.Sensors.First();
                // The value is set first, and the checks below then expect a log for this sensor
                // with data within one hour either side of now.
                Assert.True(c.SetEmulatedSensorValue(sensor, 7));

                var info = c.GetSensorLogInfo().Single(s => s.SensorID == sensor.ID);
                Assert.True(info.LogExists);

                var log = c.ReadSensorLog(sensor, DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1));
                Assert.NotNull(log);
                Assert.False(string.IsNullOrEmpty(log.Data));
            }
        }

        [Fact]
        public void HandlesPackagesAndFirmwareInfo()
        {
            using (var c = Connect())
            {
                // After upload the file is listed with its size of 3 bytes; installing works with
                // either flag, and once the file is removed installing fails.
                Assert.True(c.PackageUpload("test_1.0.ipk", new MemoryStream(new byte[] { 1, 2, 3 })));
                Assert.Contains(c.GetPackageFilesInfo(), f => f.Name == "test_1.0.ipk" && f.Size == 3);
                Assert.True(c.PackageInstall("test_1.0.ipk", true));
                Assert.True(c.PackageInstall("test_1.0.ipk", false));
                Assert.Contains(c.GetInstalledPackagesInfo(), p => p.Filename == "test_1.0.ipk");
                Assert.True(c.PackageRemoveFile("test_1.0.ipk"));
                Assert.False(c.PackageInstall("test_1.0.ipk", true));

                // The packages info file downloads as XML whose root is packagebundle.
                using (var info = c.PackageDownload(BuCoProtocol.PackagesInfo))
                    Assert.Equal("packagebundle", XElement.Load(info).Name.LocalName);

                Version version;
                string level, platform;
                bool updates;
                Assert.NotNull(c.FirmwareGetInfo());
                Assert.True(c.GetBucoVersion(out version, out level, out updates, out platform));
                Assert.NotNull(version);
                Assert.True(updates);

                // a firmware of another type takes none of the client's updates
                Func<string, bool> install = type => c.FirmwareImageUpload("firmware.desc", new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
                    "<firmware type=\"" + type + "\"><version major=\"3\" minor=\"0\" release=\"0\" build=\"0\" qualificationlevel=\"release\" /></firmware>")))
                    && c.FirmwareTriggerInstall();
                Assert.True(install("Other"));
                Assert.True(c.GetBucoVersion(out version, out level, out updates, out platform));
                // After firmware of another type is installed, updates reads false.
                Assert.False(updates);
                // Installs firmware of BuCoProtocol.FirmwareType again, so the shared device is
                // not left with the other type.
                Assert.True(install(BuCoProtocol.FirmwareType));
            }
        }

        [Fact]
        public void SetsAndReadsMaintenanceMode()
        {
            using (var c = Connect())
            {
                Assert.True(c.SetMaintenanceMode(true, BuCoMaintenanceExitAction.Reboot_BackupRestore, "System update!"));
                bool on = false;
                var action = BuCoMaintenanceExitAction.None;
                string message = null;
                // The values are read back through ref parameters, which start out different from
                // what was set so the check means something.
                Assert.True(c.GetMaintenanceMode(ref on, ref action, ref message));
                Assert.True(on);
                Assert.Equal(BuCoMaintenanceExitAction.Reboot_BackupRestore, action);
                Assert.Equal("System update!", message);

                // Maintenance mode is switched off again so the shared device does not stay in it.
                Assert.True(c.SetMaintenanceMode(false, BuCoMaintenanceExitAction.Reboot));
                Assert.True(c.GetMaintenanceMode(ref on, ref action, ref message));
                Assert.False(on);
            }
        }

        [Fact]
        public void ClearsTheConfigurationAndMakesVirgin()
        {
            // Runs on its own device because MakeVirgin empties the running configuration.
            using (var own = new DeviceFixture())
            using (var c = Connect(own.Port))
            {
                string mac = c.RunningConfig.MACAddress;
                // The temporary database is filled first, so the empty download after the clear
                // shows that the clear took effect.
                Assert.True(c.UploadConfig(c.RunningConfig, ConfigDatabase.Temporary, false));
                Assert.True(c.ClearConfig(ConfigDatabase.Temporary));
                var temporary = new BuCoConfig(null);
                Assert.True(c.DownloadConfig(ref temporary, ConfigDatabase.Temporary));
                Assert.Empty(temporary.Actuators);

                Assert.True(c.MakeVirgin(true));
                // MakeVirgin empties the actuators but keeps the MAC address.
                Assert.Empty(c.RunningConfig.Actuators);
                Assert.Equal(mac, c.RunningConfig.MACAddress);

                // a virgin unit takes the default login
                using (var wizard = Connect(own.Port, "<default-user>", "<default-password>"))
                    Assert.Equal(UserLevel.Clear, wizard.UserLevel);
            }
        }

        [Fact]
        public void TheMonitorPollsTheController()
        {
            // Two controllers: the monitor of c polls, while other makes the commit it has to
            // notice.
            using (var c = Connect())
            using (var other = Connect())
            {
                var monitor = c.Monitor;
                // Short intervals let the events arrive well within the 10 s waits.
                monitor.ConfigInterval = monitor.CommandInterval = TimeSpan.FromMilliseconds(200);
                var connected = new System.Threading.ManualResetEvent(false);
                var committed = new System.Threading.ManualResetEvent(false);
                monitor.ControllerConnectionStatusChanged += (m, ctl, on) => { if (on) connected.Set(); };
                monitor.CommitNumberChanged += (m, ctl) => committed.Set();

                monitor.StartThreads();
                try
                {
                    Assert.True(connected.WaitOne(10000));
                    // The first poll already raises CommitNumberChanged, which is why the event is
                    // reset before the other client commits.
                    Assert.True(committed.WaitOne(10000));

                    // a commit by another client is seen on the next poll
                    committed.Reset();
                    Assert.True(other.UploadConfig(other.RunningConfig, ConfigDatabase.Temporary, false));
                    Assert.True(other.CommitConfig(ConfigDatabase.Temporary, false));
                    Assert.True(committed.WaitOne(10000));
                }
                finally
                {
                    // In finally, so the polling threads stop even when an assertion fails.
                    monitor.StopThreads(true);
                }
            }
        }

        [Fact]
        public void ADeviceThatGoesAwayLeavesTheControllerNotConnected()
        {
            // Runs on its own device because the test stops and restarts it.
            using (var own = new DeviceFixture())
            using (var c = Connect(own.Port))
            {
                Assert.True(c.Connected);
                own.Stop();

                // Losing the device is not a login failure, and requests such as GetBlockList then
                // return null.
                Assert.False(c.CheckConnected());
                Assert.False(c.Connected);
                Assert.False(c.LoginFailed);
                Assert.Null(c.GetBlockList());

                // no device at construction is not a login failure either
                using (var none = Connect(own.Port))
                {
                    // Constructing a controller against the stopped port gives a controller that
                    // is not connected and has no login failure, but still has a Monitor.
                    Assert.False(none.Connected);
                    Assert.False(none.LoginFailed);
                    Assert.NotNull(none.Monitor);
                }

                // back after a reboot: the next request connects and logs in again
                own.Start();
                // After the device restarts on the same port, CheckConnected reconnects and logs
                // in again.
                Assert.True(c.CheckConnected());
            }
        }
    }
}
