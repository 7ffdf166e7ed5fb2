/*
 * Positions the statistic graph's shapes on myGraphCanvas for the annual, monthly or range time
 * period, and can also attach them to the canvas. Every coordinate comes from the canvas
 * ActualWidth and ActualHeight minus fixed margins, and values are scaled against
 * myCurrentMaxValue. The annual period draws a filled polygon and a polyline over myDaysLines,
 * with optional chained planning line segments. Monthly and range periods draw rounded bars from
 * myWeeksRectangles or myMonthsRectangles, each with an optional planning rectangle. With
 * newChildren_in true, each shape is also added to the canvas and to myGraphUIElements, and bars
 * are subscribed to mouse handlers and recorded in mySubscribedRectangles; with false, only
 * existing shapes are moved and resized.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.ComponentModel;
using SpordiaPlugin;


namespace LanvoVex
{
	public partial class LanvoVexPlugin : Grid, ISpordiaPlugin
	{
		/// <summary>
		/// Any other myGraphTimePeriod value matches no branch, so nothing is laid out.
		/// </summary>
		private void UpdateGraphElementsPositions(bool newChildren_in)
		{
			double leftSpaceGraph = 60;
			double rightSpaceGraph = 10;
			double topSpaceGraph = 10;
			double bottomSpaceGraph = 40;

			// Total horizontal and vertical margins give the plot area. For example, an 800x300
			// canvas yields a 730x250 plot area.
			double leftSpaceRectangles = leftSpaceGraph + rightSpaceGraph;
			double topSpaceRectangles = topSpaceGraph + bottomSpaceGraph;

			// IsMouseOver is a read-only dependency property, so this descriptor is used to attach
			// a value-changed callback to each bar added below.
			DependencyPropertyDescriptor isMouseOverProperty = DependencyPropertyDescriptor.FromProperty(Rectangle.IsMouseOverProperty, typeof(Rectangle));

			if (myGraphTimePeriod == (int)eSSTimePeriods.Annual)
			{
				// This is the horizontal step per day; for example, 730 / 365 gives 2.0. It is
				// clamped to 0 when the canvas is narrower than the 70 px of margins.
				double pointWidth = (myGraphCanvas.ActualWidth - leftSpaceRectangles) / (myNumberOfDays);
				if (pointWidth < 0)
				{
					pointWidth = 0;
				}

				double pointHeight = 0;
				// If the maximum is zero or negative, pointHeight stays 0, every value is drawn on
				// the baseline and no division by zero occurs. Otherwise, for example, 250 / 50
				// gives 5 px per unit.
				if (myCurrentMaxValue > 0)
				{
					pointHeight = (myGraphCanvas.ActualHeight - topSpaceRectangles) / myCurrentMaxValue;
					if (pointHeight < 0)
					{
						pointHeight = 0;
					}
				}

				PointCollection graphPoints = new PointCollection();
				PointCollection graphLinePoints = new PointCollection();
				// The polygon starts and ends on the baseline so its fill closes down to the x
				// axis.
				graphPoints.Add(new Point(leftSpaceGraph, myGraphCanvas.ActualHeight - bottomSpaceGraph));
				// For VAM, both shapes begin at the first day's value rather than at zero, which
				// requires myDaysLines to be non-empty.
				if (myGraphType == (int)eSSStatisticType.VAM)
				{
					graphPoints.Add(new Point(leftSpaceGraph, myGraphCanvas.ActualHeight - bottomSpaceGraph - (myDaysLines[0].mySumValue * pointHeight)));
					graphLinePoints.Add(new Point(leftSpaceGraph, myGraphCanvas.ActualHeight - bottomSpaceGraph - (myDaysLines[0].mySumValue * pointHeight)));
				}
				else
				{
					graphLinePoints.Add(new Point(leftSpaceGraph, myGraphCanvas.ActualHeight - bottomSpaceGraph));
				}
				foreach (SpordiaSSTrainingLine temp in myDaysLines)
				{
					// A day with index i sits at x = 60 + (i + 1) * pointWidth; with pointWidth 2,
					// index 0 lands at 62, one step right of the axis.
					graphPoints.Add(new Point(leftSpaceGraph + ((temp.myIndex + 1) * pointWidth), myGraphCanvas.ActualHeight - bottomSpaceGraph - (temp.mySumValue * pointHeight)));
					graphLinePoints.Add(new Point(leftSpaceGraph + ((temp.myIndex + 1) * pointWidth), myGraphCanvas.ActualHeight - bottomSpaceGraph - (temp.mySumValue * pointHeight)));
				}
				// The closing point is the right edge of the plot, not the last day's x, so the
				// fill is closed down to the baseline at the right edge.
				graphPoints.Add(new Point(myGraphCanvas.ActualWidth - rightSpaceGraph, myGraphCanvas.ActualHeight - bottomSpaceGraph));

				myDaysGraphPolygon.Points = graphPoints;
				myDaysGraphPolyline.Points = graphLinePoints;

				if (newChildren_in)
				{
					myGraphCanvas.Children.Add(myDaysGraphPolygon);
					myGraphUIElements.Add(myDaysGraphPolygon);
					myGraphCanvas.Children.Add(myDaysGraphPolyline);
					myGraphUIElements.Add(myDaysGraphPolyline);
				}

				// Each planning segment runs from the previous segment's end point to its own
				// day's point, and the first starts at the baseline on the left axis, so the
				// segments form one connected path.
				if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
				{
					double x1 = leftSpaceGraph;
					double y1 = myGraphCanvas.ActualHeight - bottomSpaceGraph;
					foreach (SpordiaSSPlanningLine temp in myDaysPlanningLines)
					{
						temp.myLine.X1 = x1;
						temp.myLine.Y1 = y1;
						x1 = leftSpaceGraph + ((temp.myIndex + 1) * pointWidth);
						y1 = myGraphCanvas.ActualHeight - bottomSpaceGraph - (temp.mySumValue * pointHeight);
						temp.myLine.X2 = x1;
						temp.myLine.Y2 = y1;
						if (newChildren_in)
						{
							myGraphCanvas.Children.Add(temp.myLine);
							myGraphUIElements.Add(temp.myLine);
						}
					}
				}

				// The vertical line is repositioned on every call, even though it is added to the
				// canvas only when new children are requested.
				UpdateDayGraphVerticalLinePosition(-1, false, false);
				if (newChildren_in)
				{
					myGraphCanvas.Children.Add(myLineGraphVerticalLine);
					myGraphUIElements.Add(myLineGraphVerticalLine);
				}

				// The path's rectangle covers exactly the plot area, with its top-left corner at
				// (60, 10).
				Canvas.SetLeft(myLineGraphPath, leftSpaceGraph);
				Canvas.SetTop(myLineGraphPath, topSpaceGraph);

				double graphPathWidth = myGraphCanvas.ActualWidth - leftSpaceRectangles;
				double graphPathHeight = myGraphCanvas.ActualHeight - topSpaceRectangles;
				// If either dimension is negative, both are zeroed so RectangleGeometry never
				// receives a negative size.
				if ((graphPathWidth < 0) || (graphPathHeight < 0))
				{
					graphPathWidth = 0;
					graphPathHeight = 0;
				}

				myLineGraphPath.Data = new RectangleGeometry(new System.Windows.Rect(0, 0, graphPathWidth, graphPathHeight));
				if (newChildren_in)
				{
					myGraphCanvas.Children.Add(myLineGraphPath);
					myGraphUIElements.Add(myLineGraphPath);
				}
			}
			else if (myGraphTimePeriod == (int)eSSTimePeriods.Monthly)
			{
				// Each week gets an equal slot; for example, 730 / 5 gives 146.
				double barWidth = (myGraphCanvas.ActualWidth - leftSpaceRectangles) / myNumberOfWeeks;
				if (barWidth < 0)
				{
					barWidth = 0;
				}

				// The rounded width drives the bar size, but the slot position below uses the
				// unrounded barWidth. A minimum of 1 keeps the following divisions meaningful.
				double roundedBarWidth = Math.Round(barWidth);
				if (roundedBarWidth == 0)
				{
					roundedBarWidth = 1;
				}

				// Despite its name, this is the horizontal inset on each side of the bar. With a
				// width of 146 it would be 14, capped to 5, giving a bar width of 136 and a radius
				// of 29 capped to 10.
				double bottomMargin = (int)(roundedBarWidth / 10);
				if (bottomMargin > 5)
				{
					bottomMargin = 5;
				}

				double barsRadius = (int)(roundedBarWidth / 5);
				if (barsRadius > 10)
				{
					barsRadius = 10;
				}

				// Bars 5 px wide or narrower get no outline.
				Brush strokeBrush = null;
				if (roundedBarWidth > 5)
				{
					strokeBrush = Brushes.Black;
				}

				double pointHeight = 0;
				if (myCurrentMaxValue > 0)
				{
					pointHeight = (myGraphCanvas.ActualHeight - topSpaceRectangles) / myCurrentMaxValue;
					if (pointHeight < 0)
					{
						pointHeight = 0;
					}
				}

				foreach (SpordiaSSTrainingRectangle temp in myWeeksRectangles)
				{
					// Slots where both the actual and the planning value are zero are skipped
					// entirely: they are neither sized nor added.
					if ((temp.myValue != 0) || (temp.myPlanningValue != 0))
					{
						temp.myRectangle.Width = roundedBarWidth - (2 * bottomMargin);

						// A minimum of 1 px keeps a sliver visible when only the planning value is
						// non-zero.
						temp.myRectangle.Height = temp.myValue * pointHeight;
						if (temp.myRectangle.Height < 1)
						{
							temp.myRectangle.Height = 1;
						}

						temp.myRectangle.RadiusX = barsRadius;
						temp.myRectangle.RadiusY = barsRadius;

						temp.myRectangle.Stroke = strokeBrush;

						// The left edge is 60 + index * barWidth + inset, and the top is chosen so
						// the bar's bottom rests on the baseline.
						Canvas.SetLeft(temp.myRectangle, leftSpaceGraph + (temp.myIndex * barWidth) + bottomMargin);
						Canvas.SetTop(temp.myRectangle, (myGraphCanvas.ActualHeight - bottomSpaceGraph - temp.myRectangle.Height));

						bool addRectangle = false;
						if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
						{
							temp.myPlanningRectangle.Width = temp.myRectangle.Width;

							double planningHeight = temp.myPlanningValue * pointHeight;
							// When the plan exceeds the actual value, the planning rectangle spans
							// the full planned height. Otherwise it becomes a 1 px marker, which
							// the SetTop below still places at the planned level inside the actual
							// bar.
							if (temp.myPlanningValue > temp.myValue)
							{
								temp.myPlanningRectangle.Height = planningHeight;
							}
							else
							{
								temp.myPlanningRectangle.Height = 1;
							}

							temp.myPlanningRectangle.RadiusX = temp.myRectangle.RadiusX;
							temp.myPlanningRectangle.RadiusY = temp.myRectangle.RadiusY;

							Canvas.SetLeft(temp.myPlanningRectangle, leftSpaceGraph + (temp.myIndex * barWidth) + bottomMargin);
							Canvas.SetTop(temp.myPlanningRectangle, (myGraphCanvas.ActualHeight - bottomSpaceGraph - planningHeight));

							// The addition order sets the z-order. A taller planning bar is added
							// before the actual bar so it sits behind it, while the 1 px marker is
							// deferred through addRectangle so it is drawn on top of the actual
							// bar.
							if (newChildren_in)
							{
								if (temp.myPlanningValue > temp.myValue)
								{
									myGraphCanvas.Children.Add(temp.myPlanningRectangle);
									myGraphUIElements.Add(temp.myPlanningRectangle);
									isMouseOverProperty.AddValueChanged(temp.myPlanningRectangle, OnRectangleIsMouseOverChanged);
									mySubscribedRectangles.Add(temp.myPlanningRectangle);
									temp.myPlanningRectangle.MouseMove += OnRectangleMouseMove;
								}
								else
								{
									addRectangle = true;
								}
							}
						}

						// Each bar added here is subscribed to both handlers and tracked in
						// mySubscribedRectangles.
						if (newChildren_in)
						{
							myGraphCanvas.Children.Add(temp.myRectangle);
							myGraphUIElements.Add(temp.myRectangle);
							isMouseOverProperty.AddValueChanged(temp.myRectangle, OnRectangleIsMouseOverChanged);
							mySubscribedRectangles.Add(temp.myRectangle);
							temp.myRectangle.MouseMove += OnRectangleMouseMove;
							if (addRectangle)
							{
								myGraphCanvas.Children.Add(temp.myPlanningRectangle);
								myGraphUIElements.Add(temp.myPlanningRectangle);
								isMouseOverProperty.AddValueChanged(temp.myPlanningRectangle, OnRectangleIsMouseOverChanged);
								mySubscribedRectangles.Add(temp.myPlanningRectangle);
								temp.myPlanningRectangle.MouseMove += OnRectangleMouseMove;
							}
						}
					}
				}
			}
			else if (myGraphTimePeriod == (int)eSSTimePeriods.Range)
			{
				// The range view always uses 12 slots; for example, 730 / 12 ≈ 60.83 rounds to 61,
				// giving an inset of 6 capped to 5, a radius of 12 capped to 10 and a bar width of
				// 51.
				double barWidth = (myGraphCanvas.ActualWidth - leftSpaceRectangles) / 12;
				if (barWidth < 0)
				{
					barWidth = 0;
				}

				double roundedBarWidth = Math.Round(barWidth);
				if (roundedBarWidth == 0)
				{
					roundedBarWidth = 1;
				}

				double bottomMargin = (int)(roundedBarWidth / 10);
				if (bottomMargin > 5)
				{
					bottomMargin = 5;
				}

				double barsRadius = (int)(roundedBarWidth / 5);
				if (barsRadius > 10)
				{
					barsRadius = 10;
				}

				Brush strokeBrush = null;
				if (roundedBarWidth > 5)
				{
					strokeBrush = Brushes.Black;
				}

				double pointHeight = 0;
				if (myCurrentMaxValue > 0)
				{
					pointHeight = (myGraphCanvas.ActualHeight - topSpaceRectangles) / myCurrentMaxValue;
					if (pointHeight < 0)
					{
						pointHeight = 0;
					}
				}

				// The bar sizing, planning marker and addition order here match the monthly
				// branch.
				foreach (SpordiaSSTrainingRectangle temp in myMonthsRectangles)
				{
					if ((temp.myValue != 0) || (temp.myPlanningValue != 0))
					{
						temp.myRectangle.Width = roundedBarWidth - (2 * bottomMargin);

						temp.myRectangle.Height = temp.myValue * pointHeight;
						if (temp.myRectangle.Height < 1)
						{
							temp.myRectangle.Height = 1;
						}

						temp.myRectangle.RadiusX = barsRadius;
						temp.myRectangle.RadiusY = barsRadius;

						temp.myRectangle.Stroke = strokeBrush;

						Canvas.SetLeft(temp.myRectangle, leftSpaceGraph + (temp.myIndex * barWidth) + bottomMargin);
						Canvas.SetTop(temp.myRectangle, (myGraphCanvas.ActualHeight - bottomSpaceGraph - temp.myRectangle.Height));

						bool addRectangle = false;
						if ((myGraphType == (int)eSSStatisticType.Distance) && myWithPlanningFlag)
						{
							temp.myPlanningRectangle.Width = temp.myRectangle.Width;

							double planningHeight = temp.myPlanningValue * pointHeight;
							if (temp.myPlanningValue > temp.myValue)
							{
								temp.myPlanningRectangle.Height = planningHeight;
							}
							else
							{
								temp.myPlanningRectangle.Height = 1;
							}

							temp.myPlanningRectangle.RadiusX = temp.myRectangle.RadiusX;
							temp.myPlanningRectangle.RadiusY = temp.myRectangle.RadiusY;

							Canvas.SetLeft(temp.myPlanningRectangle, leftSpaceGraph + (temp.myIndex * barWidth) + bottomMargin);
							Canvas.SetTop(temp.myPlanningRectangle, (myGraphCanvas.ActualHeight - bottomSpaceGraph - planningHeight));

							if (newChildren_in)
							{
								if (temp.myPlanningValue > temp.myValue)
								{
									myGraphCanvas.Children.Add(temp.myPlanningRectangle);
									myGraphUIElements.Add(temp.myPlanningRectangle);
									isMouseOverProperty.AddValueChanged(temp.myPlanningRectangle, OnRectangleIsMouseOverChanged);
									mySubscribedRectangles.Add(temp.myPlanningRectangle);
									temp.myPlanningRectangle.MouseMove += OnRectangleMouseMove;
								}
								else
								{
									addRectangle = true;
								}
							}
						}

						if (newChildren_in)
						{
							myGraphCanvas.Children.Add(temp.myRectangle);
							myGraphUIElements.Add(temp.myRectangle);
							isMouseOverProperty.AddValueChanged(temp.myRectangle, OnRectangleIsMouseOverChanged);
							mySubscribedRectangles.Add(temp.myRectangle);
							temp.myRectangle.MouseMove += OnRectangleMouseMove;
							if (addRectangle)
							{
								myGraphCanvas.Children.Add(temp.myPlanningRectangle);
								myGraphUIElements.Add(temp.myPlanningRectangle);
								isMouseOverProperty.AddValueChanged(temp.myPlanningRectangle, OnRectangleIsMouseOverChanged);
								mySubscribedRectangles.Add(temp.myPlanningRectangle);
								temp.myPlanningRectangle.MouseMove += OnRectangleMouseMove;
							}
						}
					}
				}
			}
		}
	}
}
