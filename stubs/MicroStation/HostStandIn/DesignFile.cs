// Stand-in for MicroStation's design file: a plain text file read into models of elements held in memory.
// Format (one statement a line, '#' starts a comment):
//   model NAME                      starts a model; the first one is the active model
//   config NAME = VALUE             a configuration variable
//   element TYPE [key=value ...] [x,y,z ...]
//                                   an element of the current model; keys level, color, weight, style, id
//                                   and any other property; each x,y[,z] token is a point
//   namedexpression NAME = EXPR     a named expression of the file (EC expression, e.g. "BY_LEVEL:Pipe_" & OPITEM.SPECIFICATION)
//   level NAME [color=N weight=N style=N]   a level; an element whose symbology is BY_LEVEL takes its colour, weight, style
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace HostStandIn
{
    public class ElementRecord
    {
        public long Id;
        public string Type;
        public string Level = "Default";
        public int Color;
        public int Weight;
        public int Style;
        public ModelRecord Model;
        public List<double[]> Points = new List<double[]>();
        public Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public override string ToString()
        {
            var text = $"element {Id} {Type} level={Level} color={Color} weight={Weight} style={Style}";
            foreach (var p in Properties) text += $" {p.Key}={p.Value}";
            foreach (var pt in Points) text += " " + string.Join(",", pt.Select(v => v.ToString("0.###", CultureInfo.InvariantCulture)));
            return text;
        }
    }

    public class ModelRecord
    {
        public string Name;
        public DesignFile File;
        public List<ElementRecord> Elements = new List<ElementRecord>();

        public ElementRecord Add(ElementRecord element)
        {
            // An id of 0 takes the next number after the file's highest id so far, but an id given
            // in the text is kept even if another element in the file already has it; MicroStation
            // keeps element ids unique within a design file.
            if (element.Id == 0) element.Id = ++File.LastId;
            File.LastId = Math.Max(File.LastId, element.Id);
            element.Model = this;
            if (element.Properties.TryGetValue("symbology", out var by) && by == "BY_LEVEL" && File.Levels.TryGetValue(element.Level, out var level))
                (element.Color, element.Weight, element.Style) = (level.Color, level.Weight, level.Style);
            Elements.Add(element);
            return element;
        }

        public ElementRecord Find(long id) => Elements.FirstOrDefault(e => e.Id == id);
    }

    public class DesignFile
    {
        public string Path;
        public long LastId;
        public List<ModelRecord> Models = new List<ModelRecord>();
        public Dictionary<string, string> ConfigVariables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> NamedExpressions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, ElementRecord> Levels = new Dictionary<string, ElementRecord>(StringComparer.OrdinalIgnoreCase);

        public ModelRecord ActiveModel => Models[0];

        public ModelRecord AddModel(string name)
        {
            var model = new ModelRecord { Name = name, File = this };
            Models.Add(model);
            return model;
        }

        public static DesignFile Open(string path) => Parse(File.ReadAllText(path), System.IO.Path.GetFullPath(path));

        public static DesignFile Parse(string text, string path = "untitled.dgn")
        {
            var file = new DesignFile { Path = path };
            ModelRecord model = null;
            int lineNumber = 0;
            foreach (var raw in text.Split('\n'))
            {
                lineNumber++;
                var line = raw.Split('#')[0].Trim();
                if (line.Length == 0) continue;
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (words[0].ToLowerInvariant())
                {
                    case "model":
                        model = file.AddModel(words.Length > 1 ? string.Join(" ", words.Skip(1)) : "Default");
                        break;
                    case "config":
                    case "namedexpression":
                        var eq = line.IndexOf('=');
                        if (eq < 0) throw new FormatException($"{path}:{lineNumber}: {words[0]} needs NAME = VALUE");
                        (words[0].ToLowerInvariant() == "config" ? file.ConfigVariables : file.NamedExpressions)
                            [line.Substring(words[0].Length, eq - words[0].Length).Trim()] = line.Substring(eq + 1).Trim();
                        break;
                    case "level":
                        if (words.Length < 2) throw new FormatException($"{path}:{lineNumber}: level needs a name");
                        var levelRecord = ParseElement(words);
                        file.Levels[levelRecord.Level = words[1]] = levelRecord;
                        break;
                    case "element":
                        if (words.Length < 2) throw new FormatException($"{path}:{lineNumber}: element needs a type");
                        model = model ?? file.AddModel("Default");
                        model.Add(ParseElement(words));
                        break;
                    default:
                        throw new FormatException($"{path}:{lineNumber}: unknown statement '{words[0]}'");
                }
            }
            if (file.Models.Count == 0) file.AddModel("Default");
            return file;
        }

        static ElementRecord ParseElement(string[] words)
        {
            var element = new ElementRecord { Type = words[1] };
            foreach (var word in words.Skip(2))
            {
                var eq = word.IndexOf('=');
                if (eq > 0)
                {
                    var key = word.Substring(0, eq);
                    var value = word.Substring(eq + 1);
                    switch (key.ToLowerInvariant())
                    {
                        case "id": element.Id = long.Parse(value, CultureInfo.InvariantCulture); break;
                        case "level": element.Level = value; break;
                        case "color": element.Color = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "weight": element.Weight = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "style": element.Style = int.Parse(value, CultureInfo.InvariantCulture); break;
                        default: element.Properties[key] = value; break;
                    }
                }
                else
                {
                    var xyz = word.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToList();
                    while (xyz.Count < 3) xyz.Add(0);
                    element.Points.Add(xyz.ToArray());
                }
            }
            return element;
        }
    }
}
