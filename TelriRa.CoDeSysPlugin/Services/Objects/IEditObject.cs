/*
 * Disposable wrapper that pairs an object of type T with its meta object, and is used inside a
 * using block.
 */
using System;
using _3S.CoDeSys.Core.Objects;

namespace TelriRa.CoDeSysPlugin.Services.Objects
{
    public interface IEditObject<out T> : IDisposable
    {
        IMetaObject MetaObject { get; }

        T Object { get; }
    }
}
