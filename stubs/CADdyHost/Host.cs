// Stand-in for the CAD host program (no renderer): a plain main window, the add-in loaded from the
// path given and started, and commands read from standard input, one a line, run on the UI thread
// in order. `mono CADdyHost.exe <add-in dll>`; README lists the commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CADDYFRAMELib;
using CADDYLib;
using CADDYMODELLib;

namespace CADdyHost
{
    public class Host
    {
        public readonly CADdyClass CADdy = new CADdyClass();
        public readonly Form MainWindow = new Form { Name = "MainWindow", Text = "CADdy (stand-in)" };
        readonly ICADdyAddIn _addIn;

        /// <summary>Shows the main window, loads the add-in's start class and starts it.</summary>
        public Host(string addInPath)
        {
            MainWindow.Show();
            CADdy.UI.MainWindowHandle = MainWindow.Handle.ToInt32();
            CADdy.Frame.HostCommand = RunHostCommand;
            Assembly assembly = Assembly.LoadFrom(addInPath);
            Type start = assembly.GetTypes().First(t => typeof(ICADdyAddIn).IsAssignableFrom(t) && !t.IsAbstract);
            _addIn = (ICADdyAddIn)Activator.CreateInstance(start);
            CADdy.Frame.AddInCommand = (name, cmd, data) => _addIn.Execute(name, cmd, data) != 0;
            _addIn.Connect(CADdy);
        }

        public void Execute(string line)
        {
            CADdy.Frame.SendCommand(line);
        }

        /// <summary>Ends the running action, stops the add-in and closes the main window.</summary>
        public void Stop()
        {
            CADdy.Frame.EndAction();
            _addIn.Disconnect();
            MainWindow.Close();
        }

        bool RunHostCommand(string line)
        {
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (w[0])
            {
                case "board":
                    CADdy.Frame.NewSketchboard(Number(w[1]));
                    return true;
                case "symbol":
                    CADdy.Model.InsertOp2DSymbol(w[1], w[2], CADdy.DataTypes.Create2DPosition(Number(w[3]), Number(w[4])),
                        CADdy.DataTypes.CreateAngle(w.Length > 5 ? Number(w[5]) : 0), w.Length > 6 ? Number(w[6]) : 1);
                    return true;
                case "rect":
                    AddRect(w[1], Number(w[2]), Number(w[3]), Number(w[4]), Number(w[5]));
                    return true;
                case "select":
                    List<CADdyOpObjectClass> objects = Numbered().Select(n => n.Key).ToList();
                    CADdy.Frame.Select(w.Skip(1).Select(n => objects[int.Parse(n) - 1]));
                    return true;
                case "move":
                    CADdy.Frame.Move(Number(w[1]), Number(w[2]));
                    return true;
                case "list":
                    List();
                    return true;
            }
            return false;
        }

        static double Number(string text)
        {
            return CADdyFrameManagerClass.Number(text);
        }

        void AddRect(string name, double x1, double y1, double x2, double y2)
        {
            ICADdyParent group = (ICADdyParent)CADdy.Model.CreateOp2DGroup(name);
            double[][] corners = { new[] { x1, y1 }, new[] { x2, y1 }, new[] { x2, y2 }, new[] { x1, y2 } };
            for (int i = 0; i < 4; i++)
            {
                double[] p = corners[i], q = corners[(i + 1) % 4];
                group.Add((ICADdyChild)CADdy.Model.CreateOp2DStraSeg(
                    CADdy.DataTypes.Create2DPosition(p[0], p[1]), CADdy.DataTypes.Create2DPosition(q[0], q[1])));
            }
            ((ICADdyParent)CADdy.Frame.Sketchboard).Add((ICADdyChild)group);
        }

        /// <summary>
        /// The draft depth first, each parent's temporary objects after its children, with each
        /// object's depth.
        /// </summary>
        public List<KeyValuePair<CADdyOpObjectClass, int>> Numbered()
        {
            List<KeyValuePair<CADdyOpObjectClass, int>> list = new List<KeyValuePair<CADdyOpObjectClass, int>>();
            AddNumbered(CADdy.Frame.Draft, 0, list);
            return list;
        }

        void AddNumbered(CADdyOpObjectClass parent, int depth, List<KeyValuePair<CADdyOpObjectClass, int>> list)
        {
            IEnumerable<CADdyOpObjectClass> temporary = CADdy.Frame.Temporary.Where(t => ReferenceEquals(t.Value, parent)).Select(t => t.Key);
            foreach (CADdyOpObjectClass o in parent.Children.Concat(temporary).ToList())
            {
                list.Add(new KeyValuePair<CADdyOpObjectClass, int>(o, depth));
                AddNumbered(o, depth + 1, list);
            }
        }

        void List()
        {
            List<KeyValuePair<CADdyOpObjectClass, int>> items = Numbered();
            for (int i = 0; i < items.Count; i++)
            {
                CADdyOpObjectClass o = items[i].Key;
                string marks = (o == CADdy.Frame.Sketchboard ? " target" : "")
                    + (CADdy.Frame.Selection.Items.Contains(o) ? " selected" : "")
                    + (CADdy.Frame.Highlighted.Contains(o) ? " highlighted" : "")
                    + (CADdy.Frame.Temporary.ContainsKey(o) ? " temporary" : "");
                Console.WriteLine((i + 1) + " " + new string(' ', 2 * items[i].Value) + o.ClassName + " " + o.Describe() + marks);
            }
        }

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono CADdyHost.exe <add-in dll>");
                return 2;
            }
            Host host = new Host(Path.GetFullPath(args[0]));
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    host.MainWindow.Invoke((Action)(() =>
                    {
                        try { host.Execute(line); }
                        catch (Exception e) { Console.WriteLine("error: " + e); }
                    }));
                host.MainWindow.Invoke((Action)host.Stop);
            });
            reader.IsBackground = true;
            reader.Start();
            Application.Run(host.MainWindow);
            return 0;
        }
    }
}
