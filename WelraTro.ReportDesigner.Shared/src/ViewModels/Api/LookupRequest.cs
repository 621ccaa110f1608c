using System;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Api
{
   /// <summary>
   /// Requests lookup values for a dimension attribute from Integration.
   /// </summary>
   public class LookupRequest
   {
      /// <summary>
      /// The id of Integration model to use when performing the lookup.
      /// </summary>
      public Guid ModelId { get; set; }

      /// <summary>
      /// The uniquename of the dimension and attribute to perform the lookup for.
      /// </summary>
      public string DimensionAttribute { get; set; }

      /// <summary>
      /// Filtering text to use in the lookup.
      /// </summary>
      public string LookupFilter { get; set; }

      /// <summary>
      /// The name of the system connection to perform the lookup on.
      /// </summary>
      public string ConnectionName { get; set; }

      /// <summary>
      /// The id of the company to perform the lookup on.
      /// </summary>
      public string CompanyId { get; set; }

   }
}
