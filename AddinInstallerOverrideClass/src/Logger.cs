/*
 * Appends text lines to a per-user log file under LocalApplicationData, opening and closing the
 * file on each write so no handle stays open between calls. The constructor creates the file if it
 * is missing and writes a separator line marking a new run. All errors are swallowed, so a missing
 * log directory silently disables logging.
 */
using System;
using System.IO;

namespace AddinInstallerOverrideClass
{
    public class Logger
    {
        private static TextWriter logger = null;

        /// <summary>
        /// The path is static, so every Logger instance in the process writes to the same file.
        /// </summary>
        private static string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Example Vendor\Outlook Addin\log\installer_override_class_log.txt";
        public Logger()
        {
            try
            {
                FileStream fs = null;
                if (path != null)
                {
                    if (!File.Exists(path))
                    {
                        // File.Create fails when the folder does not exist; the empty catch
                        // absorbs that, and writeLog then finds no file and writes nothing.
                        fs = File.Create(path);
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }

                    logger = new StreamWriter(path, true);
                    if (logger != null)
                    {
                        logger.WriteLine("-----------------------------------New Run-----------------------------------");
                        logger.Close();
                    }
                }
            }
            catch
            {
            }
        }

        public void writeLog(String text)
        {
            try
            {
                // Writes happen only when the file already exists, so this method never creates
                // the log itself.
                if (File.Exists(path))
                {
                    logger = new StreamWriter(path, true);
                    if (logger != null)
                    {
                        logger.WriteLine(text);
                        logger.Close();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
