/*
 * Installs the RenleDor add-in into each Revit 2020–2022 installation it finds, then makes sure a
 * LocalDB runtime is present and reports which versions were set up. Main builds candidate
 * uninstall-key names and, for each one that exists under the machine's Uninstall key, does four
 * things: reads that version's install location, copies assemblies from the setup folder beside
 * the executable into an add-in folder there, seeds shared databases under the common application
 * data folder, and then calls AddCommands and copyRenleDorRevitFamilies. AddCommands registers the
 * add-in for that year and returns whether it succeeded; only a true result adds the version's
 * display name to the summary. File-copy failures end the whole run with a message box, while
 * other failures inside one version's pass are reported and the loop moves on to the next
 * candidate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

namespace GalraTix
{
    /// <summary>
    /// Holds only static members. Main calls AddCommands and copyRenleDorRevitFamilies once per
    /// matching uninstall key, passing paths it has already built with trailing backslashes.
    /// </summary>
    internal sealed class MSRvtSetup
    {
        private static int RemovePreviousAddin = 0;

        /// <summary>
        /// Main has three layers of error handling. An outer catch ends the run, a per-key catch
        /// reports an error and moves to the next key, and inner catches around directory creation
        /// and file copying show a message and return from Main, which also skips the LocalDB check
        /// and the summary.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            bool is64Platform = false;
            int revitYear;
            String DisplayName = "";
            String RevitInstallPath = "";
            // Collects one DisplayName plus a carriage return per successful registration; whether
            // it is empty decides which final message appears.
            String InstalledComponents = "";
            // Name of the folder created inside the Revit install location. Every copied assembly,
            // the icon and the path written into the manifest sit under RevitInstallPath +
            // AddinFolderName.
            string AddinFolderName = "RenleDorAddin2022";

            try
            {
                // Source root for all setup files is the executable's folder plus MelriLixFiles\.
                // Because it ends in a backslash, names are appended without a separator, e.g.
                // SetupPath + "2022\" + "x64\" gives the platform folder.
                string SetupPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\MelriLixFiles\";

                // Products are looked up below this key by exact subkey name rather than by
                // enumeration. If the key cannot be opened, GetSubKeyNames throws and the outer
                // catch reports it.
                RegistryKey UninstReg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
                var subKeyNames = UninstReg.GetSubKeyNames();
                string SectionMappingAssemblyFile = string.Empty;
                string ElsaLixAssemblyFile = string.Empty;
                string NCalcAssemblyFile = string.Empty;
                string LinkWindowAssemblyFile = string.Empty;
                int[] yrs = { 2022, 2021, 2020 };       // version numbers of Revit
                int[] engs = { 2, 5 };                  // English and Metric dist
                int rUninstReg;
                // IntPtr.Size is the pointer size of the running process, so a 32-bit process on
                // 64-bit Windows takes the 32-bit path. In that case rUninstReg becomes 0, and the
                // x86 assemblies and x86 LocalDB package are used.
                if (IntPtr.Size == 4)
                {
                    rUninstReg = 0;
                }                                   // is 32 bit
                else
                {
                    rUninstReg = 1;
                    is64Platform = true;
                }                                   // is 64 bit
                int[] mydist = { 0, 1 };                // install or user distro
                int[] mylang = { 409, 0 };              // United States English = 409

                // try to back build part of the string to see if Revit is installed on this username-less system
                var possible = new List<Tuple<int, string>>();          // Rvt Year, GUID
                // Builds 3 years × 2 unit variants × 2 distributions × 2 languages = 24 candidate
                // names, years in the order 2022, 2021, 2020. For y = 2022, eng = 2, a 64-bit
                // process, dst = 0 and lng = 409 the name is
                // {7346B4A0-2200-0210-0409-705C0D862004}; lng = 0 puts 0000 in that group instead.
                for (int k = 0; k < yrs.Length; k++)
                {
                    int y = yrs[k];
                    for (int z = 0; z < engs.Length; z++)
                    {
                        int eng = engs[z];
                        for (int d = 0; d < mydist.Length; d++)
                        {
                            int dst = mydist[d];
                            for (int l = 0; l < mylang.Length; l++)
                            {
                                int lng = mylang[l];
                                possible.Add(new Tuple<int, string>(y, "{7346B4A0-" + (y - 2000).ToString(@"00") + "00-" + eng.ToString(@"00") + rUninstReg.ToString(@"0") + dst.ToString(@"0") + "-" + lng.ToString(@"0000") + "-705C0D862004}"));
                            }
                        }
                    }
                }


                int ig = 0;
                // Every candidate whose key exists is installed in turn, so several Revit years
                // can be served in one run. If two candidates of the same year both exist, that
                // year is processed twice and the same files are overwritten.
                for (int ik = 0; ik < possible.Count; ik++)
                {
                    var revitUninstKey =UninstReg.OpenSubKey(possible[ik].Item2);
                    if (revitUninstKey != null)
                    {
                        // Exceptions from this try that are not caught further in show a message
                        // naming the version, and the loop continues with the next candidate key.
                        try
                        {
                            revitYear = possible[ik].Item1;
                            // Per-year source folder, e.g. MelriLixFiles\2022\. It holds the
                            // .addin template and NCalc.dll, while its x86 or x64 subfolder holds
                            // the bitness-specific assemblies.
                            String SetupPathYearPath = SetupPath + revitYear.ToString() + @"\";

                            string SetupPathPlatformPath = SetupPathYearPath;
                            if (is64Platform)
                            {
                                SetupPathPlatformPath += "x64" + @"\";
                            }
                            else
                            {
                                SetupPathPlatformPath += "x86" + @"\";
                            }

                            // InstallLocation may lack a trailing backslash; one is appended so
                            // folder names can be concatenated directly.
                            RevitInstallPath = Conversions.ToString(revitUninstKey.GetValue("InstallLocation"));
                            if (!RevitInstallPath.EndsWith(@"\"))
                            {
                                RevitInstallPath += @"\";
                            }

                            // install path differs for versions before 2014
                            if (revitYear < 2014)
                            {
                                RevitInstallPath = RevitInstallPath + @"Program\";
                            }

                            // DisplayName is used only in message boxes and in the final list of
                            // installed versions.
                            DisplayName = Conversions.ToString(revitUninstKey.GetValue("DisplayName"));

                            // copy library files to revit addin folder
                            string ElsaLixAssemblyName = "MelriLix.dll";
                            string ElsaLixNetAssemblyName = "RevitAddPanel2022.dll";
                            string LinkWindowAssemblyName = "BelveVo.dll";
                            string SectionMappingAssemblyName = "TalvaTo.dll";
                            string NCalcAssemblyName = "NCalc.dll";

                            string SectionsDatabase = "Default Sections Database.mdf";
                            string SectionsMappingDatabase = "User Section Mapping Database.mdf";
                            string UserSectionsMappingDatabase = "User Section Direct Mapping Database.mdf";
                            string RenleDorSectionsMappingDatabase = "RenleDor Section Mapping Database.mdf";
                            // check if directory exists or not

                            if (!System.IO.Directory.Exists(RevitInstallPath + AddinFolderName))
                            {
                                // If the add-in folder cannot be created, Main returns at once, so
                                // no later version is attempted and no summary is shown.
                                try
                                {
                                    System.IO.Directory.CreateDirectory(RevitInstallPath + AddinFolderName);
                                }
                                catch (Exception ex)
                                {
                                    Interaction.MsgBox("Failed to create directory" + RevitInstallPath + AddinFolderName + "\r" + "\r" + ex.Message + "\r" + "\r" + "Installation of RenleDor Revit Add-ins aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                                    return;
                                }
                            }

                            // build destination paths of the add-in assemblies

                            if (System.IO.File.Exists(SetupPathPlatformPath + ElsaLixAssemblyName))
                            {
                                // Reached only when MelriLix.dll exists in the platform folder.
                                // Without it, this version gets no files, no registration and no
                                // entry in the summary, and no message is shown.
                                ElsaLixAssemblyFile = RevitInstallPath + AddinFolderName + @"\" + ElsaLixAssemblyName;
                                LinkWindowAssemblyFile = RevitInstallPath + AddinFolderName + @"\" + LinkWindowAssemblyName;
                                SectionMappingAssemblyFile = RevitInstallPath + AddinFolderName + @"\" + SectionMappingAssemblyName;
                                NCalcAssemblyFile = RevitInstallPath + AddinFolderName + @"\" + NCalcAssemblyName;


                                // Any exception in this block ends Main through the catch below,
                                // including one thrown by AddCommands while writing the manifest.
                                try
                                {
                                    // copy files
                                    System.IO.File.Copy(SetupPathPlatformPath + ElsaLixAssemblyName, ElsaLixAssemblyFile, true);
                                    System.IO.File.Copy(SetupPathPlatformPath + LinkWindowAssemblyName, LinkWindowAssemblyFile, true);
                                    System.IO.File.Copy(SetupPathPlatformPath + SectionMappingAssemblyName, SectionMappingAssemblyFile, true);
                                    // NCalc.dll is taken from the year folder, not the x86/x64
                                    // folder, so a single copy per year is used for both
                                    // bitnesses.
                                    System.IO.File.Copy(SetupPathYearPath + NCalcAssemblyName, NCalcAssemblyFile, true);

                                    // copy database files
                                    string SectionDatabasePath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RenleDor\RevitAddin\";
                                    // The permission change runs only when this folder is newly
                                    // created, so an existing installation keeps its current ACL.
                                    // The rule is set on the parent RenleDor folder with object
                                    // and container inheritance, so RevitAddin, the databases and
                                    // the per-year family folders copied later inherit it.
                                    if (!System.IO.Directory.Exists(SectionDatabasePath))
                                    {
                                        System.IO.Directory.CreateDirectory(SectionDatabasePath);

                                        // Grant full control on the common data folder to the Users group
                                        try
                                        {
                                            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
                                            var windowsIdentity = WindowsIdentity.GetCurrent();
                                            string isPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RenleDor";
                                            // get a reference to your known path to inspect
                                            var directoryInfo = new DirectoryInfo(isPath);
                                            // get the directory's current ACL
                                            DirectorySecurity fileSecurity = directoryInfo.GetAccessControl();
                                            // the Users group by its well-known SID, whose name differs with the language of Windows
                                            IdentityReference account = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                                            // add a full control permission
                                            fileSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                                            // write it back to the directory
                                            directoryInfo.SetAccessControl(fileSecurity);
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure to set the ACL does not stop the install.
                                            // It is logged as a warning in the Application event
                                            // log, and a failure to write that entry is ignored as
                                            // well.
                                            EventLogEntryType type = EventLogEntryType.Warning;
                                            EventLog eLog = new EventLog("Application");
                                            try
                                            {
                                                eLog.Source = "GalraTix";
                                                eLog.WriteEntry(ex.Message, type);
                                            }
                                            catch (Exception ex2)
                                            {
                                            }
                                        }
                                    }

                                    // copy individual missing files based on missing files
                                    if (System.IO.File.Exists(SetupPath + SectionsDatabase) && !System.IO.File.Exists(SectionDatabasePath + SectionsDatabase))
                                    {
                                        // These three databases are copied only when the setup
                                        // copy exists and no copy is at the destination yet, so
                                        // data already changed in them survives a reinstall.
                                        System.IO.File.Copy(SetupPath + SectionsDatabase, SectionDatabasePath + SectionsDatabase, true);
                                    }
                                    if (System.IO.File.Exists(SetupPath + UserSectionsMappingDatabase) && !System.IO.File.Exists(SectionDatabasePath + UserSectionsMappingDatabase))
                                    {
                                        System.IO.File.Copy(SetupPath + UserSectionsMappingDatabase, SectionDatabasePath + UserSectionsMappingDatabase, true);
                                    }
                                    if (System.IO.File.Exists(SetupPath + SectionsMappingDatabase) && !System.IO.File.Exists(SectionDatabasePath + SectionsMappingDatabase))
                                    {
                                        System.IO.File.Copy(SetupPath + SectionsMappingDatabase, SectionDatabasePath + SectionsMappingDatabase, true);
                                    }
                                    if (System.IO.File.Exists(SetupPath + RenleDorSectionsMappingDatabase))
                                    {
                                        // The RenleDor mapping database is replaced on every run
                                        // in which the setup copy exists. Its _log.ldf is then
                                        // deleted so the new .mdf is not paired with the
                                        // transaction log of the file it replaced. A failed delete
                                        // is reported, but the install continues.
                                        System.IO.File.Copy(SetupPath + RenleDorSectionsMappingDatabase, SectionDatabasePath + RenleDorSectionsMappingDatabase, true);
                                        try
                                        {
                                            string sqldbLogFileName = "RenleDor Section Mapping Database_log.ldf";
                                            // delete the log file of the replaced database
                                            if (System.IO.File.Exists(SectionDatabasePath + sqldbLogFileName))
                                            {
                                                System.IO.File.Delete(SectionDatabasePath + sqldbLogFileName);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Interaction.MsgBox("Failed to purge database log file." + "\r" + "\r" + ex.Message + "\r" + "\r", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                                        }
                                    }

                                    // This destination path is what AddCommands writes into the
                                    // manifest, so the registration points at this copy of the
                                    // add-in assembly.
                                    string AddinAssemblyFileDestination = RevitInstallPath + AddinFolderName + @"\" + ElsaLixNetAssemblyName;
                                    System.IO.File.Copy(SetupPathPlatformPath + ElsaLixNetAssemblyName, AddinAssemblyFileDestination, true);

                                    string ImageFileDestination = RevitInstallPath + AddinFolderName + @"\" + "MS_32x32.png";
                                    // The icon is taken from the root of the setup folder, not
                                    // from the year or platform folder.
                                    System.IO.File.Copy(SetupPath + "MS_32x32.png", ImageFileDestination, true);

                                    // check if addin file is added or not
                                    if (AddCommands(SetupPathYearPath, RevitInstallPath, AddinAssemblyFileDestination, DisplayName, revitYear))
                                    {
                                        // A version is listed only when AddCommands returns true.
                                        // A false return leaves the copied files in place, but the
                                        // version counts as not installed.
                                        InstalledComponents += DisplayName + "\r";
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Interaction.MsgBox("Failed to copy file " + ElsaLixAssemblyName + " to the " + RevitInstallPath + AddinFolderName + @" directory." + "\r" + "\r" + ex.Message + "\r" + "\r" + "Installation of " + DisplayName + " - RenleDor Revit Add-in aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                                    return;
                                }

                                // copy structural family files to the families directory based on the year
                                copyRenleDorRevitFamilies(SetupPath, DisplayName, revitYear);
                            }
                        }
                        catch (Exception ex)
                        {
                            Interaction.MsgBox("The following error occurred." + "\r" + "\r" + ex.Message + "\r" + "\r" + "Installation of " + DisplayName + " - RenleDor Revit Add-in aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                        }
                    }
                }

                // check if SQL LocalDb 12 is installed or not
                var localDbReg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server Local DB\Installed Versions\11.0");
                // This check runs after the Revit loop whether or not any version was found. It
                // looks only for the Installed Versions\11.0 key; if that key is absent, it starts
                // the bundled MSI matching the process bitness and blocks until that process
                // exits.
                if (localDbReg == null)
                {
                    if (is64Platform)
                    {
                        Interaction.MsgBox("SQL LocalDB 12 x64 is required and will now be installed.\rPlease complete the installation of this component.", MsgBoxStyle.OkOnly, null);
                        System.Diagnostics.Process.Start(SetupPath + "SqlLocalDB_x64.MSI").WaitForExit();
                    }
                    else
                    {
                        Interaction.MsgBox("SQL LocalDB 12 x86 is required and will now be installed.\rPlease complete the installation of this component.", MsgBoxStyle.OkOnly, null);
                        System.Diagnostics.Process.Start(SetupPath + "SqlLocalDB_x86.MSI").WaitForExit();
                    }
                }

                // Empty when no key matched, when MelriLix.dll was missing for every match, or
                // when every registration failed or hit the per-key catch. All of these cases show
                // this same message.
                if (string.IsNullOrEmpty(InstalledComponents))
                {
                    Interaction.MsgBox( "Revit 2020 - 2022 has not been found on this computer.\r\rThe RenleDor Revit add-ins will not be installed.", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                }
                else
                {
                    Interaction.MsgBox( "RenleDor Add-in successfully installed to the following versions" + "\r" + "of Revit Structure" + "\r" + "\r" + InstalledComponents, MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                }
            }
            catch (Exception ex)
            {
                Interaction.MsgBox( "The following error occurred.\r\r" + ex.Message + "\r\rInstallation of RenleDor Revit Addins aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
            }
        }

        /// <summary>
        /// Copies the top-level files of Revit libraries\Structural Columns and Revit
        /// libraries\Structural Framing into
        /// &lt;CommonApplicationData&gt;\RenleDor\RevitAddin\&lt;year&gt;\...\Steel\, creating the
        /// targets as needed. Files already present are left untouched, so edited families are
        /// kept. Years before 2014 get nothing.
        /// </summary>
        public static void copyRenleDorRevitFamilies( string SetupPath,  string rvtName,  int rvtYear)
        {
            if (rvtYear >= 2014)
            {
                try
                {
                    SetupPath = SetupPath + @"Revit libraries\";
                    string familyDirPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RenleDor\RevitAddin\" + rvtYear;

                    // copy structure column custom family files
                    var objrSTRUCTCFDir = new DirectoryInfo(SetupPath + @"Structural Columns");
                    // GetFiles lists only the top level of the folder. A missing source folder
                    // throws here, and the outer catch shows a generic message; that also skips
                    // the framing families.
                    FileInfo[] files = objrSTRUCTCFDir.GetFiles();

                    // create the destination directory if it does not exist already
                    string destinationDir = familyDirPath + "\\Structural Columns\\Steel\\";
                    if (!System.IO.Directory.Exists(destinationDir))
                    {
                        System.IO.Directory.CreateDirectory(destinationDir);
                    }

                    foreach (FileInfo file in files)
                    {
                        // copy missing file from setup directory to destination directory
                        string destination = Path.Combine(destinationDir, file.Name);
                        // A file that fails to copy is reported by name, and the loop continues
                        // with the next file.
                        try
                        {
                            if (!File.Exists(destination))
                            {
                                File.Copy(file.FullName, destinationDir + file.Name, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Interaction.MsgBox("Failed to copy " + file.Name + " to " + destinationDir + "\r" + "\r" + ex.Message, MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                        }
                    }


                    // copy structural framing custom families files
                    var objrSTRUCTFRAMEDir = new DirectoryInfo(SetupPath + @"Structural Framing");
                    // Same pattern as the columns: list the source, create Steel\ under Structural
                    // Framing, and copy only files missing at the destination.
                    FileInfo[] files2 = objrSTRUCTFRAMEDir.GetFiles();

                    // create destination directory if it does not exists already
                    destinationDir = familyDirPath + "\\Structural Framing\\Steel\\";
                    if (!System.IO.Directory.Exists(destinationDir))
                    {
                        System.IO.Directory.CreateDirectory(destinationDir);
                    }

                    foreach (FileInfo file in files2)
                    {
                        // copy missing file from setup directory to destination directory
                        string destination = Path.Combine(destinationDir, file.Name);
                        try
                        {
                            if (!File.Exists(destination))
                            {
                                File.Copy(file.FullName, destinationDir + file.Name, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            Interaction.MsgBox("Failed to copy " + file.Name + " to " + destinationDir + "\r" + "\r" + ex.Message, MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // This message carries no exception detail. Only errors outside the per-file
                    // loops reach it, such as a missing source folder or a failed CreateDirectory.
                    Interaction.MsgBox("Failed to copy RenleDor Revit Family files.");
                }
            }
        }

        /// <summary>
        /// Registers the add-in with one Revit year and returns false when registration was
        /// abandoned after a message. From 2011 on it writes a manifest file; before that it edits
        /// Revit.ini in the install folder. SetupPath is the per-year setup folder, and
        /// MSRvtAssmblName is the full destination path of the copied assembly.
        /// </summary>
        public static bool AddCommands( string SetupPath,  string revitpath,  string MSRvtAssmblName,  string rvtName,  int rvtYear)
        {
            if (rvtYear >= 2011)
            {
                string addinName = "RenleDorRevitLinkRibbon2022.addin";
                string addinNameOld = "RenleDorRevitLinkRibbon.addin";

                string addin = SetupPath + addinName;
                // The template lives in the year folder. Its [ELSALIXASSEMBLYPATH] placeholder is
                // replaced by the assembly path, so the written manifest names the copied DLL. A
                // missing template returns false with a message.
                if (System.IO.File.Exists(addin))
                {
                    var addinReader = new StreamReader(addin);
                    string addinText = addinReader.ReadToEnd();
                    addinText = addinText.Replace("[ELSALIXASSEMBLYPATH]", MSRvtAssmblName);
                    addinReader.Close();

                    // The target folder is <CommonApplicationData>\AutoDesk\Revit\Addins\<year>\
                    // and is not created here. If it is absent, the StreamWriter below throws and
                    // the exception propagates to Main's abort path.
                    string fileName = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\AutoDesk\Revit\Addins\" + rvtYear.ToString() + @"\" + addinName;
                    if (System.IO.File.Exists(fileName))
                    {
                        // An existing manifest is deleted first, so a file that cannot be removed
                        // is reported and false returned rather than the writer throwing.
                        try
                        {
                            System.IO.File.Delete(fileName);
                        }
                        catch (Exception ex)
                        {
                            Interaction.MsgBox("Failed to edit " + fileName + " file" + "\r" + "\r" + ex.Message + "\r" + "\r" + "Installation of" + rvtName + "- RenleDor Addins aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                            return false;
                        }
                    }
                    // Encoding.UTF8 writes a byte order mark before the text.
                    var addinWriter = new StreamWriter(fileName, false, Encoding.UTF8);
                    addinWriter.Write(addinText);
                    addinWriter.Close();


                    // check for old add in and move it to a backup
                    string fileNameOld = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\AutoDesk\Revit\Addins\" + rvtYear.ToString() + @"\" + addinNameOld;
                    // The manifest under the older name is moved to .addin_bck by copy then
                    // delete. Copy does not overwrite, so if a backup already exists, Copy throws,
                    // the empty catch swallows it and the old manifest stays; this path never
                    // returns false.
                    if (System.IO.File.Exists(fileNameOld))
                    {
                        try
                        {
                            string backuptoFile = Path.ChangeExtension(fileNameOld, ".addin_bck");
                            System.IO.File.Copy(fileNameOld, backuptoFile, false);
                            System.IO.File.Delete(fileNameOld);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                else
                {
                    Interaction.MsgBox("The " + addin + " file was not found." + "\r" + "\r" + "Installation of " + rvtName + "- RenleDor Addins aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Add-in");
                    return false;
                }
            }
            else
            {
                // The whole Revit.ini is read and split into lines on Environment.NewLine. The
                // [ExternalCommands] header must match a line exactly to be found.
                string inifileName = revitpath + "Revit.ini";
                if (System.IO.File.Exists(inifileName))
                {
                    System.IO.StreamReader objRvtInistrmReader = new StreamReader(inifileName);
                    string rvtCnfgFile = objRvtInistrmReader.ReadToEnd();
                    objRvtInistrmReader.Close();
                    string[] inifileLines = System.Text.RegularExpressions.Regex.Split(rvtCnfgFile, Environment.NewLine);
                    string[] rvtini = rvtCnfgFile.Split("\r\n".ToCharArray());
                    int indexof = Array.IndexOf(inifileLines, "[ExternalCommands]");
                    if (indexof != -1)
                    {
                        // [EXTERNALCOMMAND] ALREADY EXISTS - UPDATE COMMANDS
                        bool updatingECNumFound = false;
                        // The line after the header is taken as ECCount=N, and Conversion.Val
                        // reads the leading number after '=', so ECCount=3 gives 3. Each command
                        // then occupies four lines: name, class name, assembly and description.
                        int ecNum = Convert.ToInt32(Math.Round(Conversion.Val(inifileLines[indexof + 1].Substring(inifileLines[indexof + 1].IndexOf("=") + 1))));
                        for (int x = 1; x <= ecNum; x++)
                        {
                            if (inifileLines[indexof + (x - 1) * 4 + 3].Contains("Revit.MGT.RevitToMgt"))
                            {
                                inifileLines[indexof + (x - 1) * 4 + 2] = "ECName" + x + "=Send Model to RenleDor...";
                                inifileLines[indexof + (x - 1) * 4 + 4] = "ECAssembly" + x + " = " + MSRvtAssmblName;
                                inifileLines[indexof + (x - 1) * 4 + 5] = "ECDescription" + x + "=Send Revit Analytical Model to RenleDor";
                                updatingECNumFound = true;
                            }
                            if (inifileLines[indexof + (x - 1) * 4 + 3].Contains("Revit.MGT.MgtToRevitModelLink"))
                            {
                                inifileLines[indexof + (x - 1) * 4 + 2] = "ECName" + x + "=Update Model from RenleDor...";
                                inifileLines[indexof + (x - 1) * 4 + 4] = "ECAssembly" + x + " = " + MSRvtAssmblName;
                                inifileLines[indexof + (x - 1) * 4 + 5] = "ECDescription" + x + "=Update Model with Revisions from RenleDor";
                                updatingECNumFound = true;
                            }
                        }
                        // When neither command was found, two new commands are inserted as an
                        // eight-line block just before the next section header.
                        if (!updatingECNumFound)
                        {
                            Array.Resize(ref inifileLines, inifileLines.Length + 8);
                            int endPoint = 0;
                            for (int j = indexof + 1; j < inifileLines.Length; j++)
                            {
                                if (inifileLines[j].StartsWith("["))
                                {
                                    endPoint = j;
                                    break;
                                }
                            }
                            if (endPoint == 0)
                            {
                                endPoint = inifileLines.Length - 8;
                            }
                            for (int j = inifileLines.Length - 1; j >= endPoint + 8; j--)
                            {
                                inifileLines[j] = inifileLines[j - 8];
                            }

                            // The count rises by two, and the new commands take the numbers
                            // ecNum+1 and ecNum+2. For example, 3 existing commands become
                            // ECCount=5 with new entries 4 and 5.
                            inifileLines[indexof + 1] = "ECCount=" + (ecNum + 2);
                            inifileLines[endPoint] = "ECName" + (ecNum + 1) + "=Send Model to RenleDor...";
                            inifileLines[endPoint + 1] = "ECClassName" + (ecNum + 1) + "=Revit.MGT.RevitToMgt";
                            inifileLines[endPoint + 2] = "ECAssembly" + (ecNum + 1) + " = " + MSRvtAssmblName;
                            inifileLines[endPoint + 3] = "ECDescription" + (ecNum + 1) + "=Send Revit Analytical Model to RenleDor";
                            inifileLines[endPoint + 4] = "ECName" + (ecNum + 2) + "=Update Model from RenleDor...";
                            inifileLines[endPoint + 5] = "ECClassName" + (ecNum + 2) + "=Revit.MGT.MgtToRevitModelLink";
                            inifileLines[endPoint + 6] = "ECAssembly" + (ecNum + 2) + " = " + MSRvtAssmblName;
                            inifileLines[endPoint + 7] = "ECDescription" + (ecNum + 2) + "=Update Model with Revisions from RenleDor";
                        }
                    }
                    else
                    {
                        // [EXTERNALCOMMAND] NOT EXISTS YET - ADD COMMANDS
                        indexof = inifileLines.Length;
                        // Ten lines are appended after the existing content: the header, the
                        // count, and two four-line commands numbered 1 and 2.
                        Array.Resize(ref inifileLines, inifileLines.Length + 10);
                        inifileLines[indexof] = "[ExternalCommands]";
                        inifileLines[indexof + 1] = "ECCount=2";
                        inifileLines[indexof + 2] = "ECName1=Send Model to RenleDor...";
                        inifileLines[indexof + 3] = "ECClassName1=Revit.MGT.RevitToMgt";
                        inifileLines[indexof + 4] = "ECAssembly1 = " + MSRvtAssmblName;
                        inifileLines[indexof + 5] = "ECDescription1=Send Revit Analytical Model to RenleDor";
                        inifileLines[indexof + 6] = "ECName2=Update Model from RenleDor...";
                        inifileLines[indexof + 7] = "ECClassName2=Revit.MGT.MgtToRevitModelLink";
                        inifileLines[indexof + 8] = "ECAssembly2 = " + MSRvtAssmblName;
                        inifileLines[indexof + 9] = "ECDescription2=Update Model with Revisions from RenleDor";
                    }

                    // The ini file is deleted before rewriting, so a file that cannot be removed
                    // is reported and false returned before anything is written.
                    try
                    {
                        System.IO.File.Delete(inifileName);
                    }
                    catch (Exception ex)
                    {
                        Interaction.MsgBox("Failed to edit " + inifileName + " file" + "\r" + "\r" + ex.Message + "\r" + "\r" + "Installation of " + rvtName + "- RenleDor Addins aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Addin");
                        return false;
                    }

                    // Each array entry, inserted ones included, is written as one line in UTF-16
                    // little-endian with a byte order mark.
                    var objrvtInisWriter = new StreamWriter(inifileName, false, Encoding.Unicode);
                    for (int i = 0; i < inifileLines.Length; i++)
                    {
                        objrvtInisWriter.WriteLine(inifileLines[i]);
                    }
                    objrvtInisWriter.Close();
                }
                else
                {
                    Interaction.MsgBox("The " + inifileName + " file was not found." + "\r" + "\r" + "Installation of " + rvtName + "- RenleDor Addins aborted", MsgBoxStyle.OkOnly, "RenleDor Revit Addin");
                    return false;
                }
            }
            // Reached on both the manifest and ini paths when no step declined; Main uses true to
            // list the version in the summary.
            return true;
        }
    }
}
