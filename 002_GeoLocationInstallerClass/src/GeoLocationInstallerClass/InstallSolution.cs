#region NameSpace
using System;
using System.Configuration.Install;
using System.Collections;
using System.IO;
using Talnevan.SolutionInstallerClass;
using System.ComponentModel;
#endregion

namespace GeoLocationInstallerClass
{
    /// <summary>
    /// Installer for the geolocation feature.
    /// </summary>
    [RunInstaller(true)]
    public class InstallSolution : Installer
    {
        #region Constructors
        /// <summary>
        /// Installer constructor.
        /// </summary>
        public InstallSolution()
        {
            //Call the InitializeComponent method to
            //initialize all the components of the class
            InitializeComponent();
        }
        #endregion

        #region Destructor
        /// <summary>
        /// Destructor of the installer class.
        /// </summary>
        /// <param name="disposing">
        /// True to release all managed and unmanaged resources;
        /// false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes component.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region Private field
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Public methods
        /// <summary>
        /// Called when the installation is commited.
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            // Starts empty so the finally block can tell that no path was built. DeleteWsp skips
            // an empty name.
            string wspPath= string.Empty;
            try
            {
                base.Install(stateSaver);
                // Resolves to "<ApplicationData>\Talnevan.GeoLocation\GeoLocationSolution.wsp" for
                // the account running the installer.
                wspPath = GetApplicationDataFolder() +
                          "GeoLocationSolution.wsp";
                    
                // Runs after base.Install, so when a check or AddSolution throws, the base
                // installers have already run.
                SharepointCheck();

                Utility.AddSolution(wspPath);
            }
            finally
            {
                // The package file is removed whether adding the solution succeeded or failed.
                DeleteWsp(wspPath);
            }
        }
        
        /// <summary>
        /// Called when the installation is uncommited.
        /// </summary>
        /// <param name="savedState"></param>
        public override void Uninstall(IDictionary savedState)
        {
            // Base uninstall work runs before the checks, so a failed check throws after that work
            // is done.
            base.Uninstall(savedState);
            SharepointCheck();
            string appDataPath = GetApplicationDataFolder();
            // Passes the folder that holds ExecuteTimerJob.bat. A solution that is no longer in
            // the farm counts as removed.
            if (!Utility.RemoveSolution(new Guid("475d1391-457c-4351-8ebf-d7ec57150032"), appDataPath))
            {
                // Reached only when the solution is still deployed after retraction.
                throw new Exception("Error in retracting the solution.");
            }
        }

        /// <summary>
        /// Checks run in this order and the first failure throws, so the registry test comes before
        /// any SPFarm access.
        /// </summary>
        private void SharepointCheck()
        {
            //Test if WSS 3.0 is installed
            bool wssInstalled = Utility.IsWSSInstalled;
            if (!wssInstalled)
            {
                throw new Exception("WSS 3.0 is requiered");
            }

            //Test if the account used for install is a farm administrator
            bool isSPAdmin = Utility.IsSPAdmin;
            if (!isSPAdmin)
            {
                throw new Exception("You need sharepoint admin rights.");
            }

            //Test if Sharepoint Administration service(SPAdmin) is running
            bool spAdminservice = Utility.AdminServiceCheck;
            if (!spAdminservice)
            {
                throw new Exception("Windows SharePoint Services Administration service is not started");
            }

            //Test if Sharepoint Timer service(SPTimerV3) is running
            bool spTimerservice = Utility.TimerServiceCheck;
            if (!spTimerservice)
            {
                throw new Exception("Windows SharePoint Services Timer service is not started.");
            }
        }
        
        public string GetApplicationDataFolder()
        {
            string appDataSpecialFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Keeps the trailing backslash so callers can append a file name directly.
            return appDataSpecialFolder + "\\Talnevan.GeoLocation\\";
        }
        
        /// <summary>
        /// Any deletion error is swallowed, so this cleanup never replaces an exception coming from
        /// Install.
        /// </summary>
        private void DeleteWsp(string pFileName)
        {
            try 
            {
                if (!String.IsNullOrEmpty(pFileName))
                    File.Delete(pFileName);
            }
            catch
            {}
        }

        #endregion
    }
}
