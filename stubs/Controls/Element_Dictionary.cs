// Stand-in for the text resources of the editor's diagram controls (Dravevio.NextGenAP.Controls.Properties.Element_Dictionary).
namespace Dravevio.NextGenAP.Controls.Properties
{
    public static class Element_Dictionary
    {
        public static string BlockFormat_ParserIsNotInitiated => "The block definition file has not been parsed.";

        public static string BlockFormat_UnknownDataType => "The block definition file holds an unknown data type.";

        public static string Keyword_BlockStatus => "Block status";

        public static string Param => "Param";

        public static string Status => "Status";

        public static string State_25 => "State";
    }
}
