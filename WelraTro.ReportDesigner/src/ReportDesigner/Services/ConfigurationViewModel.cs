/*
 * Holds one report's three-step configuration (integration model, system connection, company) and
 * loads each step's choices from the designer service. Every list is sorted by display name and
 * turned into name/value items. Connections are fetched by the integration name of the chosen
 * model, and companies by the chosen connection. The model list is cached:
 * GetIntegrationModelsAsync refreshes it, and IntegrationModels fetches it synchronously only when
 * nothing was loaded yet. SaveConfiguration sends the connection and company once all three
 * choices are set.
 */
using WelraTro.Controls;
using WelraTro.ReportDesigner.Shared.Services;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelraTro.ReportDesigner.Services
{
    internal class ConfigurationViewModel : ISimpleConfigurationViewModel
    {
        private readonly Guid _reportId;

        private readonly IReportDesignerClientService _designerService;

        private GetIntegrationModelsResult _integrationModels;

        public ConfigurationViewModel(Guid reportId, IReportDesignerClientService designerService)
        {
            this._reportId = reportId;
            this._designerService = designerService;
        }

        /// <summary>
        /// Falls back to a blocking service call when GetIntegrationModelsAsync has not filled the
        /// cache first, so IntegrationName works even before the model list was loaded.
        /// </summary>
        private GetIntegrationModelsResult IntegrationModels
        {
            get
            {
                if (this._integrationModels == null)
                {
                    this._integrationModels = this._designerService.GetIntegrationModels();
                }

                return this._integrationModels;
            }
        }

        public Guid SelectedModel { get; set; }

        public string IntegrationName => this.GetIntegrationName(this.SelectedModel);

        public Guid SelectedConnection { get; set; }

        public string SelectedCompany { get; set; }

        /// <summary>
        /// All three parts are required: with a model and a connection chosen but SelectedCompany
        /// still "" or null, the configuration counts as incomplete.
        /// </summary>
        public bool IsConfigurationComplete => (this.SelectedModel != Guid.Empty) && (this.SelectedConnection != Guid.Empty) && !string.IsNullOrEmpty(this.SelectedCompany);

        public async Task<IEnumerable<NameValueItem>> GetIntegrationModelsAsync()
        {
            var response = await this._designerService.GetIntegrationModelsAsync();
            this._integrationModels = response;

            return response.Models
                .OrderBy(i => i.Name)
                .Select(i => new NameValueItem(i.Name, i.Id));
        }

        public async Task<IEnumerable<NameValueItem>> GetSystemConnectionsAsync(Guid modelId)
        {
            // An id that matches no cached model gives a null integration name, which is passed on
            // to the service as is.
            var integrationName = this.GetIntegrationName(modelId);
            var response = await this._designerService.GetSystemConnectionsAsync(integrationName);

            return response.Connections
                .OrderBy(i => i.DisplayName)
                .Select(i => new NameValueItem(i.DisplayName, i.Id));
        }

        public async Task<IEnumerable<NameValueItem>> GetCompaniesAsync(Guid connectionId)
        {
            var response = await this._designerService.GetCompaniesAsync(connectionId);

            return response.Companies
                .OrderBy(i => i.DisplayName)
                .Select(i => new NameValueItem(i.DisplayName, i.Id));
        }

        public void SaveConfiguration()
        {
            if (!this.IsConfigurationComplete)
            {
                throw new InvalidOperationException("Incomplete configuration.");
            }

            // The report id is sent as a string, and the selected model is not part of what gets
            // saved.
            this._designerService.SetConfiguration(this._reportId.ToString(), this.SelectedConnection, this.SelectedCompany);
        }

        private string GetIntegrationName(Guid modelId)
        {
            // SingleOrDefault gives null when no model has this id and throws when two models
            // share it.
            return this.IntegrationModels.Models.SingleOrDefault(i => i.Id == modelId)?.IntegrationName;
        }
    }
}
