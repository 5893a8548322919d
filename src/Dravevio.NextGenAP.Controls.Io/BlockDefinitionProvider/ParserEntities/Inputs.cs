namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities
{
    /// <summary>
    /// List of the drive inputs contained in the *.ebd file.
    /// An input item is stored in the same format as an output item.
    /// </summary>
    public class Inputs : Outputs
    {
    }
}
