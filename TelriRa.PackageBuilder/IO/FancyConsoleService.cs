/*
 * Writes to the console in a chosen foreground colour and is exported through MEF as the
 * IFancyConsoleService. Each coloured write saves the current colour, writes, then restores it, so
 * callers never reset colours themselves. WriteLine can prepend the shared Prefix text.
 * WritePrefixLine prints the separate PrefixLine in its own colour. Both are plain properties that
 * callers set between writes.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;

namespace TelriRa.PackageBuilder.IO
{
    [Export(typeof(IFancyConsoleService))]
    // I'm afraid the name is quite descriptive
    internal class FancyConsoleService : IFancyConsoleService
    {
        public string PrefixLine { get; set; }
        public ConsoleColor PrefixLineColor { get; set; }
        public string Prefix { get; set; }

        public FancyConsoleService()
        {
            // Switching the output encoding to UTF-8 at construction lets non-ASCII text in
            // messages print correctly.
            Console.OutputEncoding = Encoding.UTF8;
        }

        public void Write(string value, ConsoleColor textColor = ConsoleColor.White)
        {
            ConsoleColor currentColor = Console.ForegroundColor;
            Console.ForegroundColor = textColor;
            Console.Write(value);
            Console.ForegroundColor = currentColor;
        }

        public void WriteLine()
        {
            Console.WriteLine();
        }

        public void WriteLine(string value, ConsoleColor textColor = ConsoleColor.White)
        {
            // This overload always applies the Prefix; callers who want the bare text use the
            // overload with prefix set to false.
            WriteLine(value, true, textColor);
        }

        public void WriteLine(string value, bool prefix, ConsoleColor textColor = ConsoleColor.White)
        {
            ConsoleColor currentColor = Console.ForegroundColor;
            Console.ForegroundColor = textColor;

            // A null Prefix concatenates as empty text, so an unset prefix just prints the value.
            Console.WriteLine((prefix ? Prefix : "") + value);
            Console.ForegroundColor = currentColor;
        }

        public void WritePrefixLine()
        {
            ConsoleColor currentColor = Console.ForegroundColor;
            Console.ForegroundColor = PrefixLineColor;
            Console.WriteLine(PrefixLine);
            Console.ForegroundColor = currentColor;
        }

        public void WriteErrorLine(string value = null)
        {
            // Writes to standard error with no colour change, unlike the other writers.
            Console.Error.WriteLine(value);
        }
    }
}
