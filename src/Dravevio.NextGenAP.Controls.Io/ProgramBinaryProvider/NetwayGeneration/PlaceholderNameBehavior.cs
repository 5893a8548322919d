/*
 * Sets a placeholder's label from the comment section. The element's pin number within its block
 * is worked out first. The first INPUT-associated comment that matches execId and that pin then
 * supplies the label header and, optionally, its content.
 */
using System.Linq;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.NetwayGeneration
{
    /// <summary>
    /// SIDE effect:
    /// 1) Label of the element.
    /// </summary>
    internal static partial class NameBehavior
    {
        /// <summary>
        /// For Placeholders.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="commentSection"></param>
        /// <param name="block"></param>
        /// <param name="execId"></param>
        internal static void SetIoNameOnLoad(this BaseIoElement source, CommentSection commentSection, BlockElement block, uint execId)
        {
            if (commentSection?.CommentContainer == null) return;

            // Inputs get 1-based pin numbers by their position, so the second input placeholder is
            // pin 2.
            var instanceChildren = block.InputPlaceholders.Select(x=>(BaseIoElement)x.IoElement).ToList();
            var instanceBlockChildren = block.GetAdditionalOutputs().Select(x=>(BaseIoElement)((BaseBlockIoElement)x.IoElement).DiagramOutputPlaceholder.IoElement).ToList();
            var pinNumber = 0;

            // When the main output is present it goes first, so it becomes 0xF001 and the first
            // additional output shifts to 0xF002.
            if (((BaseBlockIoElement)block.OutputPlaceholder.IoElement).DiagramOutputPlaceholder.IoElement != null)
            {
                instanceBlockChildren.Insert(0,(BaseIoElement)((BaseBlockIoElement)block.OutputPlaceholder.IoElement).DiagramOutputPlaceholder.IoElement);
            }

            // Inputs are checked first, and an element found in neither list keeps pin 0.
            if (instanceChildren.Contains(source))
                pinNumber = instanceChildren.IndexOf(source) + 1;
            else if (instanceBlockChildren.Contains(source))
                pinNumber = 0xF000 | instanceBlockChildren.IndexOf(source) + 1;

            var comment = commentSection.CommentContainer.Comments.FirstOrDefault(x =>
                x.AssocType == (ushort)ASSOCIATION.INPUT &&
                x.ExecutionId == execId &&
                x.PinNumber == pinNumber);

            // Split on '|', so get access strings and variable name
            if (string.IsNullOrWhiteSpace(comment?.Text)) return;
            // For "A|B|C" the header is "A", the content is "B" and later segments are dropped;
            // text without '|' sets only the header.
            var splitText = comment.Text.Split('|');
            source.LabelHeader = splitText[0];
            if (splitText.Length > 1)
                source.LabelContent = splitText[1];
        }
    }
}
