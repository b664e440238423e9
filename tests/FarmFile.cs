using System;
using System.IO;
using System.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talnevan.Tests
{
    /// <summary>A fresh copy of the tests' farm in a folder of its own, named to the stand-in by
    /// SP_FARM_FILE and SP_HIVE, with a web request for SPContext when one is asked for.</summary>
    public sealed class FarmFile : IDisposable
    {
        /// <summary>The tests' build folder, where their data files are.</summary>
        public static readonly string Bin = System.IO.Path.GetDirectoryName(typeof(FarmFile).Assembly.Location);

        public readonly string Folder;
        public readonly string Path;

        public FarmFile(string pListQuery = null)
        {
            Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(System.IO.Path.Combine(Folder, "site"));
            Path = System.IO.Path.Combine(Folder, "farm.xml");
            Write(Path, System.IO.Path.Combine(Folder, "site"));
            Environment.SetEnvironmentVariable("SP_FARM_FILE", Path);
            Environment.SetEnvironmentVariable("SP_HIVE", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(Folder, "appdata"));
            HttpContext.Current = pListQuery == null ? null
                : new HttpContext(new HttpRequest("default.aspx", "http://127.0.0.1:8080/default.aspx", pListQuery), new HttpResponse(new StringWriter()));
        }

        public string Text { get { return File.ReadAllText(Path); } }

        /// <summary>Writes the tests' farm to pPath: the user running the tests is its administrator and
        /// pSiteFolder its site folder.</summary>
        public static void Write(string pPath, string pSiteFolder)
        {
            string source = System.IO.Path.Combine(Bin, "data", "farm.xml");
            File.WriteAllText(pPath, File.ReadAllText(source).Replace("\"USER\"", "\"" + Environment.UserName + "\"").Replace("HIVE/site", pSiteFolder));
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            Directory.Delete(Folder, true);
        }
    }
}
