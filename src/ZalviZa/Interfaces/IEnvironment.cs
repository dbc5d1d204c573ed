/*
 * Supplies the current UTC time as an offset, so time-dependent code can be given any clock that
 * implements this interface.
 */
using System;

namespace ZalviZa.Interfaces
{
    public interface IEnvironment
    {
        DateTimeOffset OffsetUtcNow { get;}
    }
}
