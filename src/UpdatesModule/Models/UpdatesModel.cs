/*
 * Drives the install on the machine by running external commands and reporting progress.
 * SetBIOSStartInstall runs the firmware tool, registers a logon task that starts this app's
 * executable again, and restarts Windows; SetStartInstallApp removes that task and runs each
 * pending item in list order, running a driver clean script first for driver items. Every step
 * publishes an InstallProgressObject through SendUpdateEvent on the UI dispatcher, and the first
 * failure publishes Fail and ends the pass. When every pending item succeeds, the pass marks the
 * whole install done, writes the platform data as JSON and publishes Done at 100 percent.
 * SetStartCheckWUSA only records which list item is the check script.
 */
using IXVEVO.Omen.CommonLib;
using IXVEVO.Omen.CommonLib.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using IXVEVO.Omen.CommonLib.Events;

namespace IXVEVO.Omen.UpdatesModule.Models
{
    public class UpdatesModel : IUpdatesModel
    {

        /// <summary>
        /// Label shown on the progress screen per kind; all install kinds share one text and only
        /// the legacy uninstall has its own.
        /// </summary>
        private Dictionary<UpdateSoftware, string> strDicMap = new Dictionary<UpdateSoftware, string>()
        {
            {UpdateSoftware.OmenCap,Properties.Resources.Text_InstallUpdates},
            {UpdateSoftware.SysInfoCap,Properties.Resources.Text_InstallUpdates},
            {UpdateSoftware.OmenSDKs,Properties.Resources.Text_InstallUpdates},
            {UpdateSoftware.SystemEventUtility,Properties.Resources.Text_InstallUpdates},
            {UpdateSoftware.OmenUwpApp,Properties.Resources.Text_InstallUpdates},
            {UpdateSoftware.UninstallLegacyOmen,Properties.Resources.Text_UninstallOmen}
        };

