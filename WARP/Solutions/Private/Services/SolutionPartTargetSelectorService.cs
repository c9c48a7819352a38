/*
 * Picks which connected devices can host each part of a solution, and is exported through MEF.
 * Candidate devices come from the connection service's connected objects, filtered by protocol and
 * port when the solution names either. CanTarget then keeps devices that support the part's target
 * and are either a master or hold no part references yet. SelectTargets picks one device per part
 * automatically where it can, and otherwise opens the "SelectSolutionSlave" dialog through the
 * visualizer service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Solutions;
using TelriRa.AutomationPortal.Api.Target;
using TelriRa.AutomationPortal.Solutions.Private.ViewModels;
using Cinch;
using SolutionObject = TelriRa.AutomationPortal.Api.AutomationSolution.SolutionPortalObject;

namespace TelriRa.AutomationPortal.Solutions.Private.Services
{
	[Export(typeof(ISolutionPartTargetSelectorService))]
	internal class SolutionPartTargetSelectorService : ISolutionPartTargetSelectorService
	{
		private readonly IConnectionsService _connectionsService;
		private readonly IUIVisualizerService _uiVisualizerService;

		[ImportingConstructor]
		public SolutionPartTargetSelectorService(IConnectionsService connectionsService, IUIVisualizerService uiVisualizerService)
		{
			_connectionsService = connectionsService;
			_uiVisualizerService = uiVisualizerService;
		}

		bool ISolutionPartTargetSelectorService.HasAllRequiredAvailableTargets(ISolution solution, IDevicePortalObject device)
		{
			// True only when the device itself can host at least one part and every part has a
			// candidate; a solution with no parts gives false because Any is false.
			return solution.SolutionParts.Any(p => CanTarget(device, p.Target)) && solution.SolutionParts.All(p => GetAvailableTargets(solution, p, device).Any());
		}

		IEnumerable<IDevicePortalObject> ISolutionPartTargetSelectorService.GetAvailableTargets(ISolution solution, IDevicePortalObject source)
		{
			return from p in solution.SolutionParts
					from d in GetAvailableTargets(solution, p, source)
					select d;
		}

		private IEnumerable<IDevicePortalObject> GetAvailableTargets(ISolution solution, ISolutionPart target, IDevicePortalObject source)
		{
			var solutionMaster = _connectionsService.GetConnectedMaster(source);

			// A source that already holds part references but is not its own connected master
			// yields no candidates.
			if (source.SolutionPartReferences.Count > 0 && source != solutionMaster)
			{
				yield break;
			}

			// Only when both are empty are all connections used; if either is set, both go to the
			// filtered lookup.
			var onlineDevices = string.IsNullOrEmpty(solution.PortType) && string.IsNullOrEmpty(solution.ProtocolName)
				? _connectionsService.GetAllConnectedObjects(source)
				: _connectionsService.GetAllConnectedObjects(source, solution.ProtocolName, solution.PortType);

			foreach (var d in onlineDevices.Where(d => CanTarget(d, target.Target)))
			{
				yield return (IDevicePortalObject)d;
			}
		}

		IDevicePortalObject ISolutionPartTargetSelectorService.SelectTarget(ISolution solution, IList<IDevicePortalObject> devices)
		{
			var availableTargetsView = new SelectSolutionSlaveTargetViewModel(solution, devices);
			_uiVisualizerService.ShowDialog("SelectSolutionSlave", availableTargetsView);

			return availableTargetsView.SelectedDevice;
		}

		Dictionary<ISolutionPart, IDevicePortalObject> ISolutionPartTargetSelectorService.SelectTargets(
			ISolution solution, 
			IEnumerable<ISolutionPart> solutionParts, 
			IDevicePortalObject master, 
			IDevicePortalObject source)
		{
			IList<IDevicePortalObject> devices;
			var selectedTargets = new Dictionary<ISolutionPart, IDevicePortalObject>();

			foreach (var part in solutionParts)
			{ 
				// ToList runs the lazy lookup once per part, so Count, Contains and the dialog all
				// see the same list.
				devices = GetAvailableTargets(solution, part, source).ToList();
				// Checks run in order. With [A], A wins even if it is not the source. With [A,
				// source], the source is kept. With [A, B] or an empty list, the dialog opens.
				if (devices.Count == 1)
				{
					selectedTargets.Add(part, devices.First());
				}
				else if (devices.Contains(source))
				{
					selectedTargets.Add(part, source);
				}
				else
				{
					var selectTargetViewModel = new SelectSolutionSlaveTargetViewModel(solution, devices);
					_uiVisualizerService.ShowDialog("SelectSolutionSlave", selectTargetViewModel);

					// Whatever SelectedDevice holds after the dialog closes is stored; a part
					// listed twice makes Add throw.
					selectedTargets.Add(part, selectTargetViewModel.SelectedDevice);
				}
			}

			return selectedTargets;
		}

		bool ISolutionPartTargetSelectorService.AllValidSolutionPartsSupportsHeadless(object portalObject)
		{
			var portalObj = portalObject as SolutionObject;
			if (portalObject is SolutionObject)
			{
				var device = (portalObj).Device as SolutionDevice;
				if (device == null)
				{
					return false;
				}
				// Parts targeting "Master" are skipped; null Solutions gives false, while an empty
				// list gives true.
				return device.Solutions?.All(s => s.SolutionParts.Where(p => p.Target != "Master").All(p => p.SupportsHeadless)) ?? false;
			}

			return false;
		}

		private bool CanTarget(IPortalObject portalObject, string solutionTarget)
		{
			var hasSolutionTarget = portalObject as ITargetSupport;

			// A master qualifies whatever references it holds; any other device qualifies only
			// while it has none.
			return hasSolutionTarget != null && hasSolutionTarget.SupportsTarget(solutionTarget) &&
					portalObject is IDevicePortalObject &&
					(_connectionsService.IsMaster((IDevicePortalObject)portalObject) ||
					((IDevicePortalObject)portalObject).SolutionPartReferences.Count == 0);
		}
	}
}
