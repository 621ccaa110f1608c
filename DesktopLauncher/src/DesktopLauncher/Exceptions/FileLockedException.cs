/*
 * Empty marker exception; Program catches it by type to report a locked file.
 */
using System;

namespace DesktopLauncher.Exceptions
{
	internal class FileLockedException : Exception
    {
    }
}
