/*
 * Runs two installer classes' Install and Uninstall methods, each with an empty Hashtable, against
 * a FarmFile farm. Package writes a .wsp zip whose manifest.xml holds only the solution id and,
 * optionally, an ApplicationResourceFiles element. It places the zip in the application-data
 * subfolder the installer reads, and the tests check that the package is gone afterwards.
 * SetWssRegistry adds or removes the registry value that the GeoLocation installer checks.
 * TimerJobBatch places the batch file and stsadm so that uninstall can run retraction jobs.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;
using Xunit;

namespace Talnevan.Tests
{
    /// <summary>The installers as the installer host runs them, over the tests' farm.</summary>
    public class InstallerTests
    {
        private static readonly Guid BdcWssId = new Guid("144c94c8-f984-47d0-b20d-31607fab0bd1");
        private static readonly Guid GeoId = new Guid("475d1391-457c-4351-8ebf-d7ec57150032");
        /// <summary>
        /// SetWssRegistry opens this key with CreateSubKey, which creates it when it is missing.
        /// </summary>
        private const string WssKey = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0";

        /// <summary>Writes the package (a zip holding manifest.xml) where the installer looks for it.</summary>
        private static string Package(string pFolder, string pFile, Guid pId, bool pWebResources)
        {
            Directory.CreateDirectory(pFolder);
            string path = Path.Combine(pFolder, pFile);
            // manifest.xml is the only entry. With pWebResources set, the solution reports
            // ContainsWebApplicationResource, as the BdcWss test asserts.
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("manifest.xml").Open()))
                w.Write("<Solution SolutionId=\"" + pId + "\">" + (pWebResources ? "<ApplicationResourceFiles />" : "") + "</Solution>");
            return path;
        }

        /// <summary>The batch file the installer runs, beside the package, and stsadm in the hive's BIN.</summary>
        private static void TimerJobBatch(FarmFile pFarm, string pFolder, string pBatch)
        {
            // stsadm and its SharePoint assembly go into BIN under the farm folder, which FarmFile
            // sets as SP_HIVE.
            Directory.CreateDirectory(Path.Combine(pFarm.Folder, "BIN"));
            foreach (string f in new[] { "stsadm.exe", "Microsoft.SharePoint.dll" })
                File.Copy(Path.Combine(FarmFile.Bin, f), Path.Combine(pFarm.Folder, "BIN", f));
            string batch = Path.Combine(pFolder, "ExecuteTimerJob.bat");
            // The given batch is copied beside the package as ExecuteTimerJob.bat and made
            // executable with mode 0777, which is ACCESSPERMS.
            File.Copy(pBatch, batch);
            Mono.Unix.Native.Syscall.chmod(batch, Mono.Unix.Native.FilePermissions.ACCESSPERMS);
        }

        private static string AppData(string pSub)
        {
            // FarmFile points XDG_CONFIG_HOME into its own folder, which Mono uses for
            // ApplicationData, so packages land inside the farm folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), pSub);
        }

        private static void SetWssRegistry(bool pInstalled)
        {
            // DeleteValue with false does not throw when the value is already absent.
            if (pInstalled) Registry.LocalMachine.CreateSubKey(WssKey).SetValue("SharePoint", "Installed");
            else Registry.LocalMachine.CreateSubKey(WssKey).DeleteValue("SharePoint", false);
        }

        [Fact]
        public void BdcWssInstallAddsTheSolutionAndDeletesThePackage()
        {
            using (var farm = new FarmFile())
            {
                // The BdcWss package goes under the BssWss folder, and no registry value is set
                // for this installer.
                string wsp = Package(AppData("BssWss"), "BdcWss.wsp", BdcWssId, true);
                new BdcWssInstallerClass.InstallSolution().Install(new Hashtable());
                Assert.True(SPFarm.Local.Solutions[BdcWssId].ContainsWebApplicationResource);
                Assert.False(File.Exists(wsp));
            }
        }

        [Fact]
        public void GeoLocationInstallAddsTheSolutionAndDeletesThePackage()
        {
            using (var farm = new FarmFile())
            {
                // The GeoLocation installer fails its first check without this registry value.
                SetWssRegistry(true);
                string wsp = Package(AppData("Talnevan.GeoLocation"), "GeoLocationSolution.wsp", GeoId, false);
                new GeoLocationInstallerClass.InstallSolution().Install(new Hashtable());
                Assert.NotNull(SPFarm.Local.Solutions[GeoId]);
                Assert.False(File.Exists(wsp));
            }
        }

        [Fact]
        public void ChecksRunInOrderAndThePackageIsDeletedEachTime()
        {
            using (var farm = new FarmFile())
            {
                // install writes a new package on each call, expects Install to throw and checks
                // that the package was deleted even on failure. It returns the message.
                Func<string> install = () =>
                {
                    string wsp = Package(AppData("Talnevan.GeoLocation"), "GeoLocationSolution.wsp", GeoId, false);
                    var ex = Assert.ThrowsAny<Exception>(() => new GeoLocationInstallerClass.InstallSolution().Install(new Hashtable()));
                    Assert.False(File.Exists(wsp));
                    return ex.Message;
                };
                try
                {
                    SetWssRegistry(false);
                    // Makes every check fail at once: the registry value is removed, every Running
                    // status becomes Stopped, and the User element's name becomes x so the current
                    // user no longer matches.
                    File.WriteAllText(farm.Path, farm.Text.Replace("status=\"Running\"", "status=\"Stopped\"").Replace("<User name=", "<User name=\"x\" was="));
                    Assert.Equal("WSS 3.0 is requiered", install());
                }
                finally
                {
                    // finally restores the value even if the assertion fails, so later tests find
                    // it set.
                    SetWssRegistry(true);
                }
                // Each failure is undone one at a time, and the messages follow in order: rights,
                // then the administration service, then the timer service.
                Assert.Equal("You need sharepoint admin rights.", install());
                File.WriteAllText(farm.Path, farm.Text.Replace("<User name=\"x\" was=", "<User name="));
                Assert.Equal("Windows SharePoint Services Administration service is not started", install());
                // Only SPAdmin is set back to Running, so the timer service stays stopped.
                File.WriteAllText(farm.Path, farm.Text.Replace("name=\"SPAdmin\" status=\"Stopped\"", "name=\"SPAdmin\" status=\"Running\""));
                Assert.Equal("Windows SharePoint Services Timer service is not started.", install());
                // None of the failed attempts added the solution.
                Assert.Null(SPFarm.Local.Solutions[GeoId]);
            }
        }

        [Fact]
        public void UninstallRetractsDeployedSolutionsThroughTheTimerJob()
        {
            using (var farm = new FarmFile())
            {
                string folder = AppData("BssWss");
                // Adds the solution and deploys it to all web applications, and RunDueJobs
                // executes the deployment job so that Deployed becomes true.
                SPSolution solution = SPFarm.Local.Solutions.Add(Package(folder, "BdcWss.wsp", BdcWssId, true));
                solution.Deploy(DateTime.Now, false, new Collection<SPWebApplication>(new System.Collections.Generic.List<SPWebApplication>(SPFarm.Local.WebApplications)), false);
                SPSolution.RunDueJobs(DateTime.Now);
                Assert.True(SPFarm.Local.Solutions[BdcWssId].Deployed);

                // The ExecuteTimerJob.bat from the build runs the retraction job during Uninstall.
                TimerJobBatch(farm, folder, Path.Combine(FarmFile.Bin, "ExecuteTimerJob.bat"));
                new BdcWssInstallerClass.InstallSolution().Uninstall(new Hashtable());
                Assert.Null(SPFarm.Local.Solutions[BdcWssId]);

                // A solution the farm no longer holds counts as removed.
                new BdcWssInstallerClass.InstallSolution().Uninstall(new Hashtable());
            }
        }

        [Fact]
        public void UninstallDeletesAnUndeployedSolutionAndFailsWhileStillDeployed()
        {
            using (var farm = new FarmFile())
            {
                string folder = AppData("Talnevan.GeoLocation");
                SetWssRegistry(true);
                SPFarm.Local.Solutions.Add(Package(folder, "GeoLocationSolution.wsp", GeoId, false));
                // A timer service that runs nothing: the retraction job stays pending.
                File.WriteAllText(Path.Combine(farm.Folder, "idle.bat"), "#!/bin/sh\nexit 0\n");
                // Even with the retraction job left pending, the undeployed solution is deleted.
                TimerJobBatch(farm, folder, Path.Combine(farm.Folder, "idle.bat"));
                new GeoLocationInstallerClass.InstallSolution().Uninstall(new Hashtable());
                Assert.Null(SPFarm.Local.Solutions[GeoId]);

                // Re-adds the solution marked deployed directly in farm.xml. With the idle timer,
                // retraction never completes, so Uninstall throws and the solution stays in the
                // farm.
                File.WriteAllText(farm.Path, farm.Text.Replace("<Solutions />",
                    "<Solutions><Solution id=\"" + GeoId + "\" name=\"g.wsp\" deployed=\"true\" /></Solutions>"));
                var ex = Assert.Throws<Exception>(() => new GeoLocationInstallerClass.InstallSolution().Uninstall(new Hashtable()));
                Assert.Equal("Error in retracting the solution.", ex.Message);
                Assert.NotNull(SPFarm.Local.Solutions[GeoId]);
            }
        }
    }
}
