// Stand-in for SharePoint's farm administration object model (Microsoft.SharePoint.Administration):
// the farm, its solution store, web applications and their IIS zones, services, timer job definitions
// with their schedules, and persisted objects, all kept in the farm file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PersistedAttribute : Attribute { }

    /// <summary>An object kept in the farm file, its [Persisted] fields saved by Update.</summary>
    public class SPPersistedObject
    {
        internal XElement X;

        public SPPersistedObject() { }

        public SPPersistedObject(string name, SPPersistedObject parent) : this(name, parent, Guid.NewGuid()) { }

        public SPPersistedObject(string name, SPPersistedObject parent, Guid id)
        {
            X = new XElement("PersistedObject", new XAttribute("id", id), new XAttribute("name", name),
                new XAttribute("type", GetType().AssemblyQualifiedName));
            Parent = parent;
        }

        public SPPersistedObject Parent { get; private set; }

        /// <summary>The object's element in the farm as the file holds it now, when another process
        /// (the timer service, stsadm) rewrote the file since this object was read.</summary>
        internal XElement Fresh
        {
            get
            {
                if (X.Document != null && X.Document != FarmStore.Root.Document)
                    X = FarmStore.FindById(Id) ?? X;
                return X;
            }
        }
        public virtual Guid Id { get { return FarmStore.GetId(X); } }
        public virtual string Name { get { return FarmStore.Get(X, "name"); } }
        public virtual string DisplayName { get { return FarmStore.Get(X, "displayName", Name); } }

        private IEnumerable<FieldInfo> PersistedFields
        {
            get
            {
                return GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(f => f.IsDefined(typeof(PersistedAttribute), true));
            }
        }

        public virtual void Update()
        {
            if (X.Parent == null)
            {
                XElement parent = Parent == null || Parent.X == null ? null : Parent.X;
                FarmStore.Section(parent ?? FarmStore.Root, "PersistedObjects").Add(X);
            }
            foreach (FieldInfo f in PersistedFields)
            {
                X.Elements("Field").Where(e => FarmStore.Get(e, "name") == f.Name).Remove();
                object v = f.GetValue(this);
                X.Add(new XElement("Field", new XAttribute("name", f.Name), v == null ? string.Empty : v.ToString()));
            }
            FarmStore.Save();
        }

        public virtual void Delete()
        {
            Fresh.Remove();
            FarmStore.Save();
        }

        internal static SPPersistedObject Wrap(XElement x)
        {
            switch (x.Name.LocalName)
            {
                case "Job": return new SPJobDefinition(x);
                case "PersistedObject":
                    SPPersistedObject o = (SPPersistedObject)Activator.CreateInstance(Type.GetType(FarmStore.Get(x, "type"), true));
                    o.X = x;
                    foreach (FieldInfo f in o.PersistedFields)
                    {
                        XElement v = x.Elements("Field").FirstOrDefault(e => FarmStore.Get(e, "name") == f.Name);
                        if (v != null) f.SetValue(o, Convert.ChangeType(v.Value, f.FieldType));
                    }
                    return o;
            }
            return null;
        }
    }

    public class SPFarm : SPPersistedObject
    {
        private SPFarm() { X = FarmStore.Root; }

        /// <summary>
        /// Each call builds a new object over the farm file, so this stub always gives a farm.
        /// SharePoint's SPFarm.Local is null on a machine that is not joined to a farm.
        /// </summary>
        public static SPFarm Local { get { return new SPFarm(); } }

        public SPSolutionCollection Solutions { get { return new SPSolutionCollection(); } }

        public IEnumerable<SPService> Services
        {
            get { return FarmStore.Section("Services").Elements("Service").Select(SPService.Wrap).ToList(); }
        }

        public IEnumerable<SPWebApplication> WebApplications
        {
            get { return FarmStore.Section("WebApplications").Elements("WebApplication").Select(w => new SPWebApplication(w)).ToList(); }
        }

        /// <summary>The farm's timer job definitions, of its services and web applications.</summary>
        public IEnumerable<SPJobDefinition> JobDefinitions
        {
            get { return FarmStore.All("Job").Select(j => new SPJobDefinition(j)).ToList(); }
        }

        /// <summary>True when the user running this process is among the farm's administrators.</summary>
        public bool CurrentUserIsAdministrator()
        {
            string user = Environment.UserName;
            return FarmStore.Section("Administrators").Elements("User")
                .Any(u => string.Equals(FarmStore.Get(u, "name"), user, StringComparison.OrdinalIgnoreCase));
        }

        public SPPersistedObject GetObject(Guid id)
        {
            XElement x = FarmStore.FindById(id);
            return x == null ? null : Wrap(x);
        }
    }

    public enum SPSolutionOperationResult { NoOperationPerformed = 0, DeploymentSucceeded = 1, DeploymentFailedFileCopy = 2, DeploymentFailedFeatureInstall = 3, DeploymentFailedCabExtraction = 4, DeploymentWarningsOccurred = 5, RetractionSucceeded = 6 }

    public class SPSolutionCollection
    {
        private XElement Store { get { return FarmStore.Section("Solutions"); } }

        /// <summary>Adds the package: a zip holding manifest.xml, whose Solution element gives the
        /// SolutionId; ApplicationResourceFiles, or assemblies deployed to the web application, make it
        /// carry web application resources.</summary>
        public SPSolution Add(string solutionPath)
        {
            XElement manifest;
            using (ZipArchive zip = ZipFile.OpenRead(solutionPath))
            {
                ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => string.Equals(e.FullName, "manifest.xml", StringComparison.OrdinalIgnoreCase));
                if (entry == null) throw new SPException("The solution file " + solutionPath + " holds no manifest.xml.");
                using (Stream s = entry.Open()) manifest = XElement.Load(s);
            }
            Guid id = new Guid((string)manifest.Attribute("SolutionId"));
            string name = Path.GetFileName(solutionPath).ToLowerInvariant();
            if (this[id] != null || Store.Elements("Solution").Any(s => FarmStore.Get(s, "name") == name))
                throw new SPException("A solution with the same name \"" + name + "\" or id \"" + id + "\" already exists in the solution store.");
            bool webResources = manifest.Descendants().Any(e => e.Name.LocalName == "ApplicationResourceFiles" || e.Name.LocalName == "Assemblies" && e.Elements().Any(a => (string)a.Attribute("DeploymentTarget") == "WebApplication"));
            XElement x = new XElement("Solution", new XAttribute("id", id), new XAttribute("name", name),
                new XAttribute("containsWebApplicationResource", webResources.ToString().ToLowerInvariant()),
                new XAttribute("deployed", "false"));
            Store.Add(x);
            FarmStore.Save();
            return new SPSolution(x);
        }

        public SPSolution this[Guid id]
        {
            get
            {
                XElement x = Store.Elements("Solution").FirstOrDefault(s => FarmStore.GetId(s) == id);
                return x == null ? null : new SPSolution(x);
            }
        }

        public SPSolution this[string name]
        {
            get
            {
                XElement x = Store.Elements("Solution").FirstOrDefault(s => string.Equals(FarmStore.Get(s, "name"), name, StringComparison.OrdinalIgnoreCase));
                return x == null ? null : new SPSolution(x);
            }
        }
    }

    public class SPSolution : SPPersistedObject
    {
        internal SPSolution(XElement x) { X = x; }

        public bool ContainsWebApplicationResource { get { return FarmStore.GetBool(Fresh, "containsWebApplicationResource"); } }
        public bool Deployed { get { return FarmStore.GetBool(Fresh, "deployed"); } }

        /// <summary>Named only by the installers' uncalled CheckRetraction: the stand-in records no result.</summary>
        public SPSolutionOperationResult LastOperationResult
        {
            get { return SPSolutionOperationResult.NoOperationPerformed; }
        }

        public Collection<SPWebApplication> DeployedWebApplications
        {
            get
            {
                return new Collection<SPWebApplication>(Fresh.Elements("DeployedTo")
                    .Select(d => FarmStore.FindById(new Guid(FarmStore.Get(d, "webApplication"))))
                    .Where(w => w != null).Select(w => new SPWebApplication(w)).ToList());
            }
        }

        /// <summary>Schedules a one-time retraction job from every place the solution is deployed.</summary>
        public void Retract(DateTime jobTime)
        {
            ScheduleJob("retract", jobTime, null);
        }

        public void Retract(DateTime jobTime, Collection<SPWebApplication> applications)
        {
            ScheduleJob("retract", jobTime, applications);
        }

        /// <summary>Schedules a one-time deployment job (to the given web applications, or globally).</summary>
        public void Deploy(DateTime jobTime, bool globalInstallWPPackDlls, Collection<SPWebApplication> applications, bool force)
        {
            // The globalInstallWPPackDlls and force arguments are ignored here. In SharePoint,
            // force lets the deployment overwrite files that are already in place.
            ScheduleJob("deploy", jobTime, applications);
        }

        private void ScheduleJob(string pAction, DateTime pTime, Collection<SPWebApplication> pApps)
        {
            if (Fresh.Elements("PendingJob").Any())
                throw new SPException("A deployment or retraction is already under way for the solution \"" + Name + "\".");
            XElement job = new XElement("PendingJob", new XAttribute("action", pAction), new XAttribute("time", pTime.ToString("o")));
            if (pApps != null)
                foreach (SPWebApplication app in pApps)
                    job.Add(new XElement("WebApplication", new XAttribute("id", app.Id)));
            X.Add(job);
            FarmStore.Save();
        }

        /// <summary>Runs the solution's one-time jobs that are due (what the timer service does).</summary>
        public static int RunDueJobs(DateTime pNow)
        {
            int ran = 0;
            foreach (XElement job in FarmStore.All("PendingJob").ToList())
            {
                if (DateTime.Parse(FarmStore.Get(job, "time"), null, System.Globalization.DateTimeStyles.RoundtripKind) > pNow) continue;
                XElement sol = job.Parent;
                List<string> apps = job.Elements("WebApplication").Select(a => FarmStore.Get(a, "id")).ToList();
                bool all = apps.Count == 0;
                if (FarmStore.Get(job, "action") == "retract")
                {
                    sol.Elements("DeployedTo").Where(d => all || apps.Contains(FarmStore.Get(d, "webApplication"))).Remove();
                    if (!sol.Elements("DeployedTo").Any()) FarmStore.Set(sol, "deployed", false);
                }
                else
                {
                    // When a Deploy names no web applications and the solution carries web
                    // application resources, this stub deploys to every web application in the
                    // farm. SharePoint refuses such a call with an SPException.
                    if (all && FarmStore.GetBool(sol, "containsWebApplicationResource"))
                        apps = FarmStore.Section("WebApplications").Elements("WebApplication").Select(w => FarmStore.GetId(w).ToString()).ToList();
                    foreach (string app in apps.Where(a => !sol.Elements("DeployedTo").Any(d => FarmStore.Get(d, "webApplication") == a)))
                        sol.Add(new XElement("DeployedTo", new XAttribute("webApplication", app)));
                    FarmStore.Set(sol, "deployed", true);
                }
                job.Remove();
                ran++;
            }
            FarmStore.Save();
            return ran;
        }
    }

    public enum SPUrlZone { Default = 0, Intranet = 1, Internet = 2, Custom = 3, Extranet = 4 }

    public class SPIisSettings
    {
        public DirectoryInfo Path { get; internal set; }
    }

    public class SPWebApplication : SPPersistedObject
    {
        internal SPWebApplication(XElement x) { X = x; }

        public Dictionary<SPUrlZone, SPIisSettings> IisSettings
        {
            get
            {
                return X.Elements("Zone").ToDictionary(
                    z => (SPUrlZone)Enum.Parse(typeof(SPUrlZone), FarmStore.Get(z, "name")),
                    z => new SPIisSettings { Path = new DirectoryInfo(FarmStore.Get(z, "path")) });
            }
        }

        public SPSiteCollection Sites { get { return new SPSiteCollection(X.Elements("Site")); } }
    }

    /// <summary>The site collections of a web application.</summary>
    public class SPSiteCollection : IEnumerable
    {
        private readonly List<XElement> mSites;

        internal SPSiteCollection(IEnumerable<XElement> pSites) { mSites = pSites.ToList(); }

        public IEnumerator GetEnumerator()
        {
            return mSites.Select(s => new SPSite(s)).GetEnumerator();
        }
    }

    public class SPService : SPPersistedObject
    {
        internal SPService() { }

        internal static SPService Wrap(XElement x)
        {
            SPService s = FarmStore.Get(x, "type") == "SearchService"
                ? new Microsoft.Office.Server.Search.Administration.SearchService()
                : new SPService();
            s.X = x;
            return s;
        }

        public IEnumerable<SPJobDefinition> JobDefinitions
        {
            get { return X.Elements("Job").Select(j => new SPJobDefinition(j)).ToList(); }
        }
    }

    /// <summary>A timer job definition. Running it records its last run time, as the timer service
    /// would once the job's work is done.</summary>
    public class SPJobDefinition : SPPersistedObject
    {
        internal SPJobDefinition(XElement x) { X = x; }

        public string Title { get { return FarmStore.Get(X, "title", Name); } set { FarmStore.Set(X, "title", value); } }
        public bool IsDisabled { get { return FarmStore.GetBool(X, "disabled"); } set { FarmStore.Set(X, "disabled", value); } }

        public DateTime LastRunTime
        {
            get { string v = FarmStore.Get(X, "lastRun"); return v == null ? DateTime.MinValue : DateTime.Parse(v, null, System.Globalization.DateTimeStyles.RoundtripKind); }
        }

        public SPWebApplication WebApplication
        {
            get { return X.Parent.Name == "WebApplication" ? new SPWebApplication(X.Parent) : null; }
        }

        public SPService Service
        {
            get { return X.Parent.Name == "Service" ? SPService.Wrap(X.Parent) : null; }
        }

        public SPSchedule Schedule
        {
            get { return SPSchedule.FromXml(X.Element("Schedule")); }
            set { X.Elements("Schedule").Remove(); if (value != null) X.Add(value.ToXml()); }
        }

        public virtual void Execute(Guid targetInstanceId)
        {
            FarmStore.Set(X, "lastRun", DateTime.Now.ToString("o"));
            FarmStore.Save();
        }

        public void RunNow()
        {
            // This runs Execute at once, in this process, and Execute only records the run time.
            // SharePoint's RunNow asks the timer service to run the job soon, and the base Execute
            // does no work of its own.
            Execute(Id);
        }
    }

    public abstract class SPSchedule
    {
        internal XElement ToXml()
        {
            XElement x = new XElement("Schedule", new XAttribute("type", GetType().Name));
            foreach (PropertyInfo p in GetType().GetProperties())
                x.SetAttributeValue(p.Name, p.GetValue(this, null));
            return x;
        }

        internal static SPSchedule FromXml(XElement x)
        {
            if (x == null) return null;
            SPSchedule s = (SPSchedule)Activator.CreateInstance(Type.GetType(typeof(SPSchedule).Namespace + "." + FarmStore.Get(x, "type"), true));
            foreach (PropertyInfo p in s.GetType().GetProperties())
            {
                string v = FarmStore.Get(x, p.Name);
                if (v != null) p.SetValue(s, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, v) : Convert.ChangeType(v, p.PropertyType), null);
            }
            return s;
        }
    }

    public class SPMinuteSchedule : SPSchedule
    {
        public int BeginSecond { get; set; }
        public int EndSecond { get; set; }
        public int Interval { get; set; }
    }

    public class SPHourlySchedule : SPSchedule
    {
        public int BeginMinute { get; set; }
        public int EndMinute { get; set; }
    }

    public class SPDailySchedule : SPSchedule
    {
        public int BeginHour { get; set; }
        public int BeginMinute { get; set; }
        public int BeginSecond { get; set; }
        public int EndHour { get; set; }
        public int EndMinute { get; set; }
        public int EndSecond { get; set; }
    }

    public class SPWeeklySchedule : SPDailySchedule
    {
        public DayOfWeek BeginDayOfWeek { get; set; }
        public DayOfWeek EndDayOfWeek { get; set; }
    }

    public class SPMonthlySchedule : SPDailySchedule
    {
        public int BeginDay { get; set; }
        public int EndDay { get; set; }
    }
}
