// Stand-in for SharePoint's stsadm.exe, on the farm file that SP_FARM_FILE names:
//   -o execadmsvcjobs                                   runs the due one-time jobs (solution deployments and retractions)
//   -o deploysolution -name N (-url U | -allcontenturls) schedules the solution's deployment
//   -o activatefeature|deactivatefeature -name N -url U  calls the feature's receiver (hive TEMPLATE/FEATURES/N/feature.xml)
//                                                       and records the feature as active or not on the site collection
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;

namespace Stsadm
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("-")) continue;
                bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("-");
                options[args[i].TrimStart('-')] = hasValue ? args[++i] : string.Empty;
            }
            string operation;
            options.TryGetValue("o", out operation);
            try
            {
                switch (operation)
                {
                    case "execadmsvcjobs":
                        Console.WriteLine(SPSolution.RunDueJobs(DateTime.Now) + " job(s) run.");
                        break;
                    case "deploysolution":
                        DeploySolution(options);
                        break;
                    case "activatefeature":
                    case "deactivatefeature":
                        Feature(options, operation == "activatefeature");
                        break;
                    default:
                        // Any other operation, or a missing -o, ends with exit code 2 here, while
                        // real stsadm supports many more operations.
                        Console.Error.WriteLine("Usage: stsadm -o execadmsvcjobs | deploysolution -name N (-url U | -allcontenturls) | activatefeature|deactivatefeature -name N -url U");
                        return 2;
                }
                Console.WriteLine("Operation completed successfully.");
                return 0;
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        private static void DeploySolution(Dictionary<string, string> pOptions)
        {
            SPSolution solution = SPFarm.Local.Solutions[pOptions["name"]];
            if (solution == null) throw new ArgumentException("The solution " + pOptions["name"] + " does not exist in the solution store.");
            Collection<SPWebApplication> apps = null;
            if (pOptions.ContainsKey("url"))
                apps = new Collection<SPWebApplication> { new SPSite(pOptions["url"]).WebApplication };
            // The deployment is scheduled for the current time whatever options are given; real
            // stsadm takes -immediate, -local or -time to choose when.
            solution.Deploy(DateTime.Now, false, apps, false);
            Console.WriteLine("Deployment scheduled: run stsadm -o execadmsvcjobs.");
        }

        private static void Feature(Dictionary<string, string> pOptions, bool pActivate)
        {
            // Only -name is read to find the feature here; real stsadm also accepts -filename or
            // -id in its place.
            string name = pOptions["name"];
            string file = Path.Combine(SPUtility.GetGenericSetupPath(@"TEMPLATE\FEATURES"), name, "feature.xml");
            if (!File.Exists(file)) throw new FileNotFoundException("Failed to find the XML file at location '" + file + "'.");
            XElement feature = XDocument.Load(file).Root;
            SPSite site = new SPSite(pOptions["url"]);
            string assembly = (string)feature.Attribute("ReceiverAssembly");
            if (assembly == null) return;
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string dll = Path.Combine(SPUtility.GetGenericSetupPath(string.Empty), "..", "bin", new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(dll) ? Assembly.LoadFrom(dll) : null;
            };
            Type type = Assembly.Load(assembly).GetType((string)feature.Attribute("ReceiverClass"), true);
            SPFeatureReceiver receiver = (SPFeatureReceiver)Activator.CreateInstance(type);
            Guid id = new Guid((string)feature.Attribute("Id"));
            SPFeatureReceiverProperties properties = new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = site, DefinitionId = id } };
            // As SharePoint does, the feature counts as active from its activation until its deactivation.
            if (pActivate)
            {
                receiver.FeatureActivated(properties);
                site.Features.Add(id);
            }
            else
            {
                receiver.FeatureDeactivating(properties);
                site.Features.Remove(id);
            }
        }
    }
}