        /// <summary>
        /// Set by SetStartInstallApp and used through its pass, including the item count that sizes
        /// each progress step.
        /// </summary>
        private PlatformInfo platformInfo;
        /// <summary>
        /// Pause in milliseconds after each Updating event, giving the screen a second to show it
        /// before the next step.
        /// </summary>
        private const int GUIDelayTime = 1000;
        /// <summary>
        /// Declared async void, so the caller gets control back at the first await, cannot await
        /// the pass, and learns its outcome only through published progress events.
        /// </summary>
        public async void SetStartInstallApp(PlatformInfo _platformInfo)
        {
            platformInfo = _platformInfo;
            // Clears the flag SetBIOSStartInstall sets just before the restart, and saves it so
            // the cleared value persists.
            CommonLib.Properties.Settings.Default.IsReboot = false;
            CommonLib.Properties.Settings.Default.Save();

            //Delete Task SuperInstaller
            var removeCmd = string.Format("/delete /TN \"{0}\" /F", "OMEN Command Center Super Installer");
            // Deletes the task only when a query finds it; it is the logon task
            // SetCreateTaskScheduler registers to start this app, so removing it stops a further
            // start at the next logon. /F skips the confirmation prompt.
            if(Utilities.GetQueryTaskSchedulerResult("OMEN Command Center Super Installer"))
            {
                Utilities.RunProcess("schtasks", removeCmd);
            }

            // Fixed 9 second wait before the first item; during it the screen keeps the initial
            // values the view model set.
            await Task.Delay(9000);

            // Starting estimate of 70 seconds left and 20 percent done; each successful item moves
            // these toward 0 and 80.
            int remainIdx = 70;
            int progressIdx = 20;
            string cmdPath = string.Empty;
            string uiMapStr = string.Empty;

            // The label in uiMapStr carries over from earlier items whenever the current name
            // matches none of the patterns below, and is empty until one matches.
            foreach (var sw in platformInfo.SWList)
            {
                // Only items still in state False run; items already Installing, Success or Fail
                // are skipped, yet they still count in the step sizes below.
                if (sw.SWInstallStates == SWInstallStage.False)
                {
                    // The third backslash-separated segment picks the label and clean-script
                    // argument, so a name containing a category name needs at least three
                    // segments.
                    string[] EXEPathSplit = sw.SWEXEName.Split('\\');

                    // The category comes from the enum name appearing in the path, not from
                    // sw.Category; a driver item first runs the clean script.
                    if (sw.SWEXEName.Contains(SWCategory.Driver.ToString()))//Clean Driver
                    {
                        // One clean script at a fixed package location serves every driver item.
                        var cleanDrvPath = Path.Combine("PackageData", "Drivers", "Clean_DRV.cmd");
                        cleanDrvPath = Utilities.GetPhysicalPath(cleanDrvPath);
                        // A missing clean script reports Fail with the carried-over label and ends
                        // the pass before the item's state changes.
                        if (!File.Exists(cleanDrvPath))
                        {
                            SendUpdateEvent(new InstallProgressObject
                            {
                                RemainingSeconds = remainIdx,
                                Progress = progressIdx,
                                Category = sw.Category,
                                Status = CategoryUpdatesStatus.Fail,
                                Description = uiMapStr
                            }); ;

                            Utilities.Logger("C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\OCCSuperInstaller.log", $"File in {cleanDrvPath} not exist");
                            return;
                        }

                        // Stays empty when neither pattern matches, and the clean script then runs
                        // with an empty argument.
                        var driver = string.Empty;
                        if (EXEPathSplit[2].Contains("OMENCap"))
                        {
                            uiMapStr = strDicMap[UpdateSoftware.OmenCap];
                            driver = "OMEN";
                        }
                        else if (EXEPathSplit[2].Contains("SYSCap"))
                        {
                            uiMapStr = strDicMap[UpdateSoftware.SysInfoCap];
                            driver = "Fusion";
                        }
                            

                        // Any non-zero exit code of the clean script counts as failure; the item's
                        // state stays False and the pass ends.
                        if (Utilities.RunProcess(cleanDrvPath, driver) != 0)
                        {
                            SendUpdateEvent(new InstallProgressObject
                            {
                                RemainingSeconds = remainIdx,
                                Progress = progressIdx,
                                Category = sw.Category,
                                Status = CategoryUpdatesStatus.Fail,
                                Description = uiMapStr
                            });

                            Utilities.Logger("C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\OCCSuperInstaller.log", $"File in clean {driver} driver command.");
                            return;
                        }

                        // Fixed 10 second pause between the clean script and the driver install.
                        await Task.Delay(10000);
                    }
                    else if (sw.SWEXEName.Contains(SWCategory.Software.ToString()))
                    {
                        // Software items only choose a label; no extra step runs before them.
                        if (EXEPathSplit[2].Contains("SDK"))
                        {
                            uiMapStr = strDicMap[UpdateSoftware.OmenSDKs];
                        }
                        else if (EXEPathSplit[2].Contains("SystemEvent"))
                        {
                            uiMapStr = strDicMap[UpdateSoftware.SystemEventUtility];
                        }
                    }

                    // Resolves the package-relative name; a missing file reports Fail and ends the
                    // pass with the item still False.
                    cmdPath = Utilities.GetPhysicalPath(sw.SWEXEName);
                    if (!File.Exists(cmdPath))
                    {
                        SendUpdateEvent(new InstallProgressObject
                        {
                            RemainingSeconds = remainIdx,
                            Progress = progressIdx,
                            Category = sw.Category,
                            Status = CategoryUpdatesStatus.Fail,
                            Description = uiMapStr
                        });

                        Utilities.Logger("C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\OCCSuperInstaller.log", $"File in {cmdPath} not exist");
                        return;
                    }

                    // Marked Installing before the process runs; its exit code then decides
                    // Success or Fail.
                    sw.SWInstallStates = SWInstallStage.Installing;

                    SendUpdateEvent(new InstallProgressObject
                    {
                        RemainingSeconds = remainIdx,
                        Progress = progressIdx,
                        Category = sw.Category,
                        Status = CategoryUpdatesStatus.Updating,
                        Description = uiMapStr
                    });
                    await Task.Delay(GUIDelayTime);

                    // A null argument string is passed as empty; exit code 0 is the only success.
                    int result = Utilities.RunProcess(cmdPath, sw.SWEXECmd == null ? string.Empty : sw.SWEXECmd);
                    if (result != 0)
                    {
                        // On failure the item is marked Fail, the Fail event sends the screen to
                        // the failure stage, and later items, the overall state and the JSON file
                        // are left as they were.
                        sw.SWInstallStates = SWInstallStage.Fail;

                        SendUpdateEvent(new InstallProgressObject
                        {
                            RemainingSeconds = remainIdx,
                            Progress = progressIdx,
                            Category = sw.Category,
                            Status = CategoryUpdatesStatus.Fail,
                            Description = uiMapStr
                        });
                        Utilities.Logger("C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\OCCSuperInstaller.log", $"Install {cmdPath} Failed return {result}");
                        return;
                    }

                    sw.SWInstallStates = SWInstallStage.Success;

                    // Each success moves a share of what is left, by integer division over the
                    // full list count: with 4 items, seconds go 70, 53, 40, 30, 23 and percent 20,
                    // 35, 46, 54, 60; with 1 item they reach 0 and 80 at once.
                    remainIdx -= remainIdx / platformInfo.SWList.Count;
                    progressIdx += ((80 - progressIdx) / platformInfo.SWList.Count);
                    SendUpdateEvent(new InstallProgressObject
                    {
                        RemainingSeconds = remainIdx,
                        Progress = progressIdx,
                        Category = sw.Category,
                        Status = CategoryUpdatesStatus.Updating,
                        Description = uiMapStr
                    });
                    await Task.Delay(GUIDelayTime);

                }
            }

            // Reached only when no pending item failed; marks the whole install successful.
            platformInfo.SuperInstallStates = SWInstallStage.Success;

            // Serializes the full platform data, item states included, and overwrites the file at
            // the path GetPhysicalPath resolves for PlatformInstall.data.
            string output = Newtonsoft.Json.JsonConvert.SerializeObject(platformInfo);
            File.WriteAllText(Utilities.GetPhysicalPath("PlatformInstall.data"), output);

            // The final event pairs category Software with Done, which the view model treats as
            // completion; its label is the last one chosen.
            SendUpdateEvent(new InstallProgressObject
            {
                RemainingSeconds = 0,
                Progress = 100,
                Category = SWCategory.Software,
                Status = CategoryUpdatesStatus.Done,
                Description = uiMapStr
            });
        }

