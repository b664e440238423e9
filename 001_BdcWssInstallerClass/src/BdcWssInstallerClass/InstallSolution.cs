/*
 * Registers and unregisters a package through the external Utility class during setup, with
 * RunInstaller(true) exposing the class to installer tooling. Install builds the package file's
 * path in the user's roaming application data folder, checks the SharePoint prerequisites, passes
 * the path to Utility.AddSolution and always tries to delete the file afterwards. Uninstall runs
 * the same checks and then asks Utility.RemoveSolution to remove a fixed Guid, given the same
 * folder.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections;
using Talnevan.SolutionInstallerClass;
using System.Configuration.Install;


namespace BdcWssInstallerClass
{

    [RunInstaller(true)]
    public class InstallSolution : Installer
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public InstallSolution()
        {
            // Dieser Aufruf ist für den Komponenten-Designer erforderlich.
            InitializeComponent();
        }

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

        public override void Install(IDictionary stateSaver)
        {
            // Starting empty lets the finally block skip deletion when base.Install throws before
            // a path is built.
            string path = string.Empty;

            try
            {
                base.Install(stateSaver);
                // The path becomes, for example, <AppData>\BssWss\BdcWss.wsp, because
                // GetApplicationDataFolder already ends with a backslash.
                path = GetApplicationDataFolder() + "BdcWss.wsp";
                this.SharepointCheck();
                Utility.AddSolution(path);
            }
            finally
            {
                // The file is deleted whether AddSolution or the checks succeed or throw, so the
                // package file is not left behind.
                DeleteWsp(path);
            }


        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            this.SharepointCheck();
            String folder = GetApplicationDataFolder();

            // Any result other than true, including false, is turned into an exception so the
            // uninstall fails.
            if (Utility.RemoveSolution(new Guid("144c94c8-f984-47d0-b20d-31607fab0bd1"), folder) != true)
            {
                throw new Exception("Error in retracting the solution.");
            }

        }

        /// <summary>
        /// The checks run in a fixed order, and the first one that fails throws, so only one
        /// problem is reported per run.
        /// </summary>
        private void SharepointCheck()
        {
            if (Utility.IsSPAdmin != true)
            {
                throw new Exception("You need sharepoint admin rights.");
            }
            if (Utility.AdminServiceCheck != true)
            {
                throw new Exception(
                "Windows SharePoint Services Administration service is not started");
            }
            if (Utility.TimerServiceCheck != true)
            {
                throw new Exception(
                "Windows SharePoint Services Timer service is not started.");
            }

        }


        public string GetApplicationDataFolder()
        {
            string strApplicationDataFolder = Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData);
            // The trailing backslash is required by callers that append a file name directly.
            strApplicationDataFolder = strApplicationDataFolder + "\\BssWss\\";
            return strApplicationDataFolder;
        }


        /// <summary>
        /// Every exception is swallowed, so a failed delete inside Install's finally block cannot
        /// replace an exception already thrown by the installation.
        /// </summary>
        private void DeleteWsp(string pFileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(pFileName))
                {
                    File.Delete(pFileName);
                }
            }
            catch
            {

            }

        }

    }
}
