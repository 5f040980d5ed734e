/*
 * Unit systems; American is an alias of Imperial, not a value of its own.
 */
namespace Jaldenix.Filter.Common
{
    public enum UnitSystems
    {
        Metric = 0,
        Imperial = 1,
        American = Imperial,
        Custom = 2
    }
}
