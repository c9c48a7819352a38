namespace CommunicationServer.Protocols.Interfaces
{
    using System;

    /// <summary>
    ///     A loaded COM library that can register or unregister itself
    /// </summary>
    public interface ICOMHelper : IDisposable
    {
        void Close();

        void SelfRegister();

        void SelfUnregister();

        bool ShouldSelfRegister();
    }
}
