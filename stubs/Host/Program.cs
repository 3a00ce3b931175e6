// The start: stands in for the MicroStation executable. It opens a design-file stand-in, loads the part
// assemblies beside it, creates what the host creates, then runs the key-ins given as arguments and those typed
// on standard input ("exit" ends it), printing what each produced.
//   mono Host.exe [--file design.dgn.txt] ["key-in" ...]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using HostStandIn;

namespace Host
{
    public static class Program
    {
        static readonly string[] standIns = { "Host", "Bentley.Geometry", "Bentley.ECObjects", "MicroStation.StandIn", "Bentley.MicroStation.PrintManager", "plotdlg", "Bentley.Catalog.OpenPlantPhysical.OPPtoEC" };

        public static int Main(string[] args)
        {
            var here = AppDomain.CurrentDomain.BaseDirectory;
            var file = Path.Combine(here, "example.dgn.txt");
            var keyins = args.ToList();
            if (keyins.Count >= 2 && keyins[0] == "--file")
            {
                file = keyins[1];
                keyins.RemoveRange(0, 2);
            }
            Session.OpenDesignFile(file);
            Console.WriteLine($"design file {Session.ActiveFile.Path}, model {Session.ActiveModel.Name}, {Session.ActiveModel.Elements.Count} elements");
            var parts = Directory.GetFiles(here, "*.dll").Select(Path.GetFileNameWithoutExtension)
                .Where(name => !standIns.Contains(name) && File.Exists(Path.Combine(here, name + ".pdb"))).OrderBy(n => n);
            foreach (var name in parts)
            {
                Console.WriteLine("loading " + name);
                Session.LoadAssembly(Assembly.Load(name));
            }
            Session.LoadAssembly(typeof(Program).Assembly);
            foreach (var keyin in keyins) Run(keyin);
            string line;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != "exit")
                if (line.Trim().Length > 0) Run(line);
            return 0;
        }

        // A modal dialog or message box that a key-in opens is printed and closed, so that the start runs unattended.
        static void Run(string keyin)
        {
            Console.WriteLine("> " + keyin);
            var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 250 };
            timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && before.Add(f)).ToList())
                {
                    Console.WriteLine($"dialog opened: {form.Text} ({form.GetType().Name}), closed");
                    form.Close();
                }
            };
            timer.Start();
            Session.RunKeyin(keyin);
            timer.Stop();
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => before.Add(f)).ToList())
                Console.WriteLine($"window opened: {form.Text} ({form.GetType().Name})");
        }

        [HostKeyin("host keyins")]
        public static void ListKeyins(string unparsed)
        {
            foreach (var keyin in Session.Keyins) Session.Out.WriteLine(keyin);
        }

        [HostKeyin("host elements")]
        public static void ListElements(string unparsed)
        {
            foreach (var element in Session.ActiveModel.Elements) Session.Out.WriteLine(element);
        }
    }
}
