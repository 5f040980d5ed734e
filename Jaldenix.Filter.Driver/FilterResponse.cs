/*
 * Result of one driver command: a success flag and the received frame.
 */
namespace Jaldenix.Filter.Driver
{
    public class FilterResponse
    {
        public bool ResponseSuccessful { get; set; }
        public FilterDataFrame FilterDataFrame { get; set; }
    }
}
