using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace FenviNix
{
	/// <summary>
	/// 40 x 100 picker of five 20-unit bands, strength 5 at the top and 1 at the bottom. Hovering
	/// selects a band, and a left click confirms the choice and closes the picker.
	/// </summary>
	public sealed class SpordiaWindStrengthEdit : SelnodexBaseWindowEdit
	{
		#region Member Variables

		private Image myWindStrengthImage;
		private List<ImageSource> myWindStrengthImageSources = new List<ImageSource>();

		/// <summary>
		/// -1 means nothing has been hovered yet, and clicks are ignored while it stays -1. After a
		/// hover it holds 1 to 5.
		/// </summary>
		private int mySelectedWindStrength = -1;

		#endregion

		#region Constructors and Destructors

		public SpordiaWindStrengthEdit()
		{
			this.Width = 40;
			this.Height = 100;

			Uri adress1 = new Uri("pack://application:,,,/eFenviNix;Component/SpordiaWindStrengthResources/SpordiaWindStrengthBackground.png");
			PngBitmapDecoder myDecoder1 = new PngBitmapDecoder(adress1, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

			// myBackgroundImage and myMainCanvas are inherited from SelnodexBaseWindowEdit.
			myBackgroundImage.Width = this.Width;
			myBackgroundImage.Height = this.Height;
			myBackgroundImage.Source = myDecoder1.Frames[0];

			// Index i holds SpordiaWindStrength(i + 1).png.
			for (int i = 1; i <= 5; i++)
			{
				Uri adress = new Uri("pack://application:,,,/eFenviNix;Component/SpordiaWindStrengthResources/SpordiaWindStrength" + i + ".png");
				PngBitmapDecoder myDecoder = new PngBitmapDecoder(adress, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
				myWindStrengthImageSources.Add(myDecoder.Frames[0]);
			}

			myWindStrengthImage = new Image();
			myWindStrengthImage.Width = this.Width;
			myWindStrengthImage.Height = this.Height;
			Canvas.SetTop(myWindStrengthImage, 0);
			Canvas.SetLeft(myWindStrengthImage, 0);
			myMainCanvas.Children.Add(myWindStrengthImage);
		}

		#endregion

		#region Overridden Methods

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point point = e.GetPosition(myBackgroundImage);

			// Band 0 is the top one, so the strength counts down from 5.
			int band = (int)(point.Y / 20.0);

			if (band < 0)
			{
				band = 0;
			}
			if (band > 4)
			{
				band = 4;
			}

			mySelectedWindStrength = 5 - band;
			myWindStrengthImage.Source = myWindStrengthImageSources[mySelectedWindStrength - 1];
		}

		/// <summary>
		/// Confirms only after some hover has set a strength, so an early click does nothing.
		/// </summary>
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			if (mySelectedWindStrength != -1)
			{
				this.SimulatedDialogResult = true;
				this.Close();
			}
		}

		#endregion

		#region Public Properties

		public int SelectedWindStrength
		{
			get { return mySelectedWindStrength; }
		}

		#endregion
	}
}
