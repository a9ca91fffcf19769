namespace ZALVAREN.EddDtmSuite.Runtime
{
    // Parameter numbers (VVO2), record indexes (VVO3/G3) and code values the communication jobs
    // address by name. Numbers read elsewhere with literals (CommJobHwScan, CommJobChangeSlaveAddress,
    // CommJobModbusRegister) are taken from there; the device stand-in uses the same numbers.

    /// <summary>Identification parameters every P2 device has (VVO2 numbers). CommJobDeviceIdent keeps
    /// the value read through DeviceName as the serial number and through DeviceType as the device
    /// name, so these carry the numbers CommJobHwScan reads those from (41, 9).</summary>
    public enum P2GenericVariables
    {
        DeviceName = 41,
        DeviceType = 9,
        Booting = 29,
        FirmwareVersionBoot = 30,
        SerialNumber = 41,
        HartOnOff = 44,
        ProductCode = 93
    }

    /// <summary>Measuring system parameters of P2 devices (VVO2 numbers).</summary>
    public enum P2Variables
    {
        MeasSysConfig = 50,
        MeasSysConfigLockStates = 51,
        MeasProcessConfigParamDsSucc = 52,
        CableVariaDescr = 53
    }

    /// <summary>Action and reset parameters of P2 devices and controllers (VVO2 numbers).</summary>
    public enum ParListAddresses
    {
        ActionItem = 60,
        ActionItemExAT = 61,
        ResetActionMultidrop = 62,
        PropSelection = 63,
        DeviceTag = 64
    }

    /// <summary>Identification records of P3 devices (G3 indexes).</summary>
    public enum P3Variables
    {
        DeviceIdentificationSummaryP3 = 0x0001,
        ProductTypePresent = 0x0002,
        CheckDeviceStructPresentP3 = 0x0003,
        FirmwareVersionSummaryP3 = 0x0004
    }

    /// <summary>Resource block records of P3 fieldbus devices (G3 indexes).</summary>
    public enum P3Parameters
    {
        BlockFlags_RB = 0x0005
    }

    /// <summary>Bus address records of P3 devices (G3 indexes; 60007 is the HART polling address).</summary>
    public enum G3
    {
        PA_PB_DeviceAddress = 60008,
        PA_PB_DeviceAddressWritability = 60009,
        FF_DeviceAddress = 60010
    }

    /// <summary>HART read commands (7 = read loop configuration; the others are device specific).</summary>
    public enum RdHartCmd
    {
        ReadPollingAddress = 7,
        ReadSlaveAddress = 128,
        ReadAddressWritability = 129
    }

    /// <summary>HART write commands (6 = write polling address; the other is device specific).</summary>
    public enum WrHartCmd
    {
        SetPollingAddress = 6,
        SetSlaveAddress = 130
    }

    /// <summary>Parameters a master reads to check that any device answers.</summary>
    public enum HartMasterCommand
    {
        HartAny = 11
    }

    /// <summary>Device kind value of parameter 93 index 0 that marks a P3 device.</summary>
    public enum EXC_Type
    {
        FIELDBUS_TYPE = 65535
    }

    /// <summary>Bus kinds of the P3 bus configuration record (G3 index 1, sub index 3).</summary>
    public static class Vvotype
    {
        public enum FIELDBUS_TYPE : byte
        {
            HART_TYPE = 0,
            PA_PB_DPV1_TYPE = 1,
            FF_H1_TYPE = 2
        }
    }

    /// <summary>Field communication of P1/P2 devices (parameter 93 index 7).</summary>
    public enum FieldCommunicationProtocol
    {
        ANALOG = 0,
        PROFIBUS_PA = 1,
        PROFIBUS_DPV0 = 2,
        PROFIBUS_DPV1 = 3,
        PROFIBUS_PA_DPV1 = 4,
        FOUNDATION_FIELDBUS_4 = 5
    }

    /// <summary>Transformation protocol of P2 devices (parameter 29 index 8).</summary>
    public enum DATT_TransformationProtocol
    {
        HART7 = 7
    }
}
