/*
 * Registry root choices, with an unknown first value and a combined user-and-machine option.
 */
using Microsoft.Win32;

namespace ElriBex
{
    public enum RegistryRootKeys
    {   UNKNONWN,
        HKEY_CLASSES_ROOT,
        HKEY_CURRENT_USER,
        HKEY_LOCAL_MACHINE,
        HKEY_CURRENT_USER_AND_LOCAL_MACHINE
    };
}
