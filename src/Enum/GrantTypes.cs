/*
 * Lowercase names, so ToString yields exactly password and refresh_token.
 */
using System;

namespace iService.Enum
{
    public enum GrantTypes
    {
        password,
        refresh_token
    }
}
