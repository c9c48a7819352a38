using System;
using System.Drawing;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    [CLSCompliant(false)]
    [System.CodeDom.Compiler.GeneratedCode("Third Party Class - attribute to surpress Code Analysis Warnings", "")]
    public interface IVncInputPolicy
    {
        void WriteKeyboardEvent(UInt32 keysym, bool pressed);
        void WritePointerEvent(byte buttonMask, Point point);
    }
}
