namespace TelriRa.Common.CommandLine
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.Linq;

    #region Service

    /// <summary>
    ///     Represents a service for reading settings from the applications command line.
    /// </summary>
    [Export(typeof(ICommandLineService))]
    public class CommandLineService : ICommandLineService
    {
        /// <summary>
        ///     Indicates which character splits the command from the parameters.
        /// </summary>
        private const char ParameterSepartor = '=';

        /// <summary>
        ///     Holds the command line arguments.
        /// </summary>
        private readonly List<string> commandLineArguments = new List<string>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="CommandLineService" /> class.
        /// </summary>
        public CommandLineService()
        {
            this.commandLineArguments.AddRange(Environment.GetCommandLineArgs());

            // Remove first item since this contains the application.
            this.commandLineArguments.RemoveAt(0);
        }

        /// <summary>
        ///     Returns the value of a non case sensitive boolean flag setting. Compares all values and returns true if found else false
        /// </summary>
        /// <param name="commandLineArgument">The name in the command line to search for. Case non-sensitive.</param>
        /// <returns>Returns true if found else false.</returns>
        public bool CheckSwitch(string commandLineArgument)
        {
            // Only arguments starting with '-' or '/' can match; a bare 'verbose' is never found
            // as a switch.
            return this.GetParameterIndex(commandLineArgument) >= 0;
        }

        /// <summary>
        ///     Return the parameter given to a command line switch.
        /// </summary>
        /// <param name="commandLineArgument">The non case sensitive switch.</param>
        /// <returns>Return the switch parameter if defined. Else, <see cref="string.Empty" />.</returns>
        public string GetSwitchArgumentParameter(string commandLineArgument)
        {
            var parameterStart = -1;
            var argumentIndex = this.GetParameterIndex(commandLineArgument);

            // Check if input command line argument is found.
            if (argumentIndex >= 0)
            {
                // Uses the first '=', so '-out=a=b' yields 'a=b'.
                parameterStart = this.commandLineArguments[argumentIndex].IndexOf(ParameterSepartor);
            }

            if (argumentIndex >= 0 && parameterStart >= 0)
            {
                return this.commandLineArguments[argumentIndex].Substring(parameterStart + 1);
            }

            // Also returned when the switch exists without '=', so '-out' and a missing switch
            // look the same.
            return string.Empty;
        }

        /// <summary>
        ///     Gets a boolean value indicating whether the first argument is a package file.
        /// </summary>
        /// <returns>A boolean value.</returns>
        public bool FirstArgumentIsPackage()
        {
            // The suffix check is case-sensitive and ignores whether the argument is a switch:
            // 'a.package' matches, 'a.PACKAGE' does not.
            return this.Arguments.Any() && this.Arguments.First().EndsWith(".package");
        }

        #region Private Helpers

        /// <summary>
        ///     Determine if the command line argument starts with a "/" or "-" or nothing.
        /// </summary>
        /// <param name="argument">The argument to search for.</param>
        /// <returns>The argument without "/" or "-" or nothing, else the input argument.</returns>
        private static string RemoveSlashOrDashFromArgument(string argument)
        {
            // Strips one character only: '--x' becomes '-x' and will not match 'x'.
            if (argument.StartsWith("/") || argument.StartsWith("-"))
            {
                argument = argument.Substring(1);
            }

            return argument;
        }

        /// <summary>
        ///     Returns the index of the argument if found else -1 on the command line.
        /// </summary>
        /// <param name="commandLineArgument">The non case sensitive argument to find.</param>
        /// <returns>If found >= 0, otherwise -1.</returns>
        private int GetParameterIndex(string commandLineArgument)
        {
            // Both the key and each argument are uppercased with the invariant culture, so 'foo',
            // '-Foo' and '/FOO' all find '/foo=1'.
            commandLineArgument = commandLineArgument.ToUpper(CultureInfo.InvariantCulture);
            commandLineArgument = RemoveSlashOrDashFromArgument(commandLineArgument);
            {
                var index = 0;

                foreach (string argument in this.commandLineArguments)
                {
                    // Remove outer text which points to a specific switch.
                    var endOfArgumentIndex = argument.IndexOf(ParameterSepartor);

                    // If endOfArgumentIndex == -1 then command doesnt have a paramter.
                    var argumentwithoutSwitchParameter = endOfArgumentIndex > 0
                        ? argument.Substring(0, endOfArgumentIndex)
                        : argument;

                    // The '=' cut requires index > 0, so an argument that begins with '=' is
                    // compared as a whole.
                    var upperArgument = argumentwithoutSwitchParameter.ToUpper(CultureInfo.InvariantCulture);

                    //// If the command line argument starts with "-" or "/" assume a switch value and remove before comparing
                    if (HasSwitch(upperArgument) &&
                        RemoveSlashOrDashFromArgument(upperArgument) == commandLineArgument)
                    {
                        // Only the first match counts; a repeated switch later on the line is
                        // ignored.
                        return index;
                    }

                    index++;
                }

                return -1;
            }
        }

        private static bool HasSwitch(string upperArgument) =>
            upperArgument.StartsWith("-") || upperArgument.StartsWith("/");

        /// <summary>
        ///     Removes leading '-' characters from the input string and returns it. Does not affect other characters in the input string.
        /// </summary>
        /// <param name="argument">The input string to handle.</param>
        /// <returns>
        ///     The output string, without leading '-'.
        /// </returns>
        private static string RemoveMinusChar(string argument)
        {
            // Removes every leading '-', so '--name' becomes 'name'.
            while (argument.StartsWith("-"))
            {
                argument = argument.Remove(0, "-".Length);
            }

            return argument;
        }

        #endregion Private Helpers

        #region Properties

        /// <inheritdoc />
        public string[] Arguments
        {
            get
            {
                // Returns a copy, so changing the array does not change the stored arguments.
                return this.commandLineArguments.ToArray();
            }

            set
            {
                // Replaces everything; unlike the constructor, nothing is dropped from the front,
                // so callers pass user arguments only.
                this.commandLineArguments.Clear();
                this.commandLineArguments.AddRange(value);
            }
        }

        /// <summary>
        ///     Gets the file name to start with.
        /// </summary>
        public string FileName
        {
            get
            {
                // Returns the first argument that does not start with '-' or '/', in command-line
                // order; empty when every argument is a switch or there are none.
                foreach (var argument in this.commandLineArguments)
                {
                    if (!HasSwitch(argument))
                    {
                        // remove '-' from the argument and return it
                        // happens if the file have a '-' and also command line option
                        return RemoveMinusChar(argument);
                    }
                }

                return string.Empty;
            }
        }

        #endregion Properties
    }

    #endregion
}
