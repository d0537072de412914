/*
 * Five modes valued 1 to 5, so zero matches none.
 */
using System;

namespace iService.Enum
{
    public enum AuthModes
    {
        Internal = 1,
        LDAP = 2,
        SAML = 3,
        Windows = 4,
        Auto = 5
    }
}
