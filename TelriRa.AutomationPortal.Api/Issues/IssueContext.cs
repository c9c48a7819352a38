using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Issues
{
    /// <summary>
    ///     Class representing an issue.
    /// </summary>
    public class IssueContext : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Constructor for IssueContext.
        /// </summary>
        /// <param name="portalObject">Portal object that the issue is valid for.</param>
        /// <param name="resolveAction">Action that is performed when issue is resolved/fixed.</param>
        public IssueContext(IPortalObject portalObject, Action<IssueContext> resolveAction) : this(portalObject, 
            null, null, resolveAction, IssueType.Warning)
        {
        }

        /// <summary>
        /// Constructor for IssueContext.
        /// </summary>
        /// <param name="portalObject">Portal object that the issue is valid for.</param>
        /// <param name="resolveAction">Action that is performed when issue is resolved/fixed.</param>
        /// <param name="type">The type of issue.</param>
        public IssueContext(IPortalObject portalObject, Action<IssueContext> resolveAction, IssueType type) 
            : this(portalObject, null, null, resolveAction, type)
        {
        }

        /// <summary>
        /// Constructor for IssueContext.
        /// </summary>
        /// <param name="portalObject">Portal object that the issue is valid for.</param>
        /// <param name="header">Issue header displayed in the issue view.</param>
        /// <param name="message">Issue message displayed in the issue view.</param>
        /// <param name="resolveAction">Action that is performed when issue is resolved/fixed.</param>
        /// <param name="type">The type of issue.</param>
        public IssueContext(IPortalObject portalObject, string header, string message, Action<IssueContext> resolveAction, IssueType type) 
            : this(portalObject, header, message, null, resolveAction, type, null)
        {
        }

        /// <summary>
        /// Constructor for IssueContext.
        /// </summary>
        /// <param name="portalObject">Portal object that the issue is valid for.</param>
        /// <param name="header">Issue header displayed in the issue view.</param>
        /// <param name="message">Issue message displayed in the issue view.</param>
        /// <param name="resolveAction">Action that is performed when issue is resolved/fixed.</param>
        /// <param name="type">The type of issue.</param>
        /// <param name="state">State for this issue.</param>
        public IssueContext(IPortalObject portalObject, string header, string message, Action<IssueContext> resolveAction, IssueType type, object state)
            : this(portalObject, header, message, null, resolveAction, type, state)
        {
        }

        /// <summary>
        /// Constructor for IssueContext.
        /// </summary>
        /// <param name="portalObject">Portal object that the issue is valid for.</param>
        /// <param name="header">Issue header displayed in the issue view.</param>
        /// <param name="message">Issue message displayed in the issue view.</param>
        /// <param name="options">Options for this issue.</param>
        /// <param name="resolveAction">Action that is performed when issue is resolved/fixed.</param>
        /// <param name="type">The type of issue.</param>
        /// <param name="state">State for this issue.</param>
        public IssueContext(IPortalObject portalObject, string header, string message, List<string> options, Action<IssueContext> resolveAction, IssueType type, object state)
        {
            // Header, message, options, state and resolve action may all be null here; the shorter
            // constructors pass null for several of them.
            m_PortalObject = portalObject;
            m_Header = header;
            m_Message = message;
            Options = options;
            m_ResolveAction = resolveAction;
            m_State = state;
            // Set through the property, but no handler can be attached yet, so nothing is raised.
            Type = type;
        }

        #endregion // Constructors

        #region Events

        /// <summary>
        /// Raised by the setters only when the value changes, except IsIgnored, which raises on
        /// every set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // Events

        #region Public Properties

        /// <summary>
        ///     Portal object that the issue is valid for.
        /// </summary>
        public IPortalObject PortalObject
        {
            get { return m_PortalObject; }
        }

        /// <summary>
        ///     The type of issue (Warning, Error etc.)
        /// </summary>
        public IssueType Type
        {
            get { return m_Type; }
            set
            {
                // An equal value raises no PropertyChanged, so bound views are not refreshed for
                // nothing.
                if (m_Type == value)
                {
                    return;
                }

                m_Type = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Issue header displayed in the issue view.
        /// </summary>
        public string Header
        {
            get { return m_Header; }
            set
            {
                // String == compares the text, so assigning the same text again raises nothing.
                if (m_Header == value)
                {
                    return;
                }

                m_Header = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     Issue message displayed in the issue view.
        /// </summary>
        public string Message
        {
            get { return m_Message; }
            set
            {
                if (m_Message == value)
                {
                    return;
                }

                m_Message = value;
                OnPropertyChanged();
            }
        }

                /// <summary>
        ///     Options for this issue.
        /// </summary>
        public List<string> Options { get; private set; }


        /// <summary>
        ///     Selected option header
        /// </summary>
        public string SelectedOption { get; set; }

        /// <summary>
        ///     True if the issue is resolved/fixed.
        ///     It is the responsibility of the 'validator(s)' that creates the issue to reset this state
        ///     to "false" when the issue reoccurs.
        /// </summary>
        public bool IsResolved
        {
            get { return m_IsResolved; }
            set
            {
                // The validator sets this back to false when the issue comes back; IssueContext
                // never does so by itself.
                if (m_IsResolved == value)
                {
                    return;
                }

                m_IsResolved = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     True if the issue is ignored/disabled in the issue view.
        ///     It is up to implementers on how to treat this state.
        /// </summary>
        public bool IsIgnored
        {
            get { return m_IsIgnored; }
            set
            {
                // No equality check here: PropertyChanged is raised even when the value stays the
                // same.
                m_IsIgnored = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// State of the issue.
        /// </summary>
        public object State
        {
            // Fixed at construction; Reset leaves it as it is.
            get { return m_State; }
        }
        
        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        ///     Method that will reset this issue to factory defaults.
        ///     This method doesn't reset the <see cref="State" /> of the issue.
        /// </summary>
        public void Reset()
        {
            // The fields are set directly, so Reset raises no PropertyChanged for IsResolved or
            // IsIgnored.
            m_IsResolved = false;
            m_IsIgnored = false;
        }

        /// <summary>
        ///     Method that performs the resolve action.
        /// </summary>
        public void Resolve()
        {
            // Needs a non-null resolve action; with null this throws NullReferenceException. The
            // action runs before IsResolved is set, so it still sees the issue unresolved, and an
            // exception from it leaves IsResolved unchanged.
            m_ResolveAction(this);

            // WarningWithoutAutoResolve issues stay unresolved after the action; only their
            // validator changes that.
            if (m_Type != IssueType.WarningWithoutAutoResolve)
            {
                IsResolved = true; // Mark the issue as resolved
            }
        }

        /// <summary>
        ///     Method to ignore/disable this issue in the issue view.
        /// </summary>
        public void Ignore()
        {
            // Set through the property so the issue view is told of the change.
            IsIgnored = true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the property's name; ?. reads the handler once, so a
            // handler removed meanwhile is not called as null.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // Public Methods

        #region Fields

        /// <summary>
        /// The portal object, resolve action and state stay the same for the issue's whole life.
        /// </summary>
        private readonly IPortalObject m_PortalObject;
        private readonly Action<IssueContext> m_ResolveAction;
        private readonly object m_State;
        private string m_Header;
        private string m_Message;
        private bool m_IsResolved;
        private bool m_IsIgnored;
        private IssueType m_Type;

        #endregion // Fields
    }
}
