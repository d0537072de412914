/*
 * Class-only attribute holding one boolean flag; the constructor argument is its only writer.
 */
using System;

namespace iService.Helpers.ZOHO
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class AllowMultipleInsertsAttribute : Attribute
    {
        public AllowMultipleInsertsAttribute(bool allow)
        {
            Allow = allow;
        }

        public bool Allow { get; private set; }
    }
}
