/*
 * Maps each StandardOutputFileNameExpression value to a fixed expression string that builds an
 * output file name from print definition and print set fields. The class pairs the chosen standard
 * value with the expression type, text and name inherited from BaseExpression, and the static
 * lookup turns that value into text. The strings are only returned here, not evaluated. Each one
 * joins its parts with & and a "-" separator.
 */
using System;

namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Expression used for creating output file names.
    /// </summary>
    public class OutputFileNameExpression : BaseExpression
    {
        /// <summary>
        /// Standard expression.
        /// </summary>
        public StandardOutputFileNameExpression StandardExpression;

        /// <summary>
        /// Returns the expression text for a standard output file name expression.
        /// </summary>
        /// <param name="standardExpression">Standard expression.</param>
        /// <returns>The expression text, or null if the value is not known.</returns>
        public static string GetStandardExpression(StandardOutputFileNameExpression standardExpression)
        {
            // Every case returns a constant, so the result depends only on the argument and
            // repeated calls give identical text.
            switch (standardExpression)
            {
                // The PrintCounter cases all begin with SetPrintDefNumber zero-padded to three
                // digits by the D3 format, so number 7 with set name Plans gives 007-Plans. Later
                // cases append further fields in the order their enum names list them.
                case StandardOutputFileNameExpression.PrintCounter_Set:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintSet.Name";
                case StandardOutputFileNameExpression.PrintCounter_Set_Design:
                    // GetFileNameWithoutExtension keeps only the base name of the source file, so
                    // a source file site.dgn contributes site and the whole name becomes
                    // 007-Plans-site.
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintSet.Name & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile)";
                case StandardOutputFileNameExpression.PrintCounter_Set_Model:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintSet.Name & \"-\" & PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.PrintCounter_Set_Design_Model:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintSet.Name & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile) & \"-\" & PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.PrintCounter_Set_SheetName:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintSet.Name & \"-\" & PrintDefinition.SheetName";
                case StandardOutputFileNameExpression.PrintCounter_Design:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile)";
                case StandardOutputFileNameExpression.PrintCounter_Model:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.PrintCounter_Design_Model:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile) & \"-\" & PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.PrintCounter_SheetName:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintDefinition.SheetName";
                // Cases without a counter or date prefix use the fields directly, such as the base
                // file name alone or the base file name followed by the master model name.
                case StandardOutputFileNameExpression.Design:
                    return "System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile)";
                case StandardOutputFileNameExpression.Design_Model:
                    return "System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile) & \"-\" & PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.Model:
                    return "PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.SheetName:
                    return "PrintDefinition.SheetName";
                // The Date cases prefix an eight-digit year, month and day stamp from
                // DateTime.Now. The text is produced when the expression is evaluated, not when
                // this method runs.
                case StandardOutputFileNameExpression.Date_Design:
                    return "System.String.Format (\"{0:yyyyMMdd}\", System.DateTime.Now()) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile)";
                case StandardOutputFileNameExpression.Date_Model:
                    return "System.String.Format (\"{0:yyyyMMdd}\", System.DateTime.Now()) & \"-\" & PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.Date_Design_Model:
                    return "System.String.Format (\"{0:yyyyMMdd}\", System.DateTime.Now()) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile) & \"-\" & PrintDefinition.MasterModelName";
                case StandardOutputFileNameExpression.Date_Sheet_Name:
                    return "System.String.Format (\"{0:yyyyMMdd}\", System.DateTime.Now()) & \"-\" & PrintDefinition.SheetName";
                case StandardOutputFileNameExpression.PrintDefinition_Name:
                    return "PrintDefinition.Name";
                // The Sequence cases pad PrintDefinition.Sequence rather than SetPrintDefNumber,
                // so sequence 12 with design site gives 012-site.
                case StandardOutputFileNameExpression.Sequence_Set:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.Sequence) & \"-\" & PrintSet.Name";
                case StandardOutputFileNameExpression.Sequence_Design:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.Sequence) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile)";
                case StandardOutputFileNameExpression.Sequence_Design_Model:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.Sequence) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile) & \"-\" & PrintDefinition.MasterModelName";
                // Any value without a case, including an integer cast to the enum that matches no
                // member, returns null rather than throwing, so callers must check before using
                // the text.
                default:
                    return null;
            }
        }
    }
}
