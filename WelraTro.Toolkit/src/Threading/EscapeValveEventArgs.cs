/*
 * Declares the handler signature for events that carry EscapeValveEventArgs.
 */
namespace WelraTro.Toolkit.Threading
{
    public delegate void EscapeValveEventHandler(object sender, EscapeValveEventArgs args);
}
