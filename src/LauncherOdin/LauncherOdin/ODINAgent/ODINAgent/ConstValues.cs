/*
 * Declares plain settings types that have only auto-properties and no logic, so any value stays
 * null or default until a caller sets it. JsonData and MemberJsonData are the two top-level
 * shapes. Both share a SourceType string and a LoginSettings group, and the other groups hang off
 * them per application under the names DIET, TWS, CNT and Admin, with Launcher in some.
 * VersionData stands apart and pairs each application with a Versioflag.
 */
namespace ODINAgent
{
    public class JsonData
    {
        public string Reg32Path { get; set; }

        public string Reg64Path { get; set; }

        public string LauncherType { get; set; }

        public string SourceType { get; set; }

        public LoginSettings LoginSettings { get; set; }

        public LauncherexeName LauncherexeName { get; set; }

        public string NotifyTooltip { get; set; }

        /// <summary>
        /// Kept as a string rather than a number; this type does no conversion.
        /// </summary>
        public string Tooltiptime { get; set; }
    }




    /// <summary>
    /// Unlike JsonData, it carries no registry paths, launcher type or tooltip values, but adds the
    /// path, bat and registry groups.
    /// </summary>
    public class MemberJsonData
    {
        public string SourceType { get; set; }

        public LoginSettings LoginSettings { get; set; }

        public PathSettings PathSettings { get; set; }

        public BatSettings BatSettings { get; set; }

        public RegBatSettings RegBatSettings { get; set; }

        public RegFileSettings RegFileSettings { get; set; }
    }

    public class LoginSettings
    {
        public string MemberName { get; set; }

        public string RemoteFilePath { get; set; }

        public string S3accessKey { get; set; }

        public string S3secretKey { get; set; }

        public string S3bucketName { get; set; }

        public string IpAddress { get; set; }

        /// <summary>
        /// The only numeric field here, so it defaults to 0 when unset while the string fields
        /// default to null.
        /// </summary>
        public int port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class LauncherexeName
    {
        public string DIET { get; set; }

        public string TWS { get; set; }

        public string CNT { get; set; }

        public string Admin { get; set; }

        public string Launcher { get; set; }
    }


    public class PathSettings
    {
        public string DIET { get; set; }

        public string TWS { get; set; }

        public string CNT { get; set; }

        public string Admin { get; set; }

        public string Masters { get; set; }

        public string ErrorCodes { get; set; }

        public string BhavCopy { get; set; }

        public string Misc { get; set; }

        public string Launcher { get; set; }
    }

    public class VersionData
    {
        /// <summary>
        /// Spelled Diet here, unlike the DIET property in the other groups.
        /// </summary>
        public Versioflag Diet { get; set; }
        public Versioflag TWS { get; set; }
        public Versioflag CNT { get; set; }
        public Versioflag Admin { get; set; }
        public Versioflag Launcher { get; set; }
    }
    public class Versioflag
    {
        /// <summary>
        /// Both fields are strings, so comparing versions or testing the flag needs parsing by the
        /// caller.
        /// </summary>
        public string version { get; set; }
        public string updateflag { get; set; }
    }

    /// <summary>
    /// This type, RegBatSettings and RegFileSettings share the same four properties and have no
    /// Launcher entry, unlike PathSettings and LauncherexeName.
    /// </summary>
    public class BatSettings
    {
        public string DIET { get; set; }

        public string TWS { get; set; }

        public string CNT { get; set; }

        public string Admin { get; set; }
    }

    public class RegBatSettings
    {
        public string DIET { get; set; }

        public string TWS { get; set; }

        public string CNT { get; set; }

        public string Admin { get; set; }
    }

    public class RegFileSettings
    {
        public string DIET { get; set; }

        public string TWS { get; set; }

        public string CNT { get; set; }

        public string Admin { get; set; }
    }
}
