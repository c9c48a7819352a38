/*
 * Builds every formatting command of the drawing object once, at construction, from execute and
 * can-execute methods of the same class.
 */
using TelriRa.AutomationPortal.Api.Data;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    /// <summary>
    /// The constructor of the drawing object's view model, which makes its formatting commands.
    /// </summary>
    internal partial class DrawingObjectViewModel
    {
        public DrawingObjectViewModel(ModelBase model)
            : base(model)
        {
            // GrowFontCommandOnExecute is called here with a step, and the action it returns
            // becomes the execute handler; the shrink command passes -1 to the same method.
            m_GrowFontCommand = new DelegateCommand(GrowFontCommandOnExecute(1), GrowFontCommandCanExecute);
            m_ShrinkFontCommand = new DelegateCommand(GrowFontCommandOnExecute(-1), GrowFontCommandCanExecute);
            m_SetHorizontalAlignmentCommand = new DelegateCommand<string>(SetHorizontalAlignmentCommandOnExecute, SetHorizontalAlignmentCommandCanExecute);
            // Bold and italic use the same can-execute check as the font-size commands, while
            // alignment and underline have their own.
            m_SetBoldCommand = new DelegateCommand(SetBoldCommandOnExecute, GrowFontCommandCanExecute);
            m_SetItalicCommand = new DelegateCommand(SetItalicCommandOnExecute, GrowFontCommandCanExecute);
            m_SetUnderlineCommand = new DelegateCommand(SetUnderlineCommandOnExecute, SetUnderlineCommandCanExecute);
        }
    }
}
