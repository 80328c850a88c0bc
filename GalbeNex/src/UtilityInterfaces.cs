/*
 * Declares a text alignment enum numbered from 1 and delegates for explorer closing,
 * authentication completing with an OAuthResponse and a wrapper closing by Guid.
 */
#region UsingDirectives

using System;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.Wrappers;
using Microsoft.Office.Interop.Outlook;

#endregion

namespace GalbeNex
{
    /// <summary>
    /// default(TextAlign) is 0, which matches no member.
    /// </summary>
    public enum TextAlign
    {
        Left = 1,
        Right = 2,
        Center = 3,
        Justify = 4,
    }

    public delegate void ExplorerClosedDelegate();
}

namespace GalbeNex.SSO
{
    public delegate void AuthenticationEventHandler(OAuthResponse token);
}

namespace GalbeNex.Wrappers
{
    public delegate void WrapperClosedDelegate(Guid id);
}
