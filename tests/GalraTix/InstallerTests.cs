/*
 * Builds a throwaway setup layout under a per-instance temp root, runs the installer under mono
 * with MONO_REGISTRY_PATH pointed at hand-written registry XML, and checks what the installer
 * leaves behind. AddKey writes the registry entries. RunUntilMessage copies the built assemblies
 * into the setup layout, starts the installer, and polls MessageWindows through xdotool until a
 * new window with the message-box title appears. RunInRevit compiles a small host program into the
 * fake Revit folder; that program loads the installed add-in and evaluates one formula. Dispose
 * removes the root folder, but the add-ins folder sits outside it and is cleaned by the test that
 * uses it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.GalraTix
{
    /// <summary>
    /// The installer run as a user runs it (mono GalraTix.exe, setup folder MelriLixFiles/ beside it), against
    /// a private Mono registry (MONO_REGISTRY_PATH) holding a Revit 2022 uninstall entry.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// Used as the uninstall subkey name in the fake registry.
        /// </summary>
        const string Revit2022 = "{7346B4A0-2200-0510-0409-705C0D862004}";
        /// <summary>
        /// Window title that MessageWindows searches for; a new visible window with this title
        /// counts as the installer's closing message box.
        /// </summary>
        const string Title = "RenleDor Revit Add-in";
        /// <summary>
        /// Unique per test instance through a GUID; holds the fake registry, the setup folder and
        /// the fake Revit install.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "galratix-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Fixed path outside root, so files in it persist between tests and runs.
        /// </summary>
        readonly string addinsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AutoDesk/Revit/Addins/2022");

        public void Dispose()
        {
            // Recursive delete; root always exists by now, because both tests call AddKey, which
            // creates folders under it.
            Directory.Delete(root, true);
        }

        [Fact]
        public void InstallsIntoTheRevit2022FoundInTheRegistry()
        {
            string install = Path.Combine(root, "Revit 2022");
            Directory.CreateDirectory(install);
            Directory.CreateDirectory(addinsDir);
            string addin = Path.Combine(addinsDir, "RenleDorRevitLinkRibbon2022.addin");
            // Removed first, so the Contains assertion below can only pass on a manifest written
            // by this run.
            File.Delete(addin);
            // Uninstall entry whose InstallLocation points at the fake Revit folder.
            AddKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + Revit2022, "InstallLocation", install, "DisplayName", "Revit 2022");
            // Written in both tests, so the uninstall entry is the only registry difference
            // between them.
            AddKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Local DB\Installed Versions\11.0", "ParentInstance", "MSSQL");

            // True only if a new message-box window appeared before the installer exited or the
            // poll timed out.
            Assert.True(RunUntilMessage());

            string target = Path.Combine(install, "RenleDorAddin2022");
            // Every file the layout supplied must arrive here, including NCalc.dll from the
            // version folder and the image from the MelriLixFiles root.
            foreach (string f in new[] { "MelriLix.dll", "BelveVo.dll", "TalvaTo.dll", "NCalc.dll", "RevitAddPanel2022.dll", "MS_32x32.png" })
                Assert.True(File.Exists(Path.Combine(target, f)), f);
            // The expected 8 is 2 × 3.5 + 1: the formula h=2*b+1 with b taken as the section's D1
            // of 3.5, printed through ToString.
            Assert.Equal("8", RunInRevit(install, Path.Combine(target, "MelriLix.dll"), "h=2*b+1;", "3.5"));
            // The manifest must hold the absolute add-in path joined with a backslash, whatever
            // separator the host uses.
            Assert.Contains("<Assembly>" + install + @"\RenleDorAddin2022\RevitAddPanel2022.dll</Assembly>", File.ReadAllText(addin));
            // Cleans the shared add-ins folder for later runs.
            File.Delete(addin);
        }

        [Fact]
        public void NoRevitInstallsNothing()
        {
            // An uninstall entry with a different subkey name, its InstallLocation pointing at
            // root.
            AddKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\Other", "InstallLocation", root);
            AddKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Local DB\Installed Versions\11.0", "ParentInstance", "MSSQL");

            Assert.True(RunUntilMessage());
            // Nothing may be created under the location the unrelated entry names.
            Assert.False(Directory.Exists(Path.Combine(root, "RenleDorAddin2022")));
        }

        void AddKey(string key, params string[] nameValues)
        {
            // The folder path mirrors the key path, with slashes and lowercase, e.g.
            // ...\Uninstall\Other becomes
            // software/microsoft/windows/currentversion/uninstall/other under LocalMachine.
            string dir = Path.Combine(root, "registry", "LocalMachine", key.Replace('\\', '/').ToLowerInvariant());
            Directory.CreateDirectory(dir);
            string xml = "<values>\n";
            // nameValues holds name/value pairs: index i is the name and i + 1 the value, so an
            // odd count throws IndexOutOfRangeException.
            for (int i = 0; i < nameValues.Length; i += 2)
                xml += "<value name=\"" + nameValues[i] + "\"\ntype=\"string\">" + nameValues[i + 1] + "</value>\n";
            // Overwrites any earlier values.xml, so a second AddKey on the same key replaces its
            // values rather than adding to them.
            File.WriteAllText(Path.Combine(dir, "values.xml"), xml + "</values>\n");
        }

        /// <summary>Lays out the setup folder, runs the installer and waits for its closing message box.</summary>
        bool RunUntilMessage()
        {
            string bin = Path.Combine(root, "bin");
            // Version folder 2022 under MelriLixFiles next to the exe; the assemblies go into its
            // x64 subfolder.
            string setup = Path.Combine(bin, "MelriLixFiles", "2022");
            Directory.CreateDirectory(Path.Combine(setup, "x64"));
            string built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in new[] { "MelriLix.dll", "BelveVo.dll" })
                File.Copy(Path.Combine(built, f), Path.Combine(setup, "x64", f));
            // TalvaTo.exe is copied under a .dll name, and MelriLix.dll is copied again as
            // RevitAddPanel2022.dll, so the layout holds every file name the first test expects in
            // the add-in folder.
            File.Copy(Path.Combine(built, "TalvaTo.exe"), Path.Combine(setup, "x64", "TalvaTo.dll"));
            File.Copy(Path.Combine(built, "MelriLix.dll"), Path.Combine(setup, "x64", "RevitAddPanel2022.dll"));
            File.Copy(Path.Combine(built, "NCalc.dll"), Path.Combine(setup, "NCalc.dll"));
            // Walks four levels up from the test output folder to the GalraTix project's own
            // MelriLixFiles, which supplies the manifest and the image.
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../GalraTix/MelriLixFiles");
            File.Copy(Path.Combine(shipped, "2022", "RenleDorRevitLinkRibbon2022.addin"), Path.Combine(setup, "RenleDorRevitLinkRibbon2022.addin"));
            File.Copy(Path.Combine(shipped, "MS_32x32.png"), Path.Combine(bin, "MelriLixFiles", "MS_32x32.png"));
            // Empty library folders; only their existence is set up.
            foreach (string d in new[] { "Structural Columns", "Structural Framing" })
                Directory.CreateDirectory(Path.Combine(bin, "MelriLixFiles", "Revit libraries", d));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GalraTix.exe"), Path.Combine(bin, "GalraTix.exe"));

            // Path quoted so spaces in the temp path survive argument splitting.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "GalraTix.exe") + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            // Snapshot taken before the start, so matching windows that are already open, such as
            // those from another test, are not taken for this run's message box.
            var before = MessageWindows();
            using (Process installer = Process.Start(start))
            {
                bool shown = false;
                // Polls every 200 ms for at most 300 rounds, about 60 seconds, and stops early
                // when a new window shows or the process exits.
                for (int i = 0; i < 300 && !shown && !installer.HasExited; i++)
                {
                    System.Threading.Thread.Sleep(200);
                    shown = MessageWindows().Exists(id => !before.Contains(id));
                }
                // An installer still running, whether at its message box or after the timeout, is
                // killed so the test does not hang.
                if (!installer.HasExited) installer.Kill();
                return shown;
            }
        }

        /// <summary>
        /// A program in the Revit folder, RevitAPI.dll beside it as in Revit's, loads the installed add-in from its own
        /// folder as Revit does: its LinkManager loads and one formula section is evaluated through FamilyUtils.
        /// </summary>
        string RunInRevit(string revitFolder, string melriLix, params string[] formulaAndB)
        {
            // Host program arguments: a[0] is the add-in path, a[1] the formula for h and a[2] the
            // D1 text; the program prints the h value from the map, or "no value" if the map has
            // no h.
            const string source = @"using System; using System.Collections.Generic; using System.Reflection;
class Revit { static void Main(string[] a) {
    var addin = Assembly.LoadFrom(a[0]);
    addin.GetType(""MelriLix.LinkManager"", true);
    object info = Activator.CreateInstance(addin.GetType(""MelriLix.MSFamilyMappingInfo""));
    info.GetType().GetField(""ParameterMap"").SetValue(info, new Dictionary<string, string> { { ""b"", ""b"" }, { ""h"", a[1] } });
    object section = Activator.CreateInstance(addin.GetType(""MelriLix.Section""));
    section.GetType().GetField(""D1"").SetValue(section, double.Parse(a[2]));
    var map = (Dictionary<string, double>)addin.GetType(""MelriLix.FamilyUtils"")
        .GetMethod(""GetRevitNameSectionValueMap"", new[] { info.GetType(), section.GetType() }).Invoke(null, new[] { info, section });
    Console.Write(map.ContainsKey(""h"") ? map[""h""].ToString() : ""no value"");
} }";
            // Placed beside the host exe, so the add-in's reference to RevitAPI resolves from the
            // application folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RevitAPI.dll"), Path.Combine(revitFolder, "RevitAPI.dll"));
            string exe = Path.Combine(revitFolder, "Revit.exe");
            // Compiled into Revit.exe inside the fake install with only System.dll referenced; the
            // add-in is reached through reflection alone.
            var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new System.CodeDom.Compiler.CompilerParameters(new[] { "System.dll" }, exe, false) { GenerateExecutable = true }, source);
            // Any compile error fails the test here, and the errors are listed.
            Assert.Empty(compiled.Errors);
            // Each argument is quoted, e.g. ... "MelriLix.dll" "h=2*b+1;" "3.5".
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + melriLix + "\" \"" + string.Join("\" \"", formulaAndB) + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process revit = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child.
                string output = revit.StandardOutput.ReadToEnd();
                revit.WaitForExit();
                return output;
            }
        }

        /// <summary>The visible windows titled as the installer's message boxes (other tests' windows may be among them).</summary>
        static System.Collections.Generic.List<string> MessageWindows()
        {
            // xdotool prints one window id per line for each visible window whose name matches
            // Title.
            using (Process search = Process.Start(new ProcessStartInfo("xdotool", "search --onlyvisible --name \"" + Title + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string ids = search.StandardOutput.ReadToEnd();
                search.WaitForExit();
                // Empty output gives an empty list; ids are compared as plain strings.
                return new System.Collections.Generic.List<string>(ids.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    }
}
