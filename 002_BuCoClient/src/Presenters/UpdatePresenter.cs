/*
 * Drives a firmware update of the connected controller from the update dialog.
 * OnConfigurationChanged reads the installed version and checks online for a newer one on a
 * background thread. The user then takes that online version, which is downloaded, or picks a
 * package file. View_UpdateBuCo runs the update on a worker thread in this order: backup,
 * disconnect, maintenance mode, then upload and install through UpdateBuCo with one retry after
 * migration. It then waits for the controller to go down and come back before reconnecting. The
 * three fields carry state between these steps.
 */
using BuCoClient.AnimeoServiceReference;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace BuCoClient.Presenters
{
	public class UpdatePresenter : PresenterBase<IUpdateView>
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(UpdatePresenter));

		/// <summary>
		/// Package to install, set by a file selection or after a download.
		/// </summary>
		private Firmware updatePackage;
		/// <summary>
		/// Version found online. When it is null, a selected file is needed to update.
		/// </summary>
		private VersionInfo updateVersion;
		/// <summary>
		/// Installed version read in OnConfigurationChanged; LoadUpdatePackage prepares migration
		/// from it.
		/// </summary>
		private Version bucoVersion;

		enum InstallStage
		{
			Upload,
			Verify,
			Install,
			Reboot,
			Done
		}

		public UpdatePresenter(IUpdateView view)
			: base(view)
		{
			View.BuCoSupportsUpdates = true;
			View.SelectUpdate += new EventHandler(View_SelectUpdate);
			View.ShowBuCoDetails += new EventHandler(View_ShowBuCoDetails);
			View.UpdateBuCo += new EventHandler(View_UpdateBuCo);
		}

		public override void OnConfigurationChanged(Configuration conf)
		{
			base.OnConfigurationChanged(conf);

			// While an update runs, the view's state is left alone.
			if (View.UpdateInProgress)
				return;

			View.BuCoVersion = null;

			if (Configuration.Controller.GetBucoVersion(out bucoVersion, out string syderaVersion, out bool supportsUpdates, out string extBucoVersion))
			{
				View.ControllerVersion = bucoVersion.ToString();
				View.BuCoVersion = string.Format("{0} - {1}", bucoVersion.ToString(), syderaVersion);
				View.BuCoSupportsUpdates = supportsUpdates;
			}

			if (View.BuCoVersion == null)
				View.BuCoVersion = "?.?.?.?";

			updateVersion = null;
			if (Configuration.Controller.Connected)
			{
				// Exceptions in the online check are swallowed, so IsCheckingForUpdate is reset
				// afterwards. The found version is offered only if no update is selected already.
				new Thread(() =>
				{
					View.IsCheckingForUpdate = true;
					try
					{
						VersionInfo onlineVersion;
						if (App.MainPresenter.CheckForBuCoUpdates(Configuration.Controller, out onlineVersion))
						{
							updateVersion = onlineVersion;

							if (!View.UpdateSelected)
							{
								View.UpdateVersion = string.Format("{0}.{1}.{2}.{3}", onlineVersion.Major, onlineVersion.Minor, onlineVersion.Build, onlineVersion.Revision);
								View.UpdateSelected = true;
								View.UpdateFile = null;
							}
						}
					}
					catch
					{ }

					View.IPIOs = Configuration.Controller.RunningConfig.IPIOs;
					View.IsCheckingForUpdate = false;
				})
				{
					IsBackground = true
				}.Start();
			}
		}

		private void View_UpdateBuCo(object sender, EventArgs e)
		{
			// Only users above Operator level can start an update, and only while connected. An
			// update also needs a selected file or a known online version.
			if (SelectionEvents.UserLevel <= ZalnoTo.UserLevel.Operator || !Configuration.Controller.Connected)
				return;

			if (View.UpdateFile == null && updateVersion == null)
				return;

			View.UpdateInProgress = true;

			Thread t = new Thread(() =>
			{
				try
				{
					bool continueReboot = false;
					// The maintenance-mode question runs on the view's dispatcher, and its answer
					// decides whether the update goes on.
					View.Dispatch(() => continueReboot = View.AlertUserMaintMode(true));

					if (continueReboot && View.UpdateFile == null && updateVersion != null)
					{
						View.UpdateState = BuCoUpdateState.Download;

						try
						{
							string uriString = App.MainPresenter.Service.GetBuCoFirmwareDowloadURL(updateVersion);
							// For example, version 2.3.4 gives BuCoFW_2.3.4.bpk in the user data
							// folder; the revision is not part of the name.
							string filename = System.IO.Path.Combine(App.GetBuCoUserDataPath(), string.Format("BuCoFW_{0}.{1}.{2}.bpk", updateVersion.Major, updateVersion.Minor, updateVersion.Build));

							Utilities.Downloader downloader = new Utilities.Downloader();
							downloader.DownloadFile(uriString, filename, (i, p, m) =>
							{
								// Each callback sets the maximum to m and adds p to the progress.
								View.UpdateProgressMax = (int)m;
								View.UpdateProgress += p;
							});

							View.UpdateFile = filename;
							updatePackage = LoadUpdatePackage(filename);
						}
						catch(Exception ex)
						{
							View.ShowUpdateDownloadFailed();
							log.Debug("Failed to download BuCoUpdate", ex);
							updatePackage = null;
							// A failed download ends the update through the abort branch.
							continueReboot = false;
						}
					}

					if (continueReboot)
					{
						// The local backup is saved before anything changes on the controller.
						App.MainPresenter.SaveLocalCopy(Configuration, "SystemUpdateBackup");

						// No changes to the buco configuration during maintenance mode
						var config = new Configuration(
							Configuration.BuCo.Clone(),
							Configuration.Controller);

						View.Dispatch(() => App.MainPresenter.Disconnect());

						if (config.Controller.Monitor != null)
							config.Controller.Monitor.StopThreads();
						SelectionEvents.FirmwareUpgradeInProgress = true;

						InstallStage stage = InstallStage.Upload;

						// If maintenance mode can't be entered, stage stays Upload and the failure
						// branch runs.
						if (config.Controller.SetMaintenanceMode(true, ZalnoTo.BuCoMaintenanceExitAction.Reboot, "System update!"))
						{
							stage = UpdateBuCo(config, updatePackage);
							if (stage != InstallStage.Done)
							{
								// Install failed, try migrating firmware
								updatePackage.PrepareMigration(new System.Version(1, 0, 1, 0));
								stage = UpdateBuCo(config, updatePackage);
							}
						}

						if (stage == InstallStage.Done)
						{
							View.UpdateState = BuCoUpdateState.Reboot;

							config.Controller.SetMaintenanceMode(false, ZalnoTo.BuCoMaintenanceExitAction.Reboot);

							View.UpdateProgress = 0;
							// Progress advances one tick per second, so the two waiting loops
							// together stop after at most 260 seconds.
							View.UpdateProgressMax = 260; // >4 mins

							int notConnectedCount = 0;
							bool abortConnectionThread = false;
							// Polls CheckConnected every 2 seconds so that Connected stays current
							// for the loops below, until abortConnectionThread is set.
							new Thread(() =>
							{
								while (!abortConnectionThread)
								{
									try
									{
										config.Controller.CheckConnected();
									}
									catch
									{ }

									System.Threading.Thread.Sleep(2000);
								}
							})
							{ IsBackground = true }.Start();

							// Waits for 20 consecutive seconds without a connection; any connected
							// second resets the count. For example, a drop at tick 5 ends this
							// loop at about tick 25.
							while (notConnectedCount < 20 && View.UpdateProgress < View.UpdateProgressMax)
							{
								if (!config.Controller.Connected)
								{
									++notConnectedCount;
								}						
								else
								{
									notConnectedCount = 0;
								} 
								View.UpdateProgress += 1;

								System.Threading.Thread.Sleep(1000);
							}

							notConnectedCount = 0;
							// Then waits for 10 consecutive connected seconds, again reset by any
							// miss.
							while (notConnectedCount < 10 && View.UpdateProgress < View.UpdateProgressMax)
							{
								if (config.Controller.Connected)
								{
									++notConnectedCount;
								}
								else
								{
									notConnectedCount = 0;
								}
								View.UpdateProgress += 1;

								System.Threading.Thread.Sleep(1000);
							}

							abortConnectionThread = true;

							View.UpdateState = BuCoUpdateState.Done;
						}
						else
						{
							if (config.Controller.Connected)
							{
								// Maintenance mode is entered and left with the backup-restore
								// reboot action, and only while the controller is reachable.
								config.Controller.SetMaintenanceMode(true, ZalnoTo.BuCoMaintenanceExitAction.Reboot_BackupRestore, "System update failed!");
								config.Controller.SetMaintenanceMode(false, ZalnoTo.BuCoMaintenanceExitAction.Reboot_BackupRestore);
							}
							log.Debug("Unknown error during update!");
							View.AlertUserInstallAbort();
						}

						View.UpdateInProgress = false;
						View.UpdateSelected = false;
						((Views.WindowBase)View).BeginDispatch(() => App.MainPresenter.ReconnectController(config.Controller));
						if (config.Controller.Monitor != null)
							config.Controller.Monitor.StartThreads();
					}
					else
					{
						View.AlertUserInstallAbort();
						View.UpdateInProgress = false;
						View.UpdateSelected = false;
					}
				}
				catch(Exception ex)
				{
					log.Debug("Unknown error during update!", ex);
					View.AlertUserInstallAbort();
				}

				// Reached after every path, including an exception, so the view flags and
				// FirmwareUpgradeInProgress are reset.
				View.UpdateInProgress = false;
				View.UpdateSelected = false;
				SelectionEvents.FirmwareUpgradeInProgress = false;
			});

			t.Start();
		}

		private void View_ShowBuCoDetails(object sender, EventArgs e)
		{
			if (View.BuCoSupportsUpdates && Configuration.Controller.GetBucoVersion(out Version version, out string qualification, out _, out string platform))
			{
				View.ShowFirmwareDetails(string.Format("Version: {0}\nQualification: {1}\nPlatform: {2}\n\n{3}",
					version, qualification, platform, Configuration.Controller.FirmwareGetInfo()));
			}
		}

		void View_SelectUpdate(object sender, EventArgs e)
		{
			if (false == View.BuCoSupportsUpdates || false == Configuration.Controller.Connected)
				return;

			string file = View.ShowSelectUpdate();

			if (file == null)
				return;

			try
			{
				// A package that fails to load is logged and reported, and the previous selection
				// is kept.
				updatePackage = LoadUpdatePackage(file);
			}
			catch(Exception ex)
			{
				log.Error("Could not load package: " + file, ex);
				View.ShowLoadPackageError();
				return;
			}

			View.UpdateFile = file;

			View.UpdateVersion = updatePackage != null ? updatePackage.Version.ToString() : "";
			View.UpdateSelected = updatePackage != null;

		}

		public void ShowDialog(IView owner)
		{
			View.ShowDialog(owner);
		}

		/// <summary>
		/// Copies in 32 KB chunks until Read returns zero or less; neither stream is rewound here.
		/// </summary>
		public static void CopyStream(Stream input, Stream output)
		{
			byte[] buffer = new byte[0x8000];
			while (true)
			{
				int num = input.Read(buffer, 0, buffer.Length);
				if (num <= 0)
					break;

				output.Write(buffer, 0, num);
			}

			return;
		}


		/// <summary>
		/// Load exceptions reach the caller.
		/// </summary>
		private Firmware LoadUpdatePackage(string filename)
		{
			Firmware fw = Firmware.Load(filename);
			fw.PrepareMigration(bucoVersion);
			return fw;

		}

		/// <summary>
		/// Returns Done when every image was uploaded and the install was triggered. Otherwise it
		/// returns the stage reached: Upload when an upload failed, and Install when triggering
		/// failed or threw.
		/// </summary>
		private InstallStage UpdateBuCo(Configuration config, Firmware updatePackage)
		{
			InstallStage stage = InstallStage.Upload;

			View.UpdateState = BuCoUpdateState.NotStarted;

			var images = updatePackage.Images;

			// Each image counts 2 and the trigger 10, so 3 images give a maximum of 16.
			View.UpdateProgressMax = images.Count() * 2 + 10;

			try
			{
				View.UpdateState = BuCoUpdateState.Upload;
				// Each stream is rewound first, so the migration retry uploads the same images
				// from their start.
				foreach (var image in images)
				{
					// Make sure steam is at start
					image.Stream.Seek(0, System.IO.SeekOrigin.Begin);

					if (!config.Controller.FirmwareImageUpload(image.Filename, image.Stream))
					{
						View.UpdateState = BuCoUpdateState.Failed;
						return stage; //Retry
					}
					View.UpdateProgress += 2;
				}

				stage = InstallStage.Install;

				View.UpdateState = BuCoUpdateState.Commit;
				if (!config.Controller.FirmwareTriggerInstall())
				{
					log.Error("Failed to trigger install");
					View.UpdateState = BuCoUpdateState.Failed;
					return stage; //Retry
				}

				View.UpdateProgress += 10;
			}
			catch (Exception ex)
			{
				log.Error($"Installation failed with exception on stage {stage}", ex);
				View.UpdateState = BuCoUpdateState.Failed;
				return stage; //Retry
			}

			return InstallStage.Done;
		}
	}
}
