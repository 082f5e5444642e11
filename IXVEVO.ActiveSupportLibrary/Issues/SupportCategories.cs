namespace IXVEVO.ActiveSupportLibrary.Issues
{
    public enum SupportCategories
    {
        /// <summary>
        /// Later members number on from 0, so add new ones only at the end to keep existing values.
        /// </summary>
        Specifications = 0,
        SysErrors,
        Performance,
        Software,
        Graphic,
        Audio,
        HDD,
        ODD,
        ExtMem,
        BackupRecovery,
        Connection,
        Accessories,
        IODevices,
        Power,
        Printing,
        Thermal,
        Mechanical,
        NonTechnical
    }

    public enum SupportTopCategories
    {
        /// <summary>
        /// Same positional numbering applies here.
        /// </summary>
        Storage = 0,
        GenSpec,
        Graphics,
        Network,
        Audio,
        RegWarSer,
        PerfAndMaint,
        AroundPC,
        PowThermMech
    }
}
