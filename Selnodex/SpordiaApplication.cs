using System;
using System.Windows;
using System.Windows.Threading;
using System.IO;

using SpordiaConfiguration;
using FenviNix;
using SpordiaDBManager;
using SpordiaPlugin;

namespace Selnodex
{
    public class SpordiaApplication :
        System.Windows.Application
    {
        private SelnodexMainWindow mySpordiaMainWindow;
        private Boolean myStartupError;
        private SpordiaConfigurationManager mySpordiaConfigurationManager;
        private SpordiaDataBaseManager mySpordiaDataBaseManager;

        static System.Windows.SplashScreen myAppSplash;

        [STAThread]
        public static void Main(string[] args_in)
        {
            // Vytvorime Splash screen hned ako mozno
            // Spravit detekciu postupu inicializacie aplikacie nie je vyhodne, kedze nevieme
            // aky velky bude subor DB
            // lepsie je nejakym sposobom indikovat, ze sa tu a teraz robi nieco dolezite a chvilu
            // to potrva
            myAppSplash = new SplashScreen("splash.png");
            // With autoClose false the splash stays up until it is closed explicitly, so every
            // startup path below closes it with a zero fade.
            myAppSplash.Show(false);
            
            // main build app - uses WPF magic
            SpordiaApplication myApp = new SpordiaApplication();
            // Merged before Run so the resources are available to every window created in
            // OnStartup.
            ResourceDictionary resources = new ResourceDictionary();
            resources.Source = new Uri("ResourceDictionary.xaml", UriKind.Relative);
            myApp.Resources.MergedDictionaries.Add(resources);

            // Init the ConfigurationManager
            if (args_in.Length > 0)
            {
                // The first command-line argument is the configuration path. Without one,
                // config.xml is resolved against the working directory. Init runs before Run so
                // OnStartup can read its ErrorStatus.
                SpordiaConfigurationManager.Instance.Init(args_in[0]);
            }
            else
            {
                SpordiaConfigurationManager.Instance.Init("config.xml");
            }
            
            // run the application :)
            myApp.Run();
        }

        public SelnodexMainWindow SpordiaMainWindow
        {
            get { return mySpordiaMainWindow; }
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            // Init the ConfigurationManager
            mySpordiaConfigurationManager = SpordiaConfigurationManager.Instance;
            
            if (mySpordiaConfigurationManager.ErrorStatus)
            {
                myStartupError = true;

                // Chyba pri inicializacii - zatial nemame DB -
                // Spordia nema vytvorene Main okno, spordia neni inicializovana
                // spordia nema udalosti z configu
                // zatial iba vypiseme message a je to
                SelnodexQuestionBox myErrorBox = new SelnodexQuestionBox(mySpordiaConfigurationManager.ErrorDescription, true);
                // No main window exists yet, so the box is centred on the primary screen.
                myErrorBox.Left = SystemParameters.PrimaryScreenWidth / 2 - myErrorBox.Width / 2;
                myErrorBox.Top = SystemParameters.PrimaryScreenHeight / 2 - myErrorBox.Height / 2;
                myErrorBox.ShowDialog();

                myAppSplash.Close(TimeSpan.FromMilliseconds(0));
            }
            else
            {
                // Init a instantiate
                mySpordiaDataBaseManager = SpordiaDataBaseManager.Instance;

                // Pokus o kontakt so serverom a vyriesenie pripadnych problemov
                mySpordiaDataBaseManager.StartUpOchrana();

                // Load the DB - cesta z konfiguracie, inak demo subor
                string myDataBasePath = mySpordiaConfigurationManager.DBPath;
                string myMessageOut;
                Boolean myMessageOutFlag = false;

                // An empty or missing DBPath falls back to the bundled demo file.
                if (!string.IsNullOrEmpty(myDataBasePath))
                {

                    // ak ho nenajde, vytvori predvoleny prazdny subor
                    // ak found, tak naparsuje DB
                    if (!mySpordiaDataBaseManager.LoadData(myDataBasePath, false, out myMessageOut))
                    {
                        myMessageOutFlag = true;
                    }
                }
                else
                {
                    // use the demo file
                    string demoDataPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // The demo file is looked up next to the executable, not in the working
                    // directory. Its path is stored in the configuration only if it loads.
                    demoDataPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(demoDataPath), "demo_data.ixtezo");

                    // ak ho nenajde, vytvori predvoleny prazdny subor
                    // ak found, tak naparsuje DB
                    if (!mySpordiaDataBaseManager.LoadData(demoDataPath, false, out myMessageOut))
                    {
                        myMessageOutFlag = true;
                    }
                    else
                    {
                        // save path
                        mySpordiaConfigurationManager.DBPath = demoDataPath;
                    }
                }

                // Init the plugins with the configuration settings
                mySpordiaConfigurationManager.InitPlugins();

                // Checked again because InitPlugins can set the error status after the first check
                // passed.
                if (mySpordiaConfigurationManager.ErrorStatus)
                {
                    myStartupError = true;

                    // Chyba pri inicializacii - uz mame DB aj konfigurak -
                    // Spordia nema vytvorene Main okno, spordia je inicializovana
                    // spordia moze mat eventy z configu

                    SelnodexQuestionBox myErrorBox = new SelnodexQuestionBox(mySpordiaConfigurationManager.ErrorDescription, true);
                    myErrorBox.Left = SystemParameters.PrimaryScreenWidth / 2 - myErrorBox.Width / 2;
                    myErrorBox.Top = SystemParameters.PrimaryScreenHeight / 2 - myErrorBox.Height / 2;
                    myErrorBox.ShowDialog();

                    myAppSplash.Close(TimeSpan.FromMilliseconds(0));
                }
                else
                {
                    // teraz sa instantiate main plugin - INTERNAL plugin
                    ISpordiaPlugin myMainPlugin;
                    Boolean myErrorOccuredFlag = false;

                    // dame to do try-catch bloku, lebo nevieme, co sa s pluginom stane
                    try
                    {
                        // The internal main plugin is added after InitPlugins, keyed by its
                        // PluginName.
                        myMainPlugin = new SpordiaMainPlugin();

                        // Add reference
                        mySpordiaConfigurationManager.Plugins.Add(myMainPlugin.PluginName, myMainPlugin);

                        mySpordiaMainWindow = new SelnodexMainWindow();
                        mySpordiaMainWindow.Init();
                    }
                    catch (System.Configuration.ConfigurationErrorsException excp_in)
                    {
                        myErrorOccuredFlag = true;
                        
                        SelnodexQuestionBox myErrorBox = new SelnodexQuestionBox(excp_in.Message, true);
                        myErrorBox.Left = SystemParameters.PrimaryScreenWidth / 2 - myErrorBox.Width / 2;
                        myErrorBox.Top = SystemParameters.PrimaryScreenHeight / 2 - myErrorBox.Height / 2;
                        myErrorBox.ShowDialog();

                        myAppSplash.Close(TimeSpan.FromMilliseconds(0));
                    }
                    catch
                    {
                        myErrorOccuredFlag = true;

                        // takto na urovni inicializacie by som mohol apku rovno zabit (internal error)
                        SelnodexQuestionBox myErrorBox = new SelnodexQuestionBox("Severe error occured during initialization of main plugin.", true);
                        myErrorBox.Left = SystemParameters.PrimaryScreenWidth / 2 - myErrorBox.Width / 2;
                        myErrorBox.Top = SystemParameters.PrimaryScreenHeight / 2 - myErrorBox.Height / 2;
                        myErrorBox.ShowDialog();

                        myAppSplash.Close(TimeSpan.FromMilliseconds(0));
                    }

                    if (!myErrorOccuredFlag)
                    {
                        mySpordiaMainWindow.Show();
                        myAppSplash.Close(TimeSpan.FromMilliseconds(0));

                        // window is up => shutdown when the main window closes
                        MainWindow = mySpordiaMainWindow;
                        // Set explicitly so the application ends when this window closes. Before
                        // this, no ShutdownMode is set in this class, and a window other than this
                        // one could be treated as the main window.
                        ShutdownMode = ShutdownMode.OnMainWindowClose;

                        // ak nie je spravny kluc
                        if (mySpordiaDataBaseManager.InvalidKey)
                        {
                            SpordiaLocalizationManager mySpordiaLocalizacionManager = SpordiaLocalizationManager.Instance;

                            // The cover lies over the main window and owns the dialog, so the main
                            // window cannot be used until the message is closed.
                            SelnodexModalCover myModalCover = new SelnodexModalCover(mySpordiaMainWindow);
                            myModalCover.Show();

                            SelnodexQuestionBox myErrorBox = new SelnodexQuestionBox(mySpordiaLocalizacionManager.GetLocalizedString("INVALID_KEY"), true);
                            // The window has already been shown, so ActualWidth and ActualHeight
                            // hold its laid-out size for centring.
                            myErrorBox.Left = mySpordiaMainWindow.Left + mySpordiaMainWindow.ActualWidth / 2 - myErrorBox.Width / 2;
                            myErrorBox.Top = mySpordiaMainWindow.Top + mySpordiaMainWindow.ActualHeight / 2 - myErrorBox.Height / 2;
                            myErrorBox.Owner = myModalCover;
                            myErrorBox.ShowDialog();

                            myModalCover.Close();
                        }

                        // ak nam to hlasil backend
                        if ((myMessageOutFlag) || (!myMessageOutFlag && myMessageOut.Length > 0))
                        {
                            SelnodexModalCover myModalCover = new SelnodexModalCover(mySpordiaMainWindow);
                            myModalCover.Show();

                            SelnodexQuestionBox myErrorBox = new SelnodexQuestionBox(myMessageOut, true);
                            myErrorBox.Left = mySpordiaMainWindow.Left + mySpordiaMainWindow.ActualWidth / 2 - myErrorBox.Width / 2;
                            myErrorBox.Top = mySpordiaMainWindow.Top + mySpordiaMainWindow.ActualHeight / 2 - myErrorBox.Height / 2;
                            myErrorBox.Owner = myModalCover;
                            myErrorBox.ShowDialog();

                            myModalCover.Close();
                        }
                    }
                    else
                    {
                        myStartupError = true;
                        myAppSplash.Close(TimeSpan.FromMilliseconds(0));
                    }
                }
            }

            // If there is an error during startup, shut the application down
            if (myStartupError)
            {
                // Run returns after this, and OnExit still runs. myStartupError makes OnExit skip
                // the layout save, because the main window may not exist or may be half
                // initialised.
                Shutdown();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Layout and position are saved only after a clean startup, since they are read from
            // mySpordiaMainWindow.
            if (!myStartupError)
            {
                if (mySaveLayoutOnExit == true)
                {
                    // Save the layout to the configuration file
                    mySpordiaConfigurationManager.BeforeGoingDown();
                    // PrepareSaveLayout and FinishSaveLayout bracket the position writes below;
                    // keep them in this order.
                    mySpordiaConfigurationManager.PrepareSaveLayout();

                    // save the window position
                    mySpordiaConfigurationManager.TopXmlGrid = mySpordiaMainWindow.CreateXmlGrid(mySpordiaConfigurationManager.ConfigXml, mySpordiaMainWindow.TopSelnodexGrid);
                    mySpordiaConfigurationManager.WindowPositionLeft = mySpordiaMainWindow.Left;
                    mySpordiaConfigurationManager.WindowPositionTop = mySpordiaMainWindow.Top;
                    mySpordiaConfigurationManager.WindowPositionWidth = mySpordiaMainWindow.Width;
                    mySpordiaConfigurationManager.WindowPositionHeight = mySpordiaMainWindow.Height;

                    mySpordiaConfigurationManager.FinishSaveLayout();
                }
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Defaults to true. Other code can clear it to skip saving the layout on exit.
        /// </summary>
        private Boolean mySaveLayoutOnExit = true;
        public Boolean SaveLayoutOnExit
        {
            get { return mySaveLayoutOnExit; }
            set { mySaveLayoutOnExit = value; }
        }
    }
}
