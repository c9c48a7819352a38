/*
 * Joins source and sink with one straight segment. Both overloads return only the two endpoints,
 * with no bends or offsets.
 */
using TelriRa.AutomationPortal.Workspace.Private.Models;
using System.Collections.Generic;
using System.Windows;

namespace TelriRa.AutomationPortal.Workspace.Private.PathFinders
{
    internal class StraightLinePathFinder : IPathFinder
    {
        private const int FromConnectorOffset = 20;

        public List<Point> GetConnectionLine(PathFinderConnector source, PathFinderConnector sink,
             bool showLastLine)
        {
            var pts = new List<Point>();

            var srcPt = new Point(source.X, source.Y);
            var sinkPt = new Point(sink.X, sink.Y);
            pts.Add(srcPt);
            pts.Add(sinkPt);

            return pts;
        }

        /// <summary>
        /// Used when the sink is a free point rather than a connector. The orientation argument
        /// does not change the result.
        /// </summary>
        public List<Point> GetConnectionLine(PathFinderConnector source, Point sinkPoint,
             ConnectorOrientation preferredOrientation)
        {
            var pts = new List<Point>();

            var srcPt = new Point(source.X, source.Y);
            var sinkPt = sinkPoint;
            pts.Add(srcPt);
            pts.Add(sinkPt);

            return pts;
        }
    }
}
