using BarcodeScanner.Views;
using BribeRa.Article.ViewModels;
using BribeRa.Properties;
using BribeRa.Services;
using BribeRa.Tools;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BribeRa.Article.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleInfoPage : ContentPage
    {
        // Variablendefinitionen
        BarcodeScannerPage barcodeScanner;              // Barcodescanner

        // Eigenschaften
        public ViewModels.ArticleInfoPageViewModel ArticleInfoPageVM { get => articleInfoPageVM; set => articleInfoPageVM = value; }                         // Instanz der View-Model-Klasse für die Seite
        ViewModels.ArticleInfoPageViewModel articleInfoPageVM = new ViewModels.ArticleInfoPageViewModel();

        // Optionen
        System.Threading.Timer timerSearch;
        /// <summary>
        /// Stays true until the constructor ends, so TextChanged raised while the page is built
        /// (e.g. by the SearchString binding) starts no search. After that, setting SearchString
        /// from code, as the scanner handler does, also restarts the debounce.
        /// </summary>
        bool onInit = true;                                    // wird true wenn die Seite initialisiert wird

        // --------------------------------------------------------------------------------------------------------
        // Vorbereitungen
        // --------------------------------------------------------------------------------------------------------

        // Konstruktor der Klasse
        public ArticleInfoPage(string AuthToken)
        {
            InitializeComponent();                                // Initialisierung

            // The token must be set before the page is handed to the VM and bound, and it is
            // passed on to every detail page.
            ArticleInfoPageVM.AuthToken = AuthToken;              // Autentifizierungstoken an die VM übergeben

            ArticleInfoPageVM.SetPage(this);                      // die Seite an die VM übergeben
            this.BindingContext = ArticleInfoPageVM;              // BindingContext setzen

            // Created without due time or period, so it never fires; it only exists so the first
            // TextChanged has something to dispose.
            timerSearch = new System.Threading.Timer(timerSearch_tick);                        // Timer für Artikelsuche erstellen

            onInit = false;
        }



        // --------------------------------------------------------------------------------------------------------
        // Aktionen
        // --------------------------------------------------------------------------------------------------------



        // Barcodescanner
        void Scan_Clicked(object sender, EventArgs e)
        {
            // Buttonklick: Barcodescanner starten
            StartScanner();
        }



        // --------------------------------------------------------------------------------------------------------
        // Funktionen
        // --------------------------------------------------------------------------------------------------------



        // Barcodescaner starten
        void StartScanner()
        {

            if (!DependencyService.Get<IPermission>().IsCameraAllowed())                                  // Wenn Kameraberechtigung nicht erteilt
            {

                DisplayAlert(Properties.Resources.ErrorPermissionTitle, Properties.Resources.ErrorCameraText, Properties.Resources.ButtonOk);      // Benutzerinformation einblenden
            }
            else
                {

                // A new scanner page is created per scan, with the handler attached only to that
                // instance.
                barcodeScanner = new BarcodeScannerPage();                                  // Instanz für den Barcodescanner erstellen
                barcodeScanner.OnScanned += BarcodeScanner_OnScanned;                       // EventHandler für OnScanned setzen
                Navigation.PushAsync(barcodeScanner);                                      //  Barcodescanner-Seite aufrufen
            }

        }



        // --------------------------------------------------------------------------------------------------------
        // Ereignisbehandlung
        // --------------------------------------------------------------------------------------------------------



        // Barcodescanner hat einen Code erkannt
        void BarcodeScanner_OnScanned(object sender, OnScanEventArgs e)
        {
            // Instanz für Barcode-Überprüfung erstellen
            BarcodeChecker barcodePlausibilityTest = new BarcodeChecker();

            // zu analysierenden Barcode übergeben und ermittelten Wert sichern
            string articleNumber = barcodePlausibilityTest.GetArticleNumber(e.ScanResult);

            // zurück navigieren
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Pop is posted to the main thread because the scanner may raise OnScanned from
                // another thread; the search below runs without waiting for the pop to finish.
                await Navigation.PopAsync();
            }
            );

            // den gefundenen Barcode als Suchstring übergeben
            ArticleInfoPageVM.SearchString = articleNumber;

            // Daten laden
            ArticleInfoPageVM.LoadArticleDataCommand.Execute(null);
        }



        // Artikel wurde ausgewählt
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // in der Liste wurde etwas ausgewählt
            var articleData = args.SelectedItem as Models.ArticleDataModel;
            // Setting SelectedItem to null below raises ItemSelected again with a null item; this
            // return ends that second call.
            if (articleData == null)
                return;

            // Datensatz in der Liste wieder deaktivieren
            ArticleListView.SelectedItem = null;

            // in die Artikeldetailseite springen
            await Navigation.PushAsync(new ArticleInfoDetailPage(articleData, true, ArticleInfoPageVM.AuthToken));
        }



        // Einen Suchbegriff in der Suchleiste eingegeben
        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // bis alle Daten geladen wurden wird beim Tippen die Suche nicht direkt gestartet
            if (!onInit)
            {
                // Each keystroke throws away the pending timer and starts a fresh one, so the
                // search fires only 750 ms after the last change. The period of 750 ms is a
                // fallback: the tick disposes the timer before loading, so normally it fires once.
                timerSearch.Dispose();
                timerSearch = new System.Threading.Timer(timerSearch_tick, null, 750, 750);
            }
        }


        // Zeit für eine erneute Suche im Artikel ist gleich Null
        void timerSearch_tick(object stateinfo)
        {
            // ist eine andere Daten-Ladeoperation im Gange warten bis diese fertig ist
            if (articleInfoPageVM.IsBusy)
            {
                // While a load is running, re-arm the debounce instead of searching now; the tick
                // repeats every 750 ms until IsBusy is false, then searches once with the current
                // term.
                SearchBar_TextChanged(this, new TextChangedEventArgs("", ""));
                return;
            }

            // nach nun vorhandenen Suchbegriffen suchen
            timerSearch.Dispose();
            // Runs on the timer's thread-pool thread, not the UI thread, so the command and
            // anything it updates through bindings execute off the main thread.
            articleInfoPageVM.LoadArticleDataCommand.Execute(null);
        }
    }
}
