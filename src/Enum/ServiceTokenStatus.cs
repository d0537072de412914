/*
 * Four token outcomes; Failed is 0, so unset values read Failed.
 */
using System;

namespace iService.Enum
{
    public enum ServiceTokenStatus
    {
        Failed,

        Success,

        Renewed,

        Expired
    }
}
