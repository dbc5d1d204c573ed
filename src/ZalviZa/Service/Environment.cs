/*
 * Supplies the current UTC time behind IEnvironment, so consumers read the clock through an
 * injected interface.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ZalviZa.Interfaces;

namespace ZalviZa.Service
{
    [ExcludeFromCodeCoverage]
    public class Environment : IEnvironment
    {
        public DateTimeOffset OffsetUtcNow => DateTimeOffset.UtcNow;
    }
}
