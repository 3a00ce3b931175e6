// Joins 011_BentleyMicroStationPrintAPI to the host: MicroStation's Print dialog works on a print set, which plug-ins
// reach through PrintManagerProxy (the print manager and the Print dialog are the host's, loaded by name).
//   host print dialog             opens the Print dialog stand-in: its print set, print definitions (the active one being
//                                 printed) and the printer configuration folder
//   host print expression KIND NAME   what the print organizer does when a standard name expression is chosen
//                                 (KIND output: output file names, printdef: print definition names): the expression
//                                 text, set on the Print dialog's print set
//   host print values KEY=VALUE ...   print values the print organizer makes from what is typed: style=NAME[,SOURCE]
//                                 and scale=MU:PU (set on the active print definition), corner=MU:SU:PU,MU:SU:PU,MU:SU:PU,
//                                 autoarea=MODE[,LEVEL...], copies=N, separate=true|false (publishing)
using System;
using System.Globalization;
using System.Linq;
using Bentley.MicroStation;
using Bentley.MicroStation.Print;
using HostStandIn;

namespace Host.Joins
{
    public static class PrintApiJoin
    {
        [HostKeyin("host print dialog")]
        public static void PrintDialog(string unparsed)
        {
            var printSet = PrintManagerProxy.GetPrintDialogPrintSet();
            Session.Out.WriteLine($"print set {printSet.Name}: {printSet.GetPrintDefinitionCount(true)} print definitions");
            foreach (var definition in printSet.GetPrintDefinitionList(null, true))
                Session.Out.WriteLine($"  {definition.Name}: model {definition.GetPropertyValue(CadPrintDefinitionPropertyName.MasterModelName)} of {definition.SourceFspec}"
                    + (definition == MicroStationManaged.GetActivePrintDefinition() ? " (being printed)" : ""));
            var folder = PrintManagerProxy.GetLocalPrintManager().GetMsPltcfgPathFirstDir();
            Session.Out.WriteLine("printer configurations: " + (folder ?? "(MS_PLTCFG_PATH not defined)"));
        }

        [HostKeyin("host print expression")]
        public static void Expression(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 2 || (words[0] != "output" && words[0] != "printdef"))
            {
                Session.Out.WriteLine("usage: host print expression output|printdef NAME");
                return;
            }
            var printSet = PrintManagerProxy.GetPrintDialogPrintSet();
            string text;
            if (words[0] == "output")
            {
                Enum.TryParse(words[1], out StandardOutputFileNameExpression standard);
                text = OutputFileNameExpression.GetStandardExpression(standard);
                if (text != null)
                {
                    printSet.OutputFileNameExpression = new OutputFileNameExpression { ExpressionType = ExpressionType.Standard, StandardExpression = standard, Expression = text };
                    printSet.SetPropertyValue(PrintSetPropertyName.OutputFileNameExpression, text);
                }
            }
            else
            {
                Enum.TryParse(words[1], out StandardPrintDefNameExpression standard);
                text = PrintDefNameExpression.GetStandardExpression(standard);
                if (text != null)
                {
                    printSet.PrintDefNameExpression = new PrintDefNameExpression { ExpressionType = ExpressionType.Standard, StandardExpression = standard, Expression = text };
                    printSet.SetPropertyValue(PrintSetPropertyName.PrintDefNameExpression, text);
                }
            }
            Session.Out.WriteLine(text == null ? $"{words[1]}: no standard {words[0]} name expression" : $"{words[0]} name expression {words[1]}: {text}");
        }

        static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        static CoordinateMuSuPu Coordinate(string text)
        {
            var units = text.Split(':').Select(Number).ToArray();
            return new CoordinateMuSuPu(units[0], units[1], units[2]);
        }

        static string Text(CoordinateMuSuPu c) => FormattableString.Invariant($"{c.MU}:{c.SU}:{c.PU}");

        [HostKeyin("host print values")]
        public static void Values(string unparsed)
        {
            PrintManagerProxy.GetPrintDialogPrintSet();
            var definition = (IPrintDefinition)MicroStationManaged.GetActivePrintDefinition();
            var publishing = new PublishingParams();
            foreach (var word in unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = word.Split(new[] { '=' }, 2);
                var parts = pair[pair.Length - 1].Split(',');
                switch (pair[0])
                {
                    case "style":
                        var style = new PrintStyleName(parts.Length > 1 ? parts[1] : null, parts[0]);
                        definition.SetPropertyValue(QueryPrintDefinitionPropertyName.PrintStyleName, style);
                        Session.Out.WriteLine($"{definition.Name}: print style {style} ({style.SourceFileName ?? "active design file"})");
                        break;
                    case "scale":
                        var units = parts[0].Split(':');
                        var scale = (PrintScale)new PrintScale(Number(units[0]), Number(units[1])).Clone();
                        definition.SetPropertyValue(CadPrintDefinitionPropertyName.ScaleMU, scale.MasterUnits);
                        definition.SetPropertyValue(CadPrintDefinitionPropertyName.ScalePU, scale.PaperUnits);
                        Session.Out.WriteLine(FormattableString.Invariant($"{definition.Name}: scale {scale.MasterUnits} master units : {scale.PaperUnits} paper units"));
                        break;
                    case "corner":
                        var corner = (PointMuSuPu)new PointMuSuPu(Coordinate(parts[0]), Coordinate(parts[1]), Coordinate(parts[2])).Clone();
                        Session.Out.WriteLine($"corner X {Text(corner.X)} Y {Text(corner.Y)} Z {Text(corner.Z)}");
                        break;
                    case "autoarea":
                        if (!Enum.TryParse(parts[0], true, out AutoAreaMode mode))
                        {
                            Session.Out.WriteLine($"{parts[0]}: not an auto area mode ({string.Join(", ", Enum.GetNames(typeof(AutoAreaMode)))})");
                            break;
                        }
                        var area = new SettingsAutoArea { Mode = mode };
                        foreach (var level in parts.Skip(1)) area.Levels.Add(level);
                        var copy = (SettingsAutoArea)area.Clone();
                        Session.Out.WriteLine($"auto area {copy.Mode}, levels {string.Join(",", copy.Levels)}, search master model {copy.SearchMasterModel}, references {copy.SearchReferences}");
                        break;
                    case "copies":
                        publishing.NumCopies = int.Parse(parts[0], CultureInfo.InvariantCulture);
                        break;
                    case "separate":
                        publishing.UseSeparateJobs = bool.Parse(parts[0]);
                        break;
                    default:
                        Session.Out.WriteLine($"{pair[0]}: not a print value (style, scale, corner, autoarea, copies, separate)");
                        break;
                }
            }
            Session.Out.WriteLine($"publishing: {publishing.NumCopies} copies, separate jobs {publishing.UseSeparateJobs}, stop on error {publishing.StopOnError}");
        }
    }
}
