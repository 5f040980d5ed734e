namespace Jaldenix.Filter.Driver
{
    /// <summary>
    /// Command bytes of the pump protocol: CMD_ are sent to the pump, REP_ come back.
    /// </summary>
    public enum FilterCommands : byte
    {
        CMD_GET_DEVICEID = 0x01,
        CMD_GET_PUMPVERSION = 0x02,
        CMD_GET_ACTUALDATA = 0x10,
        CMD_GET_PARAMETERDATA = 0x11,
        CMD_READ_SPECIALDATA = 0x12,
        CMD_WRITE_SPECIALDATA = 0x13,
        CMD_SET_MODE = 0x20,
        CMD_SET_NORMALMODE = 0x21,
        CMD_SET_NOCTURNALMODE = 0x22,
        CMD_SET_PULSMODE = 0x23,
        CMD_SET_KEY = 0x24,
        REP_SEND_ACK = 0x80,
        REP_SEND_ACTUALDATA = 0x90,
        REP_SEND_PARAMETERDATA = 0x91
    }
}
