/*
 * Looks up a named feature through the global REST client. If there is no client, or the lookup
 * returns null, it returns a locally built Feature that marks the feature as unavailable and not
 * editable.
 */
using log4net;
using GalbeNex.SecurePerimeter.Models.Oauth;

namespace GalbeNex.Utils
{
    class FeatureEnablement
    {
        static ILog _logger = LogManager.GetLogger(typeof(FeatureEnablement));


        /// <summary>
        /// Check feature is availabel for current user
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        public static Feature CheckFeatureInfo(string featureName)
        {
            Feature featureResponse;

            if (Globals.restApi != null)
            {
                featureResponse = Globals.restApi.GetFeatureInfo(featureName);
                if (featureResponse != null)
                {
                    return featureResponse;
                }
            }
            // The fallback carries StatusCode 200, so callers get an ordinary response whose
            // Available flag is false, not an error they must handle.
            featureResponse = new Feature();
            featureResponse.Name = featureName;
            featureResponse.Available = false;
            featureResponse.Editable = false;
            featureResponse.StatusCode = 200;

            return featureResponse;
        }
    }
}
