/*
 * Declares metadata lookups filtered by MetaInfoTypes flags, addressed either by connection and
 * company or by report id.
 */
using System;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;

namespace WelraTro.ReportDesigner.Shared.Services
{
    public interface IMetaInfoService
    {
        MetaInfo GetMetaInfo(Guid userId, Guid connectionId, string companyCode, string dictionaryName, MetaInfoTypes types);
        MetaInfo GetMetaInfo(Guid userId, string reportId, string dictionaryName, MetaInfoTypes types);
    }
}
