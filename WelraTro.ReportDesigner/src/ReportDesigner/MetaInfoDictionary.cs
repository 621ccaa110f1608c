/*
 * Named dictionary type that maps string keys to MetaInfo instances.
 */
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using System.Collections.Generic;

namespace WelraTro.ReportDesigner
{
    internal class MetaInfoDictionary : Dictionary<string, MetaInfo>
    {
    }
}
