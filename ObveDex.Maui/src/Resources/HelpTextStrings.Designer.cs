namespace ObveDex.Maui.Resources {
    /// <summary>
    ///   En strongly typed resursklass för sökning etc.
    /// </summary>
    // Den här klassen har genererats automatiskt av StronglyTypedResourceBuilder
    // verktyget Klass via en verktyg som t.ex. ResGen eller Visual Studio.
    // För att lägga till eller ta bort en medlem, redigera din .ResX-fil och kör sedan ResGen
    // igen eller bygg om ditt VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public partial class HelpTextStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HelpTextStrings() {
        }
        
        /// <summary>
        ///   Returnerar den cachelagrade ResourceManager-instans som används av denna klass.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObveDex.Maui.Resources.HelpTextStrings", typeof(HelpTextStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Åsidosätter den aktuella trådens CurrentUICulture-egenskap för alla
        ///   resursuppslagningar med hjälp av den här strongly typed resursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Logga in i appen med BankID på den här enheten..
        /// </summary>
        public static string BankIdLogin {
            get {
                return ResourceManager.GetString("BankIdLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Logga in med användarnamn och lösenord..
        /// </summary>
        public static string UsernameLogin {
            get {
                return ResourceManager.GetString("UsernameLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Teckna avtal med BankID på den här enheten..
        /// </summary>
        public static string BankIdSign {
            get {
                return ResourceManager.GetString("BankIdSign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Avbryt..
        /// </summary>
        public static string Btn_Abort {
            get {
                return ResourceManager.GetString("Btn_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Avbryter BankID.
        ///
        ///Vill du även avbryta flödet?.
        /// </summary>
        public static string Btn_Abort_popup {
            get {
                return ResourceManager.GetString("Btn_Abort_popup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Mer info.
        /// </summary>
        public static string Btn_SpotPrice_KnowMore {
            get {
                return ResourceManager.GetString("Btn_SpotPrice_KnowMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Denna index anger kundens användning i förhållande till hela nätområdet, dvs kundens kWh / nätområdets kWh. Ett högt värde antyder alltså att kunden har betydande inflytande över effektbalansen i nätområdet..
        /// </summary>
        public static string CategoryIndex {
            get {
                return ResourceManager.GetString("CategoryIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Informationsknappen muspekare till höger på Diagram rubriken visar förklaringstext..
        /// </summary>
        public static string ConsumptionHeaderDiagramHelpText {
            get {
                return ResourceManager.GetString("ConsumptionHeaderDiagramHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Informationsknappen muspekare till höger på Graf rubriken visar förklaringstext..
        /// </summary>
        public static string ConsumptionHeaderGraphHelpText {
            get {
                return ResourceManager.GetString("ConsumptionHeaderGraphHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Information som visas är vald/spann period, vald tidsupplösning samt vald graf typ. 
        ///
        ///Informationsknappen muspekare till höger på Graf rubriken visar förklaringstext..
        /// </summary>
        public static string ConsumptionHeaderTableHelpText {
            get {
                return ResourceManager.GetString("ConsumptionHeaderTableHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Datum eller period kolumnen visar datum eller tiden som hänför sig till kolumnerna mätvärde, överfört, förbrukning eller produktion. Ex. 2022-06-12 13:00 - hänför sig till en timme på dygnet. I grafen blir datum texten invertera och vid pekning i grafen anges datumet..
        /// </summary>
        public static string ConsumptionTableDate {
            get {
                return ResourceManager.GetString("ConsumptionTableDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Elenergi förbrukning kolumnen förbrukning stolpen visar kundens inmatning och uttag mot elnätet. Inklusive av kundens ev egenproduktion. Detta värde är summan av överfört samt kundens lokala produktion..
        /// </summary>
        public static string ConsumptionTableEl {
            get {
                return ResourceManager.GetString("ConsumptionTableEl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Fjärrvärme förbrukning Kolumnen förbrukning stolpen visar kundens totala förbrukning av fjärrvärme..
        /// </summary>
        public static string ConsumptionTableFjarr {
            get {
                return ResourceManager.GetString("ConsumptionTableFjarr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Om stolpgraf och timvis tidsupplösning visas, kan olika informationsetiketter uppstå när musen pekar på enskilda stolpar beroende på hur denna serie är konfigurerad, samt om man vad som finns registrerat i matningen..
        /// </summary>
        public static string ConsumptionTableFooter {
            get {
                return ResourceManager.GetString("ConsumptionTableFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Mätarvärde kolumnen mätvärde stolpen visar värdet på de kWh som finns registrerat på mätaren..
        /// </summary>
        public static string ConsumptionTableMeter {
            get {
                return ResourceManager.GetString("ConsumptionTableMeter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Lokal produktion kolumnen produktion stolpen visar kundens egna lokala produktion. Ex anläggning för förnyelsebara produktion. Exempel dag vecka kvartal månad år etc..
        /// </summary>
        public static string ConsumptionTableProd {
            get {
                return ResourceManager.GetString("ConsumptionTableProd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Datum.
        /// </summary>
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Tryck på knappen jämför med tidigare / jmf pågående år för att återställa till det ursprungliga spannet. Spannet i jmf med året avser dagens datum för året innan..
        /// </summary>
        public static string DateSelectorCompareIsActive {
            get {
                return ResourceManager.GetString("DateSelectorCompareIsActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Tryck på switchen och jämför värden med valda jmf perioden. 
        ///
        ///Jmf period förnvalt sätt är för föregående period utom vid tidsupplösningen år då används föregående år.
        ///
        ///Vid månad år och period kan du välja en annan period där fönster visas.
        ///
        ///Vid år kan du välja något av jämförbara 1-2 år tillbaka..
        /// </summary>
        public static string DateSelectorCompareNotActive {
            get {
                return ResourceManager.GetString("DateSelectorCompareNotActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Elenergi.
        /// </summary>
        public static string El {
            get {
                return ResourceManager.GetString("El", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Fjärrvärme.
        /// </summary>
        public static string Fjarr {
            get {
                return ResourceManager.GetString("Fjarr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Start/stopp registrering pågår.
        /// </summary>
        public static string IsActive {
            get {
                return ResourceManager.GetString("IsActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Mätare.
        /// </summary>
        public static string Meter {
            get {
                return ResourceManager.GetString("Meter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Elföretaget meddelar att anpassning till valt tidsspann och jämförelse period inte är möjlig. Försök igen i framtiden..
        /// </summary>
        public static string NotAdjustedForAccessibility {
            get {
                return ResourceManager.GetString("NotAdjustedForAccessibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Betalad.
        /// </summary>
        public static string Paid {
            get {
                return ResourceManager.GetString("Paid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Knappen förändrar innehåll mellan betald och obetald..
        /// </summary>
        public static string PaidInvoiceHelpText {
            get {
                return ResourceManager.GetString("PaidInvoiceHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Knappen förändrar innehåll mellan betald och obetald..
        /// </summary>
        public static string PaindInvoiceHelpText {
            get {
                return ResourceManager.GetString("PaindInvoiceHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Fakturans innehåll kan skrivas ut med knappen som representeras med det röda med vit text ikonen. (Kan sakna vit text tecken för sk. Material Desing förändringar)..
        /// </summary>
        public static string PdfButtonHelpText {
            get {
                return ResourceManager.GetString("PdfButtonHelpText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Lokal produktion.
        /// </summary>
        public static string Prod {
            get {
                return ResourceManager.GetString("Prod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Tryck för att aktivera.
        /// </summary>
        public static string PushToActivate {
            get {
                return ResourceManager.GetString("PushToActivate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Vald sortering.
        /// </summary>
        public static string SelectedSortOption {
            get {
                return ResourceManager.GetString("SelectedSortOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Välj sortering.
        /// </summary>
        public static string SelectSorting {
            get {
                return ResourceManager.GetString("SelectSorting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Stigande.
        /// </summary>
        public static string SortOptionsAscending {
            get {
                return ResourceManager.GetString("SortOptionsAscending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Fallande.
        /// </summary>
        public static string SortOptionsDescending {
            get {
                return ResourceManager.GetString("SortOptionsDescending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Kategori.
        /// </summary>
        public static string TableCategory {
            get {
                return ResourceManager.GetString("TableCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Total för kundens inmatning och uttag av elenergi från / mot elnätet.
        /// </summary>
        public static string TotalConsumptionEl {
            get {
                return ResourceManager.GetString("TotalConsumptionEl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Total för kundens förbrukning av fjärrvärme..
        /// </summary>
        public static string TotalConsumptionFjarr {
            get {
                return ResourceManager.GetString("TotalConsumptionFjarr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Total för kundens lokala produktion..
        /// </summary>
        public static string TotalProductionEl {
            get {
                return ResourceManager.GetString("TotalProductionEl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Överfört.
        /// </summary>
        public static string Transferred {
            get {
                return ResourceManager.GetString("Transferred", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Knappen förändrar innehåll mellan betald och obetald..
        /// </summary>
        public static string UnpaidInvoiceHelpText {
            get {
                return ResourceManager.GetString("UnpaidInvoiceHelpText", resourceCulture);
            }
        }
    }
}
