/*
 * Class-only attribute holding one boolean flag, which only its constructor sets.
 */
using System;

namespace iService.Helpers.ZOHO
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class AllowInsertsAttribute : Attribute
    {
        public AllowInsertsAttribute(bool allow)
        {
            Allow = allow;
        }

        public bool Allow { get; private set; }
    }
}
