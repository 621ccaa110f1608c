using System;
using System.Diagnostics;

#nullable enable

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Each write sets the colour and then resets it to the console defaults, so the colour never
    /// carries over to later output.
    /// </summary>
    public static class ConsoleEx
    {
        //Resharper seems to be confused by the string format used with parameters to WriteLine.
        //Adding this statements removes the erroneous error suggestions
        // ReSharper disable LocalizableElement
        [DebuggerStepThrough]
        public static void Write(string? format, ConsoleColor color, params object?[] args)
        {
            Console.ForegroundColor = color;
            // Format and args go to Console.Write. When args is empty, format is printed as is;
            // otherwise braces in it must be valid placeholders.
            Console.Write(format, args);
            Console.ResetColor();
        }
        [DebuggerStepThrough]
        public static void WriteLine(string? format, ConsoleColor color, params object?[] args)
        {
            Console.ForegroundColor = color;
            Console.WriteLine(format, args);
            Console.ResetColor();
        }
        // ReSharper restore LocalizableElement

        [DebuggerStepThrough]
        public static void WriteLineRed(string? format, params object?[] args)
        {
            WriteLine(format, ConsoleColor.Red, args);
        }

        [DebuggerStepThrough]
        public static void WriteLineGreen(string? format, params object?[] args)
        {
            WriteLine(format, ConsoleColor.Green, args);
        }

        [DebuggerStepThrough]
        public static void WriteLineYellow(string? format, params object?[] args)
        {
            WriteLine(format, ConsoleColor.Yellow, args);
        }
    }
}
