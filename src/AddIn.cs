using CADDYLib;

namespace CADdyAddIn
{
    /// <summary>
    /// The add-in's start class: the host connects it with its root interface, runs its commands by
    /// name, and disconnects it when it stops.
    /// </summary>
    public class AddIn : ICADdyAddIn
    {
        /// <summary>
        /// The parameterless actions only register their messages, which ParaEvent's defaults read.
        /// </summary>
        public void Connect(ICADdy theCADdy)
        {
            CADdy.InitGlobals(theCADdy);
            new ActPlaceLegend();
            new ActCheckArea();
            ParaEvent.Read();
        }

        /// <summary>
        /// Answers 0 for a name that is not one of the add-in's commands.
        /// </summary>
        public int Execute(string name, int cmd, int data)
        {
            switch (name)
            {
                case "Event2D.PlaceLegend":
                    new ActPlaceLegend(cmd, data, false);
                    return 1;
                case "Event2D.UpdateLegend":
                    Legend.UpdateLegend();
                    return 1;
                case "Event2D.CheckArea":
                    new ActCheckArea(cmd, data, false);
                    return 1;
                case "Event2D.CheckAreaAll":
                    new ActCheckArea(cmd, data, true);
                    return 1;
            }
            return 0;
        }

        public void Disconnect()
        {
            CADdy.DisposeGlobals();
        }
    }
}
