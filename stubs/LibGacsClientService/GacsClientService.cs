// Stand-in for the app-configuration service client (GACS). It reads "Category/Key=true|false"
// lines from the file that the environment variable GACS_SETTINGS_FILE names; a missing file or
// setting gives a failed result with an Error.
using System;
using System.IO;

namespace LibGacsClientService.Net
{
    public class GacsClientService
    {
        private static GacsClientService sharedInstance;

        /// <summary>
        /// Makes the shared instance. The logger and the folder are not used by this stand-in.
        /// </summary>
        public static void Init(object logger, string folder, bool flag)
        {
            sharedInstance = new GacsClientService();
        }

        public static GacsClientService SharedService()
        {
            return sharedInstance;
        }

        public BoolSettingResult GetBoolSetting(string category, string key, object filter)
        {
            string file = Environment.GetEnvironmentVariable("GACS_SETTINGS_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return BoolSettingResult.Failed(1, "No settings file: " + file);
            }

            foreach (string line in File.ReadAllLines(file))
            {
                string[] pair = line.Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim() == category + "/" + key && bool.TryParse(pair[1].Trim(), out bool value))
                {
                    return new BoolSettingResult { IsSuccess = true, SettingValue = value };
                }
            }
            return BoolSettingResult.Failed(2, "No boolean setting " + category + "/" + key);
        }
    }

    public class BoolSettingResult
    {
        public bool IsSuccess;
        public bool? SettingValue;
        public SettingError Error;

        internal static BoolSettingResult Failed(int code, string description)
        {
            return new BoolSettingResult { Error = new SettingError { Code = code, Description = description } };
        }
    }

    public class SettingError
    {
        public int Code;
        public string Description;
    }
}
