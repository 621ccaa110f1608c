/*
 * Stored company record that belongs to a tenant, with a composite key of TenantId then Id, and a
 * soft-delete flag.
 */
using System;
using WelraTro.DataAccess;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace WelraTro.Reporting
{
	public class Company : ITenantEntity, ISoftDeletedEntity
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Company"/> class.
		/// </summary>
		public Company()
		{
			// A fresh Guid is assigned on construction, so a new Company never carries the default
			// Id. CreateOrUpdateCompanies still replaces any Id it cannot find in storage.
			Id = Guid.NewGuid();
		}

		[Key]
		[Column(Order = 1)]
		public Guid TenantId { get; set; }

		[Key]
		[Column(Order = 2)]
		public Guid Id { get; set; }

		[Required]
		public string CompanyCode { get; set; }

		[Required]
		public string CompanyName { get; set; }

		public string SystemConnectionName { get; set; }
		public string IntegrationName { get; set; }

		public string Free1 { get; set; }
		public string Free2 { get; set; }
		public string Free3 { get; set; }

		public string CountryCode { get; set; }

		public bool IsDeleted { get; set; }
		public Guid ConnectionId { get; set; }

		public Guid? VismaCompanyId { get; set; }
	}
}
