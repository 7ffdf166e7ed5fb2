/*
 * Shows a borderless, draggable about window where the user can pick the interface language, copy
 * the computer ID, enter an activation key and update the program to a newer version. The
 * constructor builds two 510 by 360 canvases in code, a main one and a download-progress one, and
 * the update flow switches the window's Content and Background between them. An update starts in
 * OnVersionClicked, or in OnLoaded when UpdateFlag was set before the window loaded, and goes
 * through DoUpdate, which starts an asynchronous download. It ends in myUpdater_DownloadFinished,
 * which launches an elevated helper process and waits on a named pipe for its signal before
 * starting the executable again and shutting the application down. Language changes arrive through
 * the configuration manager's LanguageChanged event, and OnClosed and Dispose release the pipe,
 * button handlers and updater.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Security.Cryptography;
using System.Globalization;
using System.Windows.Threading;
using SpordiaConfiguration;
using System.ComponentModel;
using FenviNix;
using SpordiaDBManager;
using System.IO.Pipes;

namespace Selnodex
{
	public sealed class SpordiaAboutBoxDialog : Window, IDisposable
	{
		/// <summary>
		/// Each button is an Image for its look plus a transparent Path hit area, tied together by
		/// one of these handlers in the constructor. The three flag handlers also carry the
		/// language numbers 0, 1 and 2 as their user value.
		/// </summary>
		private ISelnodexButtonHandler myCloseHandler;
		private ISelnodexButtonHandler myUsaHandler;
		private ISelnodexButtonHandler myUkHandler;
		private ISelnodexButtonHandler mySkHandler;
		private ISelnodexButtonHandler myCopyHandler;
		private ISelnodexButtonHandler myKeyHandler;
		private ISelnodexButtonHandler myVersionHandler;
		/// <summary>
		/// A transparent rectangle covering the whole main canvas. A left-button press on it calls
		/// DragMove, which is how the borderless window is moved.
		/// </summary>
		private Path myDragPath = new Path();
		private Image myLockImage;
		/// <summary>
		/// Both lock images are decoded once and then swapped on myLockImage whenever the Trial
		/// state is shown or checked again.
		/// </summary>
		private ImageSource myLockOpenedSource;
		private ImageSource myLockClosedSource;
		private TextBlock myInfoTextBlock1;
		private TextBlock myInfoTextBlock2;
		private TextBox myComputerIDTextBox;
		private TextBox myKeyTextBox;

		private ISpordiaConfigurationManager myConfigManager;
		private ISpordiaDataBaseManager myDBManager;
		/// <summary>
		/// Language index read from the configuration. 0, 1 and 2 select the USA, UK and SK flag;
		/// any other value matches no switch case and leaves the flag image as it was.
		/// </summary>
		private int myLanguage;
		private Image myLanguageFlagImage;
		private TextBlock myLanguageTextBlock;
		private SpordiaLocalizationManager myLocalizationManager;

		private Canvas myMainCanvas;
		private ImageBrush myMainBackgroundBrush;

		/// <summary>
		/// Runs the version download. DoUpdate subscribes to its DownloadFinished event, and the
		/// handler removes itself again.
		/// </summary>
		private BraraVior myUpdater;
		/// <summary>
		/// Same role as myDragPath, but on the download canvas, so the window can still be dragged
		/// while an update runs.
		/// </summary>
		private Path myDownloadDragPath = new Path();

		/// <summary>
		/// Set by the caller. While it is true, OnVersionClicked stops at the NEW_VERSION_UNSAVED
		/// message and never starts an update.
		/// </summary>
		private bool mySaveNeeded;

		/// <summary>
		/// Null except while myUpdater_DownloadFinished waits for the helper process. Every path
		/// that creates the pipe also closes, disposes and nulls it, and OnCloseDownloadClicked,
		/// OnClosed and Dispose tear down any that is left.
		/// </summary>
		private NamedPipeServerStream myPipeServer;

		private Canvas myDownloadCanvas;
		private ImageBrush myDownloadBackgroundBrush;
		private ISelnodexButtonHandler myCloseDownloadHandler;
		private TextBlock myDownloadTextBlockTop;
		private TextBlock myDownloadTextBlock1;
		private TextBlock myDownloadTextBlock2;
		private TextBlock myDownloadTextBlock3;
		private TextBlock myDownloadTextBlock4;
		private Image myDownloadOkImage1;
		private Image myDownloadOkImage2;
		private Image myDownloadOkImage3;
		/// <summary>
		/// One tick image shared by the three OK images. DoUpdate clears all three, and the update
		/// steps set them again one by one.
		/// </summary>
		private ImageSource myDownloadOkImageSource;

		/// <summary>
		/// Filled through UpdateFlag, UpdateMainVersion and UpdateSubVersion before the window
		/// loads. OnLoaded then runs DoUpdate directly and skips the checks and questions in
		/// OnVersionClicked.
		/// </summary>
		private bool myUpdateStartupFlag;
		private int myUpdateStartupMainVersion;
		private int myUpdateStartupSubVersion;

		/// <summary>
		/// Builds both canvases completely up front. Only the main canvas is shown at first;
		/// DoUpdate swaps in the download canvas later. Z-order on a Canvas follows insertion
		/// order, so a child added later draws above and takes mouse input before one added
		/// earlier. The layout depends on that order.
		/// </summary>
		public SpordiaAboutBoxDialog(bool saveNeeded)
		{
			mySaveNeeded = saveNeeded;
			myUpdater = new BraraVior();
			myPipeServer = null;

			myLocalizationManager = SpordiaLocalizationManager.Instance;

			myConfigManager = SpordiaConfigurationManager.Instance;
			myLanguage = myConfigManager.Language;
			myConfigManager.LanguageChanged += OnLanguageChanged;

			myDBManager = SpordiaDataBaseManager.Instance;

			// WPF allows AllowsTransparency only together with WindowStyle.None. The window
			// therefore has no frame or title bar, and the PNG background brush provides its whole
			// look.
			WindowStyle = WindowStyle.None;
			ShowInTaskbar = false;
			AllowsTransparency = true;

			UseLayoutRounding = true;
			Width = 510;
			Height = 360;

			myMainBackgroundBrush = new ImageBrush();
			// Pack URIs load PNG resources compiled into the application's assembly. The main
			// background is kept in a field so the update flow can restore it after showing the
			// download background.
			myMainBackgroundBrush.ImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxBackground.png"));
			Background = myMainBackgroundBrush; 

			myDownloadCanvas = new Canvas();
			myDownloadCanvas.Width = 510;
			myDownloadCanvas.Height = 360;

			myDownloadBackgroundBrush = new ImageBrush();
			myDownloadBackgroundBrush.ImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxDownloadBackground.png"));

			myDownloadTextBlockTop = new TextBlock();
			myDownloadTextBlockTop.Foreground = Brushes.White;
			myDownloadTextBlockTop.FontSize =14;
			// The " ?.?" suffix is shown until DoUpdate writes the real version numbers into this
			// text. OnLanguageChanged does not touch this block.
			myDownloadTextBlockTop.Text = myLocalizationManager.GetLocalizedString("UPDATE_TO_VERSION") + " ?.?";
			Canvas.SetLeft(myDownloadTextBlockTop, 17);
			Canvas.SetTop(myDownloadTextBlockTop, 170);
			myDownloadCanvas.Children.Add(myDownloadTextBlockTop);

			myDownloadTextBlock1 = new TextBlock();
			myDownloadTextBlock1.Foreground = Brushes.White;
			myDownloadTextBlock1.FontSize = 14;
			myDownloadTextBlock1.Text = myLocalizationManager.GetLocalizedString("DOWNLOAD_UPDATES");
			Canvas.SetLeft(myDownloadTextBlock1, 17);
			Canvas.SetTop(myDownloadTextBlock1, 220);
			myDownloadCanvas.Children.Add(myDownloadTextBlock1);

			myDownloadTextBlock2 = new TextBlock();
			myDownloadTextBlock2.Foreground = Brushes.White;
			myDownloadTextBlock2.FontSize = 14;
			myDownloadTextBlock2.Text = myLocalizationManager.GetLocalizedString("RENAME_OLD_FILES");
			Canvas.SetLeft(myDownloadTextBlock2, 17);
			Canvas.SetTop(myDownloadTextBlock2, 250);
			myDownloadCanvas.Children.Add(myDownloadTextBlock2);

			myDownloadTextBlock3 = new TextBlock();
			myDownloadTextBlock3.Foreground = Brushes.White;
			myDownloadTextBlock3.FontSize = 14;
			myDownloadTextBlock3.Text = myLocalizationManager.GetLocalizedString("COPY_NEW_FILES");
			Canvas.SetLeft(myDownloadTextBlock3, 17);
			Canvas.SetTop(myDownloadTextBlock3, 280);
			myDownloadCanvas.Children.Add(myDownloadTextBlock3);

			myDownloadTextBlock4 = new TextBlock();
			myDownloadTextBlock4.Foreground = Brushes.White;
			myDownloadTextBlock4.FontSize = 14;
			myDownloadTextBlock4.Text = myLocalizationManager.GetLocalizedString("RESTART_ESPORDIA");
			Canvas.SetLeft(myDownloadTextBlock4, 17);
			Canvas.SetTop(myDownloadTextBlock4, 310);
			myDownloadCanvas.Children.Add(myDownloadTextBlock4);

			// The three tick images sit at x 200, 5 pixels above the first three step texts
			// (215/220, 245/250, 275/280), which roughly centres a 23-pixel image on each line.
			// The fourth step, the restart, never gets a tick.
			myDownloadOkImage1 = new Image();
			myDownloadOkImage1.Width = 23;
			myDownloadOkImage1.Height = 23;
			Canvas.SetLeft(myDownloadOkImage1, 200);
			Canvas.SetTop(myDownloadOkImage1, 215);
			myDownloadCanvas.Children.Add(myDownloadOkImage1);

			myDownloadOkImage2 = new Image();
			myDownloadOkImage2.Width = 23;
			myDownloadOkImage2.Height = 23;
			Canvas.SetLeft(myDownloadOkImage2, 200);
			Canvas.SetTop(myDownloadOkImage2, 245);
			myDownloadCanvas.Children.Add(myDownloadOkImage2);

			myDownloadOkImage3 = new Image();
			myDownloadOkImage3.Width = 23;
			myDownloadOkImage3.Height = 23;
			Canvas.SetLeft(myDownloadOkImage3, 200);
			Canvas.SetTop(myDownloadOkImage3, 275);
			myDownloadCanvas.Children.Add(myDownloadOkImage3);

			myDownloadOkImageSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaConfigDialogAcceptEnabled.png"));
			myDownloadOkImage1.Source = myDownloadOkImageSource;
			myDownloadOkImage2.Source = myDownloadOkImageSource;
			myDownloadOkImage3.Source = myDownloadOkImageSource;

			// Added after the texts and ticks, so it covers them and catches drags anywhere on the
			// canvas. The close button added next sits above it and still gets its own clicks.
			myDownloadDragPath.Stroke = null;
			myDownloadDragPath.Fill = Brushes.Transparent;
			myDownloadDragPath.Data = new RectangleGeometry(new Rect(0, 0, 510, 360));
			Canvas.SetLeft(myDownloadDragPath, 0);
			Canvas.SetTop(myDownloadDragPath, 0);
			myDownloadCanvas.Children.Add(myDownloadDragPath);
			myDownloadDragPath.MouseLeftButtonDown += myDragPath_MouseLeftButtonDown;

			Image closeDownloadImage = new Image();
			closeDownloadImage.Width = 27;
			closeDownloadImage.Height = 27;
			Canvas.SetLeft(closeDownloadImage, 460);
			Canvas.SetTop(closeDownloadImage, 323);
			myDownloadCanvas.Children.Add(closeDownloadImage);

			// The transparent Path has the same 27 by 27 rectangle and position as the image.
			// Because it is added after the image, it lies on top and receives the mouse input for
			// this button.
			Path closeDownloadButtonImage = new Path();
			closeDownloadButtonImage.Stroke = null;
			closeDownloadButtonImage.Fill = Brushes.Transparent;
			closeDownloadButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 27, 27));
			Canvas.SetLeft(closeDownloadButtonImage, 460);
			Canvas.SetTop(closeDownloadButtonImage, 323);
			myDownloadCanvas.Children.Add(closeDownloadButtonImage);

			// The handler gets the image, three PNG sources named Enabled, Pressed and Over, a
			// null argument, the hit-area Path and a user value of 0. Only EnabledSource is
			// assigned to the image here.
			myCloseDownloadHandler = new SelnodexButtonHandler(closeDownloadImage,
															  PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxCloseEnabled.png")),
															  PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxClosePressed.png")),
															  PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxCloseOver.png")),
															  null,
															  closeDownloadButtonImage,
															  0);
			myCloseDownloadHandler.Clicked += OnCloseDownloadClicked;
			closeDownloadImage.Source = myCloseDownloadHandler.EnabledSource;

			myMainCanvas = new Canvas();
			myMainCanvas.Width = 510;
			myMainCanvas.Height = 360;

			myLanguageFlagImage = new Image();
			myLanguageFlagImage.Width = 38;
			myLanguageFlagImage.Height = 30;
			Canvas.SetLeft(myLanguageFlagImage, 408);
			Canvas.SetTop(myLanguageFlagImage, 67);
			myMainCanvas.Children.Add(myLanguageFlagImage);

			myLanguageTextBlock = new TextBlock();
			myLanguageTextBlock.Foreground = Brushes.White;
			myLanguageTextBlock.FontSize = 12;
			myLanguageTextBlock.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_LANGUAGE");
			Canvas.SetLeft(myLanguageTextBlock, 17);
			Canvas.SetTop(myLanguageTextBlock, 178);
			myMainCanvas.Children.Add(myLanguageTextBlock);


			// Two black status lines near the bottom. Their text and the first line's size depend
			// on the Trial state, here and again in OnKeyClicked and OnLanguageChanged.
			myInfoTextBlock1 = new TextBlock();
			myInfoTextBlock1.Foreground = Brushes.Black;
			myInfoTextBlock1.FontSize = 12;
			Canvas.SetLeft(myInfoTextBlock1, 17);
			Canvas.SetTop(myInfoTextBlock1, 300);
			myMainCanvas.Children.Add(myInfoTextBlock1);

			myInfoTextBlock2 = new TextBlock();
			myInfoTextBlock2.Foreground = Brushes.Black;
			myInfoTextBlock2.FontSize = 12;
			Canvas.SetLeft(myInfoTextBlock2, 17);
			Canvas.SetTop(myInfoTextBlock2, 320);
			myMainCanvas.Children.Add(myInfoTextBlock2);

			// A trial shows the first line at 12 points, a full licence at 24. OnKeyClicked
			// repeats the same pairing whenever a new key changes the state.
			if (myDBManager.Trial == true)
			{
				myInfoTextBlock1.FontSize = 12;
				myInfoTextBlock1.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO1_TRIAL");
				myInfoTextBlock2.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO2_TRIAL");
			}
			else
			{
				myInfoTextBlock1.FontSize = 24;
				myInfoTextBlock1.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO1_FULL");
				myInfoTextBlock2.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO2_FULL");
			}

			myLockImage = new Image();
			myLockImage.Width = 47;
			myLockImage.Height = 47;
			Canvas.SetLeft(myLockImage, 448);
			Canvas.SetTop(myLockImage, 232);
			myMainCanvas.Children.Add(myLockImage);

			myLockOpenedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxLockOpened.png"));
			myLockClosedSource = PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxLockClosed.png"));

			if (myDBManager.Trial == false)
			{
				myLockImage.Source = myLockOpenedSource;
			}
			else
			{
				myLockImage.Source = myLockClosedSource;
			}

			// Added after the language text, info texts and lock image, so it covers them for
			// dragging. All buttons and text boxes are added after it and stay clickable.
			myDragPath.Stroke = null;
			myDragPath.Fill = Brushes.Transparent;
			myDragPath.Data = new RectangleGeometry(new Rect(0, 0, 510, 360));
			Canvas.SetLeft(myDragPath, 0);
			Canvas.SetTop(myDragPath, 0);
			myMainCanvas.Children.Add(myDragPath);
			myDragPath.MouseLeftButtonDown += myDragPath_MouseLeftButtonDown;

			Image closeImage = new Image();
			closeImage.Width = 27;
			closeImage.Height = 27;
			Canvas.SetLeft(closeImage, 460);
			Canvas.SetTop(closeImage, 323);
			myMainCanvas.Children.Add(closeImage);

			Path closeButtonImage = new Path();
			closeButtonImage.Stroke = null;
			closeButtonImage.Fill = Brushes.Transparent;
			closeButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 27, 27));
			Canvas.SetLeft(closeButtonImage, 460);
			Canvas.SetTop(closeButtonImage, 323);
			myMainCanvas.Children.Add(closeButtonImage);

			myCloseHandler = new SelnodexButtonHandler(closeImage,
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxCloseEnabled.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxClosePressed.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxCloseOver.png")),
																null,
																closeButtonImage,
																0);
			myCloseHandler.Clicked += OnCloseClicked;
			closeImage.Source = myCloseHandler.EnabledSource;


			// The three flags are 38 pixels wide at x 13, 51 and 89, so they sit edge to edge in
			// one row at y 142.
			Image usaImage = new Image();
			usaImage.Width = 38;
			usaImage.Height = 30;
			Canvas.SetLeft(usaImage, 13);
			Canvas.SetTop(usaImage, 142);
			myMainCanvas.Children.Add(usaImage);

			Path usaButtonImage = new Path();
			usaButtonImage.Stroke = null;
			usaButtonImage.Fill = Brushes.Transparent;
			usaButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 38, 30));
			Canvas.SetLeft(usaButtonImage, 13);
			Canvas.SetTop(usaButtonImage, 142);
			myMainCanvas.Children.Add(usaButtonImage);

			myUsaHandler = new SelnodexButtonHandler(usaImage,
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxUsaEnabled.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxUsaPressed.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxUsaOver.png")),
																null,
																usaButtonImage,
																0);
			myUsaHandler.Clicked += OnFlagClicked;
			usaImage.Source = myUsaHandler.EnabledSource;

			Image ukImage = new Image();
			ukImage.Width = 38;
			ukImage.Height = 30;
			Canvas.SetLeft(ukImage, 51);
			Canvas.SetTop(ukImage, 142);
			myMainCanvas.Children.Add(ukImage);

			Path ukButtonImage = new Path();
			ukButtonImage.Stroke = null;
			ukButtonImage.Fill = Brushes.Transparent;
			ukButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 38, 30));
			Canvas.SetLeft(ukButtonImage, 51);
			Canvas.SetTop(ukButtonImage, 142);
			myMainCanvas.Children.Add(ukButtonImage);

			// User value 1 makes OnFlagClicked set language 1, which the switch below and
			// OnLanguageChanged map to the UK flag.
			myUkHandler = new SelnodexButtonHandler(ukImage,
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxUkEnabled.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxUkPressed.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxUkOver.png")),
																null,
																ukButtonImage,
																1);
			myUkHandler.Clicked += OnFlagClicked;
			ukImage.Source = myUkHandler.EnabledSource;

			Image skImage = new Image();
			skImage.Width = 38;
			skImage.Height = 30;
			Canvas.SetLeft(skImage, 89);
			Canvas.SetTop(skImage, 142);
			myMainCanvas.Children.Add(skImage);

			Path skButtonImage = new Path();
			skButtonImage.Stroke = null;
			skButtonImage.Fill = Brushes.Transparent;
			skButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 38, 30));
			Canvas.SetLeft(skButtonImage, 89);
			Canvas.SetTop(skButtonImage, 142);
			myMainCanvas.Children.Add(skButtonImage);

			mySkHandler = new SelnodexButtonHandler(skImage,
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxSkEnabled.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxSkPressed.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxSkOver.png")),
																null,
																skButtonImage,
																2);
			mySkHandler.Clicked += OnFlagClicked;
			skImage.Source = mySkHandler.EnabledSource;

			// Shows the current language's flag in the larger image at the top right by reusing
			// the matching button's enabled source.
			switch (myLanguage)
			{
				case 0:
					myLanguageFlagImage.Source = myUsaHandler.EnabledSource;
					break;

				case 1:
					myLanguageFlagImage.Source = myUkHandler.EnabledSource;
					break;

				case 2:
					myLanguageFlagImage.Source = mySkHandler.EnabledSource;
					break;
			}

			// Its position is also used to centre every message box shown by the update flow.
			Image versionFlatImage = new Image();
			versionFlatImage.Width = 62;
			versionFlatImage.Height = 30;
			Canvas.SetLeft(versionFlatImage, 397);
			Canvas.SetTop(versionFlatImage, 105);
			myMainCanvas.Children.Add(versionFlatImage);

			Path versionButtonImage = new Path();
			versionButtonImage.Stroke = null;
			versionButtonImage.Fill = Brushes.Transparent;
			versionButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 62, 30));
			Canvas.SetLeft(versionButtonImage, 397);
			Canvas.SetTop(versionButtonImage, 105);
			myMainCanvas.Children.Add(versionButtonImage);

			myVersionHandler = new SelnodexButtonHandler(versionFlatImage,
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxVersionEnabled.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxVersionPressed.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxVersionOver.png")),
																null,
																versionButtonImage,
																0);
			myVersionHandler.Clicked += OnVersionClicked;
			versionFlatImage.Source = myVersionHandler.EnabledSource;
			myVersionHandler.ToolTipString = myLocalizationManager.GetLocalizedString("ABOUT_BOX_VERSION_TOOL_TIP");

			Image copyImage = new Image();
			copyImage.Width = 38;
			copyImage.Height = 38;
			Canvas.SetLeft(copyImage, 399);
			Canvas.SetTop(copyImage, 214);
			myMainCanvas.Children.Add(copyImage);

			Path copyButtonImage = new Path();
			copyButtonImage.Stroke = null;
			copyButtonImage.Fill = Brushes.Transparent;
			copyButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 38, 38));
			Canvas.SetLeft(copyButtonImage, 399);
			Canvas.SetTop(copyButtonImage, 214);
			myMainCanvas.Children.Add(copyButtonImage);

			myCopyHandler = new SelnodexButtonHandler(copyImage,
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxCopyEnabled.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxCopyPressed.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxCopyOver.png")),
																null,
																copyButtonImage,
																0);
			myCopyHandler.Clicked += OnCopyClicked;
			copyImage.Source = myCopyHandler.EnabledSource;
			myCopyHandler.ToolTipString = myLocalizationManager.GetLocalizedString("ABOUT_BOX_COPY_TOOL_TIP");

			Image keyImage = new Image();
			keyImage.Width = 38;
			keyImage.Height = 38;
			Canvas.SetLeft(keyImage, 399);
			Canvas.SetTop(keyImage, 258);
			myMainCanvas.Children.Add(keyImage);

			Path keyButtonImage = new Path();
			keyButtonImage.Stroke = null;
			keyButtonImage.Fill = Brushes.Transparent;
			keyButtonImage.Data = new RectangleGeometry(new Rect(0, 0, 38, 38));
			Canvas.SetLeft(keyButtonImage, 399);
			Canvas.SetTop(keyButtonImage, 258);
			myMainCanvas.Children.Add(keyButtonImage);

			myKeyHandler = new SelnodexButtonHandler(keyImage,
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxKeyEnabled.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxKeyPressed.png")),
																PngUriToImageSource(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaAboutBoxKeyOver.png")),
																null,
																keyButtonImage,
																0);
			myKeyHandler.Clicked += OnKeyClicked;
			keyImage.Source = myKeyHandler.EnabledSource;
			myKeyHandler.ToolTipString = myLocalizationManager.GetLocalizedString("ABOUT_BOX_KEY_TOOL_TIP");


			// Read-only and added after myDragPath, so the user can select and copy the ID
			// directly. The copy button offers the same through the clipboard.
			myComputerIDTextBox = new TextBox();
			myComputerIDTextBox.Foreground = Brushes.Black;
			myComputerIDTextBox.Background = Brushes.White;
			myComputerIDTextBox.FontSize = 12;
			myComputerIDTextBox.FontFamily = new FontFamily("Arial,Global Sans Serif"); // font series
			myComputerIDTextBox.Text = myDBManager.PocitacID;
			myComputerIDTextBox.IsReadOnly = true;
			myComputerIDTextBox.Width = 280;
			myComputerIDTextBox.Height = 24;
			myComputerIDTextBox.TextAlignment = TextAlignment.Center;
			myComputerIDTextBox.VerticalContentAlignment = VerticalAlignment.Center;
			Canvas.SetLeft(myComputerIDTextBox, 115);
			Canvas.SetTop(myComputerIDTextBox, 222);
			myMainCanvas.Children.Add(myComputerIDTextBox);

			// Editable and filled with the stored key. OnKeyClicked compares its text with the
			// stored key and assigns it when they differ.
			myKeyTextBox = new TextBox();
			myKeyTextBox.Foreground = Brushes.Black;
			myKeyTextBox.Background = Brushes.White;
			myKeyTextBox.FontSize = 12;
			myKeyTextBox.FontFamily = new FontFamily("Arial,Global Sans Serif"); // font series
			myKeyTextBox.Text = myDBManager.ActivationKey;
			myKeyTextBox.Width = 280;
			myKeyTextBox.Height = 24;
			myKeyTextBox.TextAlignment = TextAlignment.Center;
			myKeyTextBox.VerticalContentAlignment = VerticalAlignment.Center;
			Canvas.SetLeft(myKeyTextBox, 115);
			Canvas.SetTop(myKeyTextBox, 265);
			myMainCanvas.Children.Add(myKeyTextBox);

			// Borderless, transparent and read-only, showing the full configuration file path from
			// directory and file name. MaxWidth 405 keeps a long path from running under the
			// buttons on the right.
			TextBox userSettingsPathTextBox = new TextBox();
			userSettingsPathTextBox.Foreground = Brushes.Black;
			userSettingsPathTextBox.Background = Brushes.Transparent;
			userSettingsPathTextBox.FontSize = 10;
			userSettingsPathTextBox.FontFamily = new FontFamily("Arial,Global Sans Serif");
			userSettingsPathTextBox.Text = System.IO.Path.Combine(myConfigManager.ConfigFileDirectory, myConfigManager.ConfigFileName);
			userSettingsPathTextBox.IsReadOnly = true;
			userSettingsPathTextBox.MaxWidth = 405;
			userSettingsPathTextBox.Height = 14;
			userSettingsPathTextBox.TextAlignment = TextAlignment.Left;
			userSettingsPathTextBox.BorderThickness = new Thickness(0);
			Canvas.SetLeft(userSettingsPathTextBox, 17);
			Canvas.SetTop(userSettingsPathTextBox, 341);
			myMainCanvas.Children.Add(userSettingsPathTextBox);

			Content = myMainCanvas;

			// OnLoaded is the point where a startup update requested through the public properties
			// begins.
			Loaded += OnLoaded;
		}

		/// <summary>
		/// Decodes a PNG from a pack URI and returns its first frame. PreservePixelFormat keeps the
		/// file's own pixel format, which matters for the transparent edges of the button images.
		/// </summary>
		private static ImageSource PngUriToImageSource(Uri uri_in)
		{
			PngBitmapDecoder decoder = new PngBitmapDecoder(uri_in, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			return decoder.Frames[0];
		}

		/// <summary>
		/// Runs a pending startup update once. The flag is cleared only after DoUpdate returns, and
		/// a failed start does not reset it before that point.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (myUpdateStartupFlag == true)
			{
				DoUpdate(myUpdateStartupMainVersion, myUpdateStartupSubVersion);
				myUpdateStartupFlag = false;
			}
		}

		/// <summary>
		/// Marks Alt and system keys as handled; Key.System is what WPF reports while Alt is held.
		/// All other keys pass through, and base.OnKeyDown is never called.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt || e.Key == Key.System)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Shared by both drag paths. DragMove has to be called while the left button is down,
		/// which this handler guarantees.
		/// </summary>
		private void myDragPath_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		private void OnCloseClicked(object sender_in, EventArgs e_in)
		{
			Close();
		}

		/// <summary>
		/// Goes through the checks in order and stops at the first one that fails, each with its
		/// own message. The order is: the latest version could not be found, IsThisNewer returns
		/// false, or unsaved work exists. Only after all three pass does it ask the user and then
		/// run DoUpdate.
		/// </summary>
		private void OnVersionClicked(object sender_in, EventArgs e_in)
		{
			int mainVersion;
			int subVersion;

			if (BraraVior.GetLatestVersion(out mainVersion, out subVersion) == false)
			{
				SelnodexQuestionBox noLatestVersionInfo = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("FIND_VERSION_FAILED"), true);
				// Centres the box on the version button in screen terms. With the window Left at
				// 100, the button at canvas x 397 and 62 wide, and a box Width of 300, Left
				// becomes 100 + 397 + 31 - 150 = 378.
				noLatestVersionInfo.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (noLatestVersionInfo.Width / 2);
				noLatestVersionInfo.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (noLatestVersionInfo.Height / 2);
				noLatestVersionInfo.Owner = this;
				noLatestVersionInfo.ShowDialog();
				return;
			}
			if (myUpdater.IsThisNewer(mainVersion, subVersion) == false)
			{
				SelnodexQuestionBox noNewVersionInfo = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("NO_NEW_VERSION"), true);
				noNewVersionInfo.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (noNewVersionInfo.Width / 2);
				noNewVersionInfo.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (noNewVersionInfo.Height / 2);
				noNewVersionInfo.Owner = this;
				noNewVersionInfo.ShowDialog();
				return;
			}
			if (mySaveNeeded == true)
			{
				SelnodexQuestionBox versionSaveInfo = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("NEW_VERSION_UNSAVED"), true);
				versionSaveInfo.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (versionSaveInfo.Width / 2);
				versionSaveInfo.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (versionSaveInfo.Height / 2);
				versionSaveInfo.Owner = this;
				versionSaveInfo.ShowDialog();
				return;
			}
			string questionString = myLocalizationManager.GetLocalizedString("DO_UPDATE_QUESTION");
			// Every "%" in the localized question is replaced by "main.sub". With versions 3 and 7
			// it becomes "3.7"; InvariantCulture keeps the digits the same under any regional
			// settings.
			questionString = questionString.Replace("%", mainVersion.ToString(CultureInfo.InvariantCulture) + "." + subVersion.ToString(CultureInfo.InvariantCulture));
			SelnodexQuestionBox doUpdateQuestionBox = new SelnodexQuestionBox(questionString, false);
			doUpdateQuestionBox.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (doUpdateQuestionBox.Width / 2);
			doUpdateQuestionBox.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (doUpdateQuestionBox.Height / 2);
			doUpdateQuestionBox.Owner = this;
			doUpdateQuestionBox.ShowDialog();

			// The yes/no box is opened with false, and only a true SimulatedDialogResult starts
			// the update. Closing it any other way does nothing.
			if (doUpdateQuestionBox.SimulatedDialogResult == true)
			{
				DoUpdate(mainVersion, subVersion);
			}
		}

		/// <summary>
		/// Starts the download and switches to the download canvas. The version arguments are used
		/// only for the heading, which for 3 and 7 ends in " 3.7".
		/// </summary>
		private void DoUpdate(int mainVersion_in, int subVersion_in)
		{
			// Subscribes before starting, so a download that ends quickly cannot raise
			// DownloadFinished before the handler is attached. If the start fails, the handler is
			// removed again so a later attempt does not attach a second copy.
			myUpdater.DownloadFinished += myUpdater_DownloadFinished;
			if (myUpdater.StartAsynchronousDownload() == false)
			{
				myUpdater.DownloadFinished -= myUpdater_DownloadFinished;
				SelnodexQuestionBox errorQuestionBox = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("DOWLOAD_UPDATE_ERROR"), true);
				errorQuestionBox.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (errorQuestionBox.Width / 2);
				errorQuestionBox.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (errorQuestionBox.Height / 2);
				errorQuestionBox.Owner = this;
				errorQuestionBox.ShowDialog();
				return;
			}
			myDownloadTextBlockTop.Text = myLocalizationManager.GetLocalizedString("UPDATE_TO_VERSION") + " " + mainVersion_in.ToString(CultureInfo.InvariantCulture)
										+ "." + subVersion_in.ToString(CultureInfo.InvariantCulture);
			// Clears all ticks, so a second update after an earlier failed one starts with an
			// empty list.
			myDownloadOkImage1.Source = null;
			myDownloadOkImage2.Source = null;
			myDownloadOkImage3.Source = null;
			Background = myDownloadBackgroundBrush;
			Content = myDownloadCanvas;
		}

		/// <summary>
		/// Continues the update after the download. It shows an error and returns to the main
		/// canvas at any failed step. When the helper confirms over the pipe, it starts the
		/// executable again and shuts down the current application.
		/// </summary>
		private void myUpdater_DownloadFinished(object sender, EventArgs e)
		{
			// Removes itself first, so each DoUpdate run handles exactly one DownloadFinished
			// event.
			myUpdater.DownloadFinished -= myUpdater_DownloadFinished;
			if (myUpdater.Error == true)
			{
				SelnodexQuestionBox errorQuestionBox = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("DOWLOAD_UPDATE_ERROR"), true);
				errorQuestionBox.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (errorQuestionBox.Width / 2);
				errorQuestionBox.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (errorQuestionBox.Height / 2);
				errorQuestionBox.Owner = this;
				errorQuestionBox.ShowDialog();
				Background = myMainBackgroundBrush;
				Content = myMainCanvas;
				return;
			}
			// First tick: the download finished without error.
			myDownloadOkImage1.Source = myDownloadOkImageSource;

			// spustit eBraraVio
			bool startProcessError = true;
			Process updateProcess = null;
			try
			{
				// Verb "runas" asks Windows to run the helper elevated, and it works only with
				// UseShellExecute set to true. Both paths are wrapped in quotes so directories
				// with spaces arrive as single arguments: the download temp directory first, then
				// the program directory.
				updateProcess = Process.Start(new ProcessStartInfo()
				{
					UseShellExecute = true,
					WorkingDirectory = myConfigManager.DirectoryFullPath,
					FileName = System.IO.Path.Combine(myConfigManager.DirectoryFullPath, "eBraraVio.exe"),
					Arguments = "\"" + myUpdater.DownloadTempDirectory + "\"" + " " + "\"" + myConfigManager.DirectoryFullPath + "\"",
					Verb = "runas",
					ErrorDialog = true
				});
				// Process.Start can return null when no new process was started. That case counts
				// as a failure just like an exception.
				if (updateProcess == null)
				{
					startProcessError = true;
				}
				else
				{
					startProcessError = false;
				}
			}
			catch (Exception)
			{
				// Covers failures such as a missing helper file or a declined elevation prompt,
				// which Process.Start reports as exceptions.
				startProcessError = true;
			}

			if (startProcessError == true)
			{
				SelnodexQuestionBox errorQuestionBox = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("COPY_UPDATE_ERROR"), true);
				errorQuestionBox.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (errorQuestionBox.Width / 2);
				errorQuestionBox.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (errorQuestionBox.Height / 2);
				errorQuestionBox.Owner = this;
				errorQuestionBox.ShowDialog();
				Background = myMainBackgroundBrush;
				Content = myMainCanvas;
				return;
			}
			// cekat na signal od eBraraVio, ze tento program moze koncit

			// 'disconnect' pipe, ak uz existuje
			if (myPipeServer != null)
			{
				if (myPipeServer.IsConnected == true)
				{
					myPipeServer.Disconnect();
				}
				myPipeServer.Close();
				myPipeServer.Dispose();
				myPipeServer = null;
			}
			// PipeOptions.Asynchronous lets the Begin calls below run as overlapped I/O, so each
			// wait can be bounded by a timeout.
			myPipeServer = new NamedPipeServerStream("eSporDiaPipe", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
			// connect pipe
			IAsyncResult pipeConnectAsyncResult = myPipeServer.BeginWaitForConnection(null, null);
			// Blocks the calling thread for up to 1,000,000 ms, about 16.7 minutes, while the
			// helper connects. EndWaitForConnection completes the connection only after the handle
			// has signalled.
			if (pipeConnectAsyncResult.AsyncWaitHandle.WaitOne(1000000) == true)
			{
				myPipeServer.EndWaitForConnection(pipeConnectAsyncResult);

				// read byte from pipe
				byte[] nParam = new byte[1];
				// Reads a single byte and waits at most 20,000 ms. The && short-circuits, so on
				// timeout the buffer is never checked; the update counts as confirmed only when
				// the byte read is 11.
				IAsyncResult pipeReadAsyncResult = myPipeServer.BeginRead(nParam, 0, 1, null, null);
				if (pipeReadAsyncResult.AsyncWaitHandle.WaitOne(20000) == true && nParam[0] == 11)
				{
					// The second and third ticks are set together once the helper reports success.
					myDownloadOkImage2.Source = myDownloadOkImageSource;
					myDownloadOkImage3.Source = myDownloadOkImageSource;

					SelnodexQuestionBox restartNeededBox = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("RESTART_NEEDED"), true);
					restartNeededBox.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (restartNeededBox.Width / 2);
					restartNeededBox.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (restartNeededBox.Height / 2);
					restartNeededBox.Owner = this;
					restartNeededBox.ShowDialog();

					// write byte to pipe
					nParam[0] = (byte)'B';
					// Sends one byte back with a 3,000 ms limit, then tears down the pipe. The
					// result of the wait is not checked, and shutdown continues either way.
					IAsyncResult pipeWriteAsyncResult = myPipeServer.BeginWrite(nParam, 0, 1, null, null);
					pipeWriteAsyncResult.AsyncWaitHandle.WaitOne(3000);
					myPipeServer.Disconnect();
					myPipeServer.Close();
					myPipeServer.Dispose();
					myPipeServer = null;

					try
					{
						// Starts the executable again with the configuration file name as its
						// argument. An exception here is ignored, so the current application still
						// shuts down below.
						Process.Start(new ProcessStartInfo()
						{
							WorkingDirectory = myConfigManager.DirectoryFullPath,
							FileName = myConfigManager.ExecutableFullPath,
							Arguments = myConfigManager.ConfigFileName
						});
					}
					catch (Exception)
					{
					}

					((SpordiaApplication)(System.Windows.Application.Current)).SaveLayoutOnExit = false;
					// Layout saving on exit is turned off just before this call, and return stops
					// the handler here.
					System.Windows.Application.Current.Shutdown();
					return;
				}
				// Reached only after a connection when the byte was wrong or the read timed out.
				// Without a connection there is nothing to disconnect, so only the close below
				// runs.
				myPipeServer.Disconnect();
			}

			// 'disconnect' pipe a vrat sa do hlavneho okna
			myPipeServer.Close();
			// Both failure paths of the pipe wait end here: the pipe is released, the
			// COPY_UPDATE_ERROR message is shown, and the main canvas returns.
			myPipeServer.Dispose();
			myPipeServer = null;

			SelnodexQuestionBox errorQuestionBox2 = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("COPY_UPDATE_ERROR"), true);
			errorQuestionBox2.Left = Left + Canvas.GetLeft(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualWidth / 2) - (errorQuestionBox2.Width / 2);
			errorQuestionBox2.Top = Top + Canvas.GetTop(myVersionHandler.ButtonImage) + (myVersionHandler.ButtonImage.ActualHeight / 2) - (errorQuestionBox2.Height / 2);
			errorQuestionBox2.Owner = this;
			errorQuestionBox2.ShowDialog();
			Background = myMainBackgroundBrush;
			Content = myMainCanvas;
			return;
		}

		/// <summary>
		/// Cancels an update from the download canvas. It detaches the handler first, so a download
		/// that completes while stopping does not carry on into the helper start, then stops the
		/// download, tears down any pipe and returns to the main canvas.
		/// </summary>
		private void OnCloseDownloadClicked(object sender_in, EventArgs e_in)
		{
			myUpdater.DownloadFinished -= myUpdater_DownloadFinished;
			myUpdater.StopAsynchronousDownload();
			// zatvorit pipe ak je otvorena
			if (myPipeServer != null)
			{
				if (myPipeServer.IsConnected == true)
				{
					myPipeServer.Disconnect();
				}
				myPipeServer.Close();
				myPipeServer.Dispose();
				myPipeServer = null;
			}
			Background = myMainBackgroundBrush;
			Content = myMainCanvas;
		}

		/// <summary>
		/// Focus and SelectAll highlight the ID in the box. The clipboard receives PocitacID from
		/// the database manager, not the text box contents.
		/// </summary>
		private void OnCopyClicked(object sender_in, EventArgs e_in)
		{
			myComputerIDTextBox.Focus();
			myComputerIDTextBox.SelectAll();
			Clipboard.SetText(myDBManager.PocitacID);
		}

		/// <summary>
		/// With a full licence, it puts the stored key back into the text box, discarding any
		/// edits, and only reports ALREADY_FULL. In trial mode, it acts only when the text is
		/// non-empty and differs from the stored key by ordinal comparison; empty or unchanged
		/// input does nothing and shows no message.
		/// </summary>
		private void OnKeyClicked(object sender_in, EventArgs e_in)
		{
			if (myDBManager.Trial == false)
			{
				myKeyTextBox.Text = myDBManager.ActivationKey;
				SelnodexQuestionBox fullQuestionBox = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("ALREADY_FULL"), true);
				fullQuestionBox.Left = Left + Canvas.GetLeft(myKeyHandler.ButtonImage) + (myKeyHandler.ButtonImage.ActualWidth / 2) - (fullQuestionBox.Width / 2);
				fullQuestionBox.Top = Top + Canvas.GetTop(myKeyHandler.ButtonImage) + (myKeyHandler.ButtonImage.ActualHeight / 2) - (fullQuestionBox.Height / 2);
				fullQuestionBox.Owner = this;
				fullQuestionBox.ShowDialog();
				return;
			}
			if ((string.IsNullOrEmpty(myKeyTextBox.Text) == false) && (string.Compare((string)myDBManager.ActivationKey,
																						myKeyTextBox.Text,
																						StringComparison.Ordinal) != 0))
			{
				myComputerIDTextBox.Focus();
				// Assigns the new key and then reads Trial again. The value read after this
				// assignment decides between the invalid-key and valid-key branches.
				myDBManager.ActivationKey = myKeyTextBox.Text;
				// Both branches update the lock image, the info lines and the font size the same
				// way the constructor does, and then report the result centred on the key button.
				if (myDBManager.Trial == true)
				{
					myLockImage.Source = myLockClosedSource;
					myInfoTextBlock1.FontSize = 12;
					myInfoTextBlock1.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO1_TRIAL");
					myInfoTextBlock2.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO2_TRIAL");
					SelnodexQuestionBox invalidQuestionBox = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("INVALID_KEY"), true);
					invalidQuestionBox.Left = Left + Canvas.GetLeft(myKeyHandler.ButtonImage) + (myKeyHandler.ButtonImage.ActualWidth / 2) - (invalidQuestionBox.Width / 2);
					invalidQuestionBox.Top = Top + Canvas.GetTop(myKeyHandler.ButtonImage) + (myKeyHandler.ButtonImage.ActualHeight / 2) - (invalidQuestionBox.Height / 2);
					invalidQuestionBox.Owner = this;
					invalidQuestionBox.ShowDialog();
				}
				else
				{
					myLockImage.Source = myLockOpenedSource;
					myInfoTextBlock1.FontSize = 24;
					myInfoTextBlock1.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO1_FULL");
					myInfoTextBlock2.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO2_FULL");
					SelnodexQuestionBox validQuestionBox = new SelnodexQuestionBox(myLocalizationManager.GetLocalizedString("VALID_KEY"), true);
					validQuestionBox.Left = Left + Canvas.GetLeft(myKeyHandler.ButtonImage) + (myKeyHandler.ButtonImage.ActualWidth / 2) - (validQuestionBox.Width / 2);
					validQuestionBox.Top = Top + Canvas.GetTop(myKeyHandler.ButtonImage) + (myKeyHandler.ButtonImage.ActualHeight / 2) - (validQuestionBox.Height / 2);
					validQuestionBox.Owner = this;
					validQuestionBox.ShowDialog();
				}
			}
		}

		/// <summary>
		/// The flag handlers carry 0, 1 or 2 as their user value. The value is narrowed to a byte
		/// and written to the configuration, and the flag and texts are then updated by
		/// OnLanguageChanged, which is subscribed in the constructor.
		/// </summary>
		private void OnFlagClicked(object sender_in, SelnodexButtonEventArgs e_in)
		{
			byte language = (byte)e_in.UserValue;
			myConfigManager.Language = language;
		}

		/// <summary>
		/// Updates myLanguage, the large flag, the language label, the four download step texts,
		/// the info lines and three tool tips. The update heading and the info font size are left
		/// unchanged.
		/// </summary>
		private void OnLanguageChanged(object sender, EventArgs e)
		{
			myLanguage = myConfigManager.Language;
			switch (myLanguage)
			{
				case 0:
					myLanguageFlagImage.Source = myUsaHandler.EnabledSource;
					break;
				case 1:
					myLanguageFlagImage.Source = myUkHandler.EnabledSource;
					break;
				case 2:
					myLanguageFlagImage.Source = mySkHandler.EnabledSource;
					break;
			}
			myLanguageTextBlock.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_LANGUAGE");

			myDownloadTextBlock1.Text = myLocalizationManager.GetLocalizedString("DOWNLOAD_UPDATES");
			myDownloadTextBlock2.Text = myLocalizationManager.GetLocalizedString("RENAME_OLD_FILES");
			myDownloadTextBlock3.Text = myLocalizationManager.GetLocalizedString("COPY_NEW_FILES");
			myDownloadTextBlock4.Text = myLocalizationManager.GetLocalizedString("RESTART_ESPORDIA");

			// Only the texts follow the Trial state here. The font size set by the constructor or
			// by OnKeyClicked stays as it is.
			if (myDBManager.Trial == true)
			{
				myInfoTextBlock1.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO1_TRIAL");
				myInfoTextBlock2.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO2_TRIAL");
			}
			else
			{
				myInfoTextBlock1.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO1_FULL");
				myInfoTextBlock2.Text = myLocalizationManager.GetLocalizedString("ABOUT_BOX_INFO2_FULL");
			}
			myCopyHandler.ToolTipString = myLocalizationManager.GetLocalizedString("ABOUT_BOX_COPY_TOOL_TIP");
			myKeyHandler.ToolTipString = myLocalizationManager.GetLocalizedString("ABOUT_BOX_KEY_TOOL_TIP");
			myVersionHandler.ToolTipString = myLocalizationManager.GetLocalizedString("ABOUT_BOX_VERSION_TOOL_TIP");
		}

		/// <summary>
		/// Set before the window loads to request an update to the given version. OnLoaded runs it
		/// once and clears the flag.
		/// </summary>
		public bool UpdateFlag { get { return myUpdateStartupFlag; } set { myUpdateStartupFlag = value; } }

		public int UpdateMainVersion { get { return myUpdateStartupMainVersion; } set { myUpdateStartupMainVersion = value; } }

		public int UpdateSubVersion { get { return myUpdateStartupSubVersion; } set { myUpdateStartupSubVersion = value; } }

		/// <summary>
		/// Calls the base first, then releases any pipe and closes six of the button handlers after
		/// detaching their click events. It also detaches both drag paths and the LanguageChanged
		/// subscription, so the configuration manager no longer calls into this closed window.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			if (myPipeServer != null)
			{
				if (myPipeServer.IsConnected == true)
				{
					myPipeServer.Disconnect();
				}
				myPipeServer.Close();
				myPipeServer.Dispose();
				myPipeServer = null;
			}
			if (myCloseHandler != null)
			{
				myCloseHandler.Clicked -= OnCloseClicked;
				myCloseHandler.Close();
			}
			if (myUsaHandler != null)
			{
				myUsaHandler.Clicked -= OnFlagClicked;
				myUsaHandler.Close();
			}
			if (myUkHandler != null)
			{
				myUkHandler.Clicked -= OnFlagClicked;
				myUkHandler.Close();
			}
			if (mySkHandler != null)
			{
				mySkHandler.Clicked -= OnFlagClicked;
				mySkHandler.Close();
			}
			if (myCopyHandler != null)
			{
				myCopyHandler.Clicked -= OnCopyClicked;
				myCopyHandler.Close();
			}
			if (myKeyHandler != null)
			{
				myKeyHandler.Clicked -= OnKeyClicked;
				myKeyHandler.Close();
			}
			// Both drag paths share one handler, so both subscriptions are removed here.
			myDragPath.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
			myDownloadDragPath.MouseLeftButtonDown -= myDragPath_MouseLeftButtonDown;
			myConfigManager.LanguageChanged -= OnLanguageChanged;
		}

		/// <summary>
		/// Releases the pipe the same way as OnClosed and disposes the updater. It can run in
		/// addition to OnClosed, because the pipe is nulled once it has been released.
		/// </summary>
		public void Dispose()
		{
			if (myPipeServer != null)
			{
				if (myPipeServer.IsConnected == true)
				{
					myPipeServer.Disconnect();
				}
				myPipeServer.Close();
				myPipeServer.Dispose();
				myPipeServer = null;
			}
			if (myUpdater != null)
			{
				myUpdater.Dispose();
			}
		}
	}
}