        private void SetUninstallProc()
        {
            ProcessKiller("OMEN Command Center");
            ProcessKiller("HPOMENBG");
            ProcessKiller("HPOMNSVC");


            SendUpdateEvent(new InstallProgressObject
            {
                RemainingSeconds = 80,
                Progress = 10,
                Category = SWCategory.Driver,
                Status = CategoryUpdatesStatus.Updating,
                Description = strDicMap[UpdateSoftware.UninstallLegacyOmen]
            });

            var uninstallLegacyOMEN = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).
                OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B13CB0A1-4411-404C-A7DB-BB1441B089EC}");
            if (uninstallLegacyOMEN == null)
                return;
            var uninstallCmd = (string)uninstallLegacyOMEN.GetValue("UninstallString");

            uninstallLegacyOMEN.Close();

            var UninstallCmdSplit = uninstallCmd.Split(' ');
            var uninstallCmdNew = string.Format("{0} {1}", UninstallCmdSplit[1], "C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\UninstallLegacy.log");

            var cmdPath = Path.Combine("PackageData", "OmenSoftware", "Tools", "UninstallLegacy.cmd");
            cmdPath = Utilities.GetPhysicalPath(cmdPath);
            if (!File.Exists(cmdPath))
            {
                SendUpdateEvent(new InstallProgressObject
                {
                    RemainingSeconds = 80,
                    Progress = 10,
                    Category = SWCategory.Driver,
                    Status = CategoryUpdatesStatus.Fail
                }); ;

                Utilities.Logger("C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\OCCSuperInstaller.log", $"File in {cmdPath} not exist");
                return;
            }

