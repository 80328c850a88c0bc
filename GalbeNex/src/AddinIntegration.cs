/*
 * Shared enums in two namespaces: billing status, HTTP status codes whose members carry their
 * numeric codes, HTTP method names and the states of proxy credential attempts.
 */
using System.Security.Cryptography.X509Certificates;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.SSO;
using log4net;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Threading;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Wrappers;
using Microsoft.Win32;
using Resources = GalbeNex.Resources;

namespace GalbeNex
{
    /// <summary>
    /// The billing status.
    /// </summary>
    internal enum BillingStatus
    {
        INACTIVE = 0,
    }

    internal enum HttpRequestStatusCode
    {
        Unknown = 0,

        /// <summary>
        /// Each HTTP-named member equals its status number, so an int cast gives the code directly,
        /// and casting a number without a member keeps that number.
        /// </summary>
        OK = 200,

        Create = 201,

        BadRequest = 400,

        UnAuthorized = 401,

        Forbidden = 403,

        NotFound = 404,

        ProxyAuthenticationRequired = 407,

        Upgrade = 438,

        InternalServerError = 500,

        BadGateway = 502,

        /// <summary>
        /// 601 and 1000 are above 599, beyond the HTTP status range.
        /// </summary>
        ConnectionFailure = 601,

        IgnoreSSO = 1000
    };
}

namespace GalbeNex.SecurePerimeter
{
    /// <summary>
    /// The HTTP method type.
    /// </summary>
    internal enum HttpMethodType
    {
        POST,
        GET,
        HEAD,
        PUT,
        DELETE
    };

    /// <summary>
    /// Implicit values run 0 to 3 in declaration order.
    /// </summary>
    internal enum ProxyTries
    {
        None,
        DefaultNetworkCredentials,
        DefaultCredentials,
        ProxyFailure
    }
}
