/*
 * Gives the site's name from the SiteName entry of appSettings, read anew on each call, through a
 * settings object built per request.
 */
using System.Configuration;

namespace SpaceBuilder.Configuration
{
    public class SiteSettings
    {
        public string SiteName { get { return ConfigurationManager.AppSettings["SiteName"]; } }
    }

    public static class SiteSettingsManager
    {
        public static SiteSettings GetSiteSettings() { return new SiteSettings(); }
    }
}
