/*
 * Lets controllers or actions opt into CancellationAsyncActionFilter, which is created with its
 * constructor arguments taken from DI.
 */
using System.Diagnostics.CodeAnalysis;
using ZalviZa.Filters;
using Microsoft.AspNetCore.Mvc;

namespace ZalviZa.Attributes;

[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class CancellationAttribute : TypeFilterAttribute
{
    public CancellationAttribute() : base(typeof(CancellationAsyncActionFilter))
    {
    }
}
