/*
 * Keeps a list of IProjectAware objects, seeded with every MEF-exported implementation and changed
 * at runtime by Register and Unregister, and passes project opened, closing and closed events to
 * each one in list order.
 */
namespace TelriRa.AutomationPortal.Project.Private.Services
{
	using TelriRa.AutomationPortal.Project;
	using TelriRa.Common.Project;
	using TelriRa.CommonSystemServices.Assertion;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;

	/// <summary>
	/// Exported both under its own type and under the IProjectAwareService contract, so it can be
	/// imported by either.
	/// </summary>
	[Export]
    [Export(typeof(IProjectAwareService))]
	internal class ProjectAwareService : IProjectAwareService
	{
		private readonly List<IProjectAware> m_ProjectAwareObjects;

		[ImportingConstructor]
		public ProjectAwareService([ImportMany]IEnumerable<IProjectAware> projectAwareObjects)
		{
			m_ProjectAwareObjects = projectAwareObjects.ToList();
		}

		public void Register(IProjectAware projectAware)
		{
			Assert.IsNotNull(projectAware, Message.QA_Assertion_ObjectWithReferenceNull);
			// Duplicates are rejected so that no object is notified twice for one event.
			Assert.IsFalse(m_ProjectAwareObjects.Contains(projectAware), Message.QA_Assertion_ObjectWithReferenceAlreadyRegistered);

			m_ProjectAwareObjects.Add(projectAware);
		}

		public void Unregister(IProjectAware projectAware)
		{
			Assert.IsNotNull(projectAware, Message.QA_Assertion_ObjectWithReferenceNull);
            Assert.IsTrue(m_ProjectAwareObjects.Contains(projectAware), Message.QA_Assertion_ObjectWithReferenceNotRegistered);

			m_ProjectAwareObjects.Remove(projectAware);
        }

		public void NotifyProjectOpened()
		{
			// This loop runs over the live list, so a callback that registers or unregisters
			// during notification makes the enumerator throw.
			foreach (var projectAware in m_ProjectAwareObjects)
			{
				projectAware.ProjectOpened();
			}
		}

		public void NotifyProjectClosing()
		{
			foreach (var projectAware in m_ProjectAwareObjects)
			{
				projectAware.ProjectClosing();
			}
		}

		public void NotifyProjectClosed()
		{
			foreach (var projectAware in m_ProjectAwareObjects)
			{
				projectAware.ProjectClosed();
			}
		}
	}
}
