// Joins 006_Native (EC fields) to the host. MicroStation's text engine creates a field for an evaluator and a property
// ("Enabler::Class::AccessString") with the element it depends on, asks it for its display string, saves it with the
// text, converts it when a DWG file is written or read, and opens the field editor from the text editor. The C++/CLI
// glue that does this inside MicroStation (006's Module1) is native code and left out; these key-ins call the same
// managed entries (ECFieldManager, ECField, the handlers, ECFieldForm):
//   host field show    EVALUATOR ELEMENTID ENABLER::CLASS::ACCESS [TARGET]   the field's display string
//   host field save    EVALUATOR ELEMENTID ENABLER::CLASS::ACCESS [TARGET]   saves the field (binary) and reads it back
//   host field todwg   EVALUATOR ELEMENTID ENABLER::CLASS::ACCESS [TARGET]   the AutoCAD field it becomes
//   host field fromdwg ACEVALUATOR ELEMENTID DWGACCESS                        the EC field an AutoCAD field becomes
//   host field edit    EVALUATOR ELEMENTID ENABLER::CLASS::ACCESS [TARGET]   opens the field editor (modal)
// ELEMENTID 0 gives a field without dependent element (print definition / print set fields); TARGET is the expression
// of the dependent element (the path of a design link).
using System;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Fields;
using HostStandIn;
using ObneVik;

namespace Host.Joins
{
    public static unsafe class EcFieldsJoin
    {
        static IntPtr ActiveModelRef => (IntPtr)Mdl.mdlModelRef_getActive();

        static void AddDependent(ECField field, string elementId, string target)
        {
            long id = long.Parse(elementId);
            if (0 != id)
                field.AddDependentElement(new ECFieldElement(field, ModelReference.Active.FindElementByID(id), target));
        }

        static ECField CreateField(string unparsed)
        {
            var words = (unparsed ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 3)
            {
                Session.Out.WriteLine("usage: EVALUATOR ELEMENTID ENABLER::CLASS::ACCESS [TARGET]");
                return null;
            }
            var field = ECFieldManager.Instance.CreateField(words[0], words[2], null, ActiveModelRef);
            if (null == field)
                Session.Out.WriteLine("no field handler for " + words[0]);
            else
                AddDependent(field, words[1], words.Length > 3 ? words[3] : null);
            return field;
        }

        static string Display(ECField field) => field.GetValueDisplayString(EvaluationReason.Unconditional) ?? "(no value)";

        [HostKeyin("host field show")]
        public static void Show(string unparsed)
        {
            var field = CreateField(unparsed);
            if (null != field) Session.Out.WriteLine($"{field.EvaluatorID} field: {Display(field)}");
        }

        [HostKeyin("host field save")]
        public static void Save(string unparsed)
        {
            var field = CreateField(unparsed);
            if (null == field) return;
            byte[] saved = field.SaveToPersistentFormat();
            ECField read;
            fixed (byte* bytes = saved)
                read = ECFieldManager.Instance.LoadFromPersistentFormat((IntPtr)bytes, saved.Length, ActiveModelRef);
            Session.Out.WriteLine($"saved {saved.Length} bytes; read back {read.EvaluatorID} {read.GetData("Class")}.{read.GetData("Access")}: {Display(read)}");
        }

        [HostKeyin("host field todwg")]
        public static void ToDwg(string unparsed)
        {
            var field = CreateField(unparsed);
            if (null == field) return;
            var converter = (IDWGFieldConverter)ECFieldManager.Instance.GetFieldHandler(field.EvaluatorID);
            if (0 != converter.ConvertToDWG(field))
                Session.Out.WriteLine("the property has no DWG name: not converted");
            else
                Session.Out.WriteLine($"AutoCAD field {field.GetData("AC_Evaluator")} {field.GetData("AC_Access")} format {field.GetData("AC_Format") ?? "(default)"}");
        }

        [HostKeyin("host field fromdwg")]
        public static void FromDwg(string unparsed)
        {
            var words = (unparsed ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 3)
            {
                Session.Out.WriteLine("usage: ACEVALUATOR ELEMENTID DWGACCESS");
                return;
            }
            foreach (IFieldHandler handler in ECFieldManager.Instance.Handlers)
            {
                var field = new ECField(handler.EvaluatorID, ActiveModelRef);
                AddDependent(field, words[1], null);
                if (handler is IDWGFieldConverter converter && 0 == converter.ConvertFromDWG(field, words[0], words[2]))
                {
                    Session.Out.WriteLine($"{field.EvaluatorID} field {field.GetData("Enabler")}::{field.GetData("Class")}::{field.GetData("Access")}: {Display(field)}");
                    return;
                }
            }
            Session.Out.WriteLine("no field handler converts " + words[0] + " " + words[2]);
        }

        [HostKeyin("host field edit")]
        public static void Edit(string unparsed)
        {
            var field = CreateField(unparsed);
            if (null == field) return;
            var result = new ECFieldForm().ShowEditor(field);
            Session.Out.WriteLine($"field editor: {result}; field {field.GetData("Class")}.{field.GetData("Access")}: {Display(field)}");
        }
    }
}
