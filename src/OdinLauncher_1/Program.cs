/*
 * Launches and keeps up to date a desktop trading client. It reads Config.json, finds the client's
 * install folder in the Windows registry, and downloads a member config and a version file from
 * SFTP or S3. It then refreshes the daily data archives, offers a client update after backing up
 * the files it will replace, and finally starts the client. Control runs Main → LoadRegExeVersion
 * → GetVersionDetails → LauncherProcess → startexe, and each stage fills static fields that later
 * stages read: paths, exe name, versions, the SFTP session and the S3 fallback flag. A fallback
 * source that works is written back into the config so the next run uses it directly.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using ICSharpCode.SharpZipLib.Zip;
using ODINAgent;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace OdinLauncher_1
{
    public class Program
    {

        /// <summary>
        /// Registry subkey under the 32-bit base path for the selected launcher type; set by
        /// LoadRegExeVersion and empty when LauncherType matches no known value, which stops the
        /// chain there.
        /// </summary>
        public static string regpath = "";
        /// <summary>
        /// Same subkey under the 64-bit base path; GetVersionDetails reads it directly from this
        /// field and uses it only when exename contains "64".
        /// </summary>
        public static string reg64path = "";
        /// <summary>
        /// Install folder read from the registry "Path" value. GetVersionDetails guarantees a
        /// trailing backslash, so later code appends names directly, e.g. "C:\Odin\" +
        /// "NewLauncher" gives a child folder.
        /// </summary>
        public static string InstallationPath = "";
        /// <summary>
        /// Client update archive name, made by replacing ".exe" with ".zip" in exename, e.g.
        /// "Client64.exe" becomes "Client64.zip". It is used both as the remote key suffix and as
        /// the local file name.
        /// </summary>
        public static string sftpZipName = "";
        /// <summary>
        /// Subfolder of InstallationPath that receives Masters.zip; mastercheck creates it if
        /// absent.
        /// </summary>
        public static string Masterpath = "";
        /// <summary>
        /// Subfolder of InstallationPath that receives ErrorCodes.zip and its extracted files.
        /// </summary>
        public static string ErrorCodespath = "";
        /// <summary>
        /// Subfolder of InstallationPath that receives BhavCopy.zip and its extracted files.
        /// </summary>
        public static string BhavCopypath = "";
        /// <summary>
        /// Folder for backup zips written before a client update.
        /// </summary>
        public static string backuppath = "";
        /// <summary>
        /// Remote folder prefix of the client archive, taken from the member config's PathSettings
        /// for the launcher type.
        /// </summary>
        public static string S3path = "";
        /// <summary>
        /// Update flag from the version file entry for this launcher type; a client update is
        /// offered only when it is "Y" in any case.
        /// </summary>
        public static string remote_exeupdateflag = "";
        /// <summary>
        /// Set only when the version file's Launcher entry has updateflag "Y"; while empty, the
        /// launcher self-update is skipped.
        /// </summary>
        public static string remote_launcherversion = "";
        /// <summary>
        /// File version of the OdinLauncher executable in the install folder's Launcher subfolder;
        /// stays empty when that folder does not exist.
        /// </summary>
        public static string Local_launcherversion = "";
        /// <summary>
        /// Contents of Config.json, which supplies the launcher type, the source type and the
        /// credentials for the member config download. It is serialized back to Config.json when a
        /// source is confirmed.
        /// </summary>
        private static JsonData jsonData;
        /// <summary>
        /// Downloaded MemberConfig.json; null until LauncherProcess deserializes it, and every step
        /// after the member download depends on it.
        /// </summary>
        private static MemberJsonData MemberjsonData;
        /// <summary>
        /// Installed client version, read from the local Version.json in the install folder.
        /// </summary>
        public static string exeversion;

        /// <summary>
        /// Client executable for the launcher type; a "64" anywhere in the name selects the 64-bit
        /// registry view and the "64" .reg file.
        /// </summary>
        public static string exename;
        /// <summary>
        /// Batch file from the member config, run from the install folder after a launcher
        /// self-update.
        /// </summary>
        public static string batname;

        /// <summary>
        /// Session replaced on every SFTPConnect call; DownloadFileAsync uses whichever session was
        /// created last.
        /// </summary>
        public static Chilkat.SFtp sftp;

        /// <summary>
        /// Tray icon that shows the startup balloon.
        /// </summary>
        public static System.Windows.Forms.NotifyIcon notify;
        /// <summary>
        /// Balloon display time from the config's Tooltiptime, passed to ShowBalloonTip.
        /// </summary>
        public static int time;
        public static System.Threading.Thread syncThread;
        /// <summary>
        /// Member name from Config.json; it forms the remote path of the member config.
        /// </summary>
        public static string membername = "";

        /// <summary>
        /// Checked after an SFTP fallback download before the saved source is switched to SFTP; it
        /// starts true.
        /// </summary>
        public static bool SFTPconnectFlag = true;
        /// <summary>
        /// Starts true and is cleared only by S3Downloadfiles, when S3 fails with a proxy error and
        /// SFTP then connects. Nothing sets it back, so once false it stays false for the rest of
        /// the process.
        /// </summary>
        public static bool S3connectFlag = true;
        // Instance of the ConsoleUI
        private static ConsoleUI consoleUI;

        public static string Reg_batname;
        /// <summary>
        /// Name of the .reg file with its 32/64 suffix; startexe imports it with regedit when it
        /// exists in the install folder.
        /// </summary>
        public static string Reg_Filename;

        /// <summary>
        /// Entry point, single-threaded apartment as WinForms and message boxes need. It loads
        /// Config.json and starts the chain; a failure in it lets the user choose to start the
        /// existing client anyway.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Visual style setup has to come before any form or message box is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.ApplicationExit += new EventHandler(OnApplicationExit);

            // Created before the config is read because LoadJsonData's error path already writes
            // to it.
            consoleUI = new ConsoleUI(); // Initialize the console UI

            try
            {
               

                // Relative path, so the file is looked up in the current working directory and not
                // necessarily next to the executable. Null means the file is missing or could not
                // be read or parsed.
                jsonData = LoadJsonData("Config.json");


                WriteLog("Program.cs", "LoadConfigData", "Odin Launcher Started at" + DateTime.Now.ToString());
                consoleUI.LogMessage("Odin Launcher Started at:" + DateTime.Now.ToString());
                if (jsonData != null)
                {
                    // Convert.ToInt32 throws on a non-numeric Tooltiptime; the catch below then
                    // offers to start the client without updating.
                    time = Convert.ToInt32(jsonData.Tooltiptime);
                    Tooltip();
                    // Starts the whole registry → version → download → launch chain.
                    LoadRegExeVersion();
                }
                else
                {
                    // Without a config nothing is launched; LoadJsonData may already have shown
                    // its own box, so the user can see two.
                    System.Console.WriteLine("jsondata not loaded");
                    consoleUI.LogMessage("Something went wrong.Contact Administrator.");

                    WriteLog("LoadjsonData", "LoadjsonData", "jsondata not loaded");
                    MessageBox.Show("Something went wrong.Contact Administrator.");
                    consoleUI.Dispose();
                }
            }
            catch (Exception e)
            {

                System.Console.WriteLine("Error found" + e);
                WriteLog("LoadjsonData", "LoadjsonData", e.Message);
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + e);
                MessageBox.Show("Something went wrong.Contact Administrator.");
                consoleUI.Dispose();

                // Yes calls startexe with whatever static state was set before the failure, which
                // may still be empty paths and names.
                if (MessageBox.Show("Do you want to continue?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    startexe();
                }
                else
                {
                    Application.Exit();
                }
            }

        }

        private static void OnApplicationExit(object sender, EventArgs e)
        {


        }
        /// <summary>
        /// Loads ODINLOGO.ico from the current directory; the Icon constructor throws if it is
        /// missing, and Main's catch handles that. The balloon title is the member name plus
        /// "_OdinLauncher".
        /// </summary>
        public static void Tooltip()
        {
            Icon iconFromIcoFile = new Icon(Directory.GetCurrentDirectory() + @"\ODINLOGO.ico");

            notify = new NotifyIcon(new System.ComponentModel.Container());
            notify.Icon = iconFromIcoFile;
            notify.Visible = true;
            notify.BalloonTipIcon = ToolTipIcon.Info;
            notify.BalloonTipTitle = jsonData.LoginSettings.MemberName + "_OdinLauncher";
            notify.BalloonTipText = jsonData.NotifyTooltip;
            consoleUI.LogMessage(jsonData.NotifyTooltip);
            notify.ShowBalloonTip(time);


        }
        /// <summary>
        /// Returns null either when the file does not exist or when reading or deserializing fails;
        /// only the failure case also logs, shows a message box and disposes the console UI.
        /// </summary>
        private static JsonData LoadJsonData(String jsonFilePath)
        {
            try
            {

                if (File.Exists(jsonFilePath))
                {
                    // Read the JSON file

                    return JsonConvert.DeserializeObject<JsonData>(File.ReadAllText(jsonFilePath));

                }
                else
                {
                    System.Console.WriteLine("json file doesnot exists");
                    return null;
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(String.Format("Error reading JSON: {0}", ex.Message));
                WriteLog("LoadExeVersion", "LoadExeversion", ex.Message);

                consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);
                MessageBox.Show("Something went wrong.Contact Administrator.");
                consoleUI.Dispose();
                return null;
            }

        }
        /// <summary>
        /// Maps LauncherType ("DIET", "TWS", "CNT" or "ADMIN") to a registry subkey, exe name and
        /// zip name. Example: type "TWS" with Reg32Path "SOFTWARE\X" gives "SOFTWARE\X\ODIN
        /// Client\Application\". Any other type leaves regpath empty, and the &amp;&amp; check
        /// below stops before exename is used.
        /// </summary>
        public static void LoadRegExeVersion()
        {
            try
            {
                if (jsonData != null)
                {
                    if (jsonData.LauncherType == "DIET")
                    {
                        regpath = jsonData.Reg32Path + @"\ODIN DietClient\Application\";
                        reg64path = jsonData.Reg64Path + @"\ODIN DietClient\Application\";
                        exename = jsonData.LauncherexeName.DIET;
                        // Replace changes every ".exe" occurrence in the name, not only the
                        // extension.
                        sftpZipName = jsonData.LauncherexeName.DIET.Replace(".exe", ".zip");


                    }
                    else if (jsonData.LauncherType == "TWS")
                    {
                        // TWS and CNT share the same registry subkey and differ only by executable
                        // name.
                        regpath = jsonData.Reg32Path + @"\ODIN Client\Application\";
                        reg64path = jsonData.Reg64Path + @"\ODIN Client\Application\";
                        exename = jsonData.LauncherexeName.TWS;
                        sftpZipName = jsonData.LauncherexeName.TWS.Replace(".exe", ".zip");

                    }
                    else if (jsonData.LauncherType == "CNT")
                    {
                        regpath = jsonData.Reg32Path + @"\ODIN Client\Application\";
                        reg64path = jsonData.Reg64Path + @"\ODIN Client\Application\";
                        exename = jsonData.LauncherexeName.CNT;
                        sftpZipName = jsonData.LauncherexeName.CNT.Replace(".exe", ".zip");
                    }
                    else if (jsonData.LauncherType == "ADMIN")
                    {
                        regpath = jsonData.Reg32Path + @"\ODIN Administrator\Application\";
                        reg64path = jsonData.Reg64Path + @"\ODIN Administrator\Application\";
                        exename = jsonData.LauncherexeName.Admin;
                        sftpZipName = jsonData.LauncherexeName.Admin.Replace(".exe", ".zip");

                    }
                    // Logs the path that GetVersionDetails will actually prefer for this exe.
                    if (regpath != "" && exename != "")
                    {
                        if (exename.Contains("64"))
                        {
                            WriteLog("LoadExeVersion", "LoadExeversion", reg64path + "," + exename + "," + sftpZipName);
                        }
                        else
                        {
                            WriteLog("LoadExeVersion", "LoadExeversion", regpath + "," + exename + "," + sftpZipName);
                        }


                        // Only the 32-bit path is passed; the 64-bit path is read from the static
                        // field inside.
                        GetVersionDetails(regpath, exename);
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog("LoadExeVersion", "LoadExeversion", e.Message);
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + e);
                MessageBox.Show("Something went wrong.Contact Administrator.");
                consoleUI.Dispose();
            }
        }
        /// <summary>
        /// Must run after MemberjsonData is loaded and exename is set. It picks S3path, batname and
        /// Reg_Filename for the launcher type. An unknown type leaves all three unchanged.
        /// </summary>
        public static void LoadPathDetails()
        {
            try
            {
                if (jsonData != null)
                {
                    if (jsonData.LauncherType == "DIET")
                    {
                        S3path = MemberjsonData.PathSettings.DIET;
                        batname = MemberjsonData.BatSettings.DIET;
                        Reg_Filename = GetRegFilename(exename,  MemberjsonData.RegFileSettings.DIET);
                        
                    }
                    else if (jsonData.LauncherType == "TWS")
                    {
                        S3path = MemberjsonData.PathSettings.TWS;
                        batname = MemberjsonData.BatSettings.TWS;
                        Reg_Filename = GetRegFilename(exename, MemberjsonData.RegFileSettings.TWS);

                    }
                    else if (jsonData.LauncherType == "CNT")
                    {
                        S3path = MemberjsonData.PathSettings.CNT;
                        batname = MemberjsonData.BatSettings.CNT;
                        Reg_Filename = GetRegFilename(exename, MemberjsonData.RegFileSettings.CNT);
                    }
                    else if (jsonData.LauncherType == "ADMIN")
                    {
                        S3path = MemberjsonData.PathSettings.Admin;
                        batname = MemberjsonData.BatSettings.Admin;
                        Reg_Filename = GetRegFilename(exename, MemberjsonData.RegFileSettings.Admin);

                    }
                  
                }
            }
            catch (Exception e)
            {
                WriteLog("LoadExeVersion", "LoadExeversion", e.Message);
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + e);
                MessageBox.Show("Something went wrong.Contact Administrator.");
                consoleUI.Dispose();
            }
        }
        /// <summary>
        /// Keeps the text before the first dot and appends "64.reg" or "32.reg" according to
        /// exename. Example: "Settings.reg" with "Client64.exe" gives "Settings64.reg", and with
        /// "Client.exe" gives "Settings32.reg". A name without a dot is kept whole before the
        /// suffix.
        /// </summary>
        public static string GetRegFilename(string exename, string regfilename)
        {
            string Reg_Filename = regfilename;
            string[] filenames = Reg_Filename.Split('.');
            if (exename.Contains("64"))
            {
                Reg_Filename = filenames[0] + "64" + ".reg";
            }
            else
            {
                Reg_Filename = filenames[0] + "32" + ".reg";
            }
            return Reg_Filename;
           


        }
        /// <summary>
        /// Resolves the install folder from the registry and derives every data path from it. It
        /// then reads the local client and launcher versions and hands over to LauncherProcess.
        /// </summary>
        public static void GetVersionDetails(string regpath, string exename)
        {

            // The 32-bit view is opened first and stays the result for 32-bit exes or when the
            // 64-bit subkey is absent.
            var localMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32);
            RegistryKey key = localMachine.OpenSubKey(regpath);


            if (exename.Contains("64"))
            {
                // For a 64-bit exe the key is swapped only if reg64path exists in the 64-bit view;
                // otherwise the 32-bit key found above is kept.
                RegistryKey key64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

                // Open the 64-bit registry view.
                if (key64 != null && key64.OpenSubKey(reg64path) != null)
                {
                    key = key64.OpenSubKey(reg64path);
                }
            }
            // Disposes whichever key was finally chosen.
            using (key)
            {
                WriteLog("GetVersionDetails", "key", key.ToString() + " exename :" + exename);
                if (key != null)
                {
                    WriteLog("LoadExeVersion", "key", key.ToString());
                    // "Path" holds the install folder; a missing value ends the run after the log
                    // below, with no launch.
                    object value = key.GetValue("Path");


                    if (value != null)
                    {
                        try
                        {
                            WriteLog("GetVersionDetails", "path", value.ToString());
                            consoleUI.LogMessage("Installation Path initializing..");


                            // Example: "C:\Odin" becomes "C:\Odin\", so later concatenations such
                            // as InstallationPath + sftpZipName stay inside the folder.
                            if (!value.ToString().EndsWith("\\"))
                            {
                                value = value.ToString() + "\\";
                            }

                            // Path.Combine with one argument returns it unchanged.
                            InstallationPath = Path.Combine(value.ToString());
                            Masterpath = Path.Combine(value.ToString(), "Masters");
                            backuppath = Path.Combine(value.ToString(), "Backup");
                            ErrorCodespath = Path.Combine(value.ToString(), "ErrorCodes");
                            BhavCopypath = Path.Combine(value.ToString(), "BhavCopy");
                            WriteLog("GetVersionDetails", "InstallationPath", InstallationPath);
                            // The same parser serves the local and remote files. Reading the local
                            // file also sets remote_exeupdateflag and possibly
                            // remote_launcherversion, which the remote file parse overwrites
                            // later. A missing local Version.json throws, and the catch below ends
                            // the run without launching.
                            exeversion = GetRemoteVersion(System.IO.Path.Combine(InstallationPath, "Version.json"));
                            consoleUI.LogMessage("InstallationPath.." + InstallationPath);
                            if (System.IO.Directory.Exists(InstallationPath + @"\Launcher"))
                            {
                                DirectoryInfo dir = new DirectoryInfo(InstallationPath + @"\Launcher");
                                // Takes the first file whose name matches the pattern; if the
                                // folder exists but holds no match, the index throws into the
                                // catch below.
                                Local_launcherversion = FileVersionInfo.GetVersionInfo(dir.GetFiles("*OdinLauncher.exe*")[0].FullName).FileVersion;
                            }

                            WriteLog("GetVersionDetails", "step 1:", "Launcherversion :" + Local_launcherversion + "Local " + exename + " Version" + exeversion);
                            LauncherProcess();
                        }
                        catch (Exception ex)
                        {
                            WriteLog("Program.cs", "GetversionDetails", ex.Message);
                            consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);
                            MessageBox.Show("Something went wrong.Contact Administrator.");
                            consoleUI.Dispose();
                        }
                    }
                    else
                    {
                        // A missing "Path" value is only logged; nothing is downloaded or started.
                        WriteLog("Program.cs", "GetversionDetails", "Reg path not accessible " + key);
                    }
                }
            }
        }
        /// <summary>
        /// Phase one downloads MemberConfig.json using Config.json's source and credentials. Phase
        /// two needs the member config: it downloads the remote Version.json as RemoteVersion.json,
        /// self-updates the launcher if versions differ, and refreshes data archives once per day.
        /// It then offers a client update and finally calls startexe. Every completed path ends in
        /// startexe or in disposing the console UI.
        /// </summary>
        public static async Task LauncherProcess()
        {
            LoginSettings settings = jsonData.LoginSettings;

            bool sftpresult = false;
            string localdir = "";
            string remotedir = "";
            try
            {
                membername = jsonData.LoginSettings.MemberName;
                WriteLog("LauncherProcess", "Member Name:", membername);
                if (!string.IsNullOrEmpty(membername))
                {

                    // Example: RemoteFilePath "odin/" and member "M1" give
                    // "odin/Config/M1/MemberConfig.json". With an empty member name both paths
                    // stay empty, File.Exists("") is false, and the run goes to the "Member Config
                    // not able to download" branch.
                    localdir = Path.Combine(Directory.GetCurrentDirectory(), "MemberConfig.json");
                    remotedir = settings.RemoteFilePath + @"Config/" + membername + @"/" + @"MemberConfig.json";
                }
                WriteLog("LauncherProcess", "Source type:", jsonData.SourceType);
                switch (jsonData.SourceType)
                {
                    case "SFTP":
                        // Each SFTPConnect call opens a fresh session stored in sftp, which
                        // DownloadFileAsync then uses.
                        sftpresult = SFTPConnect();
                        consoleUI.LogMessage("SFTP Connect.. " + sftpresult.ToString());
                        if (sftpresult)
                        {
                            WriteLog("LauncherProcess", "SFTP Connect..", sftpresult.ToString());
                            await DownloadFileAsync(sftp, remotedir, localdir);
                            
                        }
                        break;
                    case "S3":
                        // S3connectFlag stays true after any S3 failure other than a proxy error
                        // with a working SFTP fallback, so Config.json is saved as "S3" even when
                        // the object was not found.
                        await S3Downloadfiles(remotedir, localdir);
                        WriteLog("LauncherProcess", "S3connectFlag :" , S3connectFlag.ToString());
                        if (S3connectFlag)
                        {
                            jsonData.SourceType = "S3";
                            string updatedJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData);
                            // Serializes the whole config object and overwrites Config.json in the
                            // current directory.
                            File.WriteAllText("Config.json", updatedJson);
                            WriteLog("DownloadMember", "DownloadMember", "S3 connected");
                        }

                        break;
                    // Any other SourceType, including empty, tries S3 first. SFTP is tried only
                    // when S3 was flagged unreachable, and a successful connect saves "SFTP" so
                    // later runs skip S3.
                    default:
                        await S3Downloadfiles(remotedir, localdir);
                        WriteLog("LauncherProcess", "S3connectFlag1 :" , S3connectFlag.ToString());
                        if (!S3connectFlag)
                        {
                            sftpresult = SFTPConnect();
                            consoleUI.LogMessage("SFTP Connect.. " + sftpresult.ToString());
                            if (sftpresult)
                            {

                                await DownloadFileAsync(sftp, remotedir, localdir);
                                if (SFTPconnectFlag)
                                {
                                    jsonData.SourceType = "SFTP";
                                    string updatedJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonData);
                                    File.WriteAllText("Config.json", updatedJson);
                                    WriteLog("DownloadMember", "DownloadMember", "SFTP connected");
                                }


                            }
                        }
                        break;
                }

                // Success is judged only by the file being present, so a MemberConfig.json left
                // from an earlier run is also accepted.
                if (File.Exists(localdir))
                {
                    WriteLog("DownloadMember", "DownloadMember", "Member config file downloaded");
                    MemberjsonData = JsonConvert.DeserializeObject<MemberJsonData>(File.ReadAllText(localdir));

                }
                else
                {
                    WriteLog("DownloadMember", "DownloadMember", "Member config file not able to download");

                }

            }
            catch(Exception ex)
            {
                consoleUI.LogMessage("Member config file not able to download");
                WriteLog("LauncherProcess", "LauncherProcess", "Member config file not able to download" + ex.ToString());
            }

            // Every later step reads MemberjsonData; without it the existing client is started
            // directly.
            if (MemberjsonData != null)
            {
                
                try
                {
                    
                    
                    WriteLog("LauncherProcess", "step 1:", "Launcher Process start ");
                    LoginSettings membersettings = MemberjsonData.LoginSettings;
                    
                    // LoadPathDetails reads MemberjsonData, so it can only run after the null
                    // check above.
                    LoadPathDetails();
                    // These credentials stay encrypted here; the five-argument S3Downloadfiles
                    // decrypts them itself.
                    string straccesskey = membersettings.S3accessKey;
                    string strsecretkey = membersettings.S3secretKey;
                    string strbucketname = membersettings.S3bucketName;
                    // The same pair of variables is reused: the remote Version.json goes to
                    // RemoteVersion.json in the install folder, leaving the local Version.json
                    // untouched until an update succeeds.
                    remotedir = membersettings.RemoteFilePath + @"Version.json";
                    
                    localdir = Path.Combine(InstallationPath, "RemoteVersion.json");
                    WriteLog("LauncherProcess", "step 2:", "versionFilePath :" + localdir);
                    consoleUI.LogMessage("Downloading version.json..");

                    // The switch below is chosen by Config.json's SourceType and uses
                    // Config.json's credentials; the member file's SourceType, rewritten here,
                    // selects the transport for the later launcher, archive and client downloads.
                    WriteLog("LauncherProcess", "step 2:", "DownloadVersionFile From :" + MemberjsonData.SourceType);

                    //Source file downloading

                    switch (jsonData.SourceType)
                    {
                        case "SFTP":
                            sftpresult = SFTPConnect();
                            consoleUI.LogMessage("SFTP Connect.. " + sftpresult.ToString());
                            if (sftpresult)
                            {
                                
                                await DownloadFileAsync(sftp, remotedir, localdir);
                            }
                            break;
                        case "S3":
                           await  S3Downloadfiles(remotedir, localdir);
                            if (S3connectFlag)
                            {
                                MemberjsonData.SourceType = "S3";
                                string updatedJson = Newtonsoft.Json.JsonConvert.SerializeObject(MemberjsonData);
                                // Relative path, so this is the same current-directory
                                // MemberConfig.json that phase one downloaded.
                                File.WriteAllText("MemberConfig.json", updatedJson);
                                WriteLog("DownloadMember", "DownloadMember", "S3 connected");
                            }

                            break;
                        default:
                            await S3Downloadfiles(remotedir, localdir);
                           if(!S3connectFlag)
                            {
                                sftpresult = SFTPConnect();
                                consoleUI.LogMessage("SFTP Connect.. " + sftpresult.ToString());
                                if (sftpresult)
                                {

                                    await DownloadFileAsync(sftp, remotedir, localdir);
                                    if (SFTPconnectFlag)
                                    {
                                        MemberjsonData.SourceType = "SFTP";
                                        string updatedJson = Newtonsoft.Json.JsonConvert.SerializeObject(MemberjsonData);
                                        File.WriteAllText("MemberConfig.json", updatedJson);
                                        WriteLog("DownloadMember", "DownloadMember", "SFTP connected");
                                    }
                                
                                }
                            }
                            break;
                    }

                    // As with the member config, only the file's presence is checked before
                    // parsing.
                    if (System.IO.File.Exists(localdir))
                    {
                        // Sets remote_exeupdateflag from the remote file. remote_launcherversion
                        // is replaced only if the remote Launcher flag is "Y"; otherwise any value
                        // set while parsing the local Version.json remains.
                        string remoteversion = GetRemoteVersion(localdir);
                        if (remoteversion != null && exeversion != null)
                        {
                            //compare local and remote version of exe
                            bool launcherresult = false;
                            WriteLog("GetRemoteversion", "step 3:", "remote_launcherversion :" + remote_launcherversion + "Exe_remoterversion :" + remoteversion);
                            // Skipped when either launcher version is empty. compareversion
                            // returns true for any difference, so a lower remote launcher version
                            // also triggers the download.
                            if (!string.IsNullOrEmpty(remote_launcherversion) && !string.IsNullOrEmpty(Local_launcherversion))
                            {
                                launcherresult = compareversion(remote_launcherversion, Local_launcherversion);
                            }
                            //check Launcher version
                            if (launcherresult)
                            {
                                WriteLog("GetRemoteversion", "step 4:", "LauncherDownload start:");
                                // InstallationPath ends with a backslash, so this is the
                                // NewLauncher subfolder.
                                if (!System.IO.Directory.Exists(InstallationPath + "NewLauncher"))
                                {
                                    System.IO.Directory.CreateDirectory(InstallationPath + "NewLauncher");
                                }

                                string localFilePath = InstallationPath + "NewLauncher" + @"\Launcher.zip";
                                // Remote key: member RemoteFilePath + PathSettings.Launcher +
                                // "Launcher.zip".
                                string remotelauncherpath = MemberjsonData.LoginSettings.RemoteFilePath + MemberjsonData.PathSettings.Launcher + "Launcher.zip";
                                // Any member SourceType other than "SFTP" uses S3 here. The
                                // archive downloads below act only on exactly "SFTP" or "S3", so
                                // other values skip them.
                                if (MemberjsonData.SourceType == "SFTP")
                                {
                                    await DownloadFileAsync(sftp, remotelauncherpath, localFilePath);
                                }
                                else
                                {
                                    await S3Downloadfiles(remotelauncherpath, localFilePath, straccesskey, strsecretkey, strbucketname);
                                }

                                if (File.Exists(localFilePath))
                                {

                                    // UnzipBinaries extracts next to the zip, so the new launcher
                                    // lands in NewLauncher.
                                    UnzipBinaries(localFilePath);
                                    WriteLog("GetRemoteversion", "step 5:", "LauncherDownloaded successfully");
                                    // Runs the member-configured batch file from the install
                                    // folder, then blocks this thread for 10 seconds before
                                    // continuing.
                                    Process.Start(InstallationPath + batname);
                                    Thread.Sleep(10000);

                                }
                            }
                            //check master update

                            if (mastercheck())
                            {
                                //download masters

                                consoleUI.LogMessage("Checking for masters file update..");

                                // Reached when mastercheck reports Masters.zip missing or older
                                // than today. Each archive follows the same cycle: delete the old
                                // local zip, download, and extract only if the file then exists.
                                string remotemasterpath = membersettings.RemoteFilePath + MemberjsonData.PathSettings.Masters + "Masters.zip";
                                string localmasterpath = Masterpath + @"\Masters.zip";
                                // Deleting first makes the file's existence after the download
                                // mean it came from this run.
                                if (File.Exists(localmasterpath))
                                {
                                    File.Delete(localmasterpath);
                                }
                                if (MemberjsonData.SourceType == "SFTP")
                                {
                                    consoleUI.LogMessage("Master Files Downloading start");
                                    // mastercheck treats Masters.zip's presence and date as proof
                                    // of today's refresh, so the download goes to a .part file
                                    // that gets the final name only after the download call
                                    // returns.
                                    string TempZip = localmasterpath + ".part";
                                    await DownloadFileAsync(sftp, remotemasterpath, TempZip);
                                    if (File.Exists(TempZip))
                                    {
                                        File.Move(TempZip, localmasterpath);
                                    }
                                    if (File.Exists(TempZip))
                                    {
                                        File.Delete(TempZip);
                                    }

                                }
                                else if (MemberjsonData.SourceType == "S3")
                                {
                                    consoleUI.LogMessage("Master Files Downloading started..");
                                    string TempZip = localmasterpath + ".part";
                                    await S3Downloadfiles(remotemasterpath, TempZip, straccesskey, strsecretkey, strbucketname);
                                    WriteLog("Launcher process", "step 7:", "Master Files Downloaded");
                                    if (File.Exists(TempZip))
                                    {
                                        File.Move(TempZip, localmasterpath);
                                    }
                                    if (File.Exists(TempZip))
                                    {
                                        File.Delete(TempZip);
                                    }
                                }

                                // ErrorCodes, BhavCopy and Misc are fetched only inside this
                                // branch, so they refresh only when Masters.zip arrived.
                                if (File.Exists(localmasterpath))
                                {
                                    WriteLog("Launcher process", "step 7:", "Master Files Downloaded.");

                                    WriteLog("Launcher process", "step 8:", "Unzip Master files Started...");
                                    consoleUI.LogMessage("Unzip Master files Started");
                                    UnzipBinaries(localmasterpath);
                                    WriteLog("Launcher process", "step 9:", "Unzip Master files End");
                                    consoleUI.LogMessage("Unzip Master files End");

                                    //ErrorCode
                                    string remoteErrorcodepath = membersettings.RemoteFilePath + MemberjsonData.PathSettings.ErrorCodes + "ErrorCodes.zip";
                                    // Unlike Masters.zip, this archive is downloaded straight to
                                    // its final name without a .part file.
                                    string localErrorcodepath = ErrorCodespath + @"\ErrorCodes.zip";
                                    if (File.Exists(localErrorcodepath))
                                    {
                                        File.Delete(localErrorcodepath);
                                    }
                                    if (MemberjsonData.SourceType == "SFTP")
                                    {
                                        consoleUI.LogMessage("ErrorCodes Files Downloading start");
                                        await DownloadFileAsync(sftp, remoteErrorcodepath, localErrorcodepath);
                                        WriteLog("Launcher process", "step 7:", "ErrorCodes Files Downloaded.");
                                    }
                                    else if (MemberjsonData.SourceType == "S3")
                                    {
                                        consoleUI.LogMessage("ErrorCodes Files Downloading started..");
                                        await S3Downloadfiles(remoteErrorcodepath, localErrorcodepath, straccesskey, strsecretkey, strbucketname);
                                        WriteLog("Launcher process", "step 7:", "ErrorCodes Files Downloaded");
                                        consoleUI.LogMessage("ErrorCodes Files Download completed.");
                                    }
                                    if (File.Exists(localErrorcodepath))
                                    {

                                        WriteLog("Launcher process", "step 8:", "Unzip ErrorCodes files Started...");
                                        consoleUI.LogMessage("Unzip ErrorCodes files Started");
                                        UnzipBinaries(localErrorcodepath);
                                        WriteLog("Launcher process", "step 9:", "Unzip ErrorCodes files End");
                                        consoleUI.LogMessage("Unzip ErrorCodes files End");
                                    }
                                    string remoteBhavCopypath = membersettings.RemoteFilePath + MemberjsonData.PathSettings.BhavCopy + "BhavCopy.zip";
                                    // Same delete, download and extract cycle as ErrorCodes, into
                                    // the BhavCopy folder.
                                    string localBhavCopypath = BhavCopypath + @"\BhavCopy.zip";
                                    if (File.Exists(localBhavCopypath))
                                    {
                                        File.Delete(localBhavCopypath);
                                    }
                                    if (MemberjsonData.SourceType == "SFTP")
                                    {
                                        consoleUI.LogMessage("BhavCopy Files Downloading start");
                                        await DownloadFileAsync(sftp, remoteBhavCopypath, localBhavCopypath);
                                        WriteLog("Launcher process", "step 7:", "BhavCopy Files Downloaded.");
                                    }
                                    else if (MemberjsonData.SourceType == "S3")
                                    {
                                        consoleUI.LogMessage("BhavCopy Files Downloading started..");
                                        await S3Downloadfiles(remoteBhavCopypath, localBhavCopypath, straccesskey, strsecretkey, strbucketname);
                                        WriteLog("Launcher process", "step 7:", "BhavCopy Files Downloaded");
                                        consoleUI.LogMessage("BhavCopy Files Download completed.");
                                    }
                                    if (File.Exists(localBhavCopypath))
                                    {
                                        WriteLog("Launcher process", "step 8:", "Unzip BhavCopy files Started...");
                                        consoleUI.LogMessage("Unzip BhavCopy files Started");
                                        UnzipBinaries(localBhavCopypath);
                                        WriteLog("Launcher process", "step 9:", "Unzip BhavCopy files End");
                                        consoleUI.LogMessage("Unzip BhavCopy files End");
                                    }


                                    //Misc
                                    string remoteMiscpath = membersettings.RemoteFilePath + MemberjsonData.PathSettings.Misc + "Misc.zip";
                                    // Misc.zip sits in the install folder itself, so its contents
                                    // extract there.
                                    string localMiscpath = Path.Combine(InstallationPath, "Misc.zip");
                                    if (File.Exists(localMiscpath))
                                    {
                                        File.Delete(localMiscpath);
                                    }
                                    if (MemberjsonData.SourceType == "SFTP")
                                    {
                                        consoleUI.LogMessage("Misc Files Downloading start");
                                        await DownloadFileAsync(sftp, remoteMiscpath, localMiscpath);
                                        WriteLog("Launcher process", "step 7:", "Misc Files Downloaded.");
                                    }
                                    else if (MemberjsonData.SourceType == "S3")
                                    {
                                        consoleUI.LogMessage("Misc Files Downloading started..");
                                        await S3Downloadfiles(remoteMiscpath, localMiscpath, straccesskey, strsecretkey, strbucketname);
                                        WriteLog("Launcher process", "step 7:", "Misc Files Downloaded");
                                        consoleUI.LogMessage("Misc Files Download completed.");
                                    }
                                    if (File.Exists(localMiscpath))
                                    {

                                        WriteLog("Launcher process", "step 8:", "Unzip Misc files Started...");
                                        consoleUI.LogMessage("Unzip Misc files Started");
                                        UnzipBinaries(localMiscpath);
                                        WriteLog("Launcher process", "step 9:", "Unzip Misc files End");
                                        consoleUI.LogMessage("Unzip Misc files End");
                                    }


                                }
                                else
                                {
                                    // Reached when Masters.zip is absent after the download
                                    // attempt; the related archives are then skipped as well.
                                    consoleUI.LogMessage("Masters already Downloaded, launching.." + exename);
                                    WriteLog("LauncherProcess", "LauncherProcess", "Masters already Downloaded");

                                }
                            }

                            //exe version
                            bool exeresult = false;

                            // Skipped when either version string is empty, which leaves exeresult
                            // false and goes to launch.
                            if(!string.IsNullOrEmpty(remoteversion) && !string.IsNullOrEmpty(exeversion))
                            {
                                exeresult = compareversion(remoteversion, exeversion);
                            }
                            WriteLog("Launcher process", "step 10:", "Exe Version Need to update :" + exeresult.ToString());
                            consoleUI.LogMessage("Higher version Application is Available  :" + exeresult.ToString());
                            // An update needs both a version difference and an update flag of "Y";
                            // the user can still decline.
                            if (exeresult && remote_exeupdateflag.ToUpper() == "Y")
                            {
                                if (MessageBox.Show("Do you want to update latest Application?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    // Example: RemoteFilePath "odin/", S3path "TWS/" and
                                    // sftpZipName "Client.zip" give "odin/TWS/Client.zip".
                                    string zippath = membersettings.RemoteFilePath + S3path + sftpZipName;


                                    string localpath = Path.Combine(InstallationPath, sftpZipName);
                                    if (File.Exists(localpath))
                                    {
                                        File.Delete(localpath);
                                    }

                                    WriteLog("Launcher process", "step 14:", "Downloading at Local path,zip path" + localpath + "," + zippath);

                                    bool exedownload = false;
                                    // exedownload only feeds the log; the File.Exists check below
                                    // decides whether to continue.
                                    if (MemberjsonData.SourceType == "SFTP")
                                    {
                                        exedownload = await DownloadFileAsync(sftp, zippath, localpath);
                                        WriteLog("Launcher process", "step 14:", "Downloading exe :" + exedownload.ToString());
                                    }
                                    else
                                    {
                                        await S3Downloadfiles(zippath, localpath, straccesskey, strsecretkey, strbucketname);
                                        
                                    }
                                    if (File.Exists(localpath))
                                    {
                                        WriteLog("Launcher process", "step 14:", "Downloading latest exe zip end");

                                        consoleUI.LogMessage("Creating backup..");
                                        WriteLog("Launcher process", "step 11:", "Creating Backup Files started...");
                                        consoleUI.LogMessage("Creating Backup Files Processing...");
                                        // Backs up only the installed files that the new zip will
                                        // overwrite; if the backup fails nothing is extracted.
                                        if (CreateexebackupFiles(InstallationPath, backuppath,localpath))
                                        {
                                            WriteLog("Launcher process", "step 12:", "Create Backup Files Completed..");
                                            consoleUI.LogMessage("Creating Backup Files Done.");
                                            consoleUI.LogMessage("Updating.. " + sftpZipName);
                                            WriteLog("Launcher process", "step 15:", "Unzip latest exe Started");
                                            consoleUI.LogMessage("Unzip latest exe Started..");
                                            //extract zip
                                            if (UnzipBinaries(InstallationPath + sftpZipName))
                                            {
                                                consoleUI.LogMessage("Unzip latest exe successfully done..");
                                                // The remote version file replaces the local one
                                                // only after extraction succeeds, so a failed
                                                // extraction leaves the old version recorded and the
                                                // update is offered again next run.
                                                File.Copy(localdir, Path.Combine(InstallationPath, "Version.json"), true);
                                            }
                                            WriteLog("Launcher process", "step 16:", "Successfully Launching :" + exename);

                                        }
                                        else
                                        {
                                            consoleUI.LogMessage("Issue in backup creation ..");
                                            WriteLog("LauncherProcess", "LauncherProcess", "Issue in backup creation..");
                                        }
                                    }
                                    else
                                    {
                                        consoleUI.LogMessage("Latest EXE Zip is not available on server" + exename);
                                        WriteLog("LauncherProcess", "LauncherProcess", "Latest EXE Zip is not available on server");
                                    }
                                }
                                else
                                {
                                    WriteLog("LauncherProcess", "LauncherProcess", "User skipped the update exe ..");

                                }
                            }
                            else
                            {
                                WriteLog("LauncherProcess", "LauncherProcess", "local and remote are same version ..");
                            }

                            // The client starts whether or not an update happened.
                            startexe();
                        }
                        else
                        {
                            consoleUI.LogMessage("version details not proper");
                            WriteLog("LauncherProcess", "LauncherProcess", "version details not proper");
                            MessageBox.Show("Something went wrong.Contact Administrator.");
                            consoleUI.Dispose();
                            // A version file that cannot be parsed into versions still ends with
                            // the existing client being started.
                            startexe();
                        }
                    }
                    else
                    {
                        consoleUI.LogMessage("version file not able to download");
                        WriteLog("LauncherProcess", "LauncherProcess", "version not able to download");
                        MessageBox.Show("Something went wrong.Contact Administrator.");
                        consoleUI.Dispose();
                        // A missing RemoteVersion.json also falls back to starting the existing
                        // client.
                        startexe();
                    }
                }
                catch (Exception ex)
                {

                    WriteLog("LauncherProcess", "LauncherProcess", "exception :" + ex.ToString());
                    // On an exception in phase two the user chooses between starting the existing
                    // client and exiting.
                    if (MessageBox.Show(" Something went wrong,Do you want to start existing application?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);
                        WriteLog("LauncherProcess", "LauncherProcess", ex.Message);
                        startexe();
                    }
                    else
                    {
                        consoleUI.Dispose();
                    }
                }
            }
            else
            {
                consoleUI.LogMessage("Member Config not able to download");
                WriteLog("LauncherProcess", "LauncherProcess", "Member Config not able to download properly");
                consoleUI.Dispose();
                // Without a member config no update is attempted and the existing client starts.
                startexe();
            }



        }

        /// <summary>
        /// Moves every top-level .dat file from the master folder into the error folder, replacing
        /// a same-named file there. It does nothing if either folder is missing; the first
        /// exception is logged and stops the remaining moves.
        /// </summary>
        public static void MoveErrorCodefiles(string errorFolderPath, string masterFolderPath)
        {
            try
            {
                if (System.IO.Directory.Exists(masterFolderPath) && System.IO.Directory.Exists(errorFolderPath))
                {
                    // Get all the .dat files in the Master folder
                    System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(masterFolderPath);
                    foreach (System.IO.FileInfo file in directory.GetFiles("*.dat"))
                    {
                        string errorFilePath = System.IO.Path.Combine(errorFolderPath, file.Name);

                        // Check if the corresponding file exists in the ErrorCodes folder
                        if (System.IO.File.Exists(errorFilePath))
                        {
                            // Delete the existing file in the ErrorCodes folder
                            System.IO.File.Delete(errorFilePath);
                            // Move the file in the Master folder to the ErrorCodes folder
                            file.MoveTo(errorFilePath);
                        }
                        else
                        {
                            // Move the file in the Master folder to the ErrorCodes folder
                            file.MoveTo(errorFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog("MoveErrroCodefiles", "MoveErrroCodefiles", ex.Message);
            }
        }


        /// <summary>
        /// Imports the member's .reg file silently if it exists in the install folder, then starts
        /// the client through the shell with the "runas" verb. The console UI is disposed on the
        /// normal path even when the exe is missing.
        /// </summary>
        public static void startexe()
        {
            try
            {
                consoleUI.LogMessage("Reg key updating.." + exename);
                if(System.IO.File.Exists(InstallationPath + Reg_Filename))
                {
                  // regedit's /S switch imports the file without prompting.
                  Process proc =   System.Diagnostics.Process.Start("regedit.exe", "/S \"" + InstallationPath + Reg_Filename + "\"");
                    proc.StartInfo.Verb = "runas";
                    proc.StartInfo.UseShellExecute = true;
                    // Waits for the import to finish so the registry settings are in place before
                    // the client starts; exit code 0 is logged as success.
                    proc.WaitForExit();
                    int rgstatus = proc.ExitCode;
                    if(rgstatus==0)
                    {
                        WriteLog("Startexe", "regeditProcess", Reg_Filename + " Executed Successfully");
                    }
                    else
                    {
                        WriteLog("Startexe", "regeditProcess", Reg_Filename+ "not executed properly");
                    }


                }
                consoleUI.LogMessage("Successfully Launching :" + exename);
                System.Diagnostics.Process exeobj = new System.Diagnostics.Process();
                exeobj.StartInfo.FileName = Path.Combine(InstallationPath, exename);
                // The "runas" verb takes effect only with UseShellExecute true, and asks Windows
                // to start the client elevated.
                exeobj.StartInfo.Verb = "runas";
                exeobj.StartInfo.UseShellExecute = true;
                WriteLog("Startexe", "Startexe", InstallationPath + exename);
                // A missing exe is not reported; the launcher just finishes without starting
                // anything.
                if (System.IO.File.Exists(System.IO.Path.Combine(InstallationPath, exename)))
                {
                    exeobj.Start();
                }
                consoleUI.Dispose();
            }
            catch (Exception ex)
            {
                WriteLog("Startexe", "Startexe", ex.Message);
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);

            }
        }
        /// <summary>
        /// Runs the blocking Chilkat download on the thread pool and returns its result. An
        /// exception is logged, shown in a message box, and turned into false; a plain false return
        /// shows nothing.
        /// </summary>
        private static async Task<bool> DownloadFileAsync(Chilkat.SFtp sftp, string remoteFilePath, string localFilePath)
        {
            try
            {
                return await Task.Run(() => sftp.DownloadFileByName(remoteFilePath, localFilePath));
            }

            catch (Exception ex)
            {
                WriteLog("SFTPDownload", "SFTPDownload", ex.Message);
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);
                MessageBox.Show("Due to endpoint connectivity failure, the latest files could not be downloaded.Something went wrong.Contact Administrator.");
                return false;
            }
        }

        /// <summary>
        /// Opens a new SFTP session with Config.json's host, port, user and decrypted password,
        /// replacing the shared sftp field. The returned value is the result of the last step,
        /// InitializeSftp; earlier step failures are only written to the console, and for Connect
        /// also to the log.
        /// </summary>
        public static bool SFTPConnect()
        {
            LoginSettings settings = jsonData.LoginSettings;
            bool flag = false;

            sftp = new Chilkat.SFtp();
            // 600000 ms is 10 minutes for both the connect and idle timeouts.
            sftp.ConnectTimeoutMs = 600000;
            sftp.IdleTimeoutMs = 600000;
            String ipaddress = settings.IpAddress;
            int port = settings.port;
            String username = settings.Username;
            // The stored password is Base64 AES ciphertext; a value that is not valid Base64
            // throws out of this method to the caller's catch.
            String password = DecryptString(settings.Password);

            sftp.UnlockComponent("<CHILKAT-UNLOCK-CODE>");
            flag = sftp.Connect(ipaddress, port);
            if (flag != true)
            {
                System.Console.WriteLine(sftp.LastErrorText);
                WriteLog("LauncherProcess", "SFTP Login :", "error :" + sftp.LastErrorText);
                flag = false;
            }

            flag = sftp.AuthenticatePw(username, password);
            if (flag != true)
            {
                System.Console.WriteLine(sftp.LastErrorText);
                flag = false;
            }

            flag = sftp.InitializeSftp();
            if (flag != true)
            {
                System.Console.WriteLine(sftp.LastErrorText);
                flag = false;
            }
            WriteLog("LauncherProcess", "SFTP Login 2:", "success :" + flag);

            return flag;
        }

        /// <summary>
        /// Parses a Version.json and returns the version for the current launcher type. It also
        /// sets remote_exeupdateflag and, when the Launcher entry's flag is "Y",
        /// remote_launcherversion. An empty file returns "" and leaves both fields unchanged; a
        /// missing file throws from ReadAllText. An unknown launcher type returns "".
        /// </summary>
        public static string GetRemoteVersion(string versionpath)
        {
            string textcontent = System.IO.File.ReadAllText(versionpath);
            WriteLog("LauncherProcess", "GetRemoteVersion", "versionpath :" + versionpath);
            string remoteversion = "";
            if (textcontent != "")
            {
                VersionData versionData = JsonConvert.DeserializeObject<VersionData>(textcontent);

                if (jsonData.LauncherType == "DIET")
                {
                    remoteversion = versionData.Diet.version;

                    remote_exeupdateflag = versionData.Diet.updateflag;
                }
                else if (jsonData.LauncherType == "TWS")
                {
                    remoteversion = versionData.TWS.version;

                    remote_exeupdateflag = versionData.TWS.updateflag;
                }
                else if (jsonData.LauncherType == "CNT")
                {
                    remoteversion = versionData.CNT.version;

                    remote_exeupdateflag = versionData.CNT.updateflag;
                }
                else if (jsonData.LauncherType == "ADMIN")
                {
                    remoteversion = versionData.Admin.version;

                    remote_exeupdateflag = versionData.Admin.updateflag;
                }
                // Only a "Y" flag exposes the launcher version; otherwise the field keeps its
                // previous value.
                if (versionData.Launcher.updateflag == "Y")
                {
                    remote_launcherversion = versionData.Launcher.version;
                }

            }
            return remoteversion;
        }


        public static void RunInteractive(ServiceBase[] servicesToRun)
        {



        }
        public static bool compareversion(string remoteversion, string localversion)
        {
            bool updateflag = false;
            WriteLog("Launcher process", "Comparing", "remoteversion  :" + remoteversion + ",localversion:" + localversion);

            int Local_versioncount = localversion.Count(C => C == '.');
            int remote_versioncount = remoteversion.Count(C => C == '.');
            if (Local_versioncount < 4 && remote_versioncount < 4)
            {
                var remoteVersionNumber = new Version(remoteversion);
                var localVersionNumber = new Version(localversion);

                if (remoteVersionNumber.CompareTo(localVersionNumber) != 0)
                {
                    updateflag = true;
                }
            }
            else
            {
                // Removing one dot handles five parts at most; a string with five or more dots
                // still has too many parts and System.Version throws.
                var remoteVersionNumber = new Version(remoteversion.Remove(remoteversion.LastIndexOf('.'), 1));
                var localVersionNumber = new Version(localversion.Remove(localversion.LastIndexOf('.'), 1));

                if (remoteVersionNumber.CompareTo(localVersionNumber) != 0)
                {
                    updateflag = true;
                }
            }
            return updateflag;
        }
        /// <summary>
        /// Creates a backup of files from the specified installation path and stores them in the backup path.
        /// </summary>
        /// <param name="installationpath">The path of the installation files to be backed up.</param>
        /// <param name="backuppath">The path where the backup files will be stored.</param>
        public static bool CreatebackupFiles(string installationpath, string backuppath)
        {
            // Zips the whole install tree into backuppath as "<LauncherType>_dd_MM_yyyy_HHmm.zip",
            // or "Masters_dd_MM_yyyy.zip" for a path containing "Masters". It returns false
            // without writing when that name already exists, so at most one backup is made per
            // minute, or per day for masters.
            bool result = false; 

            string applicationName = jsonData.LauncherType;
            string currentDate = DateTime.Now.ToString("dd_MM_yyyy") + "_" + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00");
            if (installationpath.Contains("Masters"))
            {
                currentDate = DateTime.Now.ToString("dd_MM_yyyy");
                applicationName = "Masters";
            }
            try
            {
                // Create the zip file name with timestamp
                string zipFileName = $"{applicationName}_{currentDate}.zip";
                string zipFilePath = System.IO.Path.Combine(backuppath, zipFileName);

                // Check if the zip file already exists
                if (System.IO.File.Exists(zipFilePath))
                {
                    WriteLog("Program.cs", "CreateZip", "Zip file for '{applicationName}' already exists at: {existingZipFilePath}. Skipping zip creation.");
                    return result;
                }

                // Get all files in the directory and its subdirectories
                string[] filesToZip = Directory.GetFiles(installationpath, "*", SearchOption.AllDirectories);

                using (FileStream zipToCreate = new FileStream(zipFilePath, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(zipToCreate, ZipArchiveMode.Create))
                {
                    foreach (var file in filesToZip)
                    {
                        // Entry names are relative to the install folder, e.g. "C:\Odin\" and
                        // "C:\Odin\bin\a.dll" give "bin\a.dll". The filter below matches the words
                        // anywhere in that relative path, file names included, so any path
                        // containing "zip" or "Launcher" is also left out.
                        string entryName = file.Substring(installationpath.Length);
                        if (!entryName.Contains("Backup") && !entryName.Contains("Masters")
                            && !entryName.Contains("zip") && !entryName.Contains("Dumps")
                            && !entryName.Contains("ChartLog") && !entryName.Contains("ErrorCodes") && !entryName.Contains("Launcher"))
                        {
                            consoleUI.LogMessage("Creating Backup of.." + entryName);
                            ZipArchiveEntry zipEntry = archive.CreateEntry(entryName, CompressionLevel.Optimal);

                            // FileMode.Open without an access argument opens for read and write,
                            // so a file locked by a running process makes the open throw and the
                            // whole backup return false.
                            using (FileStream sourceStream = new FileStream(file, FileMode.Open))
                            using (Stream zipEntryStream = zipEntry.Open())
                            {
                                sourceStream.CopyTo(zipEntryStream);
                            }
                        }
                    }
                }
                result = true;
                WriteLog("Program.cs", "CreateZip", "Zip file created: {zipFilePath}");
                Console.WriteLine($"Zip file created: {backuppath}");
            }
            catch (Exception ex)
            {
                result = false;
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);
                WriteLog("LauncherProcess", "LauncherProcess", ex.Message);
            }

            return result;
        }
        /// <summary>
        /// Backs up only the installed files that the new update zip will overwrite. It reads the
        /// zip's entry names with SharpZipLib and copies each matching file from installationpath
        /// into a backup zip named like CreatebackupFiles' zips. An existing zip of the same name
        /// is overwritten, and the result is false on any exception.
        /// </summary>
        public static bool CreateexebackupFiles(string installationpath, string backuppath,string localpath)
        {
            bool result = false;

            string applicationName = jsonData.LauncherType;
            string currentDate = DateTime.Now.ToString("dd_MM_yyyy") + "_" + DateTime.Now.Hour.ToString("00") + DateTime.Now.Minute.ToString("00");
            if (installationpath.Contains("Masters"))
            {
                currentDate = DateTime.Now.ToString("dd_MM_yyyy");
                applicationName = "Masters";
            }
            try
            {
                // Create the zip file name with timestamp
                string zipFileName = $"{applicationName}_{currentDate}.zip";
                string zipFilePath = System.IO.Path.Combine(backuppath, zipFileName);


                // Get all files in the directory and its subdirectories
                string[] filesToZip = Directory.GetFiles(installationpath, "*", SearchOption.AllDirectories);


                using (FileStream zipFileStream = new FileStream(zipFilePath, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(zipFileStream, ZipArchiveMode.Create))   
                {
                    // Only entry names are read from the update zip; its contents are not
                    // extracted here.
                    using (ZipInputStream newzip = new ZipInputStream(File.OpenRead(localpath))) 
                       
                    {
                        ZipEntry localentry;
                        while ((localentry = newzip.GetNextEntry()) != null) 
                        {
                            if (!localentry.IsDirectory) 
                            {
                                // Entry names are relative paths inside the zip, e.g. "bin/x.dll"
                                // maps to "<installationpath>bin/x.dll".
                                string currentfilepath = System.IO.Path.Combine(installationpath, localentry.Name);   

                                // Only add files that exist in the installationpath folder
                                if (File.Exists(currentfilepath)) 
                                {
                                    consoleUI.LogMessage("Backing up: " + localentry.Name);

                                    // Create an entry in the backup ZIP file for the existing file
                                    var zipEntry = archive.CreateEntry(localentry.Name, CompressionLevel.Optimal);
                                    // Keeping the original timestamp lets a restore from this
                                    // backup put back the file's old modification time.
                                    zipEntry.LastWriteTime = File.GetLastWriteTime(currentfilepath);

                                    // Copy the file content to the backup ZIP archive
                                    using (FileStream sourceStream = new FileStream(currentfilepath, FileMode.Open, FileAccess.Read))
                                    using (Stream zipEntryStream = zipEntry.Open())
                                    {
                                        sourceStream.CopyTo(zipEntryStream);
                                    }
                                }
                            }
                        }
                    }
                    result = true;
                WriteLog("Program.cs", "CreateZip", "Zip file created: {zipFilePath}");
                Console.WriteLine($"Zip file created: {backuppath}");

                }
            }
            catch (Exception ex)
            {
                result = false;
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);
                WriteLog("LauncherProcess", "LauncherProcess", ex.Message);
            }

            return result;
        }
        /// <summary>
        /// Extracts a zip into the folder that contains it, replacing existing files and restoring
        /// each entry's timestamp. It returns false only on an exception, and true when the zip
        /// does not exist, with nothing extracted.
        /// </summary>
        public static bool UnzipBinaries(String zipfilepath)
        {

            try
            {
                if (File.Exists(zipfilepath))
                {

                    // The zip's own folder is the target, so each caller places the zip where its
                    // contents belong.
                    string unzipfolder = Path.GetDirectoryName(zipfilepath);
                    using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipfilepath)))
                    {

                        ZipEntry theEntry;
                        while ((theEntry = s.GetNextEntry()) != null)
                        {

                            if (theEntry.IsFile)
                            {

                                DateTime lastwritetime = theEntry.DateTime;
                                if (theEntry.Name != "")
                                {

                                    // Entry names keep their internal folders, so "sub/a.txt" is
                                    // written under the target folder's "sub" directory.
                                    string path = unzipfolder + "\\" + theEntry.Name;

                                    // The existing file is deleted first so File.Create starts
                                    // from an empty file.
                                    if (File.Exists(path))
                                    {
                                        File.Delete(path);
                                    }
                                    using (FileStream streamWriter = File.Create(path))
                                    {

                                        int size = 2048;
                                        byte[] data = new byte[2048];
                                        while (true)
                                        {
                                            // ZipInputStream.Read returns 0 at the end of the
                                            // current entry, which ends the copy loop for that
                                            // file.
                                            size = s.Read(data, 0, data.Length);
                                            if (size > 0)
                                            {
                                                streamWriter.Write(data, 0, size);

                                            }
                                            else
                                            {
                                                break;
                                            }

                                        }
                                        streamWriter.Close();
                                        if (File.Exists(path))
                                        {
                                            // Set after the stream is closed, because writing the
                                            // data would otherwise reset the modification time.
                                            File.SetLastWriteTime(path, lastwritetime);
                                        }
                                    }

                                }
                            }
                            else if (theEntry.IsDirectory)
                            {
                                // Directory entries only create folders; they carry no data to
                                // copy.
                                string directoryname = unzipfolder + "\\" + theEntry.Name;
                                if (!Directory.Exists(directoryname))
                                {
                                    Directory.CreateDirectory(directoryname);
                                }
                            }
                        }
                        s.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                WriteLog("ODINAgent", "UnZipFile", ex.Message);
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + ex);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Decrypts Base64 ciphertext with AES using a fixed key and IV taken as UTF-8 bytes.
        /// Aes.Create defaults to CBC mode with PKCS7 padding, so the ciphertext must use the same
        /// settings. Invalid Base64 throws FormatException, and a wrong key or padding throws
        /// CryptographicException while reading.
        /// </summary>
        public static string DecryptString(string cipherText)
        {
            string key = "<AES-256-KEY-32-CHARACTERS-HERE>"; // 32 characters for AES-256
            string iv = "<AES-IV-16CHARS>"; // Must be 16 bytes for AES

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                aesAlg.IV = Encoding.UTF8.GetBytes(iv);

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            return srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the four data folders if needed and returns true when Masters.zip is missing or
        /// was last written before today's local midnight. Example: written yesterday at 23:59
        /// gives true, today at 00:01 gives false. An existing Masters.zip is extracted again on
        /// every call, whatever its date.
        /// </summary>
        public static bool mastercheck()
        {
            bool updateflag = false;

            if (!System.IO.Directory.Exists(Masterpath))
            {
                System.IO.Directory.CreateDirectory(Masterpath);
            }
            if (!System.IO.Directory.Exists(ErrorCodespath))
            {
                System.IO.Directory.CreateDirectory(ErrorCodespath);
            }
            if (!System.IO.Directory.Exists(BhavCopypath))
            {
                System.IO.Directory.CreateDirectory(BhavCopypath);
            }
            if (!System.IO.Directory.Exists(backuppath))
            {
                System.IO.Directory.CreateDirectory(backuppath);
            }
            string localpath = Masterpath + @"\Masters.zip";
            if (System.IO.File.Exists(localpath))
            {
                DirectoryInfo dir = new DirectoryInfo(Masterpath);

                FileInfo[] MasterFile = dir.GetFiles("*Masters.zip*");

                // Download writes give the zip a fresh write time, so a refresh done today
                // suppresses another until the next day.
                if (MasterFile[0].LastWriteTime < System.DateTime.Today)
                {
                    updateflag = true;
                }

                UnzipBinaries(localpath);

            }
            else
            {
                updateflag = true;

            }
            WriteLog("Launcher process", "step 7:", "Masterzip update" + updateflag);

            return updateflag;

        }


        /// <summary>
        /// Appends an entry to LauncherLogs\Log&lt;ddMMyyyy&gt;.txt under the current directory,
        /// one file per day. Each entry is the HH:mm:ss time, the page, function and message on
        /// three lines, then a line of 80 spaces as a separator. There is no try block, so a file
        /// error propagates to the caller.
        /// </summary>
        public static void WriteLog(string strPageName, string
          strFunctionName, string strErrorMessage)
        {


            string sLogFormat;

            // Relative to the working directory, so the log folder moves with it.
            string sLogPath = System.IO.Directory.GetCurrentDirectory() + @"\LauncherLogs";
            string sErrorTime;

            sLogFormat = DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00");
            sErrorTime = sLogFormat + ":PAGE NAME :- " + strPageName + "" + "\r\n" + " FUNCTION NAME :- " + strFunctionName + "" + "\r\n" + " ERROR MESSAGE :- " + strErrorMessage;

            if (!System.IO.Directory.Exists(sLogPath))
            {
                System.IO.Directory.CreateDirectory(sLogPath);
            }

            if (!sLogPath.EndsWith("\\"))
            {
                sLogPath += @"\";
            }

            string sLogFileName = "Log" + DateTime.Now.ToString("ddMMyyyy");
            StreamWriter writer = new StreamWriter(sLogPath + sLogFileName + ".txt", true);
            writer.WriteLine(sErrorTime);
            writer.WriteLine(new string(' ', 80));
            writer.Close();
        }

        /// <summary>
        /// Downloads one object using Config.json's S3 credentials in the fixed ap-south-1 region.
        /// The outcome is reported only through S3connectFlag, the log and the console: an S3 error
        /// code without "Proxy" counts as reachable, and a proxy error tries SFTP. Any other
        /// exception, or a proxy error with no SFTP, shows the connectivity message and disposes
        /// the console UI.
        /// </summary>
        private static async Task S3Downloadfiles(string objectKey, string localFilePath)
        {
            bool s3connected = false;
            bool sftpconnected = false;
            string strexception = "";
            // Initialize AWS S3 client

            string accessKey = DecryptString(jsonData.LoginSettings.S3accessKey);
            string secretKey = DecryptString(jsonData.LoginSettings.S3secretKey);
            string bucketName = jsonData.LoginSettings.S3bucketName;
            IAmazonS3 s3Client = new AmazonS3Client(accessKey, secretKey, RegionEndpoint.APSouth1);
            try
            {
                var request = new GetObjectRequest
                {
                    BucketName = bucketName,
                    Key = objectKey
                };

                // The local file is created only after S3 returns the object, so a missing key
                // leaves any existing local file untouched.
                using (GetObjectResponse response = await s3Client.GetObjectAsync(request))
                using (Stream responseStream = response.ResponseStream)
                using (FileStream fileStream = File.Create(localFilePath))
                {
                    await responseStream.CopyToAsync(fileStream);
                    Console.WriteLine($"File downloaded to: {localFilePath}");
                }
                s3connected = true;
            }catch (AmazonS3Exception s3Ex)
            {
                // Error codes without "Proxy", such as a missing key, count as S3 reachable, so no
                // SFTP fallback is tried.
                if (!s3Ex.ErrorCode.Contains("Proxy"))
                {
                    s3connected = true;
                    strexception = s3Ex.Message;
                    WriteLog("S3download", "S3bucket Path not exist", "bucketName:" + bucketName + " S3path :" + objectKey + ", " + strexception);
                    consoleUI.LogMessage(" S3bucket Path not exist" + strexception);
                }
                else
                {
                    strexception = s3Ex.Message;
                    WriteLog("S3download", "S3bucket Not Connecting", "bucketName:" + bucketName + " S3path :" + objectKey + ", " + strexception);
                    consoleUI.LogMessage("S3bucket not connecting." + strexception);
                    // A working SFTP session clears S3connectFlag, which tells LauncherProcess to
                    // take its SFTP branch.
                    sftpconnected = SFTPConnect();
                    if (sftpconnected && S3connectFlag)
                    {
                        S3connectFlag = false;
                    }

                }
            }
            catch (AmazonServiceException ase)
            {
                strexception = ase.Message;
            }
            catch (Exception ex)
            {
                strexception = ex.Message;
            }
            finally
            {
                // The client is created per call and disposed here on every path.
                s3Client.Dispose();
            }
            if (!s3connected && !sftpconnected)
            {
                WriteLog("S3download", "S3download", strexception);
                consoleUI.LogMessage("Something went wrong.Contact Administrator." + strexception);
                MessageBox.Show("Due to endpoint connectivity failure, the latest files could not be downloaded.Something went wrong.Contact Administrator.");
                consoleUI.Dispose();
            }
        }

        /// <summary>
        /// Same flow as the two-argument overload, but with encrypted credentials and bucket from
        /// the member config. If any of the three is null or empty it returns at once with no
        /// download, log or message, and the caller sees no file.
        /// </summary>
        private static async Task S3Downloadfiles(string objectKey, string localFilePath,string accessKey,string secretKey, string bucketName)
        {
            bool s3connected= false ;
            bool sftpconnected = false;
            string strexception = "";
            // The keys are decrypted here because callers pass the member config's encrypted
            // values unchanged.
            if (!string.IsNullOrEmpty(accessKey) && !string.IsNullOrEmpty(secretKey) && !string.IsNullOrEmpty(bucketName))
            {
                string S3accessKey = DecryptString(accessKey);
                string S3secretKey = DecryptString(secretKey);
                // Initialize AWS S3 client
                IAmazonS3 s3Client = new AmazonS3Client(S3accessKey, S3secretKey, RegionEndpoint.APSouth1);
                try
                {
                    var request = new GetObjectRequest
                    {
                        BucketName = bucketName,
                        Key = objectKey
                    };

                    using (GetObjectResponse response = await s3Client.GetObjectAsync(request))
                    using (Stream responseStream = response.ResponseStream)
                    using (FileStream fileStream = File.Create(localFilePath))
                    {
                        await responseStream.CopyToAsync(fileStream);
                        Console.WriteLine($"File downloaded to: {localFilePath}");
                    }
                    s3connected = true;
                }
                catch (AmazonS3Exception s3Ex)
                {
                    // Same classification as the other overload: only a proxy error code leads to
                    // the SFTP fallback.
                    if (!s3Ex.ErrorCode.Contains("Proxy"))
                    {
                        s3connected = true;
                       
                        strexception = s3Ex.Message;
                        WriteLog("S3download", "S3bucket Path not exist", "bucketName:" + bucketName + " S3path :" + objectKey+", "+strexception);
                        consoleUI.LogMessage(" S3bucket Path not exist" + strexception);
                    }
                    else
                    {
                        strexception = s3Ex.Message;
                        WriteLog("S3download", "S3bucket Not Connecting", "bucketName:" + bucketName + " S3path :" + objectKey + ", "+strexception);
                        consoleUI.LogMessage("S3bucket not connecting." + strexception);
                        sftpconnected = SFTPConnect(); 
                        if (sftpconnected && S3connectFlag)
                        {
                            S3connectFlag = false;
                        }
                    }
                }
                catch (AmazonServiceException ase)
                {
                    strexception = ase.Message;
                }
                catch (Exception ex)
                {
                    strexception = ex.Message;
                }
                finally
                {
                    s3Client.Dispose();
                }
                // Reached for non-S3 exceptions, or for a proxy error when SFTP also fails.
                if (!s3connected && !sftpconnected)
                {
                    WriteLog("S3download", "S3download", strexception);
                    consoleUI.LogMessage("Something went wrong.Contact Administrator." + strexception);
                    MessageBox.Show("Due to endpoint connectivity failure, the latest files could not be downloaded.Something went wrong.Contact Administrator.");
                    consoleUI.Dispose();
                }
            }
        }
    }
}
