/*
 * Declares the attribute the runtime checks to let this assembly reach Celeste's non-public
 * members.
 */
using System;
using System.Runtime.CompilerServices;

[assembly: IgnoresAccessChecksTo("Celeste")]
namespace System.Runtime.CompilerServices {
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute {
        public IgnoresAccessChecksToAttribute(string assemblyName) {
        }
    }
}
