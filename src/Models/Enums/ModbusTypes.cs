namespace PnToModbusConfigurationTool.Models.Enums
{
    /// <summary>
    /// Modbus side of the gateway. The values are the ones AutoConfigurationSave stores.
    /// </summary>
    public enum ModbusTypes
    {
        ModbusRS485 = 0,
        ModbusTCP = 1,
        自由口 = 2
    }
}
