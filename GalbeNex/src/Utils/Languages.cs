/*
 * Finds localized resources. It reads the current UI culture's two-letter language code and
 * resolves a file inside a folder named after a language, next to the application base directory.
 * Both methods log any exception and return an empty string rather than throwing.
 */
using log4net;
using System;
using System.Threading;
using System.IO;

namespace GalbeNex.Utils
{
    class Languages
    {
        static ILog _logger = LogManager.GetLogger(typeof(Languages));

        public static string GetTwoLetterISOLanguageName()
        {
            var isoLanguage = "";
            try
            {
                // For example, a UI culture of fr-FR gives "fr".
                isoLanguage = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                isoLanguage = "";
            }

            return isoLanguage;
        }

        public static string GetInstalledLocalizedFilePath(string language, string fileName)
        {
            var filePath = "";
            try
            {
                // GetDirectoryName drops the last path segment, so the language folder is looked
                // for under the parent of the base path. With C:\App\bin and no trailing
                // separator, "de" and "a.xml" resolve to C:\App\de\a.xml.
                var outlookInstalledPath =
                    Path.GetDirectoryName(Globals.RALSATIX_APP_BASE_DIRECTORY);
                var outlookLocalizedPath = Path.Combine(outlookInstalledPath, language);
                
                // An empty string is returned when either the language folder or the file inside
                // it is missing, so callers test for "" and not for null.
                if (Directory.Exists(outlookLocalizedPath))
                {
                    filePath = Path.Combine(outlookLocalizedPath, fileName);
                    if (!File.Exists(filePath))
                    {
                        filePath = "";
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                filePath = "";
            }

            return filePath;
        }
    }
}
