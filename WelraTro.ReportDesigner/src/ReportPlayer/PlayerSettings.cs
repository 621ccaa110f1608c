using WelraTro.Toolkit;

namespace WelraTro.ReportPlayer
{
    ///<summary> Holds application wide settings such as preferences of the user, dictionary in use etc. </summary>
    public sealed class PlayerSettings : ReportingSettings
    {
        #region CONSTRUCTORS /////////////////////////

        ///<summary> Constructor. </summary>
        public PlayerSettings(IReportingApplication app) : base(app) { }

        #endregion
    
        #region  PROPERTIES  /////////////////////////////////////////
    
        ///<summary> Title of the ReportPlayer </summary>
        public static string PlayerTitle
        {
            // Read through the shared settings store on every access; the literal is used only
            // when no "PlayerTitle" setting exists.
            get { return GetSetting("PlayerTitle", "Report Player"); }
        }

        ///<summary> Url of the shop </summary>
        public static string ShopAddress
        {
            // Default applies only while no "ShopAddress" setting is stored.
            get { return GetSetting("ShopAddress", "http://www.vendor.example/"); }
        }

        ///<summary> Url of the support desk </summary>
        public static string SupportAddress
        {
            // Default applies only while no "SupportAddress" setting is stored.
            get { return GetSetting("SupportAddress", "http://shop.vendor.example/support/"); }
        }

        #endregion

    }
}
