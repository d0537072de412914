/*
 * Five dialog outcomes; Ok is 0, making it the default.
 */
using System;

namespace iService.Enum
{
    public enum DialogAction
    {
        Ok,
        Yes,
        No,
        TryAgain,
        Cancel
    }
}
