/*
 * Groups fixed names for entity kinds and actions, plus integer status codes, as static read-only
 * properties. Callers can compare against these shared values instead of repeating literals.
 */
namespace Valvilio.AdminCenter.Client
{
    using System.Net;

    public static class Conventions
    {
        /// <summary>
        /// Each getter returns its own property name exactly, so DeviceGroup yields "DeviceGroup".
        /// </summary>
        public static class EntityTypes
        {
            public static string User => "User";

            public static string Organization => "Organization";

            public static string Device => "Device";

            public static string DeviceGroup => "DeviceGroup";

            public static string CloudTag => "CloudTag";

            public static string Role => "Role";

            public static string Permission => "Permission";

            public static string LicenseToken => "LicenseToken";

            public static string LicenseBinding => "LicenseBinding";
        }

        public static class Actions
        {
            public static string Create => "Create";

            public static string Read => "Read";

            public static string Update => "Update";

            public static string Delete => "Delete";

            public static string List => "List";
        }

        /// <summary>
        /// These are plain ints cast from HttpStatusCode, so they compare directly with numeric
        /// status fields: 200, 403 and 404.
        /// </summary>
        public static class SecurityResults
        {
            public static int Ok => (int)HttpStatusCode.OK;

            public static int Forbidden => (int)HttpStatusCode.Forbidden;

            public static int NotFound => (int)HttpStatusCode.NotFound;
        }
    }
}
