// Stand-in for installutil.exe (Mono's runs Install on /uninstall too): "install" runs the
// assembly's [RunInstaller(true)] installers' Install then Commit, rolling back on failure;
// "uninstall" runs their Uninstall. Usage: InstallerHost.exe install|uninstall <assembly>.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

namespace InstallerHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || (args[0] != "install" && args[0] != "uninstall"))
            {
                Console.Error.WriteLine("Usage: InstallerHost.exe install|uninstall <assembly>");
                return 2;
            }
            Assembly assembly = Assembly.LoadFrom(args[1]);
            foreach (Type type in assembly.GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t) && !t.IsAbstract))
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run == null || !run.RunInstaller) continue;
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = new InstallContext(null, new string[0]);
                IDictionary state = new Hashtable();
                try
                {
                    if (args[0] == "install")
                    {
                        installer.Install(state);
                        installer.Commit(state);
                    }
                    else
                    {
                        installer.Uninstall(state);
                    }
                    Console.WriteLine("The " + args[0] + " of " + type.FullName + " completed.");
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("An exception occurred during the " + args[0] + " of " + type.FullName + ": " + ex.Message);
                    if (args[0] == "install")
                    {
                        try { installer.Rollback(state); }
                        catch (Exception rollback) { Console.Error.WriteLine("Rollback: " + rollback.Message); }
                    }
                    // The first failure ends the run: earlier installers stay committed and later
                    // ones never run, whereas installutil.exe installs all of them in one
                    // transaction and rolls all back.
                    return 1;
                }
            }
            return 0;
        }
    }
}
