using Bentley.Ustn.Element;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Small helpers for reaching native element data from managed code.
    /// </summary>
    internal sealed class MDLCrappyInteropBitsAndPieces
    {
        private MDLCrappyInteropBitsAndPieces()
        {
        }

        /// <summary>
        /// The element data the handle holds, or null.
        /// </summary>
        internal static unsafe msElementUnion* GetMsElementFromElemHandle(ElemHandle* elemHandle)
        {
            if (null == elemHandle)
                return null;
            return elemHandle->GetElementCP();
        }
    }
}
