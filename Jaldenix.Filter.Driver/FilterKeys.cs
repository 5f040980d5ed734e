namespace Jaldenix.Filter.Driver
{
    /// <summary>
    /// Keys of the pump's panel that CMD_SET_KEY presses.
    /// </summary>
    public enum FilterKeys : byte
    {
        KEY_UP = 0x01,
        KEY_DOWN = 0x02
    }
}
