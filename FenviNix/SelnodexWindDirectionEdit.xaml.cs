/*
 * Lets the user pick one of nine wind direction choices by pointing on a round picture: eight
 * sectors around the centre plus a centre spot. The constructor loads the background into the
 * inherited image and nine overlays into a list, then places one overlay Image on the inherited
 * canvas. Each mouse move works out the pointer's sector, shows the matching overlay and records
 * the choice. A left click ends the dialog only once a choice has been recorded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace FenviNix
{
	public sealed class SelnodexWindDirectionEdit : SelnodexBaseWindowEdit
	{
		#region Member Variables

		private Image myWindDirectionImage;
		private List<ImageSource> myWindDirectionImageSources = new List<ImageSource>();

		/// <summary>
		/// Holds -1 until the first mouse move, then 1 to 9 (list index plus one). No code in this
		/// class sets it back to -1.
		/// </summary>
		private int mySelectedWindDirection = -1;
		
		#endregion

		#region Constructors and Destructors

		public SelnodexWindDirectionEdit()
		{
			this.Width = 80;
			this.Height = 80;

			ImageSource source1 = null;
			ImageSource source2 = null;
			ImageSource source3 = null;
			ImageSource source4 = null;
			ImageSource source5 = null;
			ImageSource source6 = null;
			ImageSource source7 = null;
			ImageSource source8 = null;
			ImageSource source9 = null;
			ImageSource source10 = null;

			Uri adress1 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirectionBackground.png");
			PngBitmapDecoder myDecoder1 = new PngBitmapDecoder(adress1, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source1 = myDecoder1.Frames[0];

			// myBackgroundImage and myMainCanvas are inherited from SelnodexBaseWindowEdit.
			myBackgroundImage.Width = this.Width;
			myBackgroundImage.Height = this.Height;
			myBackgroundImage.Source = source1;


			Uri adress2 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection1.png");
			PngBitmapDecoder myDecoder2 = new PngBitmapDecoder(adress2, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source2 = myDecoder2.Frames[0];

			Uri adress3 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection2.png");
			PngBitmapDecoder myDecoder3 = new PngBitmapDecoder(adress3, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source3 = myDecoder3.Frames[0];

			Uri adress4 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection3.png");
			PngBitmapDecoder myDecoder4 = new PngBitmapDecoder(adress4, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source4 = myDecoder4.Frames[0];

			Uri adress5 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection4.png");
			PngBitmapDecoder myDecoder5 = new PngBitmapDecoder(adress5, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source5 = myDecoder5.Frames[0];

			Uri adress6 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection5.png");
			PngBitmapDecoder myDecoder6 = new PngBitmapDecoder(adress6, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source6 = myDecoder6.Frames[0];

			Uri adress7 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection6.png");
			PngBitmapDecoder myDecoder7 = new PngBitmapDecoder(adress7, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source7 = myDecoder7.Frames[0];

			Uri adress8 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection7.png");
			PngBitmapDecoder myDecoder8 = new PngBitmapDecoder(adress8, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source8 = myDecoder8.Frames[0];

			Uri adress9 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection8.png");
			PngBitmapDecoder myDecoder9 = new PngBitmapDecoder(adress9, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source9 = myDecoder9.Frames[0];

			Uri address10 = new Uri("pack://application:,,,/eFenviNix;Component/SelnodexWindDirectionResources/SelnodexWindDirection9.png");
			PngBitmapDecoder myDecoder10 = new PngBitmapDecoder(address10, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
			source10 = myDecoder10.Frames[0];

			// Order matters: index i holds SelnodexWindDirection(i + 1).png. OnMouseMove uses
			// indices 0 to 7 for the ring and index 8 for the centre.
			myWindDirectionImageSources.Add(source2);
			myWindDirectionImageSources.Add(source3);
			myWindDirectionImageSources.Add(source4);
			myWindDirectionImageSources.Add(source5);
			myWindDirectionImageSources.Add(source6);
			myWindDirectionImageSources.Add(source7);
			myWindDirectionImageSources.Add(source8);
			myWindDirectionImageSources.Add(source9);
			myWindDirectionImageSources.Add(source10);

			myWindDirectionImage = new Image();
			// A 52-unit square at offset 14 centres the overlay on the 80 by 80 control, since 14
			// + 52 + 14 = 80.
			myWindDirectionImage.Width = 52;
			myWindDirectionImage.Height = 52;
			Canvas.SetTop(myWindDirectionImage, 14);
			Canvas.SetLeft(myWindDirectionImage, 14);
			myMainCanvas.Children.Add(myWindDirectionImage);
		}

		#endregion

		#region Overridden Methods

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point point = e.GetPosition(myBackgroundImage);
			// The centre (40, 40) is half of the 80 by 80 size set in the constructor, so changing
			// Width or Height means changing these constants too.
			double distance = (point.X - 40) * (point.X - 40) + (point.Y - 40) * (point.Y - 40);
			distance = Math.Sqrt(distance);

			// A disc of radius 13 around the centre picks the ninth overlay. Every other point,
			// including the corners outside the round picture, falls into one of the eight
			// sectors.
			if (distance < 13)
			{
				myWindDirectionImage.Source = myWindDirectionImageSources[8];
				mySelectedWindDirection = 9;
				return;
			}

			// Screen y grows downward, so 40 - Y flips it. Atan2 then gives the usual
			// counter-clockwise angle from the positive x axis, from -180 to 180 degrees once
			// converted.
			double angleInRadians = Math.Atan2(40 - point.Y, point.X - 40);
			double angle = angleInRadians * (180.0 / Math.PI);

			if (angle < 0)
			{
				angle = angle + 360;
			}

			// Turns the counter-clockwise angle into a clockwise bearing from straight up. Up is
			// 90, giving 270 + 90 = 360, which wraps to 0; right is 0, giving 360 + 90 = 450,
			// which wraps to 90.
			angle = 360 - angle;
			angle = angle + 90;

			if (angle >= 360)
			{
				angle = angle - 360;
			}

			// Adding 22.5 before dividing by 45 makes each sector span 22.5 either side of a
			// multiple of 45. A bearing of 350 gives 372.5 / 45 = 8.28, cut to 8, which the next
			// check wraps to 0 so that it joins the up sector.
			int result = (int)((angle + 22.5)/45.0);

			if (result >= 8)
			{
				result = 0;
			}

			// Shifts by four sectors, half a turn, so each index names the sector opposite the
			// pointer. Up (0) gives 4, which shows SelnodexWindDirection5.png and selects 5; right
			// (2) gives 6 and selects 7.
			if (result >= 4)
			{
				result = result - 4;
			}
			else
			{
				result = result + 4;
			}

			myWindDirectionImage.Source = myWindDirectionImageSources[result];
			mySelectedWindDirection = result + 1;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Clicks before any mouse move are ignored. Otherwise the result is set to true and
			// Close is called, and the choice stays readable through SelectedWindDirection.
			if (mySelectedWindDirection != -1)
			{
				this.SimulatedDialogResult = true;
				this.Close();
			}
		}
		

		#endregion

		#region Public Properties

		public int SelectedWindDirection
		{
			get { return mySelectedWindDirection; }
		}

		#endregion
	}
}
