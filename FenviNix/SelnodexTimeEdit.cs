/*
 * Shows an analog clock face on which the user picks a time with three clicks: the first sets the
 * hour, the second the minute and the third the second. Each click pins a hand image and starts a
 * DispatcherTimer that slides the chosen digits leftward into the digital readout. Moving the
 * mouse over the face highlights the tick that would be picked next and previews its value.
 * myHour, myMinute and mySecond hold the state, with -1 meaning not chosen yet, and a click after
 * all three are set starts over at the hour. Accept becomes usable only once a second is chosen;
 * accept or cancel snapshots the window onto a 3D quad, flies the camera off it, then sets
 * SimulatedDialogResult and closes.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace FenviNix
{
  public sealed class SelnodexTimeEdit : SelnodexBaseWindowEdit
  {
    #region Constructor

    public SelnodexTimeEdit()
    {
      // Each tick moves the sliding digits 4 pixels, so this 5 ms interval sets how fast a picked
      // value travels into the readout.
      myAnimationTimer.Interval = TimeSpan.FromMilliseconds(5);
      myAnimationTimer.Tick += OnAnimationTimer;

      this.Width = 165;
      this.Height = 177;

      // Every bitmap below is decoded from a pack URI in the eFenviNix assembly, and only the
      // first frame of each PNG is used.
      ImageSource backgroundImage = null;
      Uri imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditBackground.png");
      PngBitmapDecoder decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      backgroundImage = decoder.Frames[0];
      myBackgroundImage.Width = this.Width;
      myBackgroundImage.Height = this.Height;
      myBackgroundImage.Source = backgroundImage;

      // The accept and cancel images are 22 by 22, sit side by side at y 143, and get their
      // sources and state images from the button handlers created further down.
      Image acceptImage = new Image();
      acceptImage.Width = 22;
      acceptImage.Height = 22;
      Canvas.SetLeft(acceptImage, 106);
      Canvas.SetTop(acceptImage, 143);
      myMainCanvas.Children.Add(acceptImage);

      Image cancelImage = new Image();
      cancelImage.Width = 22;
      cancelImage.Height = 22;
      Canvas.SetLeft(cancelImage, 128);
      Canvas.SetTop(cancelImage, 143);
      myMainCanvas.Children.Add(cancelImage);

      // The highlight and the three hands share one 115-pixel square at (22, 10) and are stacked
      // in this order, so each hand image draws over the highlight.
      myClockHighlightImage.Width = 115;
      myClockHighlightImage.Height = 115;
      myClockHourHandImage.Width = 115;
      myClockHourHandImage.Height = 115;
      myClockMinuteHandImage.Width = 115;
      myClockMinuteHandImage.Height = 115;
      myClockSecondsHandImage.Width = 115;
      myClockSecondsHandImage.Height = 115;

      Canvas.SetLeft(myClockHighlightImage, 22);
      Canvas.SetTop(myClockHighlightImage, 10);
      Canvas.SetLeft(myClockHourHandImage, 22);
      Canvas.SetTop(myClockHourHandImage, 10);
      Canvas.SetLeft(myClockMinuteHandImage, 22);
      Canvas.SetTop(myClockMinuteHandImage, 10);
      Canvas.SetLeft(myClockSecondsHandImage, 22);
      Canvas.SetTop(myClockSecondsHandImage, 10);

      myMainCanvas.Children.Add(myClockHighlightImage);
      myMainCanvas.Children.Add(myClockHourHandImage);
      myMainCanvas.Children.Add(myClockMinuteHandImage);
      myMainCanvas.Children.Add(myClockSecondsHandImage);

      // The readout starts at x 15. myOneDigitText shows the hover preview at x 85, and
      // myOneDigitMovingText starts at the same spot before the timer slides it left.
      Canvas.SetLeft(myDigitalText, 15);
      Canvas.SetTop(myDigitalText, 147);
      myDigitalText.Foreground = Brushes.White;
      myDigitalText.FontFamily = new FontFamily("Courier New");
      myDigitalText.FontSize = 12;
      // This placeholder is shown only until UpdateDigitalText first runs. From then on an unset
      // hour shows as two spaces rather than dots.
      myDigitalText.Text = "..:..:..";

      Canvas.SetLeft(myOneDigitText, 85);
      Canvas.SetTop(myOneDigitText, 147);
      myOneDigitText.Foreground = Brushes.White;
      myOneDigitText.FontFamily = new FontFamily("Courier New");
      myOneDigitText.FontSize = 12;
      myOneDigitText.Text = "";

      Canvas.SetLeft(myOneDigitMovingText, 85);
      Canvas.SetTop(myOneDigitMovingText, 147);
      myOneDigitMovingText.Foreground = Brushes.White;
      myOneDigitMovingText.FontFamily = new FontFamily("Courier New");
      myOneDigitMovingText.FontSize = 12;
      myOneDigitMovingText.Text = "";

      myMainCanvas.Children.Add(myDigitalText);
      myMainCanvas.Children.Add(myOneDigitText);
      myMainCanvas.Children.Add(myOneDigitMovingText);

      // The circle's centre (79, 67) matches the centre used in the angle math of the mouse
      // handlers. A Transparent fill, unlike a null one, lets the path receive mouse input. It is
      // added after the hand images, so it lies on top of them and catches clicks over the whole
      // face.
      myFacePath.Stroke = null;
      myFacePath.Fill = Brushes.Transparent;
      myFacePath.Data = new EllipseGeometry(new Point(79, 67), 57, 57);
      myMainCanvas.Children.Add(myFacePath);
      myFacePath.MouseMove += myFacePath_MouseMove;
      myFacePath.MouseLeave += myFacePath_MouseLeave;
      myFacePath.MouseLeftButtonDown += myFacePath_MouseLeftButtonDown;

      ImageSource acceptEnabled = null;
      ImageSource acceptDisabledImage = null;
      ImageSource acceptOverImage = null;
      ImageSource acceptPressedImage = null;

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditAcceptDisabled.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      acceptDisabledImage = decoder.Frames[0];
      acceptImage.Source = acceptDisabledImage;

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditAcceptEnabled.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      acceptEnabled = decoder.Frames[0];

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditAcceptOver.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      acceptOverImage = decoder.Frames[0];

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditAcceptPressed.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      acceptPressedImage = decoder.Frames[0];

      // Each 16 by 16 transparent hit area sits inside its 22-pixel image, offset by 4 across and
      // 2 down, and is passed to the button handler together with the state images.
      Path acceptButtonPath = new Path();
      acceptButtonPath.Stroke = null;
      acceptButtonPath.Fill = Brushes.Transparent;
      acceptButtonPath.Data = new RectangleGeometry(new Rect(0, 0, 16, 16));
      Canvas.SetTop(acceptButtonPath, 145);
      Canvas.SetLeft(acceptButtonPath, 110);
      myMainCanvas.Children.Add(acceptButtonPath);

      myAcceptHandler = new SelnodexButtonHandler(acceptImage, acceptEnabled, acceptPressedImage, acceptOverImage, acceptDisabledImage, acceptButtonPath, 0);
      myAcceptHandler.Clicked += OnAcceptClicked;
      // Accept starts disabled. Only the click that sets the second enables it, and a new hour
      // click disables it again.
      myAcceptHandler.Enabled = false;

      ImageSource cancelEnabled = null;
      ImageSource cancelNormalImage = null;
      ImageSource cancelOverImage = null;
      ImageSource cancelPressedImage = null;

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditCancelEnabled.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      cancelEnabled = decoder.Frames[0];
      cancelImage.Source = cancelEnabled;

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditCancelOver.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      cancelOverImage = decoder.Frames[0];

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditCancelPressed.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      cancelPressedImage = decoder.Frames[0];

      Path cancelButtonPath = new Path();
      cancelButtonPath.Stroke = null;
      cancelButtonPath.Fill = Brushes.Transparent;
      cancelButtonPath.Data = new RectangleGeometry(new Rect(0, 0, 16, 16));
      Canvas.SetTop(cancelButtonPath, 145);
      Canvas.SetLeft(cancelButtonPath, 132);
      myMainCanvas.Children.Add(cancelButtonPath);

      // Cancel gets no disabled image, and this class never disables it.
      myCancelHandler = new SelnodexButtonHandler(cancelImage, cancelEnabled, cancelPressedImage, cancelOverImage, null, cancelButtonPath, 0);
      myCancelHandler.Clicked += OnCancelClicked;

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditLargeHighlight.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      myLargeHighlightImageSource = decoder.Frames[0];
      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditSmallHighlight.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      mySmallHighlightImageSource = decoder.Frames[0];

      // The hand bitmaps are only kept here. Each hand stays empty until its value is clicked.
      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditHourHand.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      myHourHandImageSource = decoder.Frames[0];
      myClockHourHandImage.Source = null;

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditMinuteHand.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      myMinuteHandImageSource = decoder.Frames[0];
      myClockMinuteHandImage.Source = null;

      imageuri = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexTimeEditResources/SelnodexTimeEditSecondsHand.png");
      decoder = new PngBitmapDecoder(imageuri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
      mySecondsHandImageSource = decoder.Frames[0];
      myClockSecondsHandImage.Source = null;
    }

    #endregion Constructor

    #region Public Properties

    /// <summary>
    /// Returns 0 to 11, or -1 before an hour is chosen. Minute and Second return 0 to 59, or -1
    /// while unset.
    /// </summary>
    public int Hour
    {
      get { return myHour; }
    }

    public int Minute
    {
      get { return myMinute; }
    }

    public int Second
    {
      get { return mySecond; }
    }

    #endregion Public Properties

    #region Private Methods

    /// <summary>
    /// Builds the readout as hour, minute and second joined by colons. The hour is space-padded and
    /// shows two spaces when unset, while minute and second are zero-padded and show ".." when
    /// unset. Example: hour 7, minute 5, second -1 gives " 7:05:..".
    /// </summary>
    private void UpdateDigitalText()
    {
      string digitalText;

      if (myHour < 0)
      {
        digitalText = "  ";
      }
      else if (myHour < 10)
      {
        digitalText = " " + myHour.ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        digitalText = myHour.ToString(CultureInfo.InvariantCulture);
      }

      digitalText += ":";

      if (myMinute < 0)
      {
        digitalText += "..";
      }
      else if (myMinute < 10)
      {
        digitalText += "0" + myMinute.ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        digitalText += myMinute.ToString(CultureInfo.InvariantCulture);
      }

      digitalText += ":";

      if (mySecond < 0)
      {
        digitalText += "..";
      }
      else if (mySecond < 10)
      {
        digitalText += "0" + mySecond.ToString(CultureInfo.InvariantCulture);
      }
      else
      {
        digitalText += mySecond.ToString(CultureInfo.InvariantCulture);
      }

      myDigitalText.Text = digitalText;
    }

    /// <summary>
    /// Fills the caller's viewport and storyboard with a textured quad and a camera animation that
    /// takes the window off screen. The ref arguments are populated in place, not replaced.
    /// </summary>
    private void PrepareCloseViewportAndStoryBoard(ImageBrush brush_in, bool accept_in, ref Viewport3D aViewport3D_out, ref Storyboard aStoryboard_out)
    {
      // WPF's FieldOfView is horizontal. At 60 degrees and a distance of 147, the visible width is
      // 2 × 147 × tan 30° ≈ 170, which matches the quad's 170-unit width, so the snapshot first
      // appears at its on-screen size.
      PerspectiveCamera camera = new PerspectiveCamera();
      camera.Position = new Point3D(0.0, 0.0, 147);
      camera.LookDirection = new Vector3D(0, 0, -1);
      camera.FieldOfView = 60;

      aViewport3D_out.Camera = camera;

      ModelVisual3D visual0 = new ModelVisual3D();
      Model3DGroup group0 = new Model3DGroup();

      GeometryModel3D model1 = new GeometryModel3D();

      // A white ambient light with no directional light shows the snapshot texture evenly, without
      // shading.
      AmbientLight ambient1 = new AmbientLight(Colors.White);
      group0.Children.Add(ambient1);

      MeshGeometry3D mesh1 = new MeshGeometry3D();

      Point3DCollection point3DCollection1 = new Point3DCollection();
      point3DCollection1.Add(new Point3D(-85, -100, 0));
      point3DCollection1.Add(new Point3D(85, -100, 0));
      point3DCollection1.Add(new Point3D(85, 100, 0));
      point3DCollection1.Add(new Point3D(-85, 100, 0));

      mesh1.Positions = point3DCollection1;

      // The two triangles 0-1-2 and 2-3-0 wind counterclockwise when seen from +z, so their front
      // faces point at the camera.
      Int32Collection int32Collection1 = new Int32Collection();
      int32Collection1.Add(0);
      int32Collection1.Add(1);
      int32Collection1.Add(2);
      int32Collection1.Add(2);
      int32Collection1.Add(3);
      int32Collection1.Add(0);
      mesh1.TriangleIndices = int32Collection1;

      Vector3DCollection vector3DCollection1 = new Vector3DCollection();
      vector3DCollection1.Add(new Vector3D(0.0, 0.0, 1.0));
      vector3DCollection1.Add(new Vector3D(0.0, 0.0, 1.0));
      vector3DCollection1.Add(new Vector3D(0.0, 0.0, 1.0));
      vector3DCollection1.Add(new Vector3D(0.0, 0.0, 1.0));

      mesh1.Normals = vector3DCollection1;

      PointCollection pointCollection1 = new PointCollection();

      // V runs from 1 at the bottom vertices to 0 at the top ones, because image coordinates grow
      // downward while the mesh's y grows upward. Without this the snapshot would appear upside
      // down.
      pointCollection1.Add(new Point(0.0, 1.0));
      pointCollection1.Add(new Point(1.0, 1.0));
      pointCollection1.Add(new Point(1.0, 0.0));
      pointCollection1.Add(new Point(0.0, 0.0));

      mesh1.TextureCoordinates = pointCollection1;

      model1.Geometry = mesh1;

      DiffuseMaterial materialDiffuse1 = new DiffuseMaterial(brush_in);

      model1.Material = materialDiffuse1;

      group0.Children.Add(model1);

      visual0.Content = group0;

      aViewport3D_out.Children.Add(visual0);

      // A fresh NameScope is set on the window before "Camera" is registered, so registering the
      // name again cannot clash with an older entry. Storyboard.Begin(this) resolves the target
      // names through this scope.
      aStoryboard_out.Children.Clear();

      NameScope.SetNameScope(this, new NameScope());

      RegisterName("Camera", camera);

      if (accept_in)
      {
        // For the first 100 ms the camera backs away from z 147 to 250. From 100 ms to 400 ms it
        // swings to (0, 500, 0) while its look direction turns to straight down, so the quad is
        // finally seen edge-on from above.
        Point3DAnimation cameraPositionAnimation1 = new Point3DAnimation(new Point3D(0.0, 0.0, 147.0), new Point3D(0, 0, 250.0), new Duration(TimeSpan.FromMilliseconds(100)));
        Point3DAnimation cameraPositionAnimation2 = new Point3DAnimation(new Point3D(0.0, 0.0, 250.0), new Point3D(0, 500.0, 0), new Duration(TimeSpan.FromMilliseconds(300)));
        Vector3DAnimation cameraLookDirectionAnimation = new Vector3DAnimation(new Vector3D(0.0, 0.0, -1), new Vector3D(0, -1, 0), new Duration(TimeSpan.FromMilliseconds(300)));

        cameraPositionAnimation2.BeginTime = TimeSpan.FromMilliseconds(100);
        cameraLookDirectionAnimation.BeginTime = TimeSpan.FromMilliseconds(100);

        Storyboard.SetTargetName(cameraPositionAnimation1, "Camera");
        Storyboard.SetTargetProperty(cameraPositionAnimation1, new PropertyPath(ProjectionCamera.PositionProperty));

        Storyboard.SetTargetName(cameraPositionAnimation2, "Camera");
        Storyboard.SetTargetProperty(cameraPositionAnimation2, new PropertyPath(ProjectionCamera.PositionProperty));

        Storyboard.SetTargetName(cameraLookDirectionAnimation, "Camera");
        Storyboard.SetTargetProperty(cameraLookDirectionAnimation, new PropertyPath(ProjectionCamera.LookDirectionProperty));

        aStoryboard_out.Children.Add(cameraPositionAnimation1);
        aStoryboard_out.Children.Add(cameraPositionAnimation2);
        aStoryboard_out.Children.Add(cameraLookDirectionAnimation);
      }
      else
      {
        // Mirrors the accept path but moves below the quad, to (0, -500, 0) looking up, so cancel
        // leaves in the opposite direction.
        Point3DAnimation cameraPositionAnimation1 = new Point3DAnimation(new Point3D(0.0, 0.0, 147.0), new Point3D(0, 0, 250.0), new Duration(TimeSpan.FromMilliseconds(100)));
        Point3DAnimation cameraPositionAnimation2 = new Point3DAnimation(new Point3D(0.0, 0.0, 250.0), new Point3D(0, -500.0, 0), new Duration(TimeSpan.FromMilliseconds(300)));
        Vector3DAnimation cameraLookDirectionAnimation = new Vector3DAnimation(new Vector3D(0.0, 0.0, -1), new Vector3D(0, 1, 0), new Duration(TimeSpan.FromMilliseconds(300)));

        cameraPositionAnimation2.BeginTime = TimeSpan.FromMilliseconds(100);
        cameraLookDirectionAnimation.BeginTime = TimeSpan.FromMilliseconds(100);

        Storyboard.SetTargetName(cameraPositionAnimation1, "Camera");
        Storyboard.SetTargetProperty(cameraPositionAnimation1, new PropertyPath(ProjectionCamera.PositionProperty));

        Storyboard.SetTargetName(cameraPositionAnimation2, "Camera");
        Storyboard.SetTargetProperty(cameraPositionAnimation2, new PropertyPath(ProjectionCamera.PositionProperty));

        Storyboard.SetTargetName(cameraLookDirectionAnimation, "Camera");
        Storyboard.SetTargetProperty(cameraLookDirectionAnimation, new PropertyPath(ProjectionCamera.LookDirectionProperty));

        aStoryboard_out.Children.Add(cameraPositionAnimation1);
        aStoryboard_out.Children.Add(cameraPositionAnimation2);
        aStoryboard_out.Children.Add(cameraLookDirectionAnimation);
      }
    }

    #endregion Private Methods

    #region Event Handling

    private void myFacePath_MouseMove(object sender, MouseEventArgs e)
    {
      // Measures the angle clockwise from 12 o'clock, in the range 0 to under 360. The mouse
      // straight above the centre gives atan2(57, 0) = 90°, then 360 - 90 + 90 = 360, which wraps
      // to 0. The mouse to the right gives 0°, then 450, which becomes 90.
      Point position = e.GetPosition(myBackgroundImage);
      Double dAngle = Math.Atan2(67 - position.Y, position.X - 79);

      Double dAngleInDegrees = dAngle * 360 / (2 * Math.PI);
      if (dAngleInDegrees < 0) dAngleInDegrees += 360;
      dAngleInDegrees = (360 - dAngleInDegrees) + 90;
      if (dAngleInDegrees >= 360) dAngleInDegrees -= 360;

      // Hour mode applies when no hour is set or when a full time is already set, because the next
      // click will choose the hour. Otherwise the next click chooses a minute or a second, and
      // both use the same 60 steps.
      if (myHour < 0 || mySecond >= 0)
      {
        // Adding 15 rounds to the nearest 30° step. At 90° this gives 105 / 30 = 3, and at 350° it
        // gives 12.17, which truncates to 12 and maps to 0.
        int hour = (int)((dAngleInDegrees + 15) / 30);

        if (hour == 12) hour = 0;

        myClockHighlightImage.Source = myLargeHighlightImageSource;
        // The rotation centre (58, 57) lies near the middle of the 115-pixel image, so the
        // highlight turns about the clock's centre.
        myClockHighlightImage.RenderTransform = new RotateTransform(30 * hour, 58, 57);

        string hour1 = String.Empty;

        if (hour < 10)
        {
          hour1 = " " + hour.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
          hour1 = hour.ToString(CultureInfo.InvariantCulture);
        }

        myOneDigitText.Text = hour1;
      }
      else
      {
        // Adding 3 rounds to the nearest 6° step. At 358° this gives 361 / 6 = 60, which wraps to
        // 0. Multiples of 5 get the large highlight, as hour marks do.
        int minute = (int)((dAngleInDegrees + 3) / 6);
        if (minute == 60) minute = 0;
        int remainder = 0;
        Math.DivRem(minute, 5, out remainder);

        if (remainder == 0)
        {
          myClockHighlightImage.Source = myLargeHighlightImageSource;
        }
        else
        {
          myClockHighlightImage.Source = mySmallHighlightImageSource;
        }

        myClockHighlightImage.RenderTransform = new RotateTransform(6 * minute, 58, 57);

        string minute1 = String.Empty;

        if (minute < 10)
        {
          minute1 = "0" + minute.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
          minute1 = minute.ToString(CultureInfo.InvariantCulture);
        }

        myOneDigitText.Text = minute1;
      }
    }

    private void myFacePath_MouseLeave(object sender, MouseEventArgs e)
    {
      myClockHighlightImage.Source = null;
      myOneDigitText.Text = String.Empty;
    }

    /// <summary>
    /// Repeats the angle math of myFacePath_MouseMove, then uses the current state to decide
    /// whether this click sets the hour, the minute or the second.
    /// </summary>
    private void myFacePath_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      Point position = e.GetPosition(myBackgroundImage);
      Double dAngle = Math.Atan2(67 - position.Y, position.X - 79);

      Double dAngleInDegrees = dAngle * 360 / (2 * Math.PI);
      if (dAngleInDegrees < 0) dAngleInDegrees += 360;
      dAngleInDegrees = (360 - dAngleInDegrees) + 90;
      if (dAngleInDegrees >= 360) dAngleInDegrees -= 360;

      // If the previous value is still sliding, the timer is stopped and the readout is updated at
      // once, so that value is not lost. The sliding text is not moved back to x 85 here.
      if (myAnimationTimer.IsEnabled)
      {
        myAnimationTimer.Stop();
        UpdateDigitalText();
      }

      if (myHour < 0 || mySecond >= 0)
      {
        int hour = (int)((dAngleInDegrees + 15) / 30);

        if (hour == 12) hour = 0;

        myHour = hour;

        // When a full time was already set, this click starts over: accept is disabled and the
        // minute and second hands are removed.
        if (mySecond >= 0)
        {
          myAcceptHandler.Enabled = false;
          myClockMinuteHandImage.Source = null;
          myClockSecondsHandImage.Source = null;
        }

        myMinute = -1;
        mySecond = -1;

        myClockHourHandImage.Source = myHourHandImageSource;
        myClockHourHandImage.RenderTransform = new RotateTransform(30 * myHour, 58, 57);
        myOneDigitMovingText.Text = myHour.ToString(CultureInfo.InvariantCulture);

        // myMovingX is the left edge at which the slide stops. A one-digit hour has no leading
        // space, so it stops at 23 instead of 15 to land where the space-padded readout shows it.
        if (myHour > 9)
        {
          myMovingX = 15;
        }
        else
        {
          myMovingX = 23;
        }

        myAnimationTimer.Start();
      }
      else if (myMinute < 0)
      {
        int minute = (int)((dAngleInDegrees + 3) / 6);
        if (minute == 60) minute = 0;

        myMinute = minute;

        myClockMinuteHandImage.Source = myMinuteHandImageSource;
        myClockMinuteHandImage.RenderTransform = new RotateTransform(6 * myMinute, 58, 57);
        // The hour hand moves forward by half a degree per minute, using integer division. Hour 3
        // and minute 45 give 90 + 1350 / 60 = 90 + 22 = 112°.
        myClockHourHandImage.RenderTransform = new RotateTransform((30 * myHour) + ((30 * myMinute) / 60), 58, 57);
        if (myMinute < 10)
        {
          myOneDigitMovingText.Text = "0" + myMinute.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
          myOneDigitMovingText.Text = myMinute.ToString(CultureInfo.InvariantCulture);
        }

        myMovingX = 38;

        myAnimationTimer.Start();
      }
      else if (mySecond < 0)
      {
        int second = (int)((dAngleInDegrees + 3) / 6);
        if (second == 60) second = 0;

        mySecond = second;

        myClockSecondsHandImage.Source = mySecondsHandImageSource;
        myClockSecondsHandImage.RenderTransform = new RotateTransform(6 * mySecond, 58, 57);
        // Choosing the second completes the time, which is the only point where accept is enabled.
        myAcceptHandler.Enabled = true;
        if (mySecond < 10)
        {
          myOneDigitMovingText.Text = "0" + mySecond.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
          myOneDigitMovingText.Text = mySecond.ToString(CultureInfo.InvariantCulture);
        }

        myMovingX = 60;

        myAnimationTimer.Start();
      }

      // Refreshes the highlight and the preview under the cursor for the new state, for example
      // switching from 30° hour steps to 6° minute steps right after an hour is picked.
      myFacePath_MouseMove(sender, e);
    }

    private void OnAcceptClicked(Object sender_in, EventArgs e_in)
    {
      IgnoreMouseLeave = true;

      // Captures the window as currently drawn into a 96-DPI bitmap the size of the background,
      // for use as the texture of the closing animation.
      RenderTargetBitmap renderTargetBitmap1 = new RenderTargetBitmap((int)myBackgroundImage.ActualWidth, (int)myBackgroundImage.ActualHeight, 96, 96, PixelFormats.Pbgra32);
      renderTargetBitmap1.Render(PresentationSource.FromVisual(Child).RootVisual);

      ImageBrush brush = new ImageBrush();
      brush.ImageSource = renderTargetBitmap1;

      Viewport3D newViewport3D = new Viewport3D();
      Storyboard storyboard = new Storyboard();
      PrepareCloseViewportAndStoryBoard(brush, true, ref newViewport3D, ref storyboard);

      newViewport3D.Width = this.Width;
      newViewport3D.Height = this.Height;
      // Clearing the canvas removes the clock and buttons, so only the textured 3D quad is visible
      // while the camera flies away.
      myMainCanvas.Children.Clear();
      myMainCanvas.Children.Add(newViewport3D);

      storyboard.Completed += StoryBoardAccept_Completed;
      // Closing waits for the storyboard's Completed event, about 400 ms later, so the result is
      // set only after the animation finishes.
      storyboard.Begin(this);
    }

    private void StoryBoardAccept_Completed(Object sender_in, EventArgs e_in)
    {
      SimulatedDialogResult = true;
      this.Close();
    }

    private void OnCancelClicked(Object sender_in, EventArgs e_in)
    {
      IgnoreMouseLeave = true;

      // Same snapshot and 3D hand-off as OnAcceptClicked, but with accept_in false, so the camera
      // leaves downward and the result is false.
      RenderTargetBitmap renderTargetBitmap1 = new RenderTargetBitmap((int)myBackgroundImage.ActualWidth, (int)myBackgroundImage.ActualHeight, 96, 96, PixelFormats.Pbgra32);
      renderTargetBitmap1.Render(PresentationSource.FromVisual(Child).RootVisual);

      ImageBrush brush = new ImageBrush();
      brush.ImageSource = renderTargetBitmap1;

      Viewport3D newViewport3D = new Viewport3D();
      Storyboard storyboard = new Storyboard();
      PrepareCloseViewportAndStoryBoard(brush, false, ref newViewport3D, ref storyboard);

      newViewport3D.Width = this.Width;
      newViewport3D.Height = this.Height;
      myMainCanvas.Children.Clear();
      myMainCanvas.Children.Add(newViewport3D);

      storyboard.Completed += StoryBoardCancel_Completed;
      storyboard.Begin(this);
    }

    private void StoryBoardCancel_Completed(Object sender_in, EventArgs e_in)
    {
      SimulatedDialogResult = false;
      this.Close();
    }

    /// <summary>
    /// Moves the sliding digits 4 pixels left on each tick until they reach myMovingX, then clears
    /// them, puts them back at x 85 and refreshes the readout. Example: with a target of 38, the
    /// text goes 81, 77 and so on down to 37 after 12 ticks, and the timer stops there.
    /// </summary>
    private void OnAnimationTimer(Object sender_in, EventArgs e_in)
    {
      Double dLeft = Canvas.GetLeft(myOneDigitMovingText);
      Canvas.SetLeft(myOneDigitMovingText, dLeft - 4);
      Canvas.SetTop(myOneDigitMovingText, 147);

      if (myMovingX >= dLeft - 4)
      {
        myAnimationTimer.Stop();
        myOneDigitMovingText.Text = "";
        Canvas.SetLeft(myOneDigitMovingText, 85);
        Canvas.SetTop(myOneDigitMovingText, 147);
        UpdateDigitalText();
      }
    }

    #endregion Event Handling

    #region Cleanup

    /// <summary>
    /// Stops the timer and detaches every handler attached in the constructor, including the
    /// timer's Tick, and closes both button handlers once the window is closed.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);

      if (myAnimationTimer.IsEnabled)
      {
        myAnimationTimer.Stop();
      }

      myFacePath.MouseMove -= myFacePath_MouseMove;
      myFacePath.MouseLeave -= myFacePath_MouseLeave;
      myFacePath.MouseLeftButtonDown -= myFacePath_MouseLeftButtonDown;

      if (myAcceptHandler != null)
      {
        myAcceptHandler.Clicked -= OnAcceptClicked;
        myAcceptHandler.Close();
      }

      if (myCancelHandler != null)
      {
        myCancelHandler.Clicked -= OnCancelClicked;
        myCancelHandler.Close();
      }

      myAnimationTimer.Tick -= OnAnimationTimer;
    }

    #endregion Cleanup

    #region Data Members

    private ImageSource myHourHandImageSource;
    private ImageSource myMinuteHandImageSource;
    private ImageSource mySecondsHandImageSource;
    private ImageSource myLargeHighlightImageSource;
    private ImageSource mySmallHighlightImageSource;
    /// <summary>
    /// Shared between the click handler, which starts it, and OnAnimationTimer, which stops it when
    /// the slide ends.
    /// </summary>
    private DispatcherTimer myAnimationTimer = new DispatcherTimer();
    /// <summary>
    /// The three values are -1 while unset and are filled in order: hour, then minute, then second.
    /// </summary>
    private int myHour = -1;
    private int myMinute = -1;
    private int mySecond = -1;
    private ISelnodexButtonHandler myAcceptHandler;
    private ISelnodexButtonHandler myCancelHandler;

    private TextBlock myDigitalText = new TextBlock();
    private TextBlock myOneDigitText = new TextBlock();
    private TextBlock myOneDigitMovingText = new TextBlock();
    /// <summary>
    /// The left position at which the current slide ends. It is set before each timer start: 15 or
    /// 23 for an hour, 38 for a minute, 60 for a second.
    /// </summary>
    private Double myMovingX = -1;

    private Image myClockHighlightImage = new Image();
    private Image myClockHourHandImage = new Image();
    private Image myClockMinuteHandImage = new Image();
    private Image myClockSecondsHandImage = new Image();

    private Path myFacePath = new Path();

    #endregion Data Members
  }
}
