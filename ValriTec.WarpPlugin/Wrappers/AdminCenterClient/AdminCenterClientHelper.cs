using System.Collections.Generic;
using System.Linq;
using Valvilio.AdminCenter.Client.Models;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    internal static class AdminCenterClientHelper
    {
        /// <summary>
        /// Creates an enumerator containing the given <paramref name="message"/>, or
        /// an empty enumerator if <paramref name="message"/> is null or empty.
        /// </summary>
        /// <param name="message">The message to create an enumerator from.</param>
        /// <returns>The created enumerator containing the given <paramref name="message"/>, or
        /// an empty enumerator if <paramref name="message"/> is null or empty.</returns>
        public static IEnumerable<string> ToMessageEnumerable(string message)
        {
            // Whitespace-only messages count as empty too.
            if (string.IsNullOrWhiteSpace(message))
            {
                return Enumerable.Empty<string>();
            }
            // A single-element sequence holding the message unchanged, without trimming.
            return Enumerable.Repeat(message, 1);
        }

        /// <summary>
        /// Creates an enumerator from the given <paramref name="details"/> containing the
        /// error code, followed by a colon ':', and the error field, for each error.
        /// If <paramref name="details"/> is null, an empty enumerator will
        /// be returned.
        /// </summary>
        /// <param name="details">The details to convert to an enumerator.</param>
        /// <returns>An enumerator containing the error code, followed by a colon
        /// ':', and the error field for each error, or an empty enumerator.</returns>
        public static IEnumerable<string> ToErrorEnumerable(IEnumerable<ErrorDto> details)
        {
            // Code "E42" with Field "name" gives "E42 : name". A null Field gives "E42 :" after
            // Trim, and both null give ":". Every element must be non-null. The projection is
            // deferred, so it runs again on each enumeration.
            return details?.Select(error => (error.Code + " : " + error.Field).Trim())
                   ?? Enumerable.Empty<string>();
        }
    }
}
