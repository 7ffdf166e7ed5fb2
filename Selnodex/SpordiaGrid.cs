/*
 * Arranges modules as a binary tree of grids. A grid either fills one cell with a single module,
 * or splits its area into two children (modules or further grids) around a 6-pixel GridSplitter
 * track. Each child records its side in Position and its enclosing grid in ParentGrid, and the
 * query and search methods read that state together with the row and column definitions.
 * InsertSpordiaModul and RemoveSpordiaModul rewrite the tree in place: they grow or collapse the
 * top grid, wrap a grid in a new split, or let a removed module's partner take over its grid's
 * cell. Whenever a different grid becomes the top, the main window's TopSelnodexGrid is pointed at
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Selnodex;
using System.Windows.Media.Imaging;

namespace Selnodex
{
	/// <summary>
	/// Ein SpordiaGrid ist ein Grid, welches vor allem für die Darstellung im Spordia benötigt wird. Hier werden die
	/// verschiedenen SpordiaModuls dargestellt. SpordiaGrids enthalten entweder eine Orientierung (Horizontal oder Vertical)
	/// oder sind einfach nur ein SpordiaModule, welches sich über die gesamte Fläche streckt.
	/// </summary>
	public sealed class SpordiaGrid: Grid, ISpordiaContentElement
	{
		/// <summary>
		/// The grid one level up in the tree. Null marks this grid as the top, which
		/// IsTopWithOneModul, RemoveSpordiaModul and InsertSpordiaModul use to choose between
		/// restructuring in place and updating the main window.
		/// </summary>
		private SpordiaGrid myParentGrid = null;
		/// <summary>
		/// Which side of the enclosing split this grid occupies, or Unknown when it is in no split.
		/// It is set by the enclosing grid's constructor, InsertSpordiaModul or RemoveSpordiaModul.
		/// </summary>
		private SpordiaPosition myPosition = SpordiaPosition.Unknown;
        /// <summary>
        /// Per-instance splitter templates. They have no visual tree until
        /// InitGridSplitterTemplates fills them.
        /// </summary>
        private ControlTemplate myHorizontalSplitterTemplate = new ControlTemplate(typeof(GridSplitter));
        private ControlTemplate myVerticalSplitterTemplate = new ControlTemplate(typeof(GridSplitter));

		/// <summary>
		/// Builds the single-cell form: one 1* row and one 1* column holding the module, so the
		/// module fills the whole area.
		/// </summary>
		public SpordiaGrid(SpordiaModul spordiaModul_in)
		{
			// With a null module the constructor returns before any row, column, child or splitter
			// template is set up, leaving an empty grid.
			if (spordiaModul_in == null)
			{
				return;
			}
			
			// NaN clears any explicit size, so the grid takes its size from its container.
			Width = Double.NaN;
			Height = Double.NaN;
			ShowGridLines = false;
            myPosition = SpordiaPosition.Unknown;
			    
			RowDefinition definition = new RowDefinition();
			definition.Height = new GridLength(1, GridUnitType.Star);
			RowDefinitions.Add(definition);
				
			ColumnDefinition differentDefinition = new ColumnDefinition();
			differentDefinition.Width = new GridLength(1, GridUnitType.Star);
			ColumnDefinitions.Add(differentDefinition);
				
			SetRow(spordiaModul_in, 0);
			SetColumn(spordiaModul_in, 0);
            
			InternalChildren.Add(spordiaModul_in);
			// As the only module it is on no side of a split, and close and maximize are switched
			// off; InsertSpordiaModul switches them back on once a second module arrives.
			spordiaModul_in.Position = SpordiaPosition.Unknown;
			spordiaModul_in.ParentGrid = this;
			spordiaModul_in.DisableCloseAndMaximize();

		    InitGridSplitterTemplates();
		}

		/// <summary>
		/// Builds the split form: three tracks along the orientation (element1, a 6-pixel splitter
		/// track, element2) and one 1* track across. division_in is the star ratio of element1 to
		/// element2; for example 2 gives 2*:6px:1*, so element1 receives two thirds of the space
		/// left after the splitter. The Position and ParentGrid of both elements are overwritten
		/// here. Any orientation other than Horizontal or Vertical leaves the grid without tracks
		/// or children.
		/// </summary>
		public SpordiaGrid(SpordiaGrid parent_in, UIElement element1_in, UIElement element2_in,
			SpordiaOrientation orientation_in, double division_in)
		{
			// parent_in is only stored; adding this grid to that parent's children is left to the
			// caller, as InsertSpordiaModul does.
			myParentGrid = parent_in;
			
			Width = Double.NaN;
			Height = Double.NaN;
			ShowGridLines = false;
		    // This runs before the splitter below takes one of the templates, so the template
		    // already has its visual tree when assigned.
		    InitGridSplitterTemplates();

			// Both casts are dereferenced below when Position and ParentGrid are set, so both
			// elements have to implement ISpordiaContentElement.
			ISpordiaContentElement element1 = element1_in as ISpordiaContentElement;
			ISpordiaContentElement element2 = element2_in as ISpordiaContentElement;
			if (orientation_in == SpordiaOrientation.Horizontal)
			{
				RowDefinition firstDefinition = new RowDefinition();
				RowDefinition secondDefinition = new RowDefinition();
				RowDefinition thirdDefinition = new RowDefinition();
				
				// GridLength rejects an infinite value, so an infinite ratio is mapped to 1* and
				// 0*: element1 takes all the space, element2 collapses to zero and the splitter
				// track stays.
				if (Double.IsInfinity(division_in))
				{
					firstDefinition.Height = new GridLength(1, GridUnitType.Star);
					secondDefinition.Height = new GridLength(6, GridUnitType.Pixel);
					thirdDefinition.Height = new GridLength(0, GridUnitType.Star);
				}
				else
				{
					firstDefinition.Height = new GridLength(division_in, GridUnitType.Star);
			    	secondDefinition.Height = new GridLength(6, GridUnitType.Pixel);
			    	thirdDefinition.Height = new GridLength(1, GridUnitType.Star);
				}


			    RowDefinitions.Add(firstDefinition);
			    RowDefinitions.Add(secondDefinition);
			    RowDefinitions.Add(thirdDefinition);
				
				ColumnDefinition differentDefinition = new ColumnDefinition();
				differentDefinition.Width = new GridLength(1, GridUnitType.Star);
				ColumnDefinitions.Add(differentDefinition);

				// Horizontal means the elements are stacked: element1 in row 0 becomes Top,
				// element2 in row 2 becomes Bottom, and the splitter sits in row 1 between them.
				SetRow(element1_in, 0);
				SetColumn(element1_in, 0);
				// A panel refuses a child that still belongs to another parent, which is why
				// callers detach the elements from their previous grid before calling this
				// constructor.
				InternalChildren.Add(element1_in);
				element1.Position = SpordiaPosition.Top;
				element1.ParentGrid = this;

				SetRow(element2_in, 2);
				SetColumn(element2_in, 0);
				InternalChildren.Add(element2_in);
				element2.Position = SpordiaPosition.Bottom;
				element2.ParentGrid = this;

				// Stretching both ways makes the splitter fill its whole 6-pixel row, so dragging
				// it resizes the rows above and below.
				GridSplitter splitter = new GridSplitter();
				SetColumn(splitter, 0);
				SetRow(splitter, 1);
				splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
				splitter.VerticalAlignment = VerticalAlignment.Stretch;
				// With ShowsPreview the tracks are resized only when the drag ends, and Focusable
				// false keeps the splitter out of keyboard focus.
				splitter.ShowsPreview = true;
				splitter.Focusable = false;
                splitter.Template = myHorizontalSplitterTemplate;
				InternalChildren.Add(splitter);
			}
			else if (orientation_in == SpordiaOrientation.Vertical)
			{
				// Vertical places the elements side by side: element1 in column 0 becomes Left,
				// element2 in column 2 becomes Right, and the splitter sits in column 1.
				ColumnDefinition firstDefinition = new ColumnDefinition();
				ColumnDefinition secondDefinition = new ColumnDefinition();
				ColumnDefinition thirdDefinition = new ColumnDefinition();
				
				// Same infinity mapping as the horizontal case, applied to column widths.
				if (Double.IsInfinity(division_in))
				{
					firstDefinition.Width = new GridLength(1, GridUnitType.Star);
					secondDefinition.Width = new GridLength(6, GridUnitType.Pixel);
					thirdDefinition.Width = new GridLength(0, GridUnitType.Star);
				}
				else
				{
					firstDefinition.Width = new GridLength(division_in, GridUnitType.Star);
					secondDefinition.Width = new GridLength(6, GridUnitType.Pixel);
					thirdDefinition.Width = new GridLength(1, GridUnitType.Star);
				}
				
			    ColumnDefinitions.Add(firstDefinition);
			    ColumnDefinitions.Add(secondDefinition);
			    ColumnDefinitions.Add(thirdDefinition);

				RowDefinition differentDefinition = new RowDefinition();
				differentDefinition.Height = new GridLength(1, GridUnitType.Star);
				RowDefinitions.Add(differentDefinition);
				
				SetColumn(element1_in, 0);
				SetRow(element1_in, 0);
				InternalChildren.Add(element1_in);
				element1.Position = SpordiaPosition.Left;
				element1.ParentGrid = this;

				SetColumn(element2_in, 2);
				SetRow(element2_in, 0);
				InternalChildren.Add(element2_in);
				element2.Position = SpordiaPosition.Right;
				element2.ParentGrid = this;

				GridSplitter splitter = new GridSplitter();
				SetColumn(splitter, 1);
				SetRow(splitter, 0);
				splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
				splitter.VerticalAlignment = VerticalAlignment.Stretch;
				splitter.ShowsPreview = true;
				splitter.Focusable = false;
                splitter.Template = myVerticalSplitterTemplate;
				InternalChildren.Add(splitter);
			}
		}

	    /// <summary>
	    /// Builds the visual tree of both splitter templates: a Border with an image brush
	    /// stretched over the whole splitter, holding a small grip image. The grip is 12 by 2 for a
	    /// splitter between rows and 2 by 12 for one between columns. Because the grip has an
	    /// explicit size inside a stretching Border, it is centred on the splitter. Every grid
	    /// decodes the four images again when it is constructed.
	    /// </summary>
	    private void InitGridSplitterTemplates()
	    {
            ImageBrush sizingGridsBackgroundBrush = new ImageBrush();
            // Frames[0] is the first frame of the decoded PNG and serves as the brush image.
            sizingGridsBackgroundBrush.ImageSource = new PngBitmapDecoder(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaSplitterHorizontal.png"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
            ImageSource sizingWidgetImageSource = null;
            sizingWidgetImageSource = new PngBitmapDecoder(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaSplitterHorizontalGrip.png"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
            FrameworkElementFactory sizingWidget = new FrameworkElementFactory(typeof(Image));
            sizingWidget.SetValue(Image.SnapsToDevicePixelsProperty, true);
            sizingWidget.SetValue(Image.SourceProperty, sizingWidgetImageSource);
            sizingWidget.SetValue(Image.WidthProperty, Convert.ToDouble(12));
            sizingWidget.SetValue(Image.HeightProperty, Convert.ToDouble(2));
            FrameworkElementFactory sizingBackground = new FrameworkElementFactory(typeof(Border));
            sizingBackground.SetValue(Border.BackgroundProperty, sizingGridsBackgroundBrush);
            sizingBackground.AppendChild(sizingWidget);
            myHorizontalSplitterTemplate.VisualTree = sizingBackground;


            // The second template repeats the structure with the vertical images, swapping the
            // grip's width and height.
            ImageBrush sizingGridsBackgroundBrush2 = new ImageBrush();
            sizingGridsBackgroundBrush2.ImageSource = new PngBitmapDecoder(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaSplitterVertical.png"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
            ImageSource sizingWidgetImageSource2 = null;
            sizingWidgetImageSource2 = new PngBitmapDecoder(new Uri("pack://application:,,,/eSporDia;Component/Resources/SpordiaSplitterVerticalGrip.png"), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default).Frames[0];
            FrameworkElementFactory sizingWidget2 = new FrameworkElementFactory(typeof(Image));
            sizingWidget2.SetValue(Image.SnapsToDevicePixelsProperty, true);
            sizingWidget2.SetValue(Image.SourceProperty, sizingWidgetImageSource2);
            sizingWidget2.SetValue(Image.WidthProperty, Convert.ToDouble(2));
            sizingWidget2.SetValue(Image.HeightProperty, Convert.ToDouble(12));
            FrameworkElementFactory sizingBackground2 = new FrameworkElementFactory(typeof(Border));
            sizingBackground2.SetValue(Border.BackgroundProperty, sizingGridsBackgroundBrush2);
            sizingBackground2.AppendChild(sizingWidget2);
            myVerticalSplitterTemplate.VisualTree = sizingBackground2;
	    }

		/// <summary>
		/// Liefert die Orientierung dieses Grids.
		/// </summary>
		/// <returns>die aktuelle Orientierung.</returns>
		public SpordiaOrientation GetOrientation()
		{
			// The orientation comes only from track counts as left by the constructors or
			// InsertSpordiaModul: 3 rows by 1 column is Horizontal, 1 row by 3 columns is
			// Vertical, and the 1 by 1 single-cell form is Unknown.
			if (RowDefinitions.Count == 3 && ColumnDefinitions.Count == 1)
			{
				return SpordiaOrientation.Horizontal;
			}
			else if (RowDefinitions.Count == 1 && ColumnDefinitions.Count == 3)
			{
				return SpordiaOrientation.Vertical;
			}
			else
			{
				return SpordiaOrientation.Unknown;
			}
		}
		
		/// <summary>
		/// Liefert das Teilungsverhältnis der SpordiaGrids in diesem Grid, bestehend aus der ersten Zeile (Height)
		/// oder der ersten Spalte (Width).
		/// </summary>
		/// <returns>das Verhältnis.</returns>
		public double GetDivision()
		{
			// A grid that is not split reports 1.
			double division = 1;
			SpordiaOrientation orientation = GetOrientation();
			if (orientation == SpordiaOrientation.Horizontal)
			{
                // The result is the first track's Value over the third's, whatever the unit, so it
                // can be passed back to the split constructor to rebuild the same layout; for
                // example 2* over 1* gives 2. A zero third track gives positive infinity, which
                // the constructor turns back into 1* and 0*.
                if (RowDefinitions[2].Height.Value != 0)
                {
                    division = RowDefinitions[0].Height.Value / RowDefinitions[2].Height.Value;
                }
                else
                {
                    division = Double.PositiveInfinity;
                }
			}
			else if (orientation == SpordiaOrientation.Vertical)
			{
                // Same ratio for columns: left over right, infinite when the right column is zero.
                if (ColumnDefinitions[2].Width.Value != 0)
                {
                    division = ColumnDefinitions[0].Width.Value / ColumnDefinitions[2].Width.Value;
                }
                else
                {
                    division = Double.PositiveInfinity;
                }
			}
			
			return division;
		}
		

		
		/// <summary>
		/// Liefert das Teilungsverhältnis der SpordiaGrids in diesem Grid in Bezug auf eine gewünschte Position, bei der
		/// Orientierung Vertical wird die Breiteverteilung zurückgegeben, bei Horizontal dementsprechend die Höhe.
		/// </summary>
		/// <param name="position_in">die Position, für welche das Verhältnis ermittelt werden soll.</param>
		/// <returns>das Verhältnis.</returns>
		public double GetDivision(SpordiaPosition position_in)
		{
			// Positions other than the four sides, and grids without three tracks in the needed
			// direction, return 1.0.
			double division = 1.0;			
			switch (position_in)
			{
				// Top and Left return the first track over the third, and Bottom and Right the
				// third over the first. The result is therefore the named side's size relative to
				// its opposite; for example rows of 1* and 3* give 1/3 for Top and 3 for Bottom. A
				// zero denominator yields infinity, or NaN when both tracks are zero.
				case SpordiaPosition.Top:
					if (RowDefinitions.Count == 3)
					{
						division = RowDefinitions[0].Height.Value / RowDefinitions[2].Height.Value;
					}
					break;
				case SpordiaPosition.Right:
					if (ColumnDefinitions.Count == 3)
					{
						division = ColumnDefinitions[2].Width.Value / ColumnDefinitions[0].Width.Value;
					}
					break;
				case SpordiaPosition.Bottom:
					if (RowDefinitions.Count == 3)
					{
						division = RowDefinitions[2].Height.Value / RowDefinitions[0].Height.Value;
					}
					break;
				case SpordiaPosition.Left:
					if (ColumnDefinitions.Count == 3)
					{
						division = ColumnDefinitions[0].Width.Value / ColumnDefinitions[2].Width.Value;
					}
					break;
			}
			
			return division;
		}
		
		/// <summary>
		/// Ermittelt das SpordiaModul in diesem SpordiaGrid mit der gewünschten Position.
		/// Hierfür wird nur die erste Ebene abgefragt.
		/// </summary>
		/// <param name="elementPosition_in">die Position des gewünschten Moduls.</param>
		/// <returns>das gesuchte UIElement, wenn nicht vorhanden, dann null.</returns>
		public UIElement GetElement(SpordiaPosition elementPosition_in)
		{
			// Only direct children are checked. Splitters are skipped because they do not
			// implement ISpordiaContentElement, and the first child with a matching Position wins.
			// A single-cell grid's module has Position Unknown, so it is found with Unknown.
			foreach (UIElement element in InternalChildren)
			{
				ISpordiaContentElement contentElement = element as ISpordiaContentElement;
				if (contentElement != null)
				{
					if (contentElement.Position == elementPosition_in)
					{
						return element;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Ermittelt den Partner des übergebenen Partners. Dies ist entweder das SpordiaModul oder das
		/// SpordiaGrid im zweiten UIElement, welches vom GridSplitter abgetrennt wird.
		/// </summary>
		/// <param name="partner_in">der Partner, dessen Gegenüber gesucht wird.</param>
		/// <returns>das gefundene Gegenüber (null, wenn nicht vorhanden).</returns>
		public UIElement GetPartner(UIElement partner_in)
		{
			// Returns the first module or grid child other than partner_in, which in a split grid
			// is the element on the other side of the splitter. If partner_in is not a child, the
			// first content child is returned; a single-cell grid asked about its own module
			// returns null.
			foreach (UIElement child in InternalChildren)
			{
				if (child is SpordiaModul || child is SpordiaGrid)
				{
					if (child != partner_in)
					{
						return child;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Sucht nach dem SpordiaModul in diesem SpordiaGrid, welches den übergebenen Bildschirmpunkt enthält.
		/// Die Suche ist rekursiv.
		/// </summary>
		/// <param name="point_in">der gesuchte Punkt.</param>
		/// <returns>das gefundene SpordiaModul bzw. null.</returns>
		public SpordiaModul FindSpordiaModulWithPoint(Point point_in)
		{
			// Direct modules are tested first, then child grids are searched recursively in child
			// order, so a module in this grid beats nested ones. The screen point is converted
			// into each module's local space, which needs the module to be connected to a
			// presentation source. The bounds test is strict, so a point exactly on a module's
			// edge does not match.
			foreach (UIElement child in InternalChildren)
			{
				SpordiaModul spordiaModul = child as SpordiaModul;
				if (spordiaModul != null)
				{
					Point localPoint = spordiaModul.PointFromScreen(point_in);
					if (localPoint.X > 0 && localPoint.X < spordiaModul.ActualWidth && localPoint.Y > 0 && localPoint.Y < spordiaModul.ActualHeight)
					{
						return spordiaModul;
					}
				}
			}
			
			SpordiaModul internalModul = null;
			foreach (UIElement child in InternalChildren)
			{
				SpordiaGrid spordiaGrid = child as SpordiaGrid;
				// The internalModul == null test stops descending once a nested grid has returned
				// a match, so the first match in child order is kept.
				if (spordiaGrid != null && internalModul == null)
				{
					internalModul = spordiaGrid.FindSpordiaModulWithPoint(point_in);	
				}
			}
			
			return internalModul;
		}

		/// <summary>
		/// Sucht nach dem SpordiaModul in diesem SpordiaGrid, welches den übergebenen Identifier besitzt.
		/// Die Suche ist rekursiv.
		/// </summary>
		/// <param name="identifier_in">der gesuchte Identifier.</param>
		/// <returns>das gefundene SpordiaModul bzw. null.</returns>
		public SpordiaModul FindSpordiaModulWithIdentifier(string identifier_in)
		{
			// Same search order as FindSpordiaModulWithPoint: direct modules first, then child
			// grids recursively, keeping the first match. Identifiers are compared with string
			// equality, which is ordinal and case-sensitive.
			foreach (UIElement child in InternalChildren)
			{
				SpordiaModul spordiaModul = child as SpordiaModul;
				if (spordiaModul != null)
				{
					if (spordiaModul.Identifier == identifier_in)
					{
						return spordiaModul;
					}
				}
			}
			
			SpordiaModul internalModul = null;
			foreach (UIElement child in InternalChildren)
			{
				SpordiaGrid spordiaGrid = child as SpordiaGrid;
				if (spordiaGrid != null && internalModul == null)
				{
					internalModul = spordiaGrid.FindSpordiaModulWithIdentifier(identifier_in);
				}
			}
			
			return internalModul;
		}
		
		/// <summary>
		/// Bestimmt das größte Modul und gibt es zurück. Es wird die Fläche verglichen.
		/// </summary>
		/// <returns>das gefundene SpordiaModul oder null.</returns>
		public SpordiaModul FindLargestSpordiaModul()
		{
			// Area is ActualWidth times ActualHeight, so the result reflects the last layout pass.
			// max starts at 0 and the comparisons are strict, so a module with zero area, such as
			// one in a 0* track, is never chosen, and null comes back if all areas are zero. On a
			// tie the earlier module wins, and a direct module beats an equally large nested one;
			// a direct 400x300 module (120000) loses to a nested 500x300 one (150000).
			SpordiaModul result = null;
			double max = 0;
			foreach (UIElement child in InternalChildren)
			{
				SpordiaModul spordiaModul = child as SpordiaModul;
				if (spordiaModul != null)
				{
					if (spordiaModul.ActualWidth * spordiaModul.ActualHeight > max)
					{
						max = spordiaModul.ActualWidth * spordiaModul.ActualHeight;
						result = spordiaModul;
					}
				}
			}
			
			foreach (UIElement child in InternalChildren)
			{
				SpordiaGrid spordiaGrid = child as SpordiaGrid;
				if (spordiaGrid != null)
				{
					SpordiaModul lresult = spordiaGrid.FindLargestSpordiaModul();
					if (lresult != null && lresult.ActualWidth * lresult.ActualHeight > max)
					{
						max = lresult.ActualWidth * lresult.ActualHeight;
						result = lresult;
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Entfernt das SpordiaModul, welches dem Parameter entspricht.
		/// </summary>
		/// <param name="modul_in">das zu entfernende SpordiaModul.</param>
		/// <param name="temporary_in">wenn true, dann soll das SpordiaModul mitsamt des Grids nicht entfernt
		/// werden. Grund hierfür ist, dass z.B. die Koordinaten erst vorhanden sein müssen. Wenn false, dann wird
		/// das SpordiaModul aufgeräumt.</param>
		public void RemoveSpordiaModul(SpordiaModul modul_in, bool temporary_in)
		{
			// Classifies the direct children. The module equal to modul_in is the one to remove,
			// and any other module or grid is recorded as the partner (the last one found, which
			// in a split grid is the only other content child). Nothing happens unless both are
			// found, so a single-cell grid, or a module held by another grid, is left unchanged.
			UIElement spordiaModul = null;
			UIElement partner = null;
			
			foreach (UIElement child in InternalChildren)
			{
				if (child is SpordiaModul)
				{
					if (child == modul_in)
					{
						spordiaModul = child;
					}
					else
					{
						partner = child;
					}
				}
				else if (child is SpordiaGrid)
				{
					partner = child;
				}
			}
			
			if (spordiaModul != null && partner != null)
			{
				// Both are detached first, because each can only be placed into another panel
				// after leaving this one.
				InternalChildren.Remove(spordiaModul);
				InternalChildren.Remove(partner);
				
				SpordiaModul partnerModul = partner as SpordiaModul;
				// At the top with a module partner, this grid is reused. It collapses back to the
				// single-cell form holding only the partner, and InternalChildren.Clear also drops
				// the splitter.
				if (ParentGrid == null && partnerModul != null)
				{
					RowDefinitions.Clear();
					RowDefinition rowDefinition = new RowDefinition();
					rowDefinition.Height = new GridLength(1, GridUnitType.Star);
					RowDefinitions.Add(rowDefinition);
					
					ColumnDefinitions.Clear();
					ColumnDefinition columnDefinition = new ColumnDefinition();
					columnDefinition.Width = new GridLength(1, GridUnitType.Star);
					ColumnDefinitions.Add(columnDefinition);
					
					SetColumn(partner, 0);
					SetRow(partner, 0);
					
					InternalChildren.Clear();
					InternalChildren.Add(partner);
					
					// temporary_in only decides whether close and maximize are switched off for
					// the now single module; with true they are left as they are.
					if (temporary_in == false)
					{
						partnerModul.DisableCloseAndMaximize();
					}
					partnerModul.Position = SpordiaPosition.Unknown;
					return;
				}
				
				// Otherwise the partner replaces this grid in its parent. It receives this grid's
				// row, column, ParentGrid and Position, so it occupies the same cell and side, and
				// this grid leaves the tree.
				int column = GetColumn(this);
				int row = GetRow(this);
				SpordiaPosition position = Position;
				
				// A nested grid's parent is its ParentGrid; for the top grid it is the WPF Parent,
				// which the cast requires to be a Grid.
				System.Windows.Controls.Grid parent = null;
				if (ParentGrid != null)
				{
					parent = ParentGrid;
				}
				else
				{
					parent = (System.Windows.Controls.Grid)Parent;
				}
				parent.Children.Remove(this);
				
				SetColumn(partner, column);
				SetRow(partner, row);
				parent.Children.Add(partner);
				
				ISpordiaContentElement element = partner as ISpordiaContentElement;
				element.ParentGrid = ParentGrid;
				element.Position = Position;

				// This branch is reached at the top only with a grid partner, because a module
				// partner at the top returned above. That grid becomes the new top, and the main
				// window is pointed at it.
				SpordiaGrid spordiaGridPartner = partner as SpordiaGrid;
				if (spordiaGridPartner != null && ParentGrid == null)
				{
					SpordiaApplication application = ((SpordiaApplication)Application.Current);
					SelnodexMainWindow window = application.SpordiaMainWindow;
					window.TopSelnodexGrid = spordiaGridPartner;
				}
			}
		}
		
		/// <summary>
		/// Ermittelt, ob sich in diesem Grid nur das Grid ganz oben befindet und dieses wiederum nur ein Modul
		/// enthält.
		/// </summary>
		/// <returns>true, wenn sich nur ein Modul befindet.</returns>
		public bool IsTopWithOneModul()
		{
			// True for the single-cell form at the top: no parent grid and exactly one child.
			// InsertSpordiaModul then casts that child to SpordiaModul.
			if (ParentGrid == null && InternalChildren.Count == 1)
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Fügt ein neues SpordiaModul in den Baum ein.
		/// </summary>
		/// <param name="modul_in">das SpordiaModul.</param>
		/// <param name="position_in">gewünschte Position.</param>
		/// <param name="division_in">das Teilungsverhältnis.</param>
		public void InsertSpordiaModul(SpordiaModul modul_in, SpordiaPosition position_in, double division_in)
		{
			// Uses two strategies. A top grid holding a single module is split in place into three
			// tracks; any other grid is wrapped in a new split grid that takes its place in the
			// parent. In both, division_in is the new module's size relative to the existing
			// content.
			if (IsTopWithOneModul())
			{
				// Resetting track 0 to 1* undoes any earlier size, so the appended track is sized
				// against a known 1*.
				SpordiaModul original = (SpordiaModul) InternalChildren[0];
					
				RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
				ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
			
				// For Top and Left the new module goes into track 0, which stays at 1*, and the
				// original moves to the appended track; inverting the ratio keeps division_in
				// meaning new-to-original. With division_in 2, Bottom gives the original 1* and
				// the new module 2*, and Top gives the new module 1* and the original 0.5*. Either
				// way the new module gets two thirds. On Top, division_in 0 inverts to infinity.
				double division = division_in;
				if (position_in == SpordiaPosition.Top || position_in == SpordiaPosition.Left)
				{
					division = 1/division_in;
				}
				// An infinite ratio gives the appended track all space and track 0 gets 0*.
				if (Double.IsInfinity(division))
				{
					if (position_in == SpordiaPosition.Top || position_in == SpordiaPosition.Bottom)
					{
						RowDefinitions[0].Height = new GridLength(0, GridUnitType.Star);
					}
					else
					{
						ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Star);
					}
					// With track 0 at 0* and the appended track at 1*, Top and Left hand all space
					// to the original module, and Bottom and Right hand it to the new one.
					division = 1;
				}
			
				// A single splitter is built for whichever side is chosen; only its track and
				// template differ between the row and column cases.
				GridSplitter splitter = new GridSplitter();
			
				switch (position_in)
				{
				case SpordiaPosition.Top:
					{
                        // Rows are always appended after row 0: row 1 is the 6-pixel splitter
                        // track and row 2 takes the computed ratio, whichever side the new module
                        // goes to.
                        RowDefinition sizingGridRowDefinition = new RowDefinition();
                        sizingGridRowDefinition.Height = new GridLength(6, GridUnitType.Pixel);
					    RowDefinition newModuleRowDefinition = new RowDefinition();
					    newModuleRowDefinition.Height = new GridLength(division, GridUnitType.Star);

	                    RowDefinitions.Add(sizingGridRowDefinition);
	                    RowDefinitions.Add(newModuleRowDefinition);
						
						SetColumn(splitter, 0);
						SetRow(splitter, 1);
					    splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
					    splitter.VerticalAlignment = VerticalAlignment.Stretch;
					    splitter.ShowsPreview = true;
						splitter.Focusable = false;
					    splitter.Template = myHorizontalSplitterTemplate;
					}
					break;
				case SpordiaPosition.Bottom:
					{
                        RowDefinition sizingGridRowDefinition = new RowDefinition();
                        sizingGridRowDefinition.Height = new GridLength(6, GridUnitType.Pixel);
					    RowDefinition newModuleRowDefinition = new RowDefinition();
					    newModuleRowDefinition.Height = new GridLength(division, GridUnitType.Star);

                        RowDefinitions.Add(sizingGridRowDefinition);
                        RowDefinitions.Add(newModuleRowDefinition);
					
						SetColumn(splitter, 0);
						SetRow(splitter, 1);
					    splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
					    splitter.VerticalAlignment = VerticalAlignment.Stretch;
					    splitter.ShowsPreview = true;
						splitter.Focusable = false;
                        splitter.Template = myHorizontalSplitterTemplate;
					}
					break;
				case SpordiaPosition.Right:
					{
                        ColumnDefinition newModuleColumnDefinition = new ColumnDefinition();
                        newModuleColumnDefinition.Width = new GridLength(division, GridUnitType.Star);
					    ColumnDefinition sizingGridColumnDefinition = new ColumnDefinition();
					    sizingGridColumnDefinition.Width = new GridLength(6, GridUnitType.Pixel);

					    // The order of the Add calls, not the order of creation, fixes the
					    // indices: the splitter column becomes column 1 and the star column column
					    // 2.
					    ColumnDefinitions.Add(sizingGridColumnDefinition);
					    ColumnDefinitions.Add(newModuleColumnDefinition);
					
						SetColumn(splitter, 1);
						SetRow(splitter, 0);
						splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
						splitter.VerticalAlignment = VerticalAlignment.Stretch;
						splitter.ShowsPreview = true;
						splitter.Focusable = false;
                        splitter.Template = myVerticalSplitterTemplate;
					}
					break;
				case SpordiaPosition.Left:
					{
                        ColumnDefinition newModuleColumnDefinition = new ColumnDefinition();
                        newModuleColumnDefinition.Width = new GridLength(division, GridUnitType.Star);
					    ColumnDefinition sizingGridColumnDefinition = new ColumnDefinition();
					    sizingGridColumnDefinition.Width = new GridLength(6, GridUnitType.Pixel);

					    ColumnDefinitions.Add(sizingGridColumnDefinition);
					    ColumnDefinitions.Add(newModuleColumnDefinition);
						
						SetColumn(splitter, 1);
						SetRow(splitter, 0);
                        splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                        splitter.VerticalAlignment = VerticalAlignment.Stretch;
                        splitter.ShowsPreview = true;
                        splitter.Focusable = false;
                        splitter.Template = myVerticalSplitterTemplate;
					}
					break;
				}
						
				// Places the two modules in tracks 0 and 2 by side and gives each the opposite
				// Position. The attached row or column can be set before the new module is added.
				switch (position_in)
				{
				case SpordiaPosition.Top:
					{
						SetRow(modul_in, 0);
						SetRow(original, 2);
						modul_in.Position = SpordiaPosition.Top;
						original.Position = SpordiaPosition.Bottom;
					}
					break;
				case SpordiaPosition.Bottom:
					{
						SetRow(original, 0);
						SetRow(modul_in, 2);
						modul_in.Position = SpordiaPosition.Bottom;
						original.Position = SpordiaPosition.Top;
					}
					break;
				case SpordiaPosition.Right:
					{
						SetColumn(original, 0);
						SetColumn(modul_in, 2);
						modul_in.Position = SpordiaPosition.Right;
						original.Position = SpordiaPosition.Left;
					}
					break;
				case SpordiaPosition.Left:
					{
						SetColumn(modul_in, 0);
						SetColumn(original, 2);
						modul_in.Position = SpordiaPosition.Left;
						original.Position = SpordiaPosition.Right;
					}
					break;
				}
						
				// Only the new module is added and given this grid as ParentGrid; the original is
				// already a child whose ParentGrid is this grid.
				InternalChildren.Add(modul_in);
				modul_in.ParentGrid = this;
				InternalChildren.Add(splitter);
						
				// With two modules present, the original gets close and maximize back, which the
				// single-cell constructor had switched off.
				original.EnableCloseAndMaximize();
			}
			else
			{
				// ParentGrid, Position and the cell are read now, because the split constructor
				// below overwrites this grid's Position and ParentGrid when it adopts the grid as
				// an element.
				SpordiaGrid parentGrid = ParentGrid;
				int column = GetColumn(this);
				int row = GetRow(this);	
				SpordiaPosition spordiaPosition = Position;
					
				System.Windows.Controls.Grid parent = null;
				if (ParentGrid != null)
				{
					parent = ParentGrid;
				}
				else
				{
					parent = (System.Windows.Controls.Grid)Parent;
				}
				// This grid has to leave its parent before the new grid's constructor adds it as a
				// child.
				parent.Children.Remove(this);
					
				SpordiaGrid spordiaGrid = null;
				// The constructor ratio is element1 over element2. Top and Left put the new module
				// first with division_in as given; Right and Bottom put it second and pass
				// 1/division_in, so the new module again gets division_in times this grid's size.
				// Example: division_in 0.5 on Right gives this grid 2* and the module 1*.
				switch (position_in)
				{
				case SpordiaPosition.Top:
					{
						// ParentGrid still yields the old parent here, because the argument is
						// evaluated before the constructor body rewrites this grid's ParentGrid.
						spordiaGrid = new SpordiaGrid(ParentGrid, modul_in, this, SpordiaOrientation.Horizontal, division_in);
					}
					break;
				case SpordiaPosition.Right:
					{
						spordiaGrid = new SpordiaGrid(ParentGrid, this, modul_in, SpordiaOrientation.Vertical, 1/division_in);
					}
					break;
				case SpordiaPosition.Bottom:
					{
						spordiaGrid = new SpordiaGrid(ParentGrid, this, modul_in, SpordiaOrientation.Horizontal, 1/division_in);
					}
					break;
				case SpordiaPosition.Left:
					{
						spordiaGrid = new SpordiaGrid(ParentGrid, modul_in, this, SpordiaOrientation.Vertical, division_in);
					}
					break;
				}
					
				// The new grid takes over this grid's old cell and side in the parent.
				SetColumn(spordiaGrid, column);
				SetRow(spordiaGrid, row);
				spordiaGrid.Position = spordiaPosition;
				parent.Children.Add(spordiaGrid);
					
				// The captured parentGrid is used because ParentGrid now refers to the new grid.
				// Null means this grid was the top, so the new grid becomes the main window's top
				// grid.
				if (parentGrid == null)
				{
					SpordiaApplication application = ((SpordiaApplication) Application.Current);
					SelnodexMainWindow window = application.SpordiaMainWindow;
					window.TopSelnodexGrid = spordiaGrid;
				}
			}
		}
        
		/// <summary>
		/// Ermittelt die Größe und die Position für das temporäre Fenster beim Drag and Drop.
		/// </summary>
		/// <param name="position_in">Zielposition.</param>
		/// <param name="left_out">X-Angabe linke obere Ecke.</param>
		/// <param name="top_out">Y-Angabe linke obere Ecke.</param>
		/// <param name="width_out">Breite.</param>
		/// <param name="height_out">Höhe.</param>
		public void GetDropWindowPosition(SpordiaPosition position_in, ref double left_out, ref double top_out, ref double width_out, ref double height_out)
		{
			// Produces the screen rectangle of the third of this grid on the given side, used as
			// the drop preview. Left and top come from PointToScreen; width and height come from
			// ActualWidth and ActualHeight. For Right on a 900 by 600 grid, width is 300, height
			// 600, and left is the screen X of local point (600, 0). Other positions leave the
			// four ref values unchanged.
			switch (position_in)
			{
				case SpordiaPosition.Top:
				{
					left_out = PointToScreen(new Point(0, 0)).X;
					top_out = PointToScreen(new Point(0, 0)).Y;
					width_out = ActualWidth;
					height_out = ActualHeight/3;
				}
				break;
				case SpordiaPosition.Right:
				{
					width_out = ActualWidth/3;
					height_out = ActualHeight;
					left_out = PointToScreen(new Point(ActualWidth - width_out, 0)).X;
					top_out = PointToScreen(new Point(0, 0)).Y;
				}
				break;
				case SpordiaPosition.Bottom:
				{
					width_out = ActualWidth;
					height_out = (ActualHeight/3);
					left_out = PointToScreen(new Point(0, 0)).X;
					top_out = PointToScreen(new Point(0, ActualHeight - height_out)).Y;
				}
				break;
				case SpordiaPosition.Left:
				{
					left_out = PointToScreen(new Point(0, 0)).X;
					top_out = PointToScreen(new Point(0, 0)).Y;
					width_out = ActualWidth/3;
					height_out = ActualHeight;
				}
				break;
			}
		}

        #region ISpordiaContentElement implementation
        /// <summary>
		/// Liefert das ParentGrid des SpordiaGrids.
		/// </summary>
		/// <returns>das ParentGrid bzw. null.</returns>
		public SpordiaGrid ParentGrid
		{
			get
			{
				return myParentGrid;
			}
			set
			{
				// Setting this only changes the stored reference; moving the grid between panels
				// is done by InsertSpordiaModul and RemoveSpordiaModul themselves.
				myParentGrid = value;
			}
		}
		
		/// <summary>
		/// Liefert die Position eines SpordiaGrids.
		/// </summary>
		/// <returns>die Position.</returns>
		public SpordiaPosition Position
		{
			get
			{
				return myPosition;
			}
			set
			{
				// Only the stored value changes; the grid's row or column is not adjusted to
				// match.
				myPosition = value;
			}
		}
        #endregion
		
	}
}
