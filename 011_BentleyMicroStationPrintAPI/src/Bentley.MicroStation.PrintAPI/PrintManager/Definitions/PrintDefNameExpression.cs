/*
 * Maps each StandardPrintDefNameExpression value to a fixed expression string that builds a print
 * definition name from the source file, the master model or the sheet name, optionally prefixed by
 * the set counter. Alongside the inherited expression fields, the class stores the chosen standard
 * value and offers a static lookup for its text.
 */
using System;

namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Expression used for creating print definition names.
    /// </summary>
    public class PrintDefNameExpression : BaseExpression
    {
        /// <summary>
        /// Standard expression.
        /// </summary>
        public StandardPrintDefNameExpression StandardExpression;

        /// <summary>
        /// Returns the expression text for a standard print definition name expression.
        /// </summary>
        /// <param name="standardExpression">Standard expression.</param>
        /// <returns>The expression text, or null if the value is not known.</returns>
        public static string GetStandardExpression(StandardPrintDefNameExpression standardExpression)
        {
            // Every case returns a constant string. Unlisted values reach default and return null.
            switch (standardExpression)
            {
                case StandardPrintDefNameExpression.Design:
                    return "System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile)";
                case StandardPrintDefNameExpression.Model:
                    return "PrintDefinition.MasterModelName";
                case StandardPrintDefNameExpression.Design_Model:
                    return "System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile) & \"-\" & PrintDefinition.MasterModelName";
                case StandardPrintDefNameExpression.SheetName:
                    return "PrintDefinition.SheetName";
                // The counter cases pad SetPrintDefNumber to three digits, so number 3 with a
                // master model named Default gives 003-Default.
                case StandardPrintDefNameExpression.PrintCounter_Design:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile)";
                case StandardPrintDefNameExpression.PrintCounter_Model:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintDefinition.MasterModelName";
                case StandardPrintDefNameExpression.PrintCounter_Design_Model:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & System.Path.GetFileNameWithoutExtension (PrintDefinition.SourceFile) & \"-\" & PrintDefinition.MasterModelName";
                case StandardPrintDefNameExpression.PrintCounter_SheetName:
                    return "System.String.Format (\"{0:D3}\", PrintDefinition.SetPrintDefNumber) & \"-\" & PrintDefinition.SheetName";
                // A null result signals an unknown value. Callers must check for it before using
                // the text.
                default:
                    return null;
            }
        }
    }
}
