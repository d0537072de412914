/*
 * Sealed, class-only attribute that stores one string name, given once and then read-only.
 */
using System;

namespace iService.Helpers.ZOHO
{
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class ModuleNameAttribute : Attribute
    {
        public ModuleNameAttribute(string entityName)
        {
            Name = entityName;
        }

        public string Name { get; }
    }
}
