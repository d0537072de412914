/*
 * Two kinds: Team is 0 and the default, WorkGroup 1.
 */
using System;

namespace iService.Enum
{
    public enum TeamType
    {
        Team,
        WorkGroup
    }
}
