/*
 * Adds to UIHelper a private nested enum naming two registry scopes, per-user and per-machine.
 */
using Microsoft.Win32;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using System.Windows.Forms;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.MeetingRequestHandler;

namespace GalbeNex
{
    partial class UIHelper
    {
        enum RegistryType
        {
            /// <summary>
            /// Listed first, so it has value zero and is the enum's default.
            /// </summary>
            PerUser,
            PerMachine
        }
    }
}
