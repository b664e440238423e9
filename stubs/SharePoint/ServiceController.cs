// Stand-in for Windows' service control manager (System.ServiceProcess.ServiceController): the
// services SPAdmin, SPTimerV3 and OSearch and their status are kept in the farm file, since Mono's
// ServiceController throws NotImplementedException.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending = 2, StopPending = 3, Running = 4, ContinuePending = 5, PausePending = 6, Paused = 7 }

    public class ServiceController : IDisposable
    {
        public ServiceController() { }
        public ServiceController(string name) { ServiceName = name; }

        public string ServiceName { get; set; }

        private XElement Entry
        {
            get
            {
                XElement x = FarmStore.Section("WindowsServices").Elements("Service")
                    .FirstOrDefault(s => string.Equals(FarmStore.Get(s, "name"), ServiceName, StringComparison.OrdinalIgnoreCase));
                if (x == null) throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
                return x;
            }
        }

        public ServiceControllerStatus Status
        {
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), FarmStore.Get(Entry, "status", "Stopped")); }
        }

        /// <summary>
        /// Start and Stop set the new status at once and save it, while Windows first reports
        /// StartPending or StopPending until the service finishes.
        /// </summary>
        public void Start() { SetStatus(ServiceControllerStatus.Running, ServiceControllerStatus.Stopped); }
        public void Stop() { SetStatus(ServiceControllerStatus.Stopped, ServiceControllerStatus.Running); }

        private void SetStatus(ServiceControllerStatus pTo, ServiceControllerStatus pFrom)
        {
            XElement x = Entry;
            if (Status != pFrom) throw new InvalidOperationException("Cannot change service " + ServiceName + " on computer '.': it is " + Status + ".");
            FarmStore.Set(x, "status", pTo);
            FarmStore.Save();
        }

        /// <summary>
        /// Refresh does nothing here: Windows' class caches Status until Refresh is called, but
        /// this Status reads the farm file on every call.
        /// </summary>
        public void Refresh() { }
        public void Dispose() { }
    }
}
