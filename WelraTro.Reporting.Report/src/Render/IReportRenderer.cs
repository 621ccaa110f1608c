using System;
using System.Threading;

namespace WelraTro.Reporting.Report.Render
{
    /// <summary>
    /// Describes a service which can output a Report in various formats.
    /// </summary>
    public interface IReportRenderer : IDisposable
    {

        /// <summary>
        /// Writes the Model to a file
        /// </summary>
        /// <param name="job">The job.</param>
        /// <param name="cancelToken">Token used to control job cancellation from other threads.</param>
        /// <returns>Returns RenderResults comtaining rendered content</returns>
        RenderResults Render(RenderJob job, CancellationToken cancelToken);
    }
}
