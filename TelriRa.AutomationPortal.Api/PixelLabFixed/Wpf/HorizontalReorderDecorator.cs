using System.Windows;
using System.Windows.Controls;

namespace PixelLabFixed.Wpf
{
	/// <summary>
	/// Rearrange method.
	/// </summary>
	public enum ReorderPlacement
	{
		/// <summary>
		/// Before element.
		/// </summary>
		Before,

		/// <summary>
		/// After element.
		/// </summary>
		After,
	}

	/// <summary>
	/// New internal element quarter.
	/// </summary>
	public enum ReorderQuadrant
	{
		/// <summary>
		/// Top/left quadrant.
		/// </summary>
		TopLeft,

		/// <summary>
		/// Top/right quadrant.
		/// </summary>
		TopRight,

		/// <summary>
		/// Bottom/left quadrant.
		/// </summary>
		BottomLeft,

		/// <summary>
		/// Bottom/right quadrant.
		/// </summary>
		BottomRight,
	}
}
