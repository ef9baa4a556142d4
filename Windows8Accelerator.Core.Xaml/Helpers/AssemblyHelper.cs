/*
 * Finds and creates an implementation of a base type by scanning the base type's own assembly.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Windows8Accelerator.Core.Xaml.Helpers
{
    public static class AssemblyHelper
    {
        /// <summary>
        /// Creates the first concrete class in T's assembly that derives from T.
        /// </summary>
        public static T CreateInstanceOfAccelerator<T>()
        {
            var baseType = typeof(T).GetTypeInfo();
            // Types are checked in DefinedTypes order, so with several subclasses the first listed
            // wins. It also needs a public parameterless constructor.
            var type = baseType.Assembly.DefinedTypes
                .FirstOrDefault(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(T)));

            if (type == null)
                throw new InvalidOperationException(string.Format("No implementation of {0} found in {1}.", baseType.Name, baseType.Assembly.FullName));

            return (T)Activator.CreateInstance(type.AsType());
        }
    }
}
