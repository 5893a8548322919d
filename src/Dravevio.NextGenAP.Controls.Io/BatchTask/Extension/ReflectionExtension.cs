/*
 * Two object-typed helpers: one loads an assembly file named by an AssemblyName's full name, the
 * other looks up a type by name in the assembly that holds BlockElement.
 */
using Dravevio.NextGenAP.Controls.BlockElements;
using System;
using System.Reflection;

namespace Dravevio.NextGenAP.Controls.Io.BatchTask.Extension
{
    /// <summary>
    /// Helper class for re-factored mixed parts
    /// </summary>
    internal static class ReflectionExtension
    {
        public static Assembly LoadAssembly(object assemblyName)
        {
            // The argument must be an AssemblyName, and its FullName is used as the file path.
            return Assembly.LoadFile(((AssemblyName)assemblyName).FullName);
        }

        public static Type GetBlockElementType(object source, object typeName, bool throwOnError)
        {
            // throwOnError chooses between an exception and null when no type has that name.
            return Assembly.GetAssembly(typeof(BlockElement)).GetType((string)typeName, throwOnError);
        }
    }
}
