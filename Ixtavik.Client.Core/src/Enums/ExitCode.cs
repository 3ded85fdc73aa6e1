/*
 * Bit flags for exit actions, so values combine; for example, Restart | ClearCache equals 6.
 */
using System;

namespace Ixtavik.Client.Core.Enums;

[Flags]
public enum ExitCode {

    Exit=1,

    Restart=1<<1,

    ClearCache=1<<2,
    
    Upgrade=1<<3,

    Install=1<<4,
}
