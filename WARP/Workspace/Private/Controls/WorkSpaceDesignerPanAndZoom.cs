/*
 * Hosts a Zoombox, taken by name from the control template, and exposes its zoom as dependency
 * properties. ZoomLevel and ZoomLevelSlider are kept in step: each new ZoomLevel is copied into
 * ZoomLevelSlider. Only a slider value that differs from ZoomLevel by more than 0.0001 reaches
 * SetZoom, which zooms the Zoombox about its viewport centre. Template buttons change ZoomLevel,
 * and ZoomLevels supplies the default, minimum and maximum from a fixed list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Zoombox;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls
{
	internal class WorkSpaceDesignerPanAndZoom : ContentControl
	{

		#region ZoomLevel

		public static readonly DependencyProperty ZoomLevelProperty = DependencyProperty.Register(
			nameof(ZoomLevel), typeof(double), typeof(WorkSpaceDesignerPanAndZoom),
			new PropertyMetadata((double)0, ZoomLevelPropertyChanged));

		public static readonly DependencyProperty MinZoomLevelProperty =
			DependencyProperty.Register(nameof(MinZoomLevel), typeof(double), typeof(WorkSpaceDesignerPanAndZoom));

		public static readonly DependencyProperty MaxZoomLevelProperty =
			DependencyProperty.Register(nameof(MaxZoomLevel), typeof(double), typeof(WorkSpaceDesignerPanAndZoom));

		public static readonly DependencyProperty ZoomPointProperty = DependencyProperty.Register(
			nameof(ZoomPoint), typeof(Point), typeof(WorkSpaceDesignerPanAndZoom),
			new PropertyMetadata(new Point()));

		public static readonly DependencyProperty ZoomLevelSliderProperty = DependencyProperty.Register(
			nameof(ZoomLevelSlider), typeof(double), typeof(WorkSpaceDesignerPanAndZoom),
			new PropertyMetadata((double)0, ZoomLevelSliderPropertyChanged));

		public double ZoomLevel
		{
			get { return (double)GetValue(ZoomLevelProperty); }
			set { SetValue(ZoomLevelProperty, value); }
		}

		public double MinZoomLevel
		{
			get { return (double)GetValue(MinZoomLevelProperty); }
			set { SetValue(MinZoomLevelProperty, value); }
		}

		public double MaxZoomLevel
		{
			get { return (double)GetValue(MaxZoomLevelProperty); }
			set { SetValue(MaxZoomLevelProperty, value); }
		}

		public Point ZoomPoint
		{
			get { return (Point)GetValue(ZoomPointProperty); }
			set { SetValue(ZoomPointProperty, value); }
		}

		public double ZoomLevelSlider
		{
			get { return (double)GetValue(ZoomLevelSliderProperty); }
			set { SetValue(ZoomLevelSliderProperty, value); }
		}

		/// <summary>
		/// Copying leaves the two values equal, so the slider callback does not zoom a second time.
		/// </summary>
		static void ZoomLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((WorkSpaceDesignerPanAndZoom)d).ZoomLevelSlider = (double)e.NewValue;
		}

		static void ZoomLevelSliderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The tolerance tells a slider moved on its own apart from one just mirrored from
			// ZoomLevel: with ZoomLevel 1.0, a slider value of 1.00005 does nothing, while 1.5
			// zooms.
			if (Math.Abs((double)e.NewValue - ((WorkSpaceDesignerPanAndZoom)d).ZoomLevel) > 0.0001)
			{
				((WorkSpaceDesignerPanAndZoom)d).SetZoom((double)e.NewValue);
			}
		}

		/// <summary>
		/// Works only once the template is applied, because both the Zoombox and the presenter are
		/// looked up by name on each call.
		/// </summary>
		void SetZoom(double level)
		{
			var zoomBox = (Zoombox)Template.FindName("_zoomBox", this);

			Point point = new Point(zoomBox.Viewport.Left + zoomBox.Viewport.Width / 2,
				zoomBox.Viewport.Top + zoomBox.Viewport.Height / 2);

			var presenter = (ContentPresenter)Template.FindName("_itemsPresenter", this);

			// The viewport centre becomes a fraction of the content's desired size. X is then
			// scaled by the presenter's width-to-height ratio, and both axes by the Zoombox
			// height. With centre (400,300), desired and actual size 800x600 and Zoombox height
			// 500, the fraction (0.5,0.5) becomes (333.3,250).
			point = new Point(
				point.X / presenter.DesiredSize.Width,
				point.Y / presenter.DesiredSize.Height);
			point = new Point(
				point.X * presenter.ActualWidth / presenter.ActualHeight * zoomBox.ActualHeight,
				point.Y * zoomBox.ActualHeight);

			zoomBox.ZoomTo(level, point);
		}

		public void Reset()
		{
			ZoomLevel = ZoomLevels.DefaultLevel;
			ZoomPoint = new Point(-90, -90);
		}

		#endregion ZoomLevel

		static WorkSpaceDesignerPanAndZoom()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(WorkSpaceDesignerPanAndZoom), new FrameworkPropertyMetadata(typeof(WorkSpaceDesignerPanAndZoom)));
		}

		public WorkSpaceDesignerPanAndZoom()
		{
			MinZoomLevel = ZoomLevels.MinLevel;
			MaxZoomLevel = ZoomLevels.MaxLevel;
			ZoomLevel = ZoomLevels.DefaultLevel;
			Reset();
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var zoombox = (Zoombox)Template.FindName("_zoomBox", this);

			// Animation is off, so each ZoomTo takes effect at once.
			zoombox.AnimationDecelerationRatio = 0;
			zoombox.AnimationAccelerationRatio = 0;
			zoombox.IsAnimated = false;
			// FindChildren yields shallower matches first, so Last picks the final StackPanel in
			// that walk once the tree has loaded.
			zoombox.Loaded += (s, e) => FindChildren<StackPanel>(zoombox).Last().Visibility = Visibility.Hidden;

			((Button)this.Template.FindName("btn_100zoom", this)).Click += (s, e) => ZoomLevel = 1;

			((Button)this.Template.FindName("btn_zoomInZoom", this)).Click += (s, e) => ZoomLevel = Math.Floor(ZoomLevel * 10 + 1) / 10;
			((Button)this.Template.FindName("btn_zoomOutZoom", this)).Click += (s, e) => ZoomLevel = Math.Ceiling(ZoomLevel * 10 - 1) / 10;
		}

		/// <summary>
		/// Lazily yields the matching direct children of parent first. It then yields, child by
		/// child, the matches inside each child's subtree.
		/// </summary>
		private static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
		{
			var count = VisualTreeHelper.GetChildrenCount(parent);

			for (var i = 0; i < count; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i) as T;
				if (child != null)
					yield return child;
			}

			for (var i = 0; i < count; i++)
			{
				foreach (var descendant in FindChildren<T>(VisualTreeHelper.GetChild(parent, i)))
					yield return descendant;
			}
		}
	}

	internal static class ZoomLevels
	{
		/// <summary>
		/// Must stay ascending, because MinLevel, MaxLevel and the step methods treat First and
		/// Last as the extremes.
		/// </summary>
		internal static readonly IEnumerable<double> Levels =
				new double[]
				{
					0.1, 0.15, 0.2, 0.25, 0.33, 0.5,
					0.66, 0.75, 1.0, 1.25, 1.5, 1.75,
					2.0, 2.5, 3.0, 3.5, 4.0, 5.0,
					6.0, 7.5, 10.0, 12.5, 15.0, 17.5, 20.0
				};

		internal static double DefaultLevel = 1.0;

		public static double MinLevel => Levels.First();

		public static double MaxLevel => Levels.Last();

		/// <summary>
		/// Returns the smallest listed level above value, so 1.1 gives 1.25. The max check keeps
		/// First from running out of matches.
		/// </summary>
		internal static double NextLevel(double value)
		{
			if (value >= MaxLevel)
				return MaxLevel;

			return Levels.First(x => x > value); //returns the first value greater than "value"
		}

		/// <summary>
		/// Walks the list backwards: 1.1 gives 1.0, and anything at or below 0.1 gives 0.1.
		/// </summary>
		internal static double PreviousLevel(double value)
		{
			if (value <= MinLevel)
				return MinLevel;

			return Levels.Reverse().First(x => x < value); //returns the first value less than "value"
		}

		/// <summary>
		/// Bounds value to 0.1 through 20: 0.05 gives 0.1, 25 gives 20, and 3 stays 3.
		/// </summary>
		internal static double Clamp(double value)
		{
			double x = value;
			while (x < MinLevel)
				return MinLevel;
			if (value > MaxLevel)
				return MaxLevel;
			return value;
		}
	}
}
