using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Configuration.Install;
using Microsoft.SharePoint.Administration;
using System.ServiceProcess;
using Microsoft.SharePoint;
using Microsoft.Win32;
using System.Diagnostics;

namespace Talnevan.SolutionInstallerClass
{
    public class Utility
    {
        /// <summary>
        /// Adds the solution.
        /// </summary>
        /// <param name="pSolutionPath">The p solution path.</param>
        public static void AddSolution(string pSolutionPath)
        {
            SPFarm myLocalFarm = SPFarm.Local;
            myLocalFarm.Solutions.Add(pSolutionPath);
        }
        /// <summary>
        /// Removes the solution.
        /// </summary>
        /// <param name="pSolutionId">The p solution id.</param>
        /// <param name="pTimerJobBatchPath">The folder holding the timer job batch file.</param>
        public static bool RemoveSolution(Guid pSolutionId, string pTimerJobBatchPath)
        {
            bool IsRemoved = false;
            SPFarm myLocalFarm = SPFarm.Local;

            // get handle on the solution to retract
            SPSolution mySolution = myLocalFarm.Solutions[pSolutionId];

            // A solution id the farm does not hold counts as already removed and returns true.
            if (mySolution != null)
            {

                // if solution has web application resources retract from deployed web-apps
                if (mySolution.ContainsWebApplicationResource)
                {
                    Collection<SPWebApplication> myDeployedWebApps = mySolution.DeployedWebApplications;

                    // retract if we actually have deployments
                    if (myDeployedWebApps.Count > 0)
                    {
                        // Passing only the web apps that currently hold the solution; when the
                        // count is zero no retraction or timer job is started at all.
                        mySolution.Retract(GetImmediateJobTime(), myDeployedWebApps);
                        ExecuteTimerJob(pTimerJobBatchPath);
                    }
                }
                else
                {
                    mySolution.Retract(GetImmediateJobTime());
                    ExecuteTimerJob(pTimerJobBatchPath);
                }

                // remove and delete the solution if possible
                if (!mySolution.Deployed)
                {
                    // Deletion is only attempted once no deployment remains; if the solution is
                    // still deployed it stays in the farm and false is returned.
                    mySolution.Delete();
                    IsRemoved = true;
                }
            }
            else
                IsRemoved = true;

            // return response to user
            return IsRemoved;
        }
        /// <summary>
        /// Determines whether [is WSS installed].
        /// </summary>
        public static bool IsWSSInstalled
        {
            get
            {
                string keyPath = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0";

                // A missing key means the 12.0 server extensions are absent, and the property
                // returns false.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath);

                if (key != null)
                {
                    object installStatus = key.GetValue("SharePoint");
                    key.Close();
                    // Equals compares the registry value as an object, so only a string value of
                    // exactly "Installed" passes.
                    if (installStatus != null && installStatus.Equals("Installed"))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Admins the service check.
        /// </summary>
        public static bool AdminServiceCheck
        {
            get
            {
                using (ServiceController myServiceController = new ServiceController("SPAdmin"))
                {
                    return (myServiceController.Status == ServiceControllerStatus.Running);
                }
            }
        }

        /// <summary>
        /// Timers the service check.
        /// </summary>
        public static bool TimerServiceCheck
        {
            get
            {
                using (ServiceController myServiceController = new ServiceController("SPTimerV3"))
                {
                    return (myServiceController.Status == ServiceControllerStatus.Running);
                }
            }
        }
        /// <summary>
        /// Determines whether [is SP admin].
        /// </summary>
        public static bool IsSPAdmin
        {
            get { return SPFarm.Local.CurrentUserIsAdministrator(); }
        }

        /// <summary>
        /// Checks the retraction.
        /// </summary>
        /// <param name="pSolution">The p solution.</param>
        public static void CheckRetraction(SPSolution pSolution)
        {
            // Retraction is treated as failed unless the last operation result is
            // RetractionSucceeded.
            if (pSolution.LastOperationResult != SPSolutionOperationResult.RetractionSucceeded)
            {
                throw new Exception("Solution retraction error!");
            }
        }

        /// <summary>
        /// Gets the immediate job time.
        /// </summary>
        private static DateTime GetImmediateJobTime()
        {
            // A start time one day in the past makes the retraction job due at once, so the batch
            // run that follows can pick it up.
            return DateTime.Now.AddDays(-1);
        }

        /// <summary>
        /// Executes the timer job.
        /// </summary>
        /// <param name="pExecuteTimerJobPath">The folder holding the timer job batch file.</param>
        private static void ExecuteTimerJob(string pExecuteTimerJobPath)
        {
            Process timerJob = new Process();
            // The folder path is joined by plain concatenation, so it must end with a directory
            // separator or the file name runs into the folder name.
            timerJob.StartInfo.FileName = pExecuteTimerJobPath + "ExecuteTimerJob.bat";
            timerJob.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            timerJob.Start();

            // Blocks until the batch file ends, so the Deployed check in RemoveSolution sees the
            // state after the timer job has run.
            timerJob.WaitForExit();
            timerJob.Dispose();
        }
    }
}
