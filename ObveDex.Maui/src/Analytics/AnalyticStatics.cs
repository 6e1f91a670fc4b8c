/*
 * Holds compile-time string constants, grouped by page, that pair a screen name with a screen
 * class name for page-view analytics. Each page contributes one ScreenName and one ScreenClass
 * constant. Because they are const, their values are copied into the assemblies that use them, so
 * changing one needs those assemblies rebuilt.
 */
namespace ObveDex.Maui.Analytics
{
    /// <summary>
    /// Holds only const members, which are read through the type name, so no instance is ever
    /// needed.
    /// </summary>
    public class AnalyticStatics
    {
        /// <summary>
        /// Page Views
        /// </summary>
        #region MapPage
        public const string MapScreenName = "Karta_vy";
        /// <summary>
        /// ScreenClass values are plain literals of view model type names, so renaming a view model
        /// class leaves these values unchanged.
        /// </summary>
        public const string MapScreenClass = "MapViewModel";
        #endregion MapPage
        #region LoginPage
        public const string LoginScreenName = "Login_vy";
        public const string LoginScreenClass = "LoginViewModel";
        #endregion LoginPage
        #region AgreementsPage
        public const string AgreementsScreenName = "Faktura_avtal_vy";
        public const string AgreementsScreenClass = "AgreementsViewModel";
        #endregion AgreementsPage
        #region AgreementProposalsPage
        public const string AgreementProposalsScreenName = "Avtal_erbjudanden_vy";
        public const string AgreementProposalsScreenClass = "AgreementProposalsViewModel";
        #endregion AgreementProposalsPage
        #region AgreementSubscribePage
        public const string AgreementSubscribeScreenName = "Teckna_avtal_vy";
        public const string AgreementSubscribeScreenClass = "AgreementsSubscribeViewModel";
        #endregion AgreementSubscribePage
        #region CustomerSupportPage
        /// <summary>
        /// Several screen names contain non-ASCII letters, so any analytics consumer must accept
        /// them.
        /// </summary>
        public const string CustomerSupportScreenName = "Kundtjänst_vy";
        public const string CustomerSupportScreenClass = "CustomerSupportViewModel";
        #endregion CustomerSupportPage
        #region ErrorReportPage
        public const string ErrorReportScreenName = "Felanmälan_vy";
        public const string ErrorReportScreenClass = "ErrorReportViewModel";
        #endregion ErrorReportPage
        #region OperatingInformationPage
        public const string OperatingInformationScreenName = "Driftinfo_vy";
        public const string OperatingInformationScreenClass = "OperatingInformationViewModel";
        #endregion OperatingInformationPage
        #region ServicesPage
        public const string ServicesScreenName = "Tjänster_vy";
        public const string ServicesScreenClass = "ServicesViewModel";
        #endregion ServicesPage
        #region SettingsPage
        public const string SettingsScreenName = "Inställningar_vy";
        public const string SettingsScreenClass = "SettingsViewModel";
        #endregion SettingsPage
    }
}
