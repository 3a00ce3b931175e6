// Stand-in for Bentley.MicroStation.Text.Caret (MicroStation text API): a position in a text block; reading the next
// run or paragraph moves it past that run or paragraph.
namespace Bentley.MicroStation.Text
{
    public class Caret
    {
        readonly TextBlock block;
        internal int Run;
        internal int ParagraphIndex;

        internal Caret(TextBlock block, int run, int paragraph)
        {
            this.block = block;
            Run = run;
            ParagraphIndex = paragraph;
        }

        /// <summary>The paragraph at the caret, the caret moving to the next one; null at the end.</summary>
        public Paragraph GetNextParagraph() => ParagraphIndex < block.Paragraphs.Count ? block.Paragraphs[ParagraphIndex++] : null;
    }
}
