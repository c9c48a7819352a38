/*
 * Computes connection lines as lists of points, either between two connectors or from a connector
 * to a free point with a preferred orientation; both results are marked not null.
 */
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Windows;
using TelriRa.AutomationPortal.Workspace.Private.Models;

namespace TelriRa.AutomationPortal.Workspace.Private.PathFinders
{
   internal interface IPathFinder
   {
      [NotNull]
      List<Point> GetConnectionLine(PathFinderConnector source, PathFinderConnector sink, bool showLastLine);

      [NotNull]
      List<Point> GetConnectionLine(PathFinderConnector source, Point sinkPoint, ConnectorOrientation preferredOrientation);
   }
}
