namespace Jaldenix.Filter.Common
{
    /// <summary>
    /// Cables between the computer and the pump. None until one is chosen.
    /// </summary>
    public enum CableTypes
    {
        None = 0,
        JaldenixCable = 1,
        UsbCable = 2,
        Smartboard = 3,

        /// <summary>
        /// The smartboard is a mixed bus: the driver talks to it as the bus device.
        /// </summary>
        MixedBus = Smartboard
    }
}
