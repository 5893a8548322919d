namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities
{
    /// <summary>
    /// What a block input or a data section item is connected to.
    /// Parameter, ParameterPointer and ParameterBitPointer have the values of <c>PinElement.PinAddressType</c>.
    /// </summary>
    public enum ConnectionType : ushort
    {
        NoConnection = 0,
        Parameter = 1,
        ParameterPointer = 2,
        ParameterBitPointer = 3,
        Constant = 4,
        OutputOfBlock = 5,
        History = 6,
        StateTransition = 7
    }
}
