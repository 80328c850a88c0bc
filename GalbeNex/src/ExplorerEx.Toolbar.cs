/*
 * Turns images into OLE pictures for command bar buttons and keeps the command bar's position,
 * row, coordinates and visibility in user settings. SaveCommandBarSettings writes these values
 * from _commandBar, and LoadCommandBarSettings reads the same keys back, with the position stored
 * as an int and cast back to MsoBarPosition.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using GalbeNex.Properties;

namespace GalbeNex
{
    public partial class ExplorerEx
    {
        private static string COMMAND_BAR_NAME = Properties.Resources.caption_defaultbjn;

        /// <summary>
        /// Derives from AxHost only to reach its protected static GetIPictureDispFromPicture; the
        /// private constructor keeps it from being instantiated.
        /// </summary>
        public sealed class ConvertImage : AxHost
        {
            private ConvertImage() : base(null)
            {
            }

            public static stdole.IPictureDisp Convert(Image image)
            {
                return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
            }
        }

        /// <summary>
        /// Returns null if conversion throws, so callers must cope with a missing picture. The
        /// image goes through an ImageList first, so what gets converted is the list's copy at its
        /// ImageSize (16x16 by default), not the original bitmap.
        /// </summary>
        private stdole.IPictureDisp getImage(Image image)
        {
            stdole.IPictureDisp imageDisp = null;
            try
            {
                using (ImageList imgList = new ImageList { Images = { image } })
                {
                    imageDisp = ConvertImage.Convert(imgList.Images[0]);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in getting toolbar image {0} ", ex);
            }
            return imageDisp;
        }

        private void LoadCommandBarSettings()
        {
            _logger.Info("Loading command bar settings");
            // Everything runs in one try: if _commandBar is null or any setting fails to convert,
            // that failure stops the remaining assignments, earlier ones stay applied, and the
            // error is only logged.
            try
            {
                MsoBarPosition position = (MsoBarPosition)Settings.Default["CommandBarPosition"];

                _commandBar.Position = position;

                _commandBar.RowIndex = Convert.ToInt32(Settings.Default["CommandBarRowIndex"]);
                _commandBar.Top = Convert.ToInt32(Settings.Default["CommandBarTop"]);
                _commandBar.Left = Convert.ToInt32(Settings.Default["CommandBarLeft"]);
                _commandBar.Visible = Convert.ToBoolean(Settings.Default["CommandBarVisible"]);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to load command bar settings", ex);
            }
        }

        private void SaveCommandBarSettings()
        {
            // Without a command bar nothing is written, and the stored settings keep their
            // previous values.
            if (_commandBar != null)
            {
                

                // Logs the per-user configuration file that Settings.Default.Save writes to.
                _logger.InfoFormat("Saving commandbar settings to {0}", System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath);
                try
                {
                    Settings.Default["CommandBarTop"] = _commandBar.Top;
                    Settings.Default["CommandBarLeft"] = _commandBar.Left;
                    Settings.Default["CommandBarVisible"] = _commandBar.Visible;
                    // Stored as an int; LoadCommandBarSettings casts it back to MsoBarPosition.
                    Settings.Default["CommandBarPosition"] = (int)_commandBar.Position;
                    Settings.Default["CommandBarRowIndex"] = _commandBar.RowIndex;
                    Settings.Default.Save();
                }
                catch (Exception ex)
                {
                    _logger.Error("Failed to save command bar settings", ex);
                }
            }
        }
    }
}
