/*
 * A marker attribute that carries no data and has no behaviour of its own.
 */
namespace ZalviZa.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class RequiresAuthenticationAttribute : Attribute
{
    public RequiresAuthenticationAttribute()
    {
    }
}
