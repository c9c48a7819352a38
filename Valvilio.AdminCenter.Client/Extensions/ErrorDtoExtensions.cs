/*
 * Turns error DTOs into one line of text. Entries in a list are joined with semicolons, each entry
 * shows its code, field and arguments, and arguments are joined with commas as key = value pairs.
 */
namespace Valvilio.AdminCenter.Client.Extensions
{
    using Valvilio.AdminCenter.Client.Models;
    using System.Collections.Generic;
    using System.Linq;

    public static class ErrorDtoExtensions
    {
        public static string DescribeError(this ErrorDto error)
        {
            if (error == null)
            {
                return default(string);
            }

            return $"Code: {error.Code}, Field: {error.Field}, Args: {DescribeArgs(error.Args)}";
        }

        /// <summary>
        /// A null list returns null rather than an empty string. A null element becomes an empty
        /// segment, so [a, null, b] yields "a;;b".
        /// </summary>
        public static string DescribeError(this IList<ErrorDto> errors)
        {
            if (errors == null)
            {
                return null;
            }

            return string.Join(";", errors.Select(error => DescribeError(error) ?? ""));
        }

        /// <summary>
        /// Null or empty args give null, which interpolation renders as nothing, so the text ends
        /// with "Args: ".
        /// </summary>
        private static string DescribeArgs(IDictionary<string, object> args)
        {
            if (args == null || args.Count == 0)
            {
                return null;
            }

            return string.Join(",", args.Select(arg => $"{arg.Key} = {arg.Value}"));
        }
    }
}
