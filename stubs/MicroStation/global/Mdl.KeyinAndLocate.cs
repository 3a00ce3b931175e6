// Stand-in for the host's native functions that 010's property pane reaches in ustation.dll: a key-in sent with its
// source (run at once), and the current located path, which the text-string editor sets before it sends the host's
// "edit text" (that key-in edits the text of this element).
using HostStandIn;

public static unsafe partial class Mdl
{
    /// <summary>The element of the current located path, or null.</summary>
    public static ElementRecord CurrentLocatePath { get; private set; }

    /// <summary>Makes the element the current located path; 0 when it is an element of the design file.</summary>
    public static int mdlLocate_changeCurrPathByElemRef(void* elemRef, void* modelRef)
    {
        CurrentLocatePath = Bentley.IElementRef.Element((Bentley.IElementRef*)elemRef);
        return CurrentLocatePath == null ? 1 : 0;
    }

    /// <summary>Queues a key-in from a source (400 command, 401 journal, 402 test script): the stand-in runs it at once.</summary>
    public static void mdlInput_sendKeyinExtended(string keyin, int literal, int position, string taskId, int from, int saveKeyin, int journalKeyin) =>
        mdlInput_sendKeyin(keyin, literal, position, taskId);
}
