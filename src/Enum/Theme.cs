/*
 * Two themes: Light is 0 and the default, Dark 1.
 */
using System;

namespace iService.Enum
{
    public enum Theme
    {
        Light, Dark
    }
}
