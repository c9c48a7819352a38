/*
 * Holds serializable per-project settings: a version string that is parsed lazily into a Version,
 * and workspace dimensions that fall back to defaults while unset.
 */
namespace TelriRa.AutomationPortal.Project.Private
{
	using System;

	[Serializable]
	public class ProjectSettings
	{
		private readonly Lazy<Version> m_LazyVersion;

		public ProjectSettings()
		{
			// Parsed on the first read of Version and then cached, so setting VersionString after
			// that read does not change Version; a null or malformed string makes the read throw.
			m_LazyVersion = new Lazy<Version>(() => Version.Parse(VersionString));
		}

		public string VersionString { get; set; }

		public Version Version
		{
			get
			{
				return m_LazyVersion.Value;
			}
		}

		private double m_WorkspaceWidth;

		public double WorkspaceWidth
		{
			get
			{
				const double DEFAULT_WORKSPACE_WIDTH = 2121;

				// Zero means unset, so a stored 0 reads back as 2121.
				if ( m_WorkspaceWidth == 0 )
				{
					return DEFAULT_WORKSPACE_WIDTH;
				}
				
				return m_WorkspaceWidth;
			}
			set
			{
				m_WorkspaceWidth = value;
			}
		}

		private double m_WorkspaceHeight;

		public double WorkspaceHeight
		{
			get
			{
				const double DEFAULT_WORKSPACE_HEIGHT = 1500;

				if ( m_WorkspaceHeight == 0 )
				{
					return DEFAULT_WORKSPACE_HEIGHT;
				}

				return m_WorkspaceHeight;
			}
			set
			{
				m_WorkspaceHeight = value;
			}
		}
	}
}
