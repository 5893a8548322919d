/*
 * Sets a sequence state's display name from the first comment that has the SEQ_STATE association
 * and an execution id equal to the state's Order. A missing container or blank text leaves the
 * name unchanged.
 */
using System.Linq;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;
using Dravevio.NextGenAP.Controls.SequenceElements;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.NetwayGeneration
{
    internal static partial class NameBehavior
    {
        internal static void SetSeqStateCommentsOnLoad(this SequenceStateElement target, CommentSection commentSection)
        {
            if (commentSection?.CommentContainer == null) return;
            // Only the first match counts, so any later comments for the same order are ignored.
            var comment = commentSection.CommentContainer.Comments.FirstOrDefault(x =>
                x.AssocType == (ushort)ASSOCIATION.SEQ_STATE &&
                x.ExecutionId == target.Order);

            if (string.IsNullOrWhiteSpace(comment?.Text)) return;
            target.DisplayName = comment.Text;
        }
    }
}
