/*
 * Shows a workspace device whose portal object is a drawing object in the designer. Position,
 * size, z-order and brush edits pass straight through to the device model or its portal object,
 * and the view model raises change notifications for them. The formatting commands act only when
 * the portal object is a DevicePortalObject that also implements IFormattableObject; otherwise
 * they do nothing. The MEF-exported provider at the end decides which models get this view model
 * and creates it.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Drawing;
using TelriRa.AutomationPortal.Api.Workspace.ViewModels;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.CommonSystemServices.Assertion;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    using TelriRa.AutomationPortal.Api.Devices;

    using Formattable = global::TelriRa.AutomationPortal.Api.Devices.IFormattableObject;

    /// <summary>
    /// A custom diagram design item view model.
    /// </summary>
    internal partial class DrawingObjectViewModel : WorkSpaceDesignerItemViewModel, IMovableItem
    {
        private readonly ICommand m_GrowFontCommand;

        private readonly ICommand m_ShrinkFontCommand;

        private readonly ICommand m_SetHorizontalAlignmentCommand;

        private readonly ICommand m_SetBoldCommand;

        private readonly ICommand m_SetItalicCommand;

        private readonly ICommand m_SetUnderlineCommand;

        /// <summary>
        /// Null when the model is not a WorkspaceDevice, and every member that reads it would then
        /// throw. The provider's exact type check is what guarantees a WorkspaceDevice here.
        /// </summary>
        private WorkspaceDevice DeviceModel
        {
            get
            {
                return this.Model as WorkspaceDevice;
            }
        }

        /// <summary>
        /// Null when the device's portal object is not a DevicePortalObject. The command methods
        /// treat that the same as a portal object that can't be formatted, and do nothing.
        /// </summary>
        public DevicePortalObject DevicePortalObject
        {
            get
            {
                return this.DeviceModel.PortalObject as DevicePortalObject;
            }
        }

        /// <inheritdoc />
        public override WorkspaceZIndexGroup ZIndexGroup
        {
            get
            {
                // With no portal object the group falls back to the enum's default (zero) value
                // instead of throwing.
                return this.PortalObject == null
                    ? default(WorkspaceZIndexGroup)
                    : this.PortalObject.ZIndexGroup;
            }
        }

        public ICommand GrowFontCommand
        {
            get { return this.m_GrowFontCommand; }
        }

        public ICommand ShrinkFontCommand
        {
            get { return this.m_ShrinkFontCommand; }
        }

        public ICommand SetHorizontalAlignmentCommand
        {
            get { return this.m_SetHorizontalAlignmentCommand; }
        }

        public ICommand SetBoldCommand
        {
            get { return this.m_SetBoldCommand; }
        }

        public ICommand SetItalicCommand
        {
            get { return this.m_SetItalicCommand; }
        }

        public ICommand SetUnderlineCommand
        {
            get { return this.m_SetUnderlineCommand; }
        }

        public double Width
        {
            get { return this.DeviceModel.Width; }
            set
            {
                // Writing an equal value returns early, so a no-op write raises no change
                // notification. Height, Left and Top follow the same pattern.
                if (this.DeviceModel.Width == value)
                {
                    return;
                }

                this.DeviceModel.Width = value;
                this.FirePropertyChanged((() => this.Width));
            }
        }

        public double StrokeThickness
        {
            // Stroke thickness, fill and stroke live on the portal object viewed as
            // IFormattableObject. If the portal object doesn't implement that interface, this cast
            // throws InvalidCastException.
            get { return ((Formattable)this.PortalObject).StrokeThickness; }
            set
            {
                ((Formattable)this.PortalObject).StrokeThickness = value;
                this.FirePropertyChanged("StrokeThickness");
            }
        }

        public Brush FontBrush
        {
            get { return this.PortalObject.FontBrush; }
            set
            {
                // Brushes are compared with Equals on the current brush, so assigning an equal
                // brush again raises no notification.
                if (this.PortalObject.FontBrush.Equals(value))
                {
                    return;
                }

                this.PortalObject.FontBrush = value;
                this.FirePropertyChanged((() => this.FontBrush));
            }
        }

        public Brush Fill
        {
            get { return ((Formattable)this.PortalObject).Fill; }
            set
            {
                if (((Formattable)this.PortalObject).Fill.Equals(value))
                {
                    return;
                }

                ((Formattable)this.PortalObject).Fill = value;
                this.FirePropertyChanged("Fill");
            }
        }

        public Brush Stroke
        {
            get { return ((Formattable)this.PortalObject).Stroke; }
            set
            {
                if (((Formattable)this.PortalObject).Stroke.Equals(value))
                {
                    return;
                }

                ((Formattable)this.PortalObject).Stroke = value;
                this.FirePropertyChanged("Stroke");
            }
        }

        public double Height
        {
            get { return this.DeviceModel.Height; }
            set
            {
                if (this.DeviceModel.Height == value)
                {
                    return;
                }

                this.DeviceModel.Height = value;
                this.FirePropertyChanged((() => this.Height));
            }
        }

        /// <inheritdoc />
        public bool CanResize
        {
            get
            {
                // Always true, so the designer may offer resize handles for every drawing object.
                return true;
            }
        }

        public double Left
        {
            // Position is read from and written to the device model directly; this view model
            // keeps no copy of it.
            get { return this.DeviceModel.Left; }
            set
            {
                if (this.DeviceModel.Left == value)
                {
                    return;
                }

                this.DeviceModel.Left = value;
                this.FirePropertyChanged((() => this.Left));
            }
        }

        public double Top
        {
            get { return this.DeviceModel.Top; }
            set
            {
                if (this.DeviceModel.Top == value)
                {
                    return;
                }

                this.DeviceModel.Top = value;

                this.FirePropertyChanged((() => this.Top));
            }
        }

        /// <inheritdoc />
        public override int ZIndex
        {
            get
            {
                return this.DeviceModel.ZIndex;
            }

            set
            {
                // The model is written before the base setter runs. The getter reads from the
                // model, so anything the base setter triggers already sees the new value.
                this.DeviceModel.ZIndex = value;
                base.ZIndex = value;
            }
        }

        /// <summary>Creates the execute method of a command that changes the font size by the given amount.</summary>
        private System.Action GrowFontCommandOnExecute(int amount)
        {
            // One factory serves both growing and shrinking, with the sign of the amount giving
            // the direction: an amount of 2 turns a size of 10 into 12, and -2 turns it back into
            // 10.
            return () =>
                {
                    // A missing portal object, or one that can't be formatted, makes the command a
                    // no-op.
                    if (!(this.DevicePortalObject is Formattable d))
                    {
                        return; 
                    }

                    // The font size is changed on the portal object itself; this view model raises
                    // no notification for it.
                    d.FontSize += amount;
                };
        }

        /// <summary>Determine if GrowFont command can be invoked.</summary>
        private bool GrowFontCommandCanExecute()
        {
            // Enables the command exactly when the execute method would find something to change.
            return this.DevicePortalObject is Formattable;
        }

        /// <summary>Execute method on font align command to set horizontal alignment.</summary>
        private void SetHorizontalAlignmentCommandOnExecute(string parameter)
        {
            if (!(this.DevicePortalObject is Formattable isFormattable))
            {
                return;
            }

            // Matching is exact and case-sensitive. "left", null or any other text leaves the
            // alignment as it was.
            if (parameter == "Left")
            {
                isFormattable.HorizontalAlignment = HorizontalAlignment.Left;
                return;
            }

            if (parameter == "Center")
            {
                isFormattable.HorizontalAlignment = HorizontalAlignment.Center;
                return;
            }

            if (parameter == "Right")
            {
                isFormattable.HorizontalAlignment = HorizontalAlignment.Right;
            }
        }

        /// <summary>Determine if font align command can be invoked.</summary>
        private bool SetHorizontalAlignmentCommandCanExecute(string parameter)
        {
            // The parameter is ignored; availability depends only on the portal object being
            // formattable.
            return this.DevicePortalObject is Formattable;
        }

        /// <summary>Execute method on bold command.</summary>
        private void SetBoldCommandOnExecute()
        {
            if (!(this.DevicePortalObject is Formattable isFormattable))
            {
                return;
            }

            // Each execution flips the flag, so the command acts as a toggle: false becomes true,
            // and the next call makes it false again.
            isFormattable.IsBold = !isFormattable.IsBold;
        }

        /// <summary>Execute method on italic command.</summary>
        private void SetItalicCommandOnExecute()
        {
            if (!(this.DevicePortalObject is Formattable isFormattable))
            {
                return;
            }

            // Toggles italic the same way the bold command toggles bold.
            isFormattable.IsItalic = !isFormattable.IsItalic;
        }

        /// <summary>Execute method on underline command.</summary>
        private void SetUnderlineCommandOnExecute()
        {
            _ = this.DevicePortalObject as Formattable;
        }

        /// <summary>Determine if underline command can be invoked.</summary>
        private bool SetUnderlineCommandCanExecute()
        {
            return this.DevicePortalObject is Formattable;
        }
    }

    /// <summary>
    /// Exported through MEF so the workspace can discover this provider alongside others and ask
    /// each one whether it supports a given model.
    /// </summary>
    [Export(typeof(IWorkSpaceDesignerItemViewModelImplementationProvider))]
    public class DrawingObjectViewModelProvider : IWorkSpaceDesignerItemViewModelImplementationProvider
    {
        /// <summary>Returns a value indicating whether the provider can create a <see cref="IWorkSpaceDesignerItemViewModel"/> based on the <paramref name="model"/>.</summary>
        /// <param name="model">Determines what kind of <see cref="IWorkSpaceDesignerItemViewModel"/> the provider should create.</param>
        /// <returns>True if the provider can create a viewmodel.</returns>
        bool IWorkSpaceDesignerItemViewModelImplementationProvider.SupportsModel(ModelBase model)
        {
            // The check compares the exact runtime type, so a subclass of WorkspaceDevice is
            // rejected even when its portal object is a drawing object.
            return model.GetType() == typeof(WorkspaceDevice) && model.PortalObject is IDrawingObject;
        }

        IWorkSpaceDesignerItemViewModel IWorkSpaceDesignerItemViewModelImplementationProvider.Provide(ModelBase model)
        {
            // A null model fails this assertion before any view model is constructed.
            Assert.IsNotNull(model, "WorkSpacecechViewModelFactory:Provide:model is null");
            return new DrawingObjectViewModel(model);
        }
    }
}
