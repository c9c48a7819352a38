using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;

namespace Warp.Tests
{
    /// <summary>
    /// Mono has no PresentationFramework. PackageService's constructor lets WPF bindings read its list from other threads
    /// (BindingOperations.EnableCollectionSynchronization), which has nothing to do without WPF: Mono is handed a do-nothing one.
    /// It holds nothing else of WPF, so no test may reach another WPF type once it is in.
    /// </summary>
    internal static class NoWpfBindings
    {
        /// <summary>
        /// Lazy, so the dynamic assembly is built once, on the first resolve that asks for it.
        /// </summary>
        private static readonly Lazy<Assembly> PresentationFramework = new Lazy<Assembly>(() =>
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            // Abstract and sealed makes a static class with WPF's full type name, so calls bind to
            // it.
            var type = assembly.DefineDynamicModule("PresentationFramework").DefineType("System.Windows.Data.BindingOperations", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            // The body is a lone ret, with the (IEnumerable, object) void signature the caller
            // binds to.
            type.DefineMethod("EnableCollectionSynchronization", MethodAttributes.Public | MethodAttributes.Static, typeof(void), new[] { typeof(IEnumerable), typeof(object) })
                .GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            return assembly;
        });

        /// <summary>
        /// Runs on the first call to Install. The subscription is Install's whole effect, which is
        /// why its body is empty.
        /// </summary>
        static NoWpfBindings()
        {
            // Any version of PresentationFramework resolves here. Other names get null and fail to
            // load as they would without this handler.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("PresentationFramework,") ? PresentationFramework.Value : null;
        }

        /// <summary>Hands Mono the do-nothing bindings from now on.</summary>
        public static void Install()
        {
        }
    }
}
