// Stand-in for Bentley.Internal.MicroStation.FileNameList (MicroStation host API): a list of file names.
using System.Collections.Generic;

namespace Bentley.Internal.MicroStation
{
    public class FileNameList : List<string>
    {
    }
}
