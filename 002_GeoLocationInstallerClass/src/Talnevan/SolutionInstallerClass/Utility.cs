#region NameSpace

using System;
using Microsoft.SharePoint.Administration;
using Microsoft.Win32;
using Microsoft.SharePoint;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.ServiceProcess;
#endregion

namespace Talnevan.SolutionInstallerClass
{
    /// <summary>
    /// A utility class which provides methods to assist in working with solutions.
    /// </summary>
    public class Utility
    {
        #region Public methods

        /// <summary>
        /// Adds a solution to the farm solution store.
        /// </summary>
        /// <param name="pSolutionPath">The path to the solution file.</param>
        public static void AddSolution(string pSolutionPath)
        {
            SPFarm farm = SPFarm.Local;
            farm.Solutions.Add(pSolutionPath);
        }

        /// <summary>
        /// Removes a solution from the farm.
        /// </summary>
        /// <param name="pSolutionId">The solution identifier.</param>
        public static bool RemoveSolution(Guid pSolutionId, string pTimerJobBatchPath)
        {
            // Stays false only when the solution exists and is still deployed after retraction.
            bool solutionRemoved = false;
            SPFarm farm = SPFarm.Local;
            SPSolution solution = farm.Solutions[pSolutionId];

            if (solution != null)
            {
                if (solution.ContainsWebApplicationResource)
                {
                    Collection<SPWebApplication> applications = solution.DeployedWebApplications;

                    // With no deployed web applications nothing is retracted, and the Deployed
                    // check alone decides deletion.
                    if (applications.Count > 0)
                    {
                        // The past start time makes the job already due. The batch then runs it
                        // before Deployed is read.
                        solution.Retract(GetImmediateJobTime(), applications);
                        ExecuteTimerJob(pTimerJobBatchPath);
                    }
                }
                else
                {
                    solution.Retract(GetImmediateJobTime());
                    ExecuteTimerJob(pTimerJobBatchPath);
                }

                // A still-deployed solution is not deleted, and the caller treats the false result
                // as failure.
                if (!solution.Deployed)
                {
                    solution.Delete();
                    solutionRemoved = true;
                }
            }
            else
            {
                // An absent solution counts as removed, so repeating the uninstall succeeds.
                solutionRemoved = true;
            }

            return solutionRemoved;
        }

        /// <summary>
        /// Test if WSS 3.0 is installed on this machine
        /// </summary>
        public static bool IsWSSInstalled
        {
            get
            {
                const string wssRegistrySubKeyStr = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\12.0";
                RegistryKey wssRegistrySubKey = Registry.LocalMachine.OpenSubKey(wssRegistrySubKeyStr);
                if (wssRegistrySubKey != null)
                {
                    Object wssInstalled = wssRegistrySubKey.GetValue("SharePoint");
                    wssRegistrySubKey.Close();
                    // Equals compares the stored value with "Installed". A missing key or value
                    // gives false.
                    if (wssInstalled != null && wssInstalled.Equals("Installed"))
                        return true;                    
                }
                return false;
            }
        }

        /// <summary>
        ///  Check if the Windows SharePoint Services Administration service is running
        /// </summary>
        public static bool AdminServiceCheck
        {
            get
            {
                using (ServiceController sc = new ServiceController("SPAdmin"))
                {
                    // Any other status, including StartPending or Paused, counts as not running. A
                    // service that does not exist makes Status throw InvalidOperationException.
                    if (sc.Status == ServiceControllerStatus.Running)
                        return true;
                    return false;
                }
            }
        }

        /// <summary>
        ///  Check if the Windows SharePoint Services Timer
        /// </summary>
        public static bool TimerServiceCheck
        {
            get
            {
                using (ServiceController sc = new ServiceController("SPTimerV3"))
                {
                    if (sc.Status == ServiceControllerStatus.Running)
                        return true;
                    return false;
                }
            }
        }

        public static bool IsSPAdmin
        {
            get
            {
                // SPFarm.Local needs this server joined to a farm. The installer tests the
                // registry key first.
                return SPFarm.Local.CurrentUserIsAdministrator();
            }
        }

        /// <summary>
        /// Checks for solution retraction errors (An exception in case of an error).
        /// </summary>
        /// <param name="pSolution">Solution name. </param>
        public static void CheckRetraction(SPSolution pSolution)
        {
            if (pSolution.LastOperationResult != SPSolutionOperationResult.RetractionSucceeded)
            {
                throw new Exception("Solution retraction error!");
            }
        }
        #endregion


        #region Private method

        static DateTime GetImmediateJobTime()
        {
            // One day before now, so 10:00 gives 10:00 the previous day, and the scheduled job is
            // overdue as soon as it is created.
            return DateTime.Now.AddDays(-1);
        }

        static void ExecuteTimerJob(string pExecuteTimerJobPath)
        {
            //To execute the timer job
            Process p = new Process();
            // The folder path must end with a separator because the file name is appended
            // directly.
            p.StartInfo.FileName = pExecuteTimerJobPath + "ExecuteTimerJob.bat";
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            // Blocks until the batch ends. Its exit code is not read, so callers judge success
            // from the solution's state.
            p.WaitForExit();
            p.Dispose();
        }
        #endregion
    }
}
