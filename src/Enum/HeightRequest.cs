/*
 * Three height choices; High is 0 and therefore the default.
 */
using System;

namespace iService.Enum
{
    public enum HeightRequest
    {
        High,
        Meduim,
        Short
    }
}