            Utilities.RunProcess(cmdPath, uninstallCmdNew);
        }

        private void ProcessKiller(string processName)
        {
            var process = Process.GetProcessesByName(processName);
            foreach (var p in process)
            {
                p.Kill();
            }
        }

        /// <summary>
        /// Publishes through Dispatcher.Invoke, so subscribers run on the UI thread and this call
        /// waits until they return; Application.Current must exist.
        /// </summary>
        private void SendUpdateEvent(InstallProgressObject obj)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                CommonPubSubEvent<InstallProgressObject>.Instance.Publish(obj);
            });
        }


        /// <summary>
        /// Acts only when the firmware state is False; any other state makes the call do nothing.
        /// </summary>
        public void SetBIOSStartInstall(PlatformInfo _platformInfo)
        {
            if (_platformInfo.SWInstallStates == SWInstallStage.False)
            {
                // The state change is made on the passed object only; this method does not save
                // it.
                _platformInfo.SWInstallStates = SWInstallStage.Installing;

                // The logon task is registered before the restart so the app starts again after
                // it.
                SetCreateTaskScheduler();
                // The firmware tool's exit code is only logged; the flag and the restart follow
                // whatever it returns.
                var result = Utilities.RunProcess(Utilities.GetPhysicalPath(_platformInfo.SWEXEName), _platformInfo.SWEXECmd);
                Utilities.Logger("C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\OCCSuperInstaller.log", $"SetBIOSStartInstall {result}");
                CommonLib.Properties.Settings.Default.IsReboot = true;
                CommonLib.Properties.Settings.Default.Save();
                // Restarts Windows after a 1 second delay.
                result = Utilities.RunProcess("shutdown", $"/r /t 1");
            }
        }

        /// <summary>
        /// Registers a logon task for the Users group at the highest run level that launches the
        /// path built from the app domain's friendly name; creation runs only when the query finds
        /// no task, and the log records either the found message or the schtasks exit code.
        /// </summary>
        private void SetCreateTaskScheduler()
        {
            var cmd = string.Format("/Create /ru Users /f /sc ONLOGON /TN \"{0}\" /tr \"{1}\" /RL HIGHEST", "OMEN Command Center Super Installer", Utilities.GetPhysicalPath(AppDomain.CurrentDomain.FriendlyName));
            string resultStr = string.Format("Task {0} Found", "OMEN Command Center Super Installer");
            if (!Utilities.GetQueryTaskSchedulerResult("OMEN Command Center Super Installer"))
            {
                var result = Utilities.RunProcess("schtasks", cmd);
                resultStr = string.Format("Task {0} not Found Create Task {1}", "OMEN Command Center Super Installer", result);
            }

            Utilities.Logger("C:\\SYSTEM.SAV\\Logs\\OCCSuperInstaller\\OCCSuperInstaller.log", resultStr);

        }
        /// <summary>
        /// With several matching items only the first counts; with none, nothing changes.
        /// </summary>
        public void SetStartCheckWUSA(PlatformInfo _platformInfo)
        {
            var platformTmp = _platformInfo.SWList.FirstOrDefault(x => x.SWEXEName.EndsWith("CheckWUSA.cmd"));
            if (platformTmp == null)
                return;

            // Stores the item's name in shared Utilities state, then calls SetCheckWUSA with
            // false.
            Utilities.CheckWUSAEXE = platformTmp.SWEXEName;

            Utilities.SetCheckWUSA(false);

        }


    }

}
