/*
 * Routes a connection as a down-across-up polyline whose horizontal run sits below the lower of
 * the two endpoints. The depth of that run is a fixed offset plus an extra delta read from the
 * source connector's Name. Both GetConnectionLine overloads build the same four-point shape. One
 * ends at a sink connector and the other at a free point. The class is exported through MEF as an
 * IPathFinder.
 */
using TelriRa.AutomationPortal.Workspace.Private.Models;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.PathFinders
{
    [Export(typeof(IPathFinder))]
    internal class ConnectToBottomPathFinder : IPathFinder
    {
        /// <summary>
        /// Gap kept between the lower endpoint and the horizontal run of the line.
        /// </summary>
        private const double SrcBottomOffset = 15;

        public List<Point> GetConnectionLine(PathFinderConnector source, PathFinderConnector sink,
             bool showLastLine)
        {
            var aboveLabelDelta = GetAboveLabelDelta(source);
            var pts = new List<Point>();

            var srcPt = new Point(source.X, source.Y);
            var sinkPt = new Point(sink.X, sink.Y);

            // Y grows downward in WPF, so the larger Y is the lower endpoint, and both bends are
            // placed beneath it.
            var maxY = System.Math.Max(source.Y, sink.Y);

            pts.Add(srcPt);
            pts.Add(new Point(srcPt.X, maxY + SrcBottomOffset + aboveLabelDelta));
            pts.Add(new Point(sinkPt.X, maxY + SrcBottomOffset + aboveLabelDelta));
            pts.Add(sinkPt);

            return pts;
        }

        private static int GetAboveLabelDelta(PathFinderConnector source)
        {
            int maximumSizeInPx = 0;
            var aboveLine = source.Connector.Name;
            if (string.IsNullOrEmpty(aboveLine))
            {
                return maximumSizeInPx;
            }

            if (aboveLine.StartsWith("@"))
            {
                maximumSizeInPx += 5;
            }

            aboveLine = aboveLine.Replace("@", "");
            aboveLine = aboveLine.Replace("px", "");

            int maximumFontSize;
            if (!int.TryParse(aboveLine, out maximumFontSize))
            {
                maximumFontSize = 0;
            }

            maximumSizeInPx += maximumFontSize;
            return 6 * maximumSizeInPx;
        }

        /// <summary>
        /// Same routing as the connector overload, but with a bare sink point.
        /// </summary>
        public List<Point> GetConnectionLine(PathFinderConnector source, Point sinkPoint,
            ConnectorOrientation preferredOrientation)
        {
            var pts = new List<Point>();

            var srcPt = new Point(source.X, source.Y);
            var sinkPt = sinkPoint;

            var maxY = System.Math.Max(source.Y, sinkPoint.Y);

            pts.Add(srcPt);
            var fontAdjustment = GetAboveLabelDelta(source);
            pts.Add(new Point(srcPt.X, maxY + SrcBottomOffset + fontAdjustment));
            pts.Add(new Point(sinkPt.X, maxY + SrcBottomOffset + fontAdjustment));
            pts.Add(sinkPt);

            return pts;
        }
    }
}
