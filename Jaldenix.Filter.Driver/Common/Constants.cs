namespace Jaldenix.Filter.Common
{
    public static class Constants
    {
        /// <summary>
        /// Litres in one US gallon.
        /// </summary>
        public const float LitersInGallon = 3.785f;
    }
}
