namespace DaliGatewayConfiguration.Enums
{
    /// <summary>
    /// Bits of the status byte in the 2-byte header of each bus frame, in the order the send side
    /// sets them.
    /// </summary>
    public enum CmdSendResultStateBitEnum
    {
        Current = 1,
        Tail = 2,
        Subcontract = 3,
        Query = 4
    }
}
