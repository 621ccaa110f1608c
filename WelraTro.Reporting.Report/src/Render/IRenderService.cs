/*
 * Contract for rendering: Render maps RenderArguments to RenderItem results with optional
 * cancellation, and GetSupportedFormats returns the supported formats as strings.
 */
using System.Threading;

namespace WelraTro.Reporting.Report.Render
{
    public interface IRenderService
    {
        /// <summary>
        /// Report rendering
        /// </summary>
        RenderItem[] Render(RenderArguments info, CancellationToken cancelToken = default(CancellationToken));

        string[] GetSupportedFormats();
    }
}
