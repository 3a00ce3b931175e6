// Stand-in for Bentley.Ustn.ElementDescriptor (MicroStation native API, managed face): element operations by file
// position; the stand-in's file position of an element is its id.
namespace Bentley.Ustn
{
    public static unsafe class ElementDescriptor
    {
        /// <summary>Deletes the element at the file position from the model; 0 when done.</summary>
        public static int DeleteByModelRef(int descriptor, uint filePos, DgnModelRef* modelRef, int options)
        {
            var model = Mdl.ModelOf(modelRef);
            var element = model?.Find(filePos);
            if (element == null) return 32768;
            model.Elements.Remove(element);
            return 0;
        }
    }
}
