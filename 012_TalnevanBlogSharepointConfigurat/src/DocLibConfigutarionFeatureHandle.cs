/*
 * Copies two resource files from the SharePoint setup Resources folder into the
 * App_GlobalResources folder of every IIS zone of the web application when the feature is
 * activated, and deletes them from those folders when it is deactivated. Both handlers first find
 * the owning site collection, whether the feature belongs to a site or to a web, and then walk the
 * web application's zone settings. Deactivation removes the files only when no other site
 * collection in the same web application still has the feature, because all of them share those
 * folders.
 */
using System;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using System.Resources;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;
using System.IO;

namespace Talnevan.Blog.Sharepoint.Configuration.DocLibConfigurations
{
    public class DocLibConfigutarionFeatureHandle : SPFeatureReceiver
    {
        /// <summary>
        /// Names of the resource files that activation and deactivation handle; each name is used
        /// unchanged as both the source and the destination file name.
        /// </summary>
        private List<string> mResourceFiles;

        public DocLibConfigutarionFeatureHandle() : base()
        {
            this.mResourceFiles = new List<string>();
            this.mResourceFiles.Add("Talnevan.Blog.Configuration.resx");
            this.mResourceFiles.Add("Talnevan.Blog.Configuration.es.resx");
        }

        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                string destinationIISPath = string.Empty;
                string sourceResource = SPUtility.GetGenericSetupPath("Resources");
                SPSite lCurrentSite = null;
                
                // The parent is either the site collection or a web inside it, and both lead to
                // the same web application, which is all the rest of the method needs.
                if (properties.Feature.Parent is SPSite)
                {
                    lCurrentSite = (SPSite)properties.Feature.Parent;
                }
                else
                {
                    lCurrentSite = ((SPWeb)properties.Feature.Parent).Site;
                }
                SPWebApplication webApp = lCurrentSite.WebApplication;
                // Each zone (for example Default and Intranet) has its own IIS directory, so every
                // file is copied once per zone.
                foreach (SPUrlZone zone in webApp.IisSettings.Keys)
                {
                    SPIisSettings iisSettings = webApp.IisSettings[zone];
                    destinationIISPath = Path.Combine(iisSettings.Path.ToString(), "App_GlobalResources");
                    foreach(string resourceFileName in this.mResourceFiles)
                    {
                        if(System.IO.File.Exists(System.IO.Path.Combine(sourceResource, resourceFileName)))
                        {
                            // An existing copy is set to Normal first, because File.Copy with
                            // overwrite fails on a read-only destination.
                            if(System.IO.File.Exists(System.IO.Path.Combine(destinationIISPath, resourceFileName)))
                            {
                                System.IO.File.SetAttributes(System.IO.Path.Combine(destinationIISPath, resourceFileName), FileAttributes.Normal);
                            }
                            System.IO.File.Copy(System.IO.Path.Combine(sourceResource, resourceFileName), System.IO.Path.Combine(destinationIISPath, resourceFileName),true);
                        }
                        else
                        {
                            // A missing source file stops activation with an exception; files
                            // already copied for earlier zones or names stay in place.
                            throw new Exception("The resource file " + resourceFileName + " not exist");
                        }
                    }
                }
                
                
                
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            try
            {
                string destinationIISPath = string.Empty;
                SPSite lCurrentSite = null;

                if (properties.Feature.Parent is SPSite)
                {
                    lCurrentSite = (SPSite)properties.Feature.Parent;
                }
                else
                {
                    lCurrentSite = ((SPWeb)properties.Feature.Parent).Site;
                }
                SPWebApplication webApp = lCurrentSite.WebApplication;
                // The resource files serve the whole web application, so they stay while another
                // site collection of it still has the feature active.
                foreach (SPSite lSite in webApp.Sites)
                {
                    // The site being deactivated is left out, so only other site collections with
                    // this feature definition active keep the files.
                    bool lStillActive = lSite.ID != lCurrentSite.ID && lSite.Features[properties.Feature.DefinitionId] != null;
                    // Each SPSite produced by enumerating webApp.Sites is disposed right after the
                    // check, including just before the early return.
                    lSite.Dispose();
                    if (lStillActive)
                    {
                        return;
                    }
                }
                // Files are deleted per zone only when present, so a zone without a file, or a
                // second deactivation, does not throw.
                foreach (SPUrlZone zone in webApp.IisSettings.Keys)
                {
                    SPIisSettings iisSettings = webApp.IisSettings[zone];
                    
                    destinationIISPath = Path.Combine(iisSettings.Path.ToString(),"App_GlobalResources");
                    foreach (string resourceFileName in this.mResourceFiles)
                    {
                        if (System.IO.File.Exists(System.IO.Path.Combine(destinationIISPath, resourceFileName)))
                        {
                            System.IO.File.Delete(System.IO.Path.Combine(destinationIISPath, resourceFileName));
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
            
        }

        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
           
        }
   }
}
