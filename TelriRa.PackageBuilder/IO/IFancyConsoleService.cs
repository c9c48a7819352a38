/*
 * Console output contract used across the builder: coloured writes, an optional line prefix, a
 * separate prefix line with its own colour, and error lines sent to standard error.
 */
using System;

namespace TelriRa.PackageBuilder.IO
{
    public interface IFancyConsoleService
    {
        void Write(string value, ConsoleColor textColor = ConsoleColor.White);
        void WriteLine();
        void WriteLine(string value, ConsoleColor textColor = ConsoleColor.White);
        void WriteLine(string value, bool prefix, ConsoleColor textColor = ConsoleColor.White);
        void WritePrefixLine();
        void WriteErrorLine(string value);

        string Prefix { get; set; }
        string PrefixLine { get; set; }
        ConsoleColor PrefixLineColor { get; set; }
    }
}
