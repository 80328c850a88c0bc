/*
 * Supplies the values the analytics models take at construction: a machine identifier, a session
 * GUID, a UTC timestamp and the standard time zone name. Each method does its work inside a try
 * block, logs the exception message and returns a fallback: an empty string for the identifier and
 * GUID, null for the timestamp and time zone.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;

namespace AddinInstallerOverrideClass.Utils
{
    public static class DataHelper
    {
        public static Logger _logger = new Logger();
        //To get the Unique device identifier - MAC Address of the machine. 

        public static string GetMACAddress()
        {
            var macAddress = string.Empty;
            try
            {
                var nwInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                // Walks the interfaces in enumeration order and keeps the first non-empty address,
                // written as uppercase hex without separators. Interfaces without an address give
                // an empty string and are passed over. If none has an address, the result is an
                // empty string.
                for (var i = 0; i < nwInterfaces.Count(); i++)
                    if (macAddress == string.Empty)
                    {
                        macAddress = nwInterfaces[i].GetPhysicalAddress().ToString();

                        if (!string.IsNullOrEmpty(macAddress)) break;
                    }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.writeLog("Exception in getting device identifier of the computer: " + ex.Message);
            }
            return macAddress;
        }
        public static string GetNewGuid()
        {
            _logger.writeLog("Generating GUID.");
            var sessionGuid = "";
            try
            {
                sessionGuid = Guid.NewGuid().ToString();
            }
            catch (Exception e)
            {
                _logger.writeLog("Error in generating GUID." + e.Message);
            }
            return sessionGuid;
        }

        public static string GetCurrentTimeStamp()
        {
            try
            {
                var currentTime = DateTime.UtcNow;
                // Gives whole UTC seconds with a literal Z, in the invariant culture's separators
                // and calendar whatever the user's culture.
                return currentTime.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                _logger?.writeLog(e.Message);
            }
            // Null comes back only when formatting the time throws.
            return null;
        }

        public static string GetCurrentTimeZone()
        {
            try
            {
                // StandardName is the non-daylight name, so it stays the same during daylight
                // saving time.
                return TimeZone.CurrentTimeZone.StandardName;
            }
            catch (Exception e)
            {
                _logger?.writeLog(e.Message);
            }
            return null;
        }
    }
}
